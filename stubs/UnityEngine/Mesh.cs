// Stand-in for UnityEngine: Mesh (geometry kept, bounds and normals computed)
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] mVertices = new Vector3[0];
		private Vector3[] mNormals = new Vector3[0];
		private Vector2[] mUv = new Vector2[0];
		private Color[] mColors = new Color[0];
		private int[] mTriangles = new int[0];
		private Bounds mBounds;

		/// <summary>
		/// Setting vertices leaves bounds unchanged here; Unity recalculates bounds when vertices
		/// are assigned.
		/// </summary>
		public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])mNormals.Clone(); } set { mNormals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])mUv.Clone(); } set { mUv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])mColors.Clone(); } set { mColors = value == null ? new Color[0] : (Color[])value.Clone(); } }
		/// <summary>
		/// Indices past the vertex count are accepted here; Unity reports an error for them.
		/// </summary>
		public int[] triangles { get { return (int[])mTriangles.Clone(); } set { mTriangles = value == null ? new int[0] : (int[])value.Clone(); } }
		public int vertexCount { get { return mVertices.Length; } }
		public Bounds bounds { get { return mBounds; } set { mBounds = value; } }

		public void Clear()
		{
			mVertices = new Vector3[0];
			mNormals = new Vector3[0];
			mUv = new Vector2[0];
			mColors = new Color[0];
			mTriangles = new int[0];
			mBounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (mVertices.Length == 0)
			{
				mBounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(mVertices[0], Vector3.zero);
			for (int i = 1; i < mVertices.Length; i++)
			{
				b.Encapsulate(mVertices[i]);
			}
			mBounds = b;
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[mVertices.Length];
			for (int i = 0; i + 2 < mTriangles.Length; i += 3)
			{
				int a = mTriangles[i];
				int b = mTriangles[i + 1];
				int c = mTriangles[i + 2];
				if (a >= n.Length || b >= n.Length || c >= n.Length)
				{
					continue;
				}
				Vector3 face = Vector3.Cross(mVertices[b] - mVertices[a], mVertices[c] - mVertices[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++)
			{
				n[i] = n[i].normalized;
			}
			mNormals = n;
		}
	}
}
