// Stand-in for CRI File System: CriFsBinder (keeps the bound CPK paths by bind id)
using System;
using System.Collections.Generic;

public class CriFsBinder : IDisposable
{
	static uint sNextBindId = 1;
	static readonly Dictionary<uint, CriFsBinder> sBinds = new Dictionary<uint, CriFsBinder>();

	readonly Dictionary<uint, string> mBound = new Dictionary<uint, string>();
	bool mDisposed;

	internal uint Bind(string path)
	{
		if (mDisposed)
		{
			throw new ObjectDisposedException("CriFsBinder");
		}
		uint id = sNextBindId++;
		mBound[id] = path;
		sBinds[id] = this;
		return id;
	}

	public static void Unbind(uint bindId)
	{
		CriFsBinder binder;
		if (sBinds.TryGetValue(bindId, out binder))
		{
			binder.mBound.Remove(bindId);
			sBinds.Remove(bindId);
		}
	}

	public void Dispose()
	{
		if (mDisposed)
		{
			return;
		}
		foreach (uint id in new List<uint>(mBound.Keys))
		{
			sBinds.Remove(id);
		}
		mBound.Clear();
		mDisposed = true;
	}
}
