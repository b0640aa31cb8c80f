// Stand-in for UnityEngine: CapsuleCollider (collides as its box)
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;

		public float radius { get; set; } = 0.5f;

		public float height { get; set; } = 2f;

		// 0: along X, 1: along Y, 2: along Z
		public int direction { get; set; } = 1;

		public override Bounds bounds
		{
			get
			{
				float d = radius * 2f;
				float h = height < d ? d : height;
				Vector3 size = direction == 0 ? new Vector3(h, d, d) : direction == 2 ? new Vector3(d, d, h) : new Vector3(d, h, d);
				return BoxBounds(transform, center, size);
			}
		}
	}
}
