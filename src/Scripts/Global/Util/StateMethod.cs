// The game's own call of a state method by name (Util.Mode's STATE_X_Init, ActionBase's State_Enter): the owner's method that takes nothing, private ones too, from its class or a base; a missing one is skipped.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Util
{
	public static class StateMethod
	{
		private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();

		public static void Call(object owner, string name)
		{
			MethodInfo method = Find(owner.GetType(), name);
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(owner, null);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		private static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo method;
			lock (sMethods)
			{
				if (sMethods.TryGetValue(key, out method))
				{
					return method;
				}
			}
			for (Type t = type; t != null && method == null; t = t.BaseType)
			{
				method = t.GetMethod(name, FLAGS, null, Type.EmptyTypes, null);
			}
			lock (sMethods)
			{
				sMethods[key] = method;
			}
			return method;
		}
	}
}
