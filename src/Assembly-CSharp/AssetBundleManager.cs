/*
 * Loads a single asset, either from Resources or from an asset bundle fetched over WWW, and tracks
 * progress through Status. setSetting stores the target, then LoadStart resets state and builds
 * the URL. Loading is then polled until the request finishes. Every failure sets ERROR and spends
 * one retry. IsDone and IsError report completion once retries run out.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using Object = UnityEngine.Object;

public class AssetBundleLoader : UnityEngine.ScriptableObject
{
	public enum Status
	{
		INVALID = 0,
		INIT,
		WAIT,
		ERROR,
		LOADED,
		DONE,
	}

	public Status status = Status.INVALID;
	public int retry = 0;
	public string assetName = null;
	public int version = 0;
	public WWW request = null;
	public string url = null;
	string page_name = null;
	public bool startCoroutine = false;
	public bool load_only = false;
	public int refarence_count = 0;
	public long start_time = 0;
	Object obj = null;
	string error_mess = null;
	public AssetBundleManager.DataType type = AssetBundleManager.DataType.GENUIN;
	public long timeout = 10;
	public Object Original
	{
		get
		{
			return this.obj;
		}
	}
	public string ErrorMessage
	{
		get
		{
			return this.error_mess;
		}
	}

	public string RequestPage
	{
		get
		{
			return this.page_name;
		}
	}

	/// <summary>
	/// The bundle name goes into both page_name, which is kept, and url, which LoadStart rebuilds;
	/// INIT lets LoadStart begin a fetch.
	/// </summary>
	public void setSetting(AssetBundleManager.DataType t, string _assetbundleName, string _assetName, int _version, int timeout_second, AssetBundleData setting)
	{
		this.type = t;
		this.retry = setting.retry;
		this.page_name = _assetbundleName;
		this.url = _assetbundleName;
		this.assetName = _assetName;
		this.version = _version;
		this.status = Status.INIT;
		this.timeout = timeout_second;
	}

	void OnDestroy()
	{
		if (this.request != null)
		{
			this.request.Dispose();
			this.request = null;
		}
	}

	/// <summary>
	/// By enum order WAIT, ERROR, LOADED and DONE all skip starting a new load and just return a
	/// copy of whatever is held, which may be null.
	/// </summary>
	public T LoadStart<T>() where T : Object
	{
		if (this.status >= Status.WAIT)
		{
			return this.Instantiate<T>();
		}
		if (this.request != null)
		{
			try
			{
				this.request.Dispose();
			}
			finally
			{
			}
		}
		this.request = null;
		this.obj = null;

		// LOAD_ONLY skips the network and loads from Resources by bare file name, e.g.
		// "ui/Title.prefab" becomes "Title"; the original object is returned, not a copy.
		if (this.type == AssetBundleManager.DataType.LOAD_ONLY)
		{
			string key = Path.GetFileNameWithoutExtension(this.assetName);
			this.obj = Resources.Load(key);
			if (this.obj == null)
			{
				this.error_mess = "Not Exists Resources ";
				this.status = Status.ERROR;
				DebugLogError("Not Find Resources :" + key);
			}
			else
				this.status = Status.LOADED;
			return this.obj as T;
		}

		if (this.type == AssetBundleManager.DataType.LOCAL)
			this.url = Path.Combine(Application.streamingAssetsPath, this.page_name);
		else
			this.url = Path.Combine(AssetBundleManager.GetBaseUrl(), this.page_name);
		// Makes the URL use '/' throughout; on Windows "a\b" becomes "a/b".
		this.url = this.url.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		this.status = Status.WAIT;
		this.Loading<T>();
		return this.Instantiate<T>();
	}

	/// <summary>
	/// Meant to be called repeatedly: the first call creates the request and later calls return
	/// early while it is in flight.
	/// </summary>
	public void Loading<T>() where T : Object
	{

		if (this.request == null)
		{
			if (!this.url.Contains("file:\\") && Caching.enabled)
			{
				// With no request created, the next call simply tries again.
				if (!Caching.ready)
				{
					return;
				}
				this.request = WWW.LoadFromCacheOrDownload(this.url, this.version);
			}
			else
			{
				this.request = new WWW(this.url);
			}
			this.error_mess = null;
			this.start_time = DOCMTimeUtil.getLocalNow().Ticks;

		}

		if (!this.request.isDone)
		{
			long end_time = DOCMTimeUtil.getLocalNow().Ticks;
			// A timeout of 10 seconds adds 100,000,000 ticks to start_time.
			long timeout_time = this.start_time + TimeSpan.FromSeconds(this.timeout).Ticks;
			if (timeout_time < end_time)
			{
				this.status = Status.ERROR;
				if (retry <= 0)
					DebugLogError("time out :" + this.url + ":" + this.request.error + ":" + this.version);
				else
					DebugLogWarning("Time out Retry :" + this.url + ":" + this.request.error + ":" + this.version + ":" + this.retry);
				this.error_mess = "response is time out";
				// Dropping the request lets the next Loading call open a fresh one.
				this.retry--;
				this.request.Dispose();
				this.request = null;
				this.startCoroutine = false;
			}
			return;
		}


		if (!string.IsNullOrEmpty(this.request.error))
		{
			this.status = Status.ERROR;
			if (retry <= 0)
				DebugLogError("Not Find :" + this.url + ":" + this.request.error + ":" + this.version);
			else
				DebugLogWarning("Not Find Retry :" + this.url + ":" + this.request.error + ":" + this.version + ":" + this.retry);

			this.error_mess = this.request.error;
			this.retry--;
			this.request.Dispose();
			this.request = null;
			this.startCoroutine = false;
			return;
		}

		AssetBundle ab = this.request.assetBundle;
		if (ab == null)
		{
			this.error_mess = "Not find Assetbundles";
			if (this.request.error != null)
			{
				DebugLogError("Not Asset :" + this.url + ":" + this.request.error + ":" + this.version);
				this.error_mess = this.request.error;
			}
			this.request.Dispose();
			this.request = null;
			this.retry--;
			this.startCoroutine = false;
			this.status = Status.ERROR;
			return;
		}

		// Asset choice: load_only takes the first of all objects, an empty assetName takes
		// mainAsset, and otherwise the asset is looked up by name and type T.
		if (this.load_only)
		{
			Object[] objs = ab.LoadAll();
			if (objs != null && objs.Length > 0)
			{
				this.obj = objs[0];
			}
		}
		else if (string.IsNullOrEmpty(this.assetName))
		{
			this.obj = ab.mainAsset;
		}
		else
		{
			this.obj = ab.Load(this.assetName, typeof(T));
		}
		// Unload(false) releases the bundle but keeps objects already loaded from it.
		ab.Unload(false);
		this.request.Dispose();
		this.request = null;
		this.status = Status.LOADED;

		// LOADED is overridden to ERROR when the chosen asset was not found.
		if (this.obj == null)
		{
			this.error_mess = "Not Included Object";
			this.status = Status.ERROR;
			DebugLogError("Not Find Object:" + this.assetName);
			this.retry--;
		}
	}

	/// <summary>
	/// Each call returns a new copy of the loaded original.
	/// </summary>
	public T Instantiate<T>() where T : Object
	{
		if (this.obj != null)
		{
			this.startCoroutine = false;
			return Object.Instantiate(this.obj) as T;
		}
		return null;
	}

	/// <summary>
	/// LOADED alone does not count as done, and an error counts only after retries reach zero.
	/// </summary>
	public bool IsDone
	{
		get
		{
			if (this.status == Status.DONE)
			{
				return true;
			}
			if (status == Status.ERROR && retry <= 0)
			{
				return true;
			}
			return false;
		}
	}

	public bool IsError
	{
		get
		{
			if (retry <= 0 && status == Status.ERROR)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// These logging hooks have empty bodies, so every message passed to them is discarded.
	/// </summary>
	void DebugLog(System.Object mess)
	{
	}
	void DebugLogError(System.Object mess)
	{
	}
	void DebugLogWarning(System.Object mess)
	{
	}
}
