// Stand-in for UnityEngine: ScriptableObject
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type t in a.GetTypes())
				{
					if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t))
					{
						return CreateInstance(t);
					}
				}
			}
			return null;
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			System.Reflection.MethodInfo awake = Messages.FindNoArg(type, "Awake");
			if (awake != null)
			{
				Messages.Invoke(so, awake, null);
			}
			System.Reflection.MethodInfo enable = Messages.FindNoArg(type, "OnEnable");
			if (enable != null)
			{
				Messages.Invoke(so, enable, null);
			}
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}
}
