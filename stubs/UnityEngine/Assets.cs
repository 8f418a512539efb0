// Stand-in for Unity's asset types Texture, Texture2D, Sprite, Font, Material and AudioClip (engine
// absent): there is no art here, so each is a blank asset that holds its name (Object.name) and its size.
// Resources.Load and the scene fill create the blank ones with their parameterless constructors; the game
// makes a Texture2D with its size.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	/// <summary>A pixel buffer. Nothing is drawn here, so ReadPixels reads a black screen.</summary>
	public sealed class Texture2D : Texture
	{
		Color32[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[Math.Max(0, width) * Math.Max(0, height)];
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
			// The screen holds no image: the read area becomes opaque black.
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int px = destX + x, py = destY + y;
					if (px >= 0 && py >= 0 && px < width && py < height)
						pixels[py * width + px] = new Color32(0, 0, 0, 255);
				}
		}

		public void Apply() { }

		/// <summary>A valid PNG (8-bit RGBA) of the pixel buffer.</summary>
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);

			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new byte[13];
			WriteInt(header, 0, width);
			WriteInt(header, 4, height);
			header[8] = 8; header[9] = 6;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteInt(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[12 + data.Length];
			WriteInt(b, 0, data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			Array.Copy(data, 0, b, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(b, 8 + data.Length, (int)~crc);
			s.Write(b, 0, b.Length);
		}
	}

	/// <summary>A blank sprite: its name (Object.name) says which art it stands for.</summary>
	public sealed class Sprite : Object
	{
		/// <summary>The sprite's area in pixels in its texture; blank art is 0 x 0.</summary>
		public Rect rect { get; set; }
	}

	public sealed class Font : Object { }

	public class Material : Object { }

	public sealed class AudioClip : Object { }
}
