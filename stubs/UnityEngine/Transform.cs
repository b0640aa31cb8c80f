// Stand-in for UnityEngine: Transform
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();
		Vector3 mLocalPosition = Vector3.zero;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalScale = Vector3.one;

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return mParent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == (object)mParent)
			{
				return;
			}
			for (Transform t = p; (object)t != null; t = t.mParent)
			{
				if ((object)t == this)
				{
					Debug.LogError("SetParent: a transform cannot be its own ancestor");
					return;
				}
			}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = mGameObject.activeInHierarchy;
			if ((object)mParent != null)
			{
				mParent.mChildren.Remove(this);
			}
			mParent = p;
			if ((object)p != null)
			{
				p.mChildren.Add(this);
			}
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
				mLocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
			}
			bool nowActive = mGameObject.activeInHierarchy;
			if (wasActive != nowActive && mGameObject.mActiveSelf)
			{
				mGameObject.PropagateActivation(nowActive);
			}
		}

		public int childCount
		{
			get { return mChildren.Count; }
		}

		public Transform GetChild(int index)
		{
			return mChildren[index];
		}

		public int GetSiblingIndex()
		{
			// A transform with no parent reports 0 here, whereas Unity gives its index among the
			// scene's root objects.
			return (object)mParent == null ? 0 : mParent.mChildren.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			// On a root transform this stub does nothing, whereas Unity reorders the scene's root
			// objects.
			if ((object)mParent == null)
			{
				return;
			}
			List<Transform> list = mParent.mChildren;
			list.Remove(this);
			list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.mParent != null)
				{
					t = t.mParent;
				}
				return t;
			}
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; (object)t != null; t = t.mParent)
			{
				if ((object)t == (object)parent)
				{
					return true;
				}
			}
			return false;
		}

		public void DetachChildren()
		{
			foreach (Transform child in mChildren.ToArray())
			{
				child.SetParent(null, true);
			}
		}

		public Transform Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.mChildren)
				{
					if (child.mGameObject.name == part && !child.mDestroyed)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return mChildren.ToArray().GetEnumerator();
		}

		// this transform and every descendant, depth first
		internal List<Transform> AllInTree()
		{
			List<Transform> list = new List<Transform>();
			Collect(list);
			return list;
		}

		void Collect(List<Transform> list)
		{
			list.Add(this);
			foreach (Transform child in mChildren)
			{
				child.Collect(list);
			}
		}

		public Vector3 localPosition
		{
			get { return mLocalPosition; }
			set { mLocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return mLocalRotation; }
			set { mLocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return mLocalScale; }
			set { mLocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return mLocalRotation.eulerAngles; }
			set { mLocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return (object)mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = (object)mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = (object)mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return (object)mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			// Points go through position, rotation and lossyScale separately, so a rotated parent
			// with non-uniform scale produces no shear here, unlike Unity, which applies the full
			// local-to-world matrix.
			return position + rotation * Vector3.Scale(lossyScale, point);
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (point - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}

		public Vector3 InverseTransformPoint(float x, float y, float z)
		{
			return InverseTransformPoint(new Vector3(x, y, z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z));
		}

		public void Rotate(Vector3 eulerAngles)
		{
			mLocalRotation = mLocalRotation * Quaternion.Euler(eulerAngles);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle));
		}

		public void Rotate(Vector3 axis, float angle)
		{
			mLocalRotation = mLocalRotation * Quaternion.AngleAxis(angle, axis);
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f)
			{
				rotation = Quaternion.LookRotation(dir, worldUp);
			}
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}
	}
}
