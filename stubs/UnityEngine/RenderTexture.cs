// Stand-in for UnityEngine: RenderTexture
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		private bool mCreated;

		public RenderTexture(int width, int height, int depth)
		{
			mWidth = width;
			mHeight = height;
			this.depth = depth;
		}

		public int depth { get; set; }
		public static RenderTexture active { get; set; }

		/// <summary>
		/// Only sets a flag; no GPU memory is allocated.
		/// </summary>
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
	}
}
