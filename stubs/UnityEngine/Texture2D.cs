// Stand-in for UnityEngine.Texture2D: size from a PNG or JPEG header; 8x8 when the bytes are no image.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public TextureWrapMode wrapMode { get; set; }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// format and mipmap are ignored here; Unity creates the texture in that format, with
		/// mipmaps if asked.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		internal static Texture2D FromImage(byte[] bytes)
		{
			int w, h;
			if (!ImageSize(bytes, out w, out h))
			{
				w = 8;
				h = 8;
			}
			return new Texture2D(w, h);
		}

		internal static bool ImageSize(byte[] b, out int w, out int h)
		{
			w = 0;
			h = 0;
			if (b == null)
			{
				return false;
			}
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				return true;
			}
			if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8)
			{
				return false;
			}
			int i = 2;
			while (i + 9 < b.Length)
			{
				if (b[i] != 0xFF)
				{
					return false;
				}
				int marker = b[i + 1];
				int length = (b[i + 2] << 8) | b[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = (b[i + 5] << 8) | b[i + 6];
					w = (b[i + 7] << 8) | b[i + 8];
					return true;
				}
				i += 2 + length;
			}
			return false;
		}
	}
}
