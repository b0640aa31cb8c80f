// Stand-in for UnityEngine: Physics (the plainest physics: bodies move by their velocity, overlaps send enter and exit messages)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Moves each rigidbody every fixed step, then tests each pair of colliders once and compares
	/// this step's overlapping pairs with the last step's, sending only Enter and Exit messages.
	/// Unlike Unity, no Stay messages are sent, overlapping bodies are never pushed apart, and a
	/// dynamic body only has its velocity mirrored when contact begins.
	/// </summary>
	public static class Physics
	{
		sealed class Contact
		{
			public Collider A;
			public Collider B;
			public bool Trigger;
			public Vector3 Normal;
			public Vector3 Point;
		}

		static readonly Dictionary<(int, int), Contact> sContacts = new Dictionary<(int, int), Contact>();

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		internal static void ResetContacts()
		{
			sContacts.Clear();
		}

		static List<Collider> ActiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in PlayerLoop.AllObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.mComponents)
				{
					Collider col = c as Collider;
					if ((object)col != null && col.enabled && !col.mDestroyed)
					{
						list.Add(col);
					}
				}
			}
			return list;
		}

		internal static void Step(float dt)
		{
			foreach (GameObject go in PlayerLoop.AllObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.mComponents.ToArray())
				{
					Rigidbody rb = c as Rigidbody;
					if ((object)rb != null && !rb.mDestroyed)
					{
						rb.Integrate(dt);
					}
				}
			}

			List<Collider> colliders = ActiveColliders();
			Dictionary<(int, int), Contact> now = new Dictionary<(int, int), Contact>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i];
					Collider b = colliders[j];
					if ((object)a.mGameObject == (object)b.mGameObject)
					{
						continue;
					}
					Rigidbody ra = a.attachedRigidbody;
					Rigidbody rb = b.attachedRigidbody;
					if (((object)ra == null && (object)rb == null) || ((object)ra != null && (object)ra == (object)rb))
					{
						continue;
					}
					if (((object)ra != null && !ra.detectCollisions) || ((object)rb != null && !rb.detectCollisions))
					{
						continue;
					}
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !Dynamic(ra) && !Dynamic(rb))
					{
						continue;
					}
					Vector3 normal;
					Vector3 point;
					if (!Overlap(a, b, out normal, out point))
					{
						continue;
					}
					(int, int) key = a.mInstanceId < b.mInstanceId ? (a.mInstanceId, b.mInstanceId) : (b.mInstanceId, a.mInstanceId);
					now[key] = new Contact { A = a, B = b, Trigger = trigger, Normal = normal, Point = point };
				}
			}

			List<Contact> entered = new List<Contact>();
			foreach (KeyValuePair<(int, int), Contact> pair in now)
			{
				if (!sContacts.ContainsKey(pair.Key))
				{
					entered.Add(pair.Value);
				}
			}
			List<Contact> exited = new List<Contact>();
			foreach (KeyValuePair<(int, int), Contact> pair in sContacts)
			{
				if (!now.ContainsKey(pair.Key) && Object.IsAlive(pair.Value.A) && Object.IsAlive(pair.Value.B))
				{
					exited.Add(pair.Value);
				}
			}
			sContacts.Clear();
			foreach (KeyValuePair<(int, int), Contact> pair in now)
			{
				sContacts[pair.Key] = pair.Value;
			}

			foreach (Contact c in entered)
			{
				if (c.Trigger)
				{
					Deliver(c.A, "OnTriggerEnter", c.B);
					Deliver(c.B, "OnTriggerEnter", c.A);
					continue;
				}
				Rigidbody ra = c.A.attachedRigidbody;
				Rigidbody rb = c.B.attachedRigidbody;
				Vector3 va = (object)ra == null ? Vector3.zero : ra.velocity;
				Vector3 vb = (object)rb == null ? Vector3.zero : rb.velocity;
				Collision forA = MakeCollision(c.A, c.B, rb, va - vb, c.Point, c.Normal);
				Collision forB = MakeCollision(c.B, c.A, ra, vb - va, c.Point, -c.Normal);
				Reflect(ra, c.Normal);
				Reflect(rb, -c.Normal);
				Deliver(c.A, "OnCollisionEnter", forA);
				Deliver(c.B, "OnCollisionEnter", forB);
			}
			foreach (Contact c in exited)
			{
				if (c.Trigger)
				{
					Deliver(c.A, "OnTriggerExit", c.B);
					Deliver(c.B, "OnTriggerExit", c.A);
					continue;
				}
				Rigidbody ra = c.A.attachedRigidbody;
				Rigidbody rb = c.B.attachedRigidbody;
				Vector3 va = (object)ra == null ? Vector3.zero : ra.velocity;
				Vector3 vb = (object)rb == null ? Vector3.zero : rb.velocity;
				Deliver(c.A, "OnCollisionExit", MakeCollision(c.A, c.B, rb, va - vb, c.Point, c.Normal));
				Deliver(c.B, "OnCollisionExit", MakeCollision(c.B, c.A, ra, vb - va, c.Point, -c.Normal));
			}
		}

		static bool Dynamic(Rigidbody rb)
		{
			return (object)rb != null && !rb.isKinematic;
		}

		// a moving body bounces off the face it hit (normal points from the other collider to this one)
		static void Reflect(Rigidbody rb, Vector3 normal)
		{
			if (!Dynamic(rb))
			{
				return;
			}
			if (Vector3.Dot(rb.velocity, normal) < 0f)
			{
				rb.velocity = Vector3.Reflect(rb.velocity, normal);
			}
		}

		static Collision MakeCollision(Collider self, Collider other, Rigidbody otherBody, Vector3 relative, Vector3 point, Vector3 normal)
		{
			Collision c = new Collision();
			c.collider = other;
			c.rigidbody = otherBody;
			c.relativeVelocity = relative;
			ContactPoint cp = new ContactPoint();
			cp.point = point;
			cp.normal = normal;
			cp.thisCollider = self;
			cp.otherCollider = other;
			c.contacts = new ContactPoint[] { cp };
			return c;
		}

		static void Deliver(Collider target, string message, object argument)
		{
			if (!Object.IsAlive(target))
			{
				return;
			}
			GameObject go = target.mGameObject;
			foreach (Component c in go.mComponents.ToArray())
			{
				if (c is MonoBehaviour && !c.mDestroyed)
				{
					Messages.CallWithArg(c, message, argument);
				}
			}
			Rigidbody rb = target.attachedRigidbody;
			if ((object)rb != null && (object)rb.mGameObject != (object)go)
			{
				foreach (Component c in rb.mGameObject.mComponents.ToArray())
				{
					if (c is MonoBehaviour && !c.mDestroyed)
					{
						Messages.CallWithArg(c, message, argument);
					}
				}
			}
		}

		// whether two colliders overlap; normal points from b towards a
		static bool Overlap(Collider a, Collider b, out Vector3 normal, out Vector3 point)
		{
			// Only sphere pairs keep their true shape; any other collider is tested as its
			// axis-aligned world bounds, unlike Unity, which tests the real box, capsule or mesh.
			SphereCollider sa = a as SphereCollider;
			SphereCollider sb = b as SphereCollider;
			if ((object)sa != null && (object)sb != null)
			{
				Vector3 d = sa.WorldCenter - sb.WorldCenter;
				float ra = sa.WorldRadius;
				float rb = sb.WorldRadius;
				float dist = d.magnitude;
				normal = dist > 1e-6f ? d / dist : Vector3.up;
				point = sb.WorldCenter + normal * rb;
				return dist < ra + rb;
			}
			if ((object)sa != null)
			{
				return SphereBox(sa, b.bounds, out normal, out point);
			}
			if ((object)sb != null)
			{
				bool hit = SphereBox(sb, a.bounds, out normal, out point);
				normal = -normal;
				return hit;
			}
			return BoxBox(a.bounds, b.bounds, out normal, out point);
		}

		static bool SphereBox(SphereCollider s, Bounds box, out Vector3 normal, out Vector3 point)
		{
			Vector3 c = s.WorldCenter;
			float r = s.WorldRadius;
			Vector3 min = box.min;
			Vector3 max = box.max;
			Vector3 closest = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
			Vector3 d = c - closest;
			float dist = d.magnitude;
			if (dist > 1e-6f)
			{
				normal = d / dist;
				point = closest;
				return dist < r;
			}
			return BoxBox(s.bounds, box, out normal, out point);
		}

		static bool BoxBox(Bounds a, Bounds b, out Vector3 normal, out Vector3 point)
		{
			normal = Vector3.up;
			point = Vector3.zero;
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			float best = float.MaxValue;
			for (int axis = 0; axis < 3; axis++)
			{
				float lo = Math.Max(amin[axis], bmin[axis]);
				float hi = Math.Min(amax[axis], bmax[axis]);
				if (hi < lo || (hi == lo && amax[axis] != amin[axis] && bmax[axis] != bmin[axis]))
				{
					return false;
				}
				float depth = hi - lo;
				if (depth < best && amax[axis] - amin[axis] > 0f && bmax[axis] - bmin[axis] > 0f)
				{
					best = depth;
					Vector3 n = Vector3.zero;
					n[axis] = a.center[axis] >= b.center[axis] ? 1f : -1f;
					normal = n;
				}
				point[axis] = (lo + hi) * 0.5f;
			}
			return true;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, float.PositiveInfinity);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
		}

		// the nearest collider box the ray meets within maxDistance (triggers included)
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude == 0f)
			{
				return false;
			}
			float bestT = float.MaxValue;
			// Unlike Unity, which does not report a collider the ray starts inside, a ray starting
			// inside a box hits it at distance 0 with a zero normal. Spheres are tested as their
			// bounding boxes, and no layer mask can be given.
			foreach (Collider c in ActiveColliders())
			{
				Bounds b = c.bounds;
				float tmin = 0f;
				float tmax = maxDistance;
				int hitAxis = -1;
				bool miss = false;
				for (int axis = 0; axis < 3 && !miss; axis++)
				{
					float o = origin[axis];
					float d = dir[axis];
					float lo = b.min[axis];
					float hi = b.max[axis];
					if (Math.Abs(d) < 1e-8f)
					{
						miss = o < lo || o > hi;
						continue;
					}
					float t1 = (lo - o) / d;
					float t2 = (hi - o) / d;
					if (t1 > t2)
					{
						float tmp = t1;
						t1 = t2;
						t2 = tmp;
					}
					if (t1 > tmin)
					{
						tmin = t1;
						hitAxis = axis;
					}
					tmax = Math.Min(tmax, t2);
					miss = tmin > tmax;
				}
				if (miss || tmin >= bestT)
				{
					continue;
				}
				bestT = tmin;
				Vector3 n = Vector3.zero;
				if (hitAxis >= 0)
				{
					n[hitAxis] = dir[hitAxis] > 0f ? -1f : 1f;
				}
				hitInfo.point = origin + dir * tmin;
				hitInfo.normal = n;
				hitInfo.distance = tmin;
				hitInfo.collider = c;
			}
			return bestT < float.MaxValue;
		}
	}
}
