// Stand-in for UnityEngine: Texture
namespace UnityEngine
{
	public class Texture : Object
	{
		protected int mWidth;
		protected int mHeight;

		/// <summary>
		/// Setting the size here only stores it, unlike Unity's base Texture, whose setters throw.
		/// </summary>
		public virtual int width
		{
			get { return mWidth; }
			set { mWidth = value; }
		}

		public virtual int height
		{
			get { return mHeight; }
			set { mHeight = value; }
		}

		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }

		public Vector2 texelSize
		{
			get { return new Vector2(mWidth == 0 ? 0f : 1f / mWidth, mHeight == 0 ? 0f : 1f / mHeight); }
		}
	}
}
