// Stand-in for UnityEngine: Renderer (holds its materials; draws nothing)
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] mMaterials;
		private bool mOwnsMaterial;
		private bool mEnabled = true;

		// A renderer in a scene always carries a material: a plain one until one is set
		public Renderer()
		{
			// Starts with one shared Diffuse material, while a MeshRenderer added in Unity starts
			// with none.
			mMaterials = new Material[] { new Material(Shader.Find("Diffuse")) };
		}

		public bool enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; }
		}

		public bool isVisible
		{
			// No camera is consulted, unlike Unity, where visible means seen by some camera.
			get { return mEnabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public int lightmapIndex { get; set; } = -1;

		public Material sharedMaterial
		{
			get { return mMaterials.Length > 0 ? mMaterials[0] : null; }
			set
			{
				Material[] list = mMaterials.Length == 0 ? new Material[1] : (Material[])mMaterials.Clone();
				list[0] = value;
				mMaterials = list;
				mOwnsMaterial = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])mMaterials.Clone(); }
			set
			{
				mMaterials = value == null ? new Material[0] : (Material[])value.Clone();
				mOwnsMaterial = false;
			}
		}

		// The renderer's own copy of its first material, made on first use
		public Material material
		{
			get
			{
				if (mMaterials.Length == 0 || mMaterials[0] == null)
				{
					return null;
				}
				if (!mOwnsMaterial)
				{
					Material[] list = (Material[])mMaterials.Clone();
					list[0] = new Material(mMaterials[0]);
					list[0].name = mMaterials[0].name + " (Instance)";
					mMaterials = list;
					mOwnsMaterial = true;
				}
				return mMaterials[0];
			}
			set
			{
				sharedMaterial = value;
			}
		}

		public Material[] materials
		{
			get
			{
				Material[] list = (Material[])mMaterials.Clone();
				for (int i = 0; i < list.Length; i++)
				{
					if (list[i] != null && (i > 0 || !mOwnsMaterial))
					{
						list[i] = new Material(mMaterials[i]);
						list[i].name = mMaterials[i].name + " (Instance)";
					}
				}
				mMaterials = list;
				mOwnsMaterial = true;
				return (Material[])mMaterials.Clone();
			}
			set
			{
				sharedMaterials = value;
			}
		}

		// The mesh's bounds placed at the object, or a point at its position
		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				Mesh mesh = mf != null ? mf.sharedMesh : null;
				if (mesh == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				Bounds local = mesh.bounds;
				// Only the mesh box's min and max corners are transformed, whereas Unity's bounds
				// enclose every transformed corner.
				Bounds world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
				world.Encapsulate(transform.TransformPoint(local.max));
				return world;
			}
		}
	}
}
