// Stand-in for the engine's textures (Texture, Texture2D, RenderTexture, Sprite): they keep their sizes, settings and pixels.
namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		RGB565 = 4,
		ARGB4444 = 5,
		ARGB1555 = 6,
		Default = 7
	}

	public enum RenderTextureReadWrite
	{
		Default = 0,
		Linear = 1,
		sRGB = 2
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
	}

	public class Texture2D : Texture
	{
		readonly int mWidth;
		readonly int mHeight;
		Color[] mPixels;
		Texture2D mPixelsOwner;

		public Texture2D(int width, int height)
		{
			mWidth = width;
			mHeight = height;
			format = TextureFormat.RGBA32;
			mPixels = new Color[width * height];
			mPixelsOwner = this;
		}

		public override int width { get { return mWidth; } set { } }
		public override int height { get { return mHeight; } set { } }
		public TextureFormat format { get; private set; }

		/// <summary>Coordinates outside the texture wrap or clamp as its wrapMode says.</summary>
		public Color GetPixel(int x, int y)
		{
			if (mPixels.Length == 0)
			{
				return default(Color);
			}
			return mPixels[Index(y, mHeight) * mWidth + Index(x, mWidth)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= mWidth || y >= mHeight)
			{
				return;
			}
			// A texture copied by Instantiate shares the array until it is written.
			if (!ReferenceEquals(mPixelsOwner, this))
			{
				mPixels = (Color[])mPixels.Clone();
				mPixelsOwner = this;
			}
			mPixels[y * mWidth + x] = color;
		}

		/// <summary>
		/// Does nothing here; in Unity, Apply uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		int Index(int i, int size)
		{
			if (wrapMode == TextureWrapMode.Clamp)
			{
				return i < 0 ? 0 : (i >= size ? size - 1 : i);
			}
			i %= size;
			return i < 0 ? i + size : i;
		}
	}

	public class RenderTexture : Texture
	{
		bool mCreated;

		/// <summary>
		/// readWrite is ignored here; in Unity it picks linear or sRGB conversion.
		/// </summary>
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		public static RenderTexture active { get; set; }

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
		public bool generateMips { get; set; } = true;
		public bool useMipMap { get; set; }
		public bool isPowerOfTwo { get; set; }

		/// <summary>
		/// Always a new texture, and ReleaseTemporary does nothing; Unity reuses textures from a
		/// pool.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1)
		{
			RenderTexture texture = new RenderTexture(width, height, depthBuffer, format, readWrite);
			texture.antiAliasing = antiAliasing;
			return texture;
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
		}

		public bool Create()
		{
			mCreated = true;
			return true;
		}

		public bool IsCreated()
		{
			return mCreated;
		}

		public void Release()
		{
			mCreated = false;
		}

		public void DiscardContents()
		{
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		/// <summary>
		/// pivot and pixelsPerUnit are ignored here; Unity keeps them on the sprite.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Sprite sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			return sprite;
		}
	}
}
