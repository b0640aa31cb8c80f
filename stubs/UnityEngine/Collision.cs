// Stand-in for UnityEngine: Collision
namespace UnityEngine
{
	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];

		/// <summary>
		/// gameObject and transform come from the collider, whereas Unity prefers the rigidbody's
		/// object when there is one.
		/// </summary>
		public GameObject gameObject
		{
			get { return (object)collider == null ? null : collider.gameObject; }
		}

		public Transform transform
		{
			get { return (object)collider == null ? null : collider.transform; }
		}
	}
}
