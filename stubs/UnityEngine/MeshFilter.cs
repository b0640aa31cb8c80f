// Stand-in for UnityEngine: MeshFilter
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		private Mesh mMesh;
		private bool mOwnsMesh;

		public Mesh sharedMesh
		{
			get { return mMesh; }
			set
			{
				mMesh = value;
				mOwnsMesh = false;
			}
		}

		// The filter's own copy of the shared mesh, made on first use
		public Mesh mesh
		{
			get
			{
				if (mMesh == null)
				{
					mMesh = new Mesh();
					mOwnsMesh = true;
				}
				else if (!mOwnsMesh)
				{
					// Copies only these parts; Unity's copy also keeps tangents, extra UV sets and
					// submeshes.
					Mesh copy = new Mesh();
					copy.name = mMesh.name + " Instance";
					copy.vertices = mMesh.vertices;
					copy.normals = mMesh.normals;
					copy.uv = mMesh.uv;
					copy.colors = mMesh.colors;
					copy.triangles = mMesh.triangles;
					copy.bounds = mMesh.bounds;
					mMesh = copy;
					mOwnsMesh = true;
				}
				return mMesh;
			}
			set
			{
				mMesh = value;
				mOwnsMesh = true;
			}
		}
	}
}
