// Stand-in for UnityEngine: Collider
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.mParent)
				{
					Rigidbody rb = t.mGameObject.GetComponent<Rigidbody>();
					if ((object)rb != null)
					{
						return rb;
					}
				}
				return null;
			}
		}

		// the world box around the collider
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		/// <summary>
		/// Used whether or not the collider is enabled; Unity gives an empty box for a disabled
		/// collider or an inactive object.
		/// </summary>
		internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 h = size * 0.5f;
			Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
				b.Encapsulate(t.TransformPoint(center + corner));
			}
			return b;
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			Vector3 min = b.min;
			Vector3 max = b.max;
			return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
		}
	}
}
