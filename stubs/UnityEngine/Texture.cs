// Stand-in for the engine's textures, render textures, sprites, Graphics and ScreenCapture: blank images of a given size.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = width; m_Height = height;
			format = textureFormat;
		}
		public TextureFormat format { get; private set; }
		// Headless: no pixels are drawn, so there is nothing to read back.
		public void ReadPixels(Rect source, int destX, int destY) { }
		/// <summary>
		/// This stub always returns a black image of the texture's size, unlike Unity, which
		/// encodes the texture's pixels.
		/// </summary>
		public byte[] EncodeToPNG() { return Png.Blank(m_Width, m_Height); }
	}

	public sealed class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width; m_Height = height;
			this.depth = depth; this.format = format;
		}
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
		// Headless: there is no GPU memory to allocate or free.
		public bool Create() { return true; }
		public void Release() { }
		public static RenderTexture active { get; set; }
	}

	public sealed class Sprite : Object
	{
		Sprite() { }
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>
		/// The pivot argument is ignored and not stored in this stub, unlike Unity, where the
		/// sprite keeps its pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public static class Graphics
	{
		// Headless: the image effect's pass draws nothing.
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }
		public static void CaptureScreenshot(string filename, int superSize)
		{
			int k = superSize > 1 ? superSize : 1;
			// This stub writes a black PNG at once, sized to the screen times superSize, unlike
			// Unity, which captures the rendered frame.
			File.WriteAllBytes(filename, Png.Blank(Screen.width * k, Screen.height * k));
		}
	}

	// A black, opaque 8-bit RGB PNG of the given size.
	static class Png
	{
		internal static byte[] Blank(int width, int height)
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + width * 3];
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			BigEndian(ihdr, 0, (uint)width); BigEndian(ihdr, 4, (uint)height);
			ihdr[8] = 8; ihdr[9] = 2;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			BigEndian(head, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head);
			s.Write(data);
			uint crc = Crc(0xFFFFFFFFu, head, 4, 4);
			crc = Crc(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
			var tail = new byte[4];
			BigEndian(tail, 0, crc);
			s.Write(tail);
		}

		static uint Crc(uint crc, byte[] b, int start, int count)
		{
			for (int i = start; i < start + count; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return crc;
		}

		static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}
	}
}
