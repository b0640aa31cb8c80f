// Stand-in for UnityEngine: SphereCollider
using System;

namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;

		public float radius { get; set; } = 0.5f;

		internal Vector3 WorldCenter
		{
			get { return transform.TransformPoint(center); }
		}

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		public override Bounds bounds
		{
			get
			{
				float r = WorldRadius;
				return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f);
			}
		}
	}
}
