// Stand-in for UnityEngine: AndroidJavaObject and AndroidJavaClass (calls go to stand-in Java classes registered by name)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// A stand-in for one Java class or object: methods, and fields read (no argument) or written (one argument), by name
	public interface IAndroidJavaStandIn
	{
		object Call(string method, object[] args);
	}

	public class AndroidJavaObject : IDisposable
	{
		private static readonly Dictionary<string, Func<object[], IAndroidJavaStandIn>> sRegistry = new Dictionary<string, Func<object[], IAndroidJavaStandIn>>();

		private IAndroidJavaStandIn mStandIn;
		private string mClassName;

		public static void Register(string className, Func<object[], IAndroidJavaStandIn> factory)
		{
			sRegistry[className] = factory;
		}

		public AndroidJavaObject(string className, params object[] args)
		{
			mClassName = className;
			Func<object[], IAndroidJavaStandIn> factory;
			if (className != null && sRegistry.TryGetValue(className, out factory))
			{
				mStandIn = factory(args ?? new object[0]);
			}
		}

		internal AndroidJavaObject(IAndroidJavaStandIn standIn, string className)
		{
			mStandIn = standIn;
			mClassName = className;
		}

		public string ClassName { get { return mClassName; } }

		private object Invoke(string name, object[] args)
		{
			if (mStandIn == null)
			{
				return null;
			}
			return mStandIn.Call(name, args ?? new object[0]);
		}

		private static T As<T>(object value)
		{
			if (value == null)
			{
				return default(T);
			}
			if (value is T)
			{
				return (T)value;
			}
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) && value is IAndroidJavaStandIn)
			{
				object wrapped = typeof(T) == typeof(AndroidJavaClass) ? new AndroidJavaClass((IAndroidJavaStandIn)value, null) : new AndroidJavaObject((IAndroidJavaStandIn)value, null);
				return (T)wrapped;
			}
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
			{
				return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
			}
			return default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			Invoke(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return As<T>(Invoke(methodName, args));
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Invoke(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return As<T>(Invoke(methodName, args));
		}

		/// <summary>
		/// A field read here is a call by the field's name with no arguments.
		/// </summary>
		public T Get<T>(string fieldName)
		{
			return As<T>(Invoke(fieldName, new object[0]));
		}

		public void Set<T>(string fieldName, T val)
		{
			Invoke(fieldName, new object[] { val });
		}

		public T GetStatic<T>(string fieldName)
		{
			return Get<T>(fieldName);
		}

		public void SetStatic<T>(string fieldName, T val)
		{
			Set(fieldName, val);
		}

		public void Dispose()
		{
			mStandIn = null;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}

		internal AndroidJavaClass(IAndroidJavaStandIn standIn, string className) : base(standIn, className)
		{
		}
	}
}
