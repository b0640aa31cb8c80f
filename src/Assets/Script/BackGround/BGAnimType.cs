/*
 * Serializable settings with two background image identifiers, a load-finished flag for each, and
 * a walk flag.
 */
using UnityEngine;

[System.Serializable]
public class BGAnimType
{
	// 歩き・・・上や横に流れるもの
	// 渦・停止・・・流れはないが背景内で移動するもの
	public enum DIR
	{
		_STOP = 0,
		_STRAIGHT,
	}
	
	//背景二枚になるからフラグが二つ
	public bool mLoadEndBG00 = false;
	public bool mLoadEndBG01 = false;
	public string mBG00 = "00010001";
	public string mBG01 = "00010002";
	public bool mWalk = true;
	
}
