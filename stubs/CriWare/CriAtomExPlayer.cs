// Stand-in for CRI ADX2: CriAtomExPlayer (keeps its file, format, volume and status; no sound is made)
using System;

public class CriAtomExPlayer : IDisposable
{
	public enum Status
	{
		Stop = 0,
		Prep,
		Playing,
		PlayEnd,
		Error,
	}

	static uint sNextPlaybackId = 1;

	readonly int mMaxPath;
	CriFsBinder mBinder;
	string mFile;
	CriAtomEx.Format mFormat = CriAtomEx.Format.ADX;
	float mVolume = 1f;
	bool mPaused;
	bool mDisposed;
	Status mStatus = Status.Stop;

	public CriAtomExPlayer(int maxPath, int maxPathStrings)
	{
		mMaxPath = maxPath;
	}

	public void SetFormat(CriAtomEx.Format format)
	{
		mFormat = format;
	}

	public void SetFile(CriFsBinder binder, string path)
	{
		CheckAlive();
		if (mMaxPath > 0 && path != null && path.Length > mMaxPath)
		{
			throw new ArgumentException("path is longer than the player's maxPath", "path");
		}
		mBinder = binder;
		mFile = path;
	}

	public void SetVolume(float volume)
	{
		mVolume = volume;
	}

	public CriAtomExPlayback Start()
	{
		CheckAlive();
		if (string.IsNullOrEmpty(mFile))
		{
			mStatus = Status.Error;
			return new CriAtomExPlayback(0);
		}
		mPaused = false;
		// Unlike ADX2, where the status ends at PlayEnd once the sound finishes, the status here
		// stays Playing until Stop.
		mStatus = Status.Playing;
		return new CriAtomExPlayback(sNextPlaybackId++);
	}

	public void Stop()
	{
		if (mStatus == Status.Playing || mStatus == Status.Prep)
		{
			mStatus = Status.Stop;
		}
		mPaused = false;
	}

	public void Pause()
	{
		if (mStatus == Status.Playing)
		{
			mPaused = true;
		}
	}

	public void Resume(CriAtomEx.ResumeMode mode)
	{
		// The mode is ignored, unlike ADX2.
		mPaused = false;
	}

	public Status GetStatus()
	{
		return mStatus;
	}

	public void Update(CriAtomExPlayback playback)
	{
		// the volume set applies at once: nothing is sounding
	}

	public void Dispose()
	{
		if (!mDisposed)
		{
			Stop();
			mDisposed = true;
			mBinder = null;
		}
	}

	void CheckAlive()
	{
		if (mDisposed)
		{
			throw new ObjectDisposedException("CriAtomExPlayer");
		}
	}
}
