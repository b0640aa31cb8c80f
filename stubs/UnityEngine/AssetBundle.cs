// Stand-in for UnityEngine: AssetBundle (a blank bundle: it gives, by name, what Resources would give)
using System;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		bool mUnloaded;
		// what the blank bundle holds: one blank asset, as a built bundle always holds one
		readonly Object mBlank = new TextAsset("blank", new byte[0]);

		public Object mainAsset
		{
			get { return mUnloaded ? null : mBlank; }
		}

		public bool Contains(string name)
		{
			return !mUnloaded && (object)Load(name) != null;
		}

		public Object Load(string name)
		{
			return Load(name, typeof(Object));
		}

		public Object Load(string name, Type type)
		{
			if (mUnloaded)
			{
				return null;
			}
			// a bundle's asset is named as its file was ("COMMON.bytes"); the resource is found without the extension
			Object found = Resources.Load(System.IO.Path.ChangeExtension(name, null), type);
			if ((object)found == null && type == typeof(GameObject))
			{
				// art asked for as an object: a blank one
				found = PlayerLoop.BlankPrefab(name);
			}
			return found;
		}

		public T Load<T>(string name) where T : Object
		{
			return Load(name, typeof(T)) as T;
		}

		public Object LoadAsset(string name, Type type)
		{
			return Load(name, type);
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			AssetBundleRequest request = new AssetBundleRequest();
			request.mAsset = Load(name, type);
			return request;
		}

		public Object[] LoadAll()
		{
			return mUnloaded ? new Object[0] : new Object[] { mBlank };
		}

		public Object[] LoadAll(Type type)
		{
			return new Object[0];
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			mUnloaded = true;
		}

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			request.mAssetBundle = new AssetBundle();
			return request;
		}

		public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
		{
			return new AssetBundle();
		}
	}
}
