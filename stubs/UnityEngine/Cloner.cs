// Stand-in for UnityEngine: the copying of objects that Object.Instantiate does
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3 position, Quaternion rotation, bool placed)
		{
			if (!Object.IsAlive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if ((object)go == null && (object)comp == null)
			{
				Object copy = original.CloneShallow();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = (object)go != null ? go : comp.mGameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(source, map);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				Component from = pair.Key as Component;
				if ((object)from != null && !(from is Transform))
				{
					CopyFields(from, (Component)pair.Value, map);
				}
			}
			Transform rt = root.mTransform;
			if ((object)parent != null)
			{
				rt.SetParent(parent, worldSpace);
			}
			if (placed)
			{
				rt.position = position;
				rt.rotation = rotation;
			}
			if (root.activeInHierarchy)
			{
				Wake(root);
			}
			return (object)go != null ? (Object)root : (Object)map[comp];
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			map[source.mTransform] = copy.mTransform;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.mActiveSelf = source.mActiveSelf;
			copy.mTransform.localPosition = source.mTransform.localPosition;
			copy.mTransform.localRotation = source.mTransform.localRotation;
			copy.mTransform.localScale = source.mTransform.localScale;
			foreach (Component c in source.mComponents)
			{
				if (c is Transform || c.mDestroyed)
				{
					continue;
				}
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.mGameObject = copy;
				copy.mComponents.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in source.mTransform.mChildren)
			{
				if (child.mDestroyed)
				{
					continue;
				}
				GameObject childCopy = CopyTree(child.mGameObject, map);
				childCopy.mTransform.mParent = copy.mTransform;
				copy.mTransform.mChildren.Add(childCopy.mTransform);
				PlayerLoop.Unregister(childCopy);
				PlayerLoop.Register(childCopy);
			}
			return copy;
		}

		static void Wake(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && go.activeInHierarchy)
				{
					mb.EngineActivate();
				}
			}
			foreach (Transform child in go.mTransform.mChildren.ToArray())
			{
				if (child.mGameObject.activeInHierarchy)
				{
					Wake(child.mGameObject);
				}
			}
		}

		static bool IsEngineBookkeeping(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral)
			{
				return false;
			}
			if (f.IsPublic)
			{
				return true;
			}
			foreach (object a in f.GetCustomAttributes(true))
			{
				if (a.GetType().Name == "SerializeField" || a.GetType().Name == "SerializeFieldAttribute")
				{
					return true;
				}
			}
			return false;
		}

		// a script's fields as a prefab holds them; the stand-ins' own components keep all their state
		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			Assembly engine = typeof(Cloner).Assembly;
			Behaviour fb = from as Behaviour;
			if ((object)fb != null)
			{
				((Behaviour)to).enabled = fb.enabled;
			}
			for (Type t = from.GetType(); t != null && !IsEngineBookkeeping(t); t = t.BaseType)
			{
				bool all = t.Assembly == engine;
				foreach (FieldInfo f in t.GetFields(kFields))
				{
					if (f.IsLiteral || (f.IsInitOnly && !all))
					{
						continue;
					}
					if (!all && !Serialized(f))
					{
						continue;
					}
					f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
				}
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
			{
				return value;
			}
			object mapped;
			if (map.TryGetValue(value, out mapped))
			{
				return mapped;
			}
			if (value is Object)
			{
				return value;
			}
			if (depth > 8)
			{
				return value;
			}
			Type type = value.GetType();
			Array array = value as Array;
			if (array != null)
			{
				// Arrays of rank above one are copied shallowly here, though Unity's serializer
				// does not carry them over.
				if (array.Rank != 1)
				{
					return array.Clone();
				}
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				map[value] = list;
				foreach (object item in (IList)value)
				{
					list.Add(CopyValue(item, map, depth + 1));
				}
				return list;
			}
			// Delegates in serialized fields are copied here, retargeted onto the clone where
			// their target was cloned; Unity's serializer does not copy delegate fields.
			Delegate del = value as Delegate;
			if (del != null)
			{
				Delegate result = null;
				foreach (Delegate d in del.GetInvocationList())
				{
					object target;
					Delegate one = d;
					if (d.Target != null && map.TryGetValue(d.Target, out target))
					{
						one = Delegate.CreateDelegate(d.GetType(), target, d.Method, false) ?? d;
					}
					result = Delegate.Combine(result, one);
				}
				return result;
			}
			// Types from the core library, such as Dictionary or HashSet, come back as the same
			// reference, so clone and original share them; Unity's serializer skips such fields,
			// leaving the clone's own initial value.
			if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(object).Assembly)
			{
				return value;
			}
			// a plain [Serializable] class: copied field by field
			object clone;
			try
			{
				clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			}
			catch (Exception)
			{
				return value;
			}
			map[value] = clone;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(kFields))
				{
					if (!f.IsLiteral)
					{
						f.SetValue(clone, CopyValue(f.GetValue(value), map, depth + 1));
					}
				}
			}
			return clone;
		}
	}
}
