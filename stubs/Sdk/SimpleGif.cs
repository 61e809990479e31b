// Stand-in for SimpleGif / Power GIF (global Gif and GifFrame, SimpleGif.Enums.DisposalMethod):
// decodes every frame of a GIF, composed over the frames it builds on, with its delay in seconds,
// through SkiaSharp into UnityEngine.Texture2D. A bad GIF throws when decoding starts.
using System;
using System.Collections.Generic;
using SkiaSharp;
using SimpleGif.Enums;
using UnityEngine;

namespace SimpleGif.Enums
{
	public enum DisposalMethod
	{
		NoDisposalSpecified = 0,
		DoNotDispose = 1,
		RestoreToBackgroundColor = 2,
		RestoreToPrevious = 3,
	}
}

public class GifFrame
{
	public Texture2D Texture;
	public float Delay;

	public GifFrame(Texture2D texture, float delay, DisposalMethod disposalMethod)
	{
		Texture = texture;
		Delay = delay;
	}
}

public class Gif
{
	public List<GifFrame> Frames;

	public Gif(List<GifFrame> frames)
	{
		Frames = frames;
	}

	public static IEnumerable<GifFrame> DecodeIterator(byte[] bytes, FilterMode filterMode = FilterMode.Point)
	{
		if (bytes == null || bytes.Length < 6 || bytes[0] != 'G' || bytes[1] != 'I' || bytes[2] != 'F')
		{
			throw new Exception("Not a GIF file");
		}
		SKData data = SKData.CreateCopy(bytes);
		SKCodec codec = SKCodec.Create(data);
		if (codec == null || codec.EncodedFormat != SKEncodedImageFormat.Gif)
		{
			if (codec != null) codec.Dispose();
			data.Dispose();
			throw new Exception("Cannot decode the GIF");
		}
		return DecodeFrames(data, codec, filterMode);
	}

	private static IEnumerable<GifFrame> DecodeFrames(SKData data, SKCodec codec, FilterMode filterMode)
	{
		Dictionary<int, SKBitmap> decoded = new Dictionary<int, SKBitmap>();
		try
		{
			SKImageInfo info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
			SKCodecFrameInfo[] frameInfos = codec.FrameInfo;
			int count = Math.Max(1, codec.FrameCount);
			for (int i = 0; i < count; i++)
			{
				SKCodecFrameInfo fi = i < frameInfos.Length ? frameInfos[i] : default(SKCodecFrameInfo);
				int prior = i < frameInfos.Length ? fi.RequiredFrame : -1;
				SKBitmap bitmap = new SKBitmap(info);
				if (prior >= 0 && decoded.ContainsKey(prior))
				{
					decoded[prior].CopyTo(bitmap);
				}
				else
				{
					prior = -1;
					bitmap.Erase(SKColors.Transparent);
				}
				SKCodecResult result = codec.GetPixels(info, bitmap.GetPixels(), new SKCodecOptions(i, prior));
				if (result != SKCodecResult.Success && result != SKCodecResult.IncompleteInput)
				{
					bitmap.Dispose();
					throw new Exception("Cannot decode GIF frame " + i + ": " + result);
				}
				decoded[i] = bitmap;

				Texture2D texture = new Texture2D(info.Width, info.Height);
				using (SKData png = bitmap.Encode(SKEncodedImageFormat.Png, 100))
				{
					texture.LoadImage(png.ToArray());
				}
				texture.filterMode = filterMode;
				texture.Apply();
				yield return new GifFrame(texture, (i < frameInfos.Length ? fi.Duration : 0) / 1000f, Disposal(fi.DisposalMethod));
			}
		}
		finally
		{
			foreach (SKBitmap b in decoded.Values) b.Dispose();
			codec.Dispose();
			data.Dispose();
		}
	}

	private static DisposalMethod Disposal(SKCodecAnimationDisposalMethod m)
	{
		switch (m)
		{
			case SKCodecAnimationDisposalMethod.Keep: return DisposalMethod.DoNotDispose;
			case SKCodecAnimationDisposalMethod.RestoreBackgroundColor: return DisposalMethod.RestoreToBackgroundColor;
			case SKCodecAnimationDisposalMethod.RestorePrevious: return DisposalMethod.RestoreToPrevious;
			default: return DisposalMethod.NoDisposalSpecified;
		}
	}
}
