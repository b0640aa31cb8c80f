// Stand-in for UnityEngine: the engine's calling of script methods by name (messages and life-cycle calls)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags kFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<(Type, string), MethodInfo> sNoArg = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<(Type, string), MethodInfo[]> sByName = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

		static MethodInfo[] Candidates(Type type, string name)
		{
			MethodInfo[] found;
			if (sByName.TryGetValue((type, name), out found))
			{
				return found;
			}
			List<MethodInfo> list = new List<MethodInfo>();
			HashSet<string> seen = new HashSet<string>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(kFlags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
					{
						continue;
					}
					// an override seen lower down hides the base declaration
					MethodInfo baseDef = m.GetBaseDefinition();
					string key = m.GetParameters().Length + ":" + (m.GetParameters().Length == 1 ? m.GetParameters()[0].ParameterType.FullName : "") + ":" + baseDef.DeclaringType + baseDef.MetadataToken;
					if (seen.Add(key))
					{
						list.Add(m);
					}
				}
			}
			found = list.ToArray();
			sByName[(type, name)] = found;
			return found;
		}

		// a method taking no argument (as Awake, Update, ...), the most derived one
		internal static MethodInfo FindNoArg(Type type, string name)
		{
			MethodInfo found;
			if (sNoArg.TryGetValue((type, name), out found))
			{
				return found;
			}
			found = null;
			foreach (MethodInfo m in Candidates(type, name))
			{
				if (m.GetParameters().Length == 0)
				{
					found = m;
					break;
				}
			}
			sNoArg[(type, name)] = found;
			return found;
		}

		internal static MethodInfo FindMethod(Type type, string name, object value, bool hasArg)
		{
			MethodInfo[] all = Candidates(type, name);
			if (hasArg)
			{
				foreach (MethodInfo m in all)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && Accepts(ps[0].ParameterType, value))
					{
						return m;
					}
				}
			}
			foreach (MethodInfo m in all)
			{
				if (m.GetParameters().Length == 0)
				{
					return m;
				}
			}
			if (!hasArg)
			{
				foreach (MethodInfo m in all)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && ps[0].IsOptional)
					{
						return m;
					}
				}
			}
			return null;
		}

		static bool Accepts(Type paramType, object value)
		{
			if (value == null)
			{
				return !paramType.IsValueType || Nullable.GetUnderlyingType(paramType) != null;
			}
			return paramType.IsInstanceOfType(value);
		}

		static object[] Arguments(MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 0)
			{
				return null;
			}
			if (value == null && ps[0].IsOptional)
			{
				return new object[] { ps[0].DefaultValue };
			}
			return new object[] { value };
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		static void StartIfRoutine(Component target, object result)
		{
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour mb = target as MonoBehaviour;
			if (routine != null && (object)mb != null)
			{
				mb.StartCoroutine(routine);
			}
		}

		internal static bool HasMethod(Type type, string name)
		{
			return FindNoArg(type, name) != null;
		}

		// calls a life-cycle method (Awake, Start, Update, ...) if the script has one
		internal static void CallLifecycle(Component target, string name)
		{
			MethodInfo m = FindNoArg(target.GetType(), name);
			if (m != null)
			{
				StartIfRoutine(target, Invoke(target, m, null));
			}
		}

		// calls a message with one argument (OnCollisionEnter, ...) on one component
		internal static void CallWithArg(Component target, string name, object value)
		{
			MethodInfo m = FindMethod(target.GetType(), name, value, true);
			if (m != null)
			{
				StartIfRoutine(target, Invoke(target, m, Arguments(m, value)));
			}
		}

		/// <summary>
		/// Looks for the method on every component, not only on scripts; Unity's SendMessage calls
		/// only MonoBehaviour methods.
		/// </summary>
		internal static bool Send(GameObject go, string methodName, object value, bool hasArg, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in go.mComponents.ToArray())
			{
				if (c.mDestroyed)
				{
					continue;
				}
				MethodInfo m = FindMethod(c.GetType(), methodName, value, hasArg);
				if (m == null)
				{
					continue;
				}
				received = true;
				StartIfRoutine(c, Invoke(c, m, Arguments(m, value)));
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
			return received;
		}

		internal static Type FindComponentType(string name)
		{
			Type found;
			if (sTypes.TryGetValue(name, out found))
			{
				return found;
			}
			found = null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
					{
						found = t;
						if (a != typeof(Messages).Assembly)
						{
							break;
						}
					}
				}
				if (found != null && found.Assembly != typeof(Messages).Assembly)
				{
					break;
				}
			}
			sTypes[name] = found;
			return found;
		}

		internal static IEnumerable<Type> RequiredComponents(Type type)
		{
			List<Type> list = new List<Type>();
			foreach (object attr in type.GetCustomAttributes(true))
			{
				if (attr.GetType().Name != "RequireComponent")
				{
					continue;
				}
				foreach (FieldInfo f in attr.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.FieldType == typeof(Type) && f.GetValue(attr) is Type t && typeof(Component).IsAssignableFrom(t) && !list.Contains(t))
					{
						list.Add(t);
					}
				}
			}
			return list;
		}
	}
}
