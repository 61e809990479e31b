// Stand-in for the cross-promotion GIFs of the maker's storage: a tiny GIF89a encoder (global colour
// table, one LZW-compressed image a frame, a graphic control extension with each frame's delay, looping).
using System;
using System.Collections.Generic;
using System.IO;

namespace StubServer
{
	public static class GifEncoder
	{
		public static byte[] Encode(int width, int height, byte[] palette, IList<byte[]> frames, IList<int> delaysCs)
		{
			if (frames.Count == 0 || frames.Count != delaysCs.Count) throw new ArgumentException("one delay a frame");
			int colours = palette.Length / 3;
			int bits = 1;
			while ((1 << bits) < colours) bits++;
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(new[] { (byte)'G', (byte)'I', (byte)'F', (byte)'8', (byte)'9', (byte)'a' });
			w.Write((ushort)width);
			w.Write((ushort)height);
			w.Write((byte)(0x80 | ((bits - 1) << 4) | (bits - 1)));
			w.Write((byte)0);
			w.Write((byte)0);
			for (int i = 0; i < (1 << bits) * 3; i++) w.Write(i < palette.Length ? palette[i] : (byte)0);

			w.Write(new byte[] { 0x21, 0xFF, 0x0B });
			w.Write(System.Text.Encoding.ASCII.GetBytes("NETSCAPE2.0"));
			w.Write(new byte[] { 0x03, 0x01, 0x00, 0x00, 0x00 });

			int minCodeSize = Math.Max(2, bits);
			for (int f = 0; f < frames.Count; f++)
			{
				if (frames[f].Length != width * height) throw new ArgumentException("frame size");
				w.Write(new byte[] { 0x21, 0xF9, 0x04, 2 << 2 });
				w.Write((ushort)delaysCs[f]);
				w.Write(new byte[] { 0x00, 0x00 });
				w.Write((byte)0x2C);
				w.Write((ushort)0);
				w.Write((ushort)0);
				w.Write((ushort)width);
				w.Write((ushort)height);
				w.Write((byte)0);
				w.Write((byte)minCodeSize);
				byte[] data = Lzw(frames[f], minCodeSize);
				for (int off = 0; off < data.Length; off += 255)
				{
					int n = Math.Min(255, data.Length - off);
					w.Write((byte)n);
					w.Write(data, off, n);
				}
				w.Write((byte)0);
			}
			w.Write((byte)0x3B);
			w.Flush();
			return ms.ToArray();
		}

		static byte[] Lzw(byte[] pixels, int minCodeSize)
		{
			int clear = 1 << minCodeSize, eoi = clear + 1;
			int codeSize = minCodeSize + 1, next = eoi + 1;
			var table = new Dictionary<int, int>();
			var outBytes = new List<byte>();
			int acc = 0, accBits = 0;

			Action<int> emit = code =>
			{
				acc |= code << accBits;
				accBits += codeSize;
				while (accBits >= 8)
				{
					outBytes.Add((byte)(acc & 0xFF));
					acc >>= 8;
					accBits -= 8;
				}
			};

			emit(clear);
			int prefix = pixels[0];
			for (int i = 1; i < pixels.Length; i++)
			{
				int k = pixels[i];
				int key = (prefix << 8) | k;
				int code;
				if (table.TryGetValue(key, out code))
				{
					prefix = code;
					continue;
				}
				emit(prefix);
				if (next < 4096)
				{
					table[key] = next++;
					if (next > (1 << codeSize) && codeSize < 12) codeSize++;
				}
				else
				{
					emit(clear);
					table.Clear();
					codeSize = minCodeSize + 1;
					next = eoi + 1;
				}
				prefix = k;
			}
			emit(prefix);
			emit(eoi);
			if (accBits > 0) outBytes.Add((byte)(acc & 0xFF));
			return outBytes.ToArray();
		}
	}
}
