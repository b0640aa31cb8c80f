// Stand-in for UnityEngine: the engine's player loop (scene building by name, frames, life cycle, prefabs)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// Runs one Unity-style frame for each Frame call, with all state in shared statics. Each frame
	/// waits briefly for web requests, destroys what is due, builds a requested scene and calls
	/// Start. It then runs fixed steps with physics, Update, coroutines, invokes, LateUpdate,
	/// end-of-frame coroutines and due destruction, and finally advances the clock. Scenes and
	/// prefabs come from registered builder delegates, not from loaded assets.
	/// </summary>
	public static class PlayerLoop
	{
		sealed class Invocation
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Due;
			public float Repeat;
		}

		sealed class PendingDestroy
		{
			public Object Target;
			public float Due;
		}

		static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> sPrefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, GameObject> sPrefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<Invocation> sInvokes = new List<Invocation>();
		static readonly List<PendingDestroy> sDestroyQueue = new List<PendingDestroy>();
		static readonly List<Component> sFillPath = new List<Component>();
		static readonly List<WWW> sRequests = new List<WWW>();
		static string sPendingScene;
		static int sDeferDepth;

		// a test may turn off the filling of a script's empty references with made-up parts
		public static bool FillSerializedFields = true;

		public static bool QuitRequested { get; internal set; }

		public static string LoadedLevelName { get; private set; } = "";

		public static string PendingLevel
		{
			get { return sPendingScene; }
		}

		internal static bool BuildingPrefab { get; private set; }

		internal static bool Deferring
		{
			get { return sDeferDepth > 0; }
		}

		public static void RegisterScene(string name, Action builder)
		{
			sScenes[name] = builder;
		}

		public static bool HasScene(string name)
		{
			return sScenes.ContainsKey(name);
		}

		public static void RegisterPrefab(string path, Func<GameObject> builder)
		{
			string key = NormalizePath(path);
			sPrefabBuilders[key] = builder;
			sPrefabs.Remove(key);
		}

		static string NormalizePath(string path)
		{
			return (path ?? "").Replace('\\', '/').Trim('/');
		}

		// the prefab registered under a path, built once as an asset (not part of any scene)
		internal static GameObject LoadPrefab(string path)
		{
			string key = NormalizePath(path);
			GameObject prefab;
			if (sPrefabs.TryGetValue(key, out prefab) && Object.IsAlive(prefab))
			{
				return prefab;
			}
			Func<GameObject> builder;
			if (!sPrefabBuilders.TryGetValue(key, out builder))
			{
				return null;
			}
			bool was = BuildingPrefab;
			BuildingPrefab = true;
			try
			{
				prefab = builder();
			}
			finally
			{
				BuildingPrefab = was;
			}
			if ((object)prefab != null)
			{
				foreach (Transform t in prefab.transform.AllInTree())
				{
					if (!t.mGameObject.mIsAsset)
					{
						t.mGameObject.mIsAsset = true;
						sObjects.Remove(t.mGameObject);
					}
				}
				sPrefabs[key] = prefab;
			}
			return prefab;
		}

		// a blank object in place of art that can't be had, made once a name
		internal static GameObject BlankPrefab(string name)
		{
			string key = NormalizePath("blank/" + name);
			if (!sPrefabBuilders.ContainsKey(key))
			{
				sPrefabBuilders[key] = () => new GameObject(System.IO.Path.GetFileNameWithoutExtension(name));
			}
			return LoadPrefab(key);
		}

		public static void LoadLevel(string name)
		{
			sPendingScene = name;
		}

		public static GameObject[] Roots
		{
			get { return sObjects.Where(go => !go.mDestroyed && (object)go.mTransform.mParent == null).ToArray(); }
		}

		internal static List<GameObject> AllObjects()
		{
			return sObjects.Where(go => !go.mDestroyed).ToList();
		}

		internal static void Register(GameObject go)
		{
			if (!go.mIsAsset)
			{
				sObjects.Add(go);
			}
		}

		internal static void Unregister(GameObject go)
		{
			sObjects.Remove(go);
		}

		internal static void TrackRequest(WWW www)
		{
			lock (sRequests)
			{
				sRequests.Add(www);
			}
		}

		// builds a scene's objects as a scene load does: every script wakes up once all the builder made exists
		static void BuildScene(string name)
		{
			foreach (GameObject root in Roots)
			{
				if (!root.mDontDestroy)
				{
					DestroyNow(root);
				}
			}
			sDestroyQueue.RemoveAll(p => p.Target.mDestroyed);
			LoadedLevelName = name;
			Action builder;
			if (!sScenes.TryGetValue(name, out builder))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			sDeferDepth++;
			try
			{
				builder();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				sDeferDepth--;
			}
			if (sDeferDepth == 0)
			{
				WakeAll();
			}
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.mGameObject.activeInHierarchy)
				{
					Messages.CallLifecycle(mb, "OnLevelWasLoaded");
				}
			}
		}

		static void WakeAll()
		{
			foreach (GameObject go in AllObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.mComponents.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && (!mb.mAwoken || (mb.enabled && !mb.mEnableState)))
					{
						mb.EngineActivate();
					}
				}
			}
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in sObjects.ToArray())
			{
				if (go.mDestroyed)
				{
					continue;
				}
				foreach (Component c in go.mComponents)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.mDestroyed)
					{
						list.Add(mb);
					}
				}
			}
			return list;
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.mDestroyed && mb.mAwoken && mb.mEnableState && mb.mGameObject.activeInHierarchy;
		}

		internal static void OnComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			// only what a scene or prefab holds is filled: a script the game adds at run time starts empty, as in Unity
			if (FillSerializedFields && (Deferring || BuildingPrefab) && c.GetType().Assembly != typeof(PlayerLoop).Assembly && sFillPath.Count < 3)
			{
				sFillPath.Add(c);
				try
				{
					FillFields(c);
				}
				finally
				{
					sFillPath.RemoveAt(sFillPath.Count - 1);
				}
			}
			if ((object)mb != null && c.mGameObject.activeInHierarchy)
			{
				mb.EngineActivate();
			}
		}

		// what a scene or prefab would hold: each empty reference to a GameObject or component gets a child carrying it
		static void FillFields(Component owner)
		{
			FillFields(owner, owner, 0);
		}

		// target is the component or a serialized plain class inside it; its parts become children of the owner
		static void FillFields(object target, Component owner, int depth)
		{
			Assembly engine = typeof(PlayerLoop).Assembly;
			for (Type t = target.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					if (!f.IsPublic && !HasAttribute(f, "SerializeField"))
					{
						continue;
					}
					Type ft = f.FieldType;
					if ((ft.IsArray && ft.GetArrayRank() == 1) || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
					{
						// a serialized array or list is there, empty
						if (f.GetValue(target) == null)
						{
							f.SetValue(target, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
						}
						continue;
					}
					if (HasAttribute(f, "HideInInspector"))
					{
						continue;
					}
					if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft.IsSerializable && ft != typeof(string) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						// a serialized plain class is always there, as the inspector made it, with its parts
						if (f.GetValue(target) == null)
						{
							f.SetValue(target, Activator.CreateInstance(ft));
						}
						if (depth < 2)
						{
							FillFields(f.GetValue(target), owner, depth + 1);
						}
						continue;
					}
					if (ft != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract || ft == typeof(Component)))
					{
						continue;
					}
					Object current = f.GetValue(target) as Object;
					if (Object.IsAlive(current))
					{
						continue;
					}
					f.SetValue(target, MakePart(owner, f.Name, ft));
				}
			}
		}

		static Object MakePart(Component owner, string fieldName, Type type)
		{
			if (type != typeof(GameObject) && type != typeof(Transform))
			{
				foreach (Component onPath in sFillPath)
				{
					if (type.IsInstanceOfType(onPath) && !onPath.mDestroyed)
					{
						return onPath;
					}
				}
				// a game script's reference to the controller above it: the scene points it there
				if (type.Assembly != typeof(PlayerLoop).Assembly)
				{
					for (Transform t = owner.transform.parent; (object)t != null; t = t.parent)
					{
						Component above = t.GetComponent(type);
						if ((object)above != null)
						{
							return above;
						}
					}
				}
			}
			// Unity never searches the scene to fill a field. Here a type with a static instance
			// member, or one derived from a MonoBehaviourSingleton generic, points at whatever
			// FindObjectOfType returns, which may be null.
			if (IsSingleton(type))
			{
				// a scene holds one manager of a kind: the reference points at it, or stays empty
				return Object.FindObjectOfType(type);
			}
			GameObject child = new GameObject(fieldName);
			child.mIsAsset = owner.mGameObject.mIsAsset;
			if (child.mIsAsset)
			{
				sObjects.Remove(child);
			}
			child.transform.SetParent(owner.transform, false);
			if (type == typeof(GameObject))
			{
				return child;
			}
			if (type == typeof(Transform))
			{
				return child.transform;
			}
			return child.AddComponent(type);
		}

		static bool IsSingleton(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				if (t.IsGenericType && t.Name.StartsWith("MonoBehaviourSingleton"))
				{
					return true;
				}
				foreach (MemberInfo m in t.GetMember("instance", MemberTypes.Field | MemberTypes.Property, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly))
				{
					Type mt = m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType;
					if (mt.IsAssignableFrom(type))
					{
						return true;
					}
				}
			}
			return false;
		}

		static bool HasAttribute(FieldInfo f, string name)
		{
			foreach (object a in f.GetCustomAttributes(true))
			{
				string n = a.GetType().Name;
				if (n == name || n == name + "Attribute")
				{
					return true;
				}
			}
			return false;
		}

		internal static void AddCoroutine(Coroutine c)
		{
			sCoroutines.Add(c);
		}

		internal static void RemoveCoroutine(Coroutine c)
		{
			sCoroutines.Remove(c);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (ReferenceEquals(c.mOwner, owner) && match(c))
				{
					c.mDone = true;
					sCoroutines.Remove(c);
				}
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			sInvokes.Add(new Invocation { Owner = owner, Method = method, Due = Time.time + Math.Max(0f, time), Repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			sInvokes.RemoveAll(i => ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return sInvokes.Any(i => ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method));
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			sDestroyQueue.Add(new PendingDestroy { Target = obj, Due = Time.time + Math.Max(0f, t) });
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj))
			{
				return;
			}
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				List<Transform> tree = go.transform.AllInTree();
				foreach (Transform t in tree)
				{
					foreach (Component c in t.mGameObject.mComponents.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if ((object)mb != null)
						{
							EndBehaviour(mb);
						}
					}
				}
				if ((object)go.mTransform.mParent != null)
				{
					go.mTransform.mParent.mChildren.Remove(go.mTransform);
					go.mTransform.mParent = null;
				}
				foreach (Transform t in tree)
				{
					foreach (Component c in t.mGameObject.mComponents)
					{
						c.mDestroyed = true;
					}
					t.mGameObject.mDestroyed = true;
					sObjects.Remove(t.mGameObject);
				}
				return;
			}
			Component comp = obj as Component;
			if ((object)comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
					return;
				}
				MonoBehaviour mb = comp as MonoBehaviour;
				if ((object)mb != null)
				{
					EndBehaviour(mb);
				}
				comp.mDestroyed = true;
				if ((object)comp.mGameObject != null)
				{
					comp.mGameObject.mComponents.Remove(comp);
				}
				return;
			}
			obj.mDestroyed = true;
		}

		static void EndBehaviour(MonoBehaviour mb)
		{
			if (mb.mDestroyed)
			{
				return;
			}
			if (mb.mEnableState)
			{
				mb.mEnableState = false;
				Messages.CallLifecycle(mb, "OnDisable");
			}
			if (mb.mAwoken)
			{
				Messages.CallLifecycle(mb, "OnDestroy");
			}
			StopCoroutines(mb, c => true);
			CancelInvokes(mb, null);
			mb.mDestroyed = true;
		}

		// waits a little for web requests in flight, so that frames do not race far ahead of the network
		static void WaitForRequests()
		{
			WWW[] pending;
			lock (sRequests)
			{
				sRequests.RemoveAll(w => w.isDone);
				pending = sRequests.ToArray();
			}
			if (pending.Length == 0)
			{
				return;
			}
			// Unity never holds a frame for a web request. Here a frame can block for about 33 ms
			// in all (1000 / 30) across every pending request, and the time left is checked before
			// each wait.
			DateTime until = DateTime.UtcNow.AddMilliseconds(1000.0 / 30.0);
			foreach (WWW w in pending)
			{
				TimeSpan left = until - DateTime.UtcNow;
				if (left <= TimeSpan.Zero)
				{
					break;
				}
				w.WaitDone(left);
			}
		}

		public static void Frame()
		{
			WaitForRequests();
			Input.BeginFrame();
			// a tap between frames came in the frame before: what it destroyed is gone before the new objects start
			DestroyDue();
			if (sPendingScene != null)
			{
				string scene = sPendingScene;
				sPendingScene = null;
				BuildScene(scene);
			}

			foreach (MonoBehaviour mb in Behaviours())
			{
				if (!mb.mStarted && Runs(mb))
				{
					mb.mStarted = true;
					Messages.CallLifecycle(mb, "Start");
				}
			}

			int steps = 0;
			int maxSteps = Math.Max(1, Math.Min(100, (int)Math.Ceiling(Time.maximumDeltaTime / Math.Max(1e-4f, Time.fixedDeltaTime))));
			while (Time.sFixedTime + Time.fixedDeltaTime <= Time.sTime + 1e-5f && steps < maxSteps)
			{
				steps++;
				Time.sFixedTime += Time.fixedDeltaTime;
				Time.sInFixedStep = true;
				try
				{
					RunPhase("FixedUpdate");
					Physics.Step(Time.fixedDeltaTime);
				}
				finally
				{
					Time.sInFixedStep = false;
				}
			}
			if (steps == maxSteps)
			{
				Time.sFixedTime = Math.Max(Time.sFixedTime, Time.sTime - Time.fixedDeltaTime);
			}

			RunPhase("Update");

			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (c.mDone || !sCoroutines.Contains(c))
				{
					continue;
				}
				if (!Object.IsAlive(c.mOwner) || !c.mOwner.mGameObject.activeInHierarchy)
				{
					c.mDone = true;
					sCoroutines.Remove(c);
					continue;
				}
				if (c.ReadyInUpdate())
				{
					c.Step();
				}
			}

			foreach (Invocation inv in sInvokes.ToArray())
			{
				if (!sInvokes.Contains(inv) || Time.sTime < inv.Due)
				{
					continue;
				}
				if (!Object.IsAlive(inv.Owner))
				{
					sInvokes.Remove(inv);
					continue;
				}
				if (inv.Repeat > 0f)
				{
					inv.Due += inv.Repeat;
				}
				else
				{
					sInvokes.Remove(inv);
				}
				MethodInfo m = Messages.FindNoArg(inv.Owner.GetType(), inv.Method);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + inv.Owner.GetType().Name + "." + inv.Method + " couldn't be called.");
					continue;
				}
				Messages.Invoke(inv.Owner, m, null);
			}

			RunPhase("LateUpdate");

			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (c.mDone || !c.WaitsForEndOfFrame || !sCoroutines.Contains(c))
				{
					continue;
				}
				if (!Object.IsAlive(c.mOwner) || !c.mOwner.mGameObject.activeInHierarchy)
				{
					c.mDone = true;
					sCoroutines.Remove(c);
					continue;
				}
				c.Step();
			}

			DestroyDue();

			Input.EndFrame();
			Time.Advance();
		}

		// the objects whose destruction is due end with the frame that asked for it
		static void DestroyDue()
		{
			foreach (PendingDestroy p in sDestroyQueue.ToArray())
			{
				if (p.Due <= Time.sTime)
				{
					sDestroyQueue.Remove(p);
					DestroyNow(p.Target);
				}
			}
		}

		static void RunPhase(string method)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.mStarted && Runs(mb))
				{
					Messages.CallLifecycle(mb, method);
				}
			}
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n && !QuitRequested; i++)
			{
				Frame();
			}
		}

		// runs frames until the condition holds (checked before each frame); false if maxFrames passed first
		public static bool RunUntil(Func<bool> cond, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (cond())
				{
					return true;
				}
				if (QuitRequested)
				{
					return false;
				}
				Frame();
			}
			return cond();
		}

		// for tests: destroys everything and clears the loop's state (registered scenes and prefabs stay)
		public static void Reset()
		{
			// what an OnDestroy makes on the way (a manager asked for again) goes as well
			for (int pass = 0; pass < 3 && Roots.Length > 0; pass++)
			{
				foreach (GameObject root in Roots)
				{
					DestroyNow(root);
				}
			}
			foreach (GameObject prefab in sPrefabs.Values)
			{
				DestroyNow(prefab);
			}
			sObjects.Clear();
			sPrefabs.Clear();
			sCoroutines.Clear();
			sInvokes.Clear();
			sDestroyQueue.Clear();
			sFillPath.Clear();
			lock (sRequests)
			{
				sRequests.Clear();
			}
			sPendingScene = null;
			sDeferDepth = 0;
			LoadedLevelName = "";
			QuitRequested = false;
			Physics.ResetContacts();
			Input.ResetState();
			Time.ResetClock();
		}
	}
}
