// Stand-in for UnityEngine: GameObject
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mIsAsset;
		internal bool mDontDestroy;
		internal Transform mTransform;
		string mTag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			mIsAsset = PlayerLoop.BuildingPrefab;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			PlayerLoop.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		public Transform transform
		{
			get { return mTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return mTag; }
			// Any tag string is accepted here, and null or empty becomes Untagged; Unity throws
			// for a tag not defined in the Tag Manager.
			set { mTag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public int layer { get; set; }

		public bool isStatic { get; set; }

		public bool activeSelf
		{
			get { return mActiveSelf; }
		}

		// active along the parent chain, also for prefab assets (used by searches)
		internal bool ActiveChain
		{
			get
			{
				for (Transform t = mTransform; (object)t != null; t = t.mParent)
				{
					if (!t.mGameObject.mActiveSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		public bool activeInHierarchy
		{
			get { return !mIsAsset && !mDestroyed && ActiveChain; }
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			mActiveSelf = value;
			bool now = activeInHierarchy;
			if (was != now)
			{
				PropagateActivation(now);
			}
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in mTransform.AllInTree())
			{
				t.mGameObject.SetActive(state);
			}
		}

		internal void PropagateActivation(bool nowActive)
		{
			foreach (Component c in mComponents.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.mDestroyed)
				{
					continue;
				}
				if (nowActive)
				{
					mb.EngineActivate();
				}
				else
				{
					mb.EngineDeactivate(true);
				}
			}
			foreach (Transform child in mTransform.mChildren.ToArray())
			{
				if (child.mGameObject.mActiveSelf && !child.mGameObject.mDestroyed)
				{
					child.mGameObject.PropagateActivation(nowActive);
				}
			}
		}

		/// <summary>
		/// This only compares strings; Unity logs an error when the tag is not defined.
		/// </summary>
		public bool CompareTag(string tag)
		{
			return mTag == tag;
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type t = Messages.FindComponentType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: no component class named " + className);
				return null;
			}
			return AddComponent(t);
		}

		/// <summary>
		/// No DisallowMultipleComponent check is made here, so a second component of such a type is
		/// still added; Unity refuses it.
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return mTransform;
			}
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				throw new ArgumentException("AddComponent: " + componentType + " is not a component class");
			}
			foreach (Type required in Messages.RequiredComponents(componentType))
			{
				if (GetComponent(required) == null && !required.IsAbstract)
				{
					AddComponent(required);
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.mGameObject = this;
			mComponents.Add(c);
			PlayerLoop.OnComponentAdded(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in mComponents)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in mComponents)
			{
				for (Type t = c.GetType(); t != null; t = t.BaseType)
				{
					if (t.Name == type || t.FullName == type)
					{
						return c;
					}
				}
			}
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in mComponents)
			{
				if (type.IsInstanceOfType(c))
				{
					list.Add(c);
				}
			}
			return list.ToArray();
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in mComponents)
			{
				if (c is T)
				{
					list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (Transform t in mTransform.AllInTree())
			{
				if (!includeInactive && !t.mGameObject.ActiveChain)
				{
					continue;
				}
				Component c = t.mGameObject.GetComponent(type);
				if ((object)c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			foreach (Transform t in mTransform.AllInTree())
			{
				if (!includeInactive && !t.mGameObject.ActiveChain)
				{
					continue;
				}
				list.AddRange(t.mGameObject.GetComponents(type));
			}
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			Component[] found = GetComponentsInChildren(typeof(T), includeInactive);
			T[] result = new T[found.Length];
			for (int i = 0; i < found.Length; i++)
			{
				result[i] = (T)(object)found[i];
			}
			return result;
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = mTransform; (object)t != null; t = t.mParent)
			{
				if (!t.mGameObject.ActiveChain)
				{
					continue;
				}
				Component c = t.mGameObject.GetComponent(type);
				if ((object)c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			for (Transform t = mTransform; (object)t != null; t = t.mParent)
			{
				if (includeInactive || t.mGameObject.ActiveChain)
				{
					list.AddRange(t.mGameObject.GetComponents(type));
				}
			}
			return list.ToArray();
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			Component[] found = GetComponentsInParent(typeof(T), includeInactive);
			T[] result = new T[found.Length];
			for (int i = 0; i < found.Length; i++)
			{
				result[i] = (T)(object)found[i];
			}
			return result;
		}

		public void SendMessage(string methodName)
		{
			Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Messages.Send(this, methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.Send(this, methodName, value, true, options);
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, true, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, false, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			BroadcastMessage(methodName, parameter, true, options);
		}

		void BroadcastMessage(string methodName, object parameter, bool hasArg, SendMessageOptions options)
		{
			bool received = false;
			foreach (Transform t in mTransform.AllInTree())
			{
				if (t.mGameObject.activeInHierarchy)
				{
					received |= Messages.Send(t.mGameObject, methodName, parameter, hasArg, SendMessageOptions.DontRequireReceiver);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName)
		{
			SendMessageUpwards(methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			SendMessageUpwards(methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, null, false, options);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, value, true, options);
		}

		void SendMessageUpwards(string methodName, object value, bool hasArg, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = mTransform; (object)t != null; t = t.mParent)
			{
				received |= Messages.Send(t.mGameObject, methodName, value, hasArg, SendMessageOptions.DontRequireReceiver);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in PlayerLoop.AllObjects())
				{
					if (go.name == name && go.activeInHierarchy)
					{
						return go;
					}
				}
				return null;
			}
			bool fromRoot = name.StartsWith("/");
			string path = name.Trim('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? "" : path.Substring(slash + 1);
			foreach (GameObject go in PlayerLoop.AllObjects())
			{
				if (go.name != first || (fromRoot && (object)go.mTransform.mParent != null))
				{
					continue;
				}
				Transform found = rest.Length == 0 ? go.mTransform : go.mTransform.Find(rest);
				if ((object)found != null && found.mGameObject.activeInHierarchy)
				{
					return found.mGameObject;
				}
			}
			return null;
		}

		/// <summary>
		/// An undefined tag simply finds nothing here; Unity throws for a tag not defined in the
		/// Tag Manager.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in PlayerLoop.AllObjects())
			{
				if (go.mTag == tag && go.activeInHierarchy)
				{
					list.Add(go);
				}
			}
			return list.ToArray();
		}

		public static GameObject FindWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}
	}
}
