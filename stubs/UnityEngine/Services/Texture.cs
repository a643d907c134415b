// Stand-in for UnityEngine.Texture, Texture2D, TextureFormat, RenderTexture, RenderTextureFormat and Sprite (Unity engine):
// textures are plain pixel arrays (row 0 at the bottom, as Unity's), PNG/JPG through StbImageSharp and StbImageWriteSharp.
// Nothing is rendered: reading the screen gives a blank, opaque black picture.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8, ARGB4444, RGB24, RGBA32, ARGB32, RGB565, R16, DXT1, DXT5, RGBA4444, BGRA32,
		RHalf, RGHalf, RGBAHalf, RFloat, RGFloat, RGBAFloat, YUY2,
		PVRTC_RGB2, PVRTC_RGBA2, PVRTC_RGB4, PVRTC_RGBA4, ETC_RGB4, ATC_RGB4, ATC_RGBA8,
		EAC_R, EAC_R_SIGNED, EAC_RG, EAC_RG_SIGNED, ETC2_RGB, ETC2_RGBA1, ETC2_RGBA8,
		ASTC_RGB_4x4, ASTC_RGB_5x5, ASTC_RGB_6x6, ASTC_RGB_8x8, ASTC_RGB_10x10, ASTC_RGB_12x12,
		ASTC_RGBA_4x4, ASTC_RGBA_5x5, ASTC_RGBA_6x6, ASTC_RGBA_8x8, ASTC_RGBA_10x10, ASTC_RGBA_12x12
	}

	public enum RenderTextureFormat { ARGB32, RGB565 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color[] _pixels;

		// The size may also come from a resource file: the pixels follow it.
		Color[] Pixels => _pixels != null && _pixels.Length == width * height ? _pixels : (_pixels = new Color[width * height]);

		public TextureFormat format { get; private set; }

		// For the resource loader: a blank 1x1 placeholder.
		internal Texture2D() : this(1, 1, TextureFormat.RGBA32, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		protected internal override Object CloneAsset()
		{
			var copy = (Texture2D)base.CloneAsset();
			copy._pixels = (Color[])Pixels.Clone();
			return copy;
		}

		public Color[] GetPixels() => (Color[])Pixels.Clone();

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != Pixels.Length)
				throw new ArgumentException("Array size must be width*height");
			Array.Copy(colors, _pixels, colors.Length);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
				Pixels[y * width + x] = color;
		}

		public Color32[] GetPixels32() => Array.ConvertAll(Pixels, c => (Color32)c);
		public void SetPixels32(Color32[] colors) => SetPixels(Array.ConvertAll(colors, c => (Color)c));

		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.black);
		}

		public void Apply() { }

		// New size, pixels undefined (cleared) until set.
		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			_pixels = null;
			return true;
		}

		// Rows top-down, as image files store them.
		byte[] ToBytes(int channels)
		{
			var data = new byte[width * height * channels];
			for (int y = 0, i = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color32 c = Pixels[(height - 1 - y) * width + x];
					data[i++] = c.r; data[i++] = c.g; data[i++] = c.b;
					if (channels == 4) data[i++] = c.a;
				}
			return data;
		}

		public byte[] EncodeToPNG()
		{
			using (var stream = new MemoryStream())
			{
				new ImageWriter().WritePng(ToBytes(4), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}

		public byte[] EncodeToJPG() => EncodeToJPG(75);

		public byte[] EncodeToJPG(int quality)
		{
			using (var stream = new MemoryStream())
			{
				new ImageWriter().WriteJpg(ToBytes(3), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
				return stream.ToArray();
			}
		}

		// Replaces the size and pixels with the PNG or JPG image; false when the data is not an image.
		public bool LoadImage(byte[] data)
		{
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			width = image.Width;
			height = image.Height;
			format = image.SourceComp == StbImageSharp.ColorComponents.RedGreenBlue ? TextureFormat.RGB24 : TextureFormat.RGBA32;
			_pixels = new Color[width * height];
			for (int y = 0, i = 0; y < height; y++)
				for (int x = 0; x < width; x++, i += 4)
					_pixels[(height - 1 - y) * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		RenderTexture(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height);
		public static void ReleaseTemporary(RenderTexture temp) { }

		public bool Create() => true;
		public void Release() { }
		public void DiscardContents() { }
	}

	public class Sprite : Object
	{
		internal Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
	}
}
