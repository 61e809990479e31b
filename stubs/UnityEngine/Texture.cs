// Stand-in for Unity's Texture, Texture2D and Sprite: pixels kept in memory (rows bottom-up, as Unity),
// LoadImage decodes PNG/JPEG with SkiaSharp and takes the image's size, EncodeToPNG encodes them.
using System;
using SkiaSharp;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 = 4 }
	public enum FilterMode { Point = 0, Bilinear = 1 }
	public enum TextureWrapMode { Clamp = 1 }

	public class Texture : Object
	{
		public virtual int width { get; }
		public virtual int height { get; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		int m_Width, m_Height;
		Color32[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// textureFormat and mipChain are ignored, unlike in Unity: pixels are always kept as
		/// Color32 with no mipmaps.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			Resize(Math.Max(0, width), Math.Max(0, height));
		}

		public override int width { get { return m_Width; } }
		public override int height { get { return m_Height; } }

		void Resize(int w, int h) { m_Width = w; m_Height = h; m_Pixels = new Color32[w * h]; }

		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		/// <summary>
		/// markNonReadable is ignored. In Unity, true makes the pixels unreadable afterwards, but
		/// here GetPixels32 keeps working.
		/// </summary>
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			SKBitmap bmp = null;
			try
			{
				if (data != null && data.Length > 0)
				{
					using (SKCodec codec = SKCodec.Create(new SKMemoryStream(data)))
						if (codec != null)
							bmp = SKBitmap.Decode(codec, new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul));
				}
				if (bmp == null)
				{
					Resize(8, 8);
					for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(255, 0, 255, 255);
					return false;
				}
				Resize(bmp.Width, bmp.Height);
				byte[] px = bmp.Bytes;
				int rowBytes = bmp.RowBytes;
				for (int y = 0; y < m_Height; y++)
				{
					int src = (m_Height - 1 - y) * rowBytes, dst = y * m_Width;
					for (int x = 0; x < m_Width; x++, src += 4)
						m_Pixels[dst + x] = new Color32(px[src], px[src + 1], px[src + 2], px[src + 3]);
				}
				return true;
			}
			finally { if (bmp != null) bmp.Dispose(); }
		}

		public byte[] EncodeToPNG() { return Encode(SKEncodedImageFormat.Png, 100); }
		byte[] Encode(SKEncodedImageFormat fmt, int quality)
		{
			if (m_Width == 0 || m_Height == 0) return new byte[0];
			byte[] px = new byte[m_Width * m_Height * 4];
			for (int y = 0; y < m_Height; y++)
				for (int x = 0; x < m_Width; x++)
				{
					Color32 c = m_Pixels[y * m_Width + x];
					int o = ((m_Height - 1 - y) * m_Width + x) * 4;
					px[o] = c.r; px[o + 1] = c.g; px[o + 2] = c.b; px[o + 3] = c.a;
				}
			SKImageInfo info = new SKImageInfo(m_Width, m_Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
			using (SKData raw = SKData.CreateCopy(px))
			using (SKImage img = SKImage.FromPixels(info, raw, m_Width * 4))
			using (SKData enc = img.Encode(fmt, quality))
				return enc.ToArray();
		}

		/// <summary>
		/// The body is empty, whereas Unity uploads pixel changes to the GPU here.
		/// </summary>
		public void Apply() { }

		public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		/// <summary>
		/// pixelsPerUnit and pivot are neither used nor stored, unlike Unity's Sprite, which keeps
		/// both.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			if (texture == null) throw new ArgumentNullException("texture");
			if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
				throw new ArgumentException("Could not create sprite (" + rect + ") outside the texture (" + texture.width + "x" + texture.height + ")");
			return new Sprite { texture = texture, rect = rect, name = texture.name };
		}
	}
}
