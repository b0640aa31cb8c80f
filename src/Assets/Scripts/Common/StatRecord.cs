/*
 * Collects per-wave statistics for a run. Each Stat has a statCount that accumulates a counter.
 * waveClear appends every counter to its comma-separated history, which getString returns. init
 * must run first because it creates the array elements.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;



//ステート集計
[System.Serializable()]
public class statCount
{
	private string mss = string.Empty;

	public int count
	{
		get;
		set;
	}
	
	public void init()
	{
		mss = string.Empty;
		clearStat();
	}	
	
	public void clearStat()
	{
		count = 0;	
	}
	
	/// <summary>
	/// Appends without resetting count, so counts of 3 and then 5 give "3,5". clearStat is what
	/// starts the count from zero again.
	/// </summary>
	public void waveClear()
	{
		if (mss != string.Empty)
		{
			mss += ",";
		}
		mss += count.ToString ();
	}

	public string getString()
	{
		return mss;
	}
}


[System.Serializable()]
public class StatRecord
{
	private statCount [] mStatCount = new statCount[(int)(Stat._Total)];
	
	public enum Stat
	{
		_ContinueCount = 0,
 		_FullComboCount,
		_TurnCount,
		_FeverEffCount,
		_StartFeverPower,
		_LastShotTurn,
		_Total,
	};
	
	public void init()
	{
		// Creates one counter per Stat before _Total. Until this runs, the array slots are null.
		for (int i=0; i<mStatCount.Length; i++) {
			mStatCount[i] = new statCount();
			mStatCount[i].init();
		}
	}
	
	public void clearState()
	{
		for (int i=0; i<mStatCount.Length; i++) {
			mStatCount[i].clearStat();
		}
	}
	
	public void waveClear()
	{
		for (int i=0; i<mStatCount.Length; i++) {
			mStatCount[i].waveClear();
		}
	}
	
	public string getString(Stat stat)
	{
		return mStatCount[(int)stat].getString();
	}
	
	public void addCount(Stat stat, int n = 1)
	{
		mStatCount[(int)stat].count += n;
	}
}
