// Stand-in for UnityEngine: Texture2D (pixels kept in memory, PNG read and written for real)
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private Color[] mPixels;
		private byte[] mImageBytes;
		private TextureFormat mFormat;
		private bool mMipmap;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			mWidth = Math.Max(0, width);
			mHeight = Math.Max(0, height);
			mFormat = format;
			mMipmap = mipmap;
			mPixels = new Color[mWidth * mHeight];
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap)
		{
		}

		public override int width
		{
			get { return mWidth; }
			set { throw new Exception("not implemented"); }
		}

		public override int height
		{
			get { return mHeight; }
			set { throw new Exception("not implemented"); }
		}

		public TextureFormat format { get { return mFormat; } }
		public int mipmapCount { get { return mMipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(mWidth, mHeight)), 2)) : 1; } }

		public static Texture2D whiteTexture
		{
			get
			{
				// A new 4x4 texture on each read, where Unity hands back one shared built-in
				// texture.
				Texture2D t = new Texture2D(4, 4);
				t.SetPixels(Filled(16, Color.white));
				return t;
			}
		}

		public static Texture2D blackTexture
		{
			get
			{
				Texture2D t = new Texture2D(4, 4);
				t.SetPixels(Filled(16, Color.black));
				return t;
			}
		}

		private static Color[] Filled(int n, Color c)
		{
			Color[] a = new Color[n];
			for (int i = 0; i < n; i++)
			{
				a[i] = c;
			}
			return a;
		}

		public Color GetPixel(int x, int y)
		{
			if (mWidth == 0 || mHeight == 0)
			{
				return Color.clear;
			}
			x = Mathf.Clamp(x, 0, mWidth - 1);
			y = Mathf.Clamp(y, 0, mHeight - 1);
			return mPixels[y * mWidth + x];
		}

		public Color GetPixelBilinear(float u, float v)
		{
			// Takes the single pixel below and left of the point, clamped at the edges; Unity
			// blends four neighbours and follows the wrap mode.
			return GetPixel((int)(u * mWidth), (int)(v * mHeight));
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= mWidth || y >= mHeight)
			{
				return;
			}
			mPixels[y * mWidth + x] = color;
			mImageBytes = null;
		}

		public Color[] GetPixels()
		{
			return (Color[])mPixels.Clone();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					block[j * blockWidth + i] = GetPixel(x + i, y + j);
				}
			}
			return block;
		}

		public Color32[] GetPixels32()
		{
			Color32[] a = new Color32[mPixels.Length];
			for (int i = 0; i < a.Length; i++)
			{
				a[i] = mPixels[i];
			}
			return a;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length < mPixels.Length)
			{
				throw new ArgumentException("Array size must be at least width*height");
			}
			Array.Copy(colors, mPixels, mPixels.Length);
			mImageBytes = null;
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
				}
			}
		}

		public void SetPixels32(Color32[] colors)
		{
			Color[] c = new Color[colors.Length];
			for (int i = 0; i < c.Length; i++)
			{
				c[i] = colors[i];
			}
			SetPixels(c);
		}

		/// <summary>
		/// Does nothing, since pixels live only in memory; Unity's Apply uploads them to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		public bool Resize(int width, int height)
		{
			mWidth = Math.Max(0, width);
			mHeight = Math.Max(0, height);
			mPixels = new Color[mWidth * mHeight];
			mImageBytes = null;
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			mFormat = format;
			mMipmap = hasMipMap;
			return Resize(width, height);
		}

		// Keeps the bytes; a PNG's size is read from its header, its pixels are not decoded
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return false;
			}
			mImageBytes = (byte[])data.Clone();
			int w;
			int h;
			if (ReadImageSize(data, out w, out h))
			{
				mWidth = w;
				mHeight = h;
			}
			else
			{
				mWidth = 8;
				mHeight = 8;
			}
			// Every pixel then reads as Color.clear, unlike Unity, which decodes the image into
			// its pixels.
			mPixels = new Color[mWidth * mHeight];
			return true;
		}

		private static bool ReadImageSize(byte[] d, out int w, out int h)
		{
			w = 0;
			h = 0;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF)
					{
						i++;
						continue;
					}
					byte marker = d[i + 1];
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		// The loaded bytes when nothing was drawn since, else the pixels written as a PNG
		public byte[] EncodeToPNG()
		{
			if (mImageBytes != null && mImageBytes.Length > 8 && mImageBytes[0] == 0x89)
			{
				return (byte[])mImageBytes.Clone();
			}
			return WritePng();
		}

		public byte[] EncodeToJPG()
		{
			if (mImageBytes != null && mImageBytes.Length > 2 && mImageBytes[0] == 0xFF)
			{
				return (byte[])mImageBytes.Clone();
			}
			// With no JPEG bytes loaded, PNG bytes come back, where Unity would encode a JPEG.
			return WritePng();
		}

		public byte[] EncodeToJPG(int quality)
		{
			// The quality argument is ignored, unlike Unity, which uses it to set JPEG
			// compression.
			return EncodeToJPG();
		}

		private byte[] WritePng()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = mHeight - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < mWidth; x++)
				{
					Color32 c = mPixels[y * mWidth + x];
					raw.WriteByte(c.r);
					raw.WriteByte(c.g);
					raw.WriteByte(c.b);
					raw.WriteByte(c.a);
				}
			}
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
			{
				raw.Position = 0;
				raw.CopyTo(z);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			PutInt(ihdr, 0, mWidth);
			PutInt(ihdr, 4, mHeight);
			ihdr[8] = 8;
			ihdr[9] = 6;
			WriteChunk(png, "IHDR", ihdr);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void PutInt(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			PutInt(head, 0, data.Length);
			for (int i = 0; i < 4; i++)
			{
				head[4 + i] = (byte)type[i];
			}
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc(0xFFFFFFFFu, head, 4, 4);
			crc = Crc(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			PutInt(tail, 0, (int)crc);
			s.Write(tail, 0, 4);
		}

		private static uint Crc(uint crc, byte[] data, int from, int count)
		{
			for (int i = from; i < from + count; i++)
			{
				crc ^= data[i];
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
				}
			}
			return crc;
		}
	}
}
