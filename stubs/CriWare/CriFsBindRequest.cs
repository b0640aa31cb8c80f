// Stand-in for CRI File System: CriFsBindRequest (a bind that is done on the next frame)
using System.Collections;
using UnityEngine;

public class CriFsBindRequest
{
	readonly CriFsBinder mBinder;
	readonly string mPath;
	readonly int mStartFrame;
	bool mDone;
	uint mBindId;
	string mError;

	internal CriFsBindRequest(CriFsBinder binder, string path)
	{
		mBinder = binder;
		mPath = path;
		mStartFrame = Time.frameCount;
	}

	public bool isDone
	{
		get
		{
			Update();
			return mDone;
		}
	}

	public uint bindId
	{
		get { return mBindId; }
	}

	public string error
	{
		get { return mError; }
	}


	public Coroutine WaitForDone(MonoBehaviour mb)
	{
		return mb.StartCoroutine(CheckDone());
	}

	IEnumerator CheckDone()
	{
		while (!isDone)
		{
			yield return null;
		}
	}

	void Update()
	{
		if (mDone || Time.frameCount == mStartFrame)
		{
			return;
		}
		mDone = true;
		// no CPK contents are read (sounds are not played): binding records the path
		if (mBinder == null || string.IsNullOrEmpty(mPath))
		{
			mError = "Invalid binder or path";
			return;
		}
		mBindId = mBinder.Bind(mPath);
	}
}
