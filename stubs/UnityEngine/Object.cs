// Stand-in for UnityEngine: Object
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int sNextId;

		internal int mInstanceId;
		internal bool mDestroyed;
		string mName = "";

		public Object()
		{
			mInstanceId = ++sNextId;
		}

		public virtual string name
		{
			get { return mName; }
			set { mName = value ?? ""; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return mInstanceId;
		}

		internal static bool IsAlive(Object o)
		{
			return (object)o != null && !o.mDestroyed;
		}

		public static implicit operator bool(Object o)
		{
			return IsAlive(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aliveA = IsAlive(a);
			bool aliveB = IsAlive(b);
			if (!aliveA || !aliveB)
			{
				if ((object)b == null)
				{
					return !aliveA;
				}
				if ((object)a == null)
				{
					return !aliveB;
				}
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return !IsAlive(this);
			}
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return mInstanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		internal Object CloneShallow()
		{
			Object copy = (Object)MemberwiseClone();
			copy.mInstanceId = ++sNextId;
			copy.mDestroyed = false;
			return copy;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity, false);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, null, false, position, rotation, true);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Clone(original, parent, true, position, rotation, true);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity, false);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Clone(original, parent, instantiateInWorldSpace, Vector3.zero, Quaternion.identity, false);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)original, parent, worldPositionStays);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj))
			{
				return;
			}
			PlayerLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			PlayerLoop.DestroyNow(obj);
		}

		/// <summary>
		/// allowDestroyingAssets is ignored here; Unity refuses to destroy an asset unless it is
		/// true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			PlayerLoop.DestroyNow(obj);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj);
		}

		/// <summary>
		/// The root of the object's tree is marked here; Unity applies DontDestroyOnLoad only to
		/// root GameObjects and warns for others.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if ((object)go != null)
			{
				go.transform.root.gameObject.mDontDestroy = true;
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in PlayerLoop.AllObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
					continue;
				}
				foreach (Component c in go.mComponents)
				{
					if (type.IsInstanceOfType(c) && !c.mDestroyed)
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++)
			{
				result[i] = (T)all[i];
			}
			return result;
		}
	}
}
