// Stand-in for UnityEngine: Ray and RaycastHit
namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 mOrigin;
		private Vector3 mDirection;

		public Ray(Vector3 origin, Vector3 direction)
		{
			mOrigin = origin;
			mDirection = direction.normalized;
		}

		public Vector3 origin { get { return mOrigin; } set { mOrigin = value; } }
		public Vector3 direction { get { return mDirection; } set { mDirection = value.normalized; } }

		public Vector3 GetPoint(float distance)
		{
			return mOrigin + mDirection * distance;
		}

		public override string ToString()
		{
			return "Origin: " + mOrigin + ", Dir: " + mDirection;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		/// <summary>
		/// Looks only on the collider's own object; Unity's attached Rigidbody may sit on a parent.
		/// </summary>
		public Rigidbody rigidbody { get { return collider != null ? collider.GetComponent<Rigidbody>() : null; } }
	}
}
