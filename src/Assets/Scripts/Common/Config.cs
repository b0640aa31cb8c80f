/*
 * Persists and restores user settings through Unity PlayerPrefs. defaultSet writes the default
 * values, removes the pin data and five per-panel help-guide keys, and then calls init. init reads
 * the stored values back into the bool fields behind the properties. The three push notification
 * choices share one int key as a bit mask.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

[System.Serializable()]
public class Config {
	public bool mBgm = true;
	public bool mSe = true;
	public bool mPushNews = true;
	public bool mPushEvent = true;
	public bool mPushFullHp = true;

	public void defaultSet()
	{
		PlayerPrefs.SetInt("ConfigBGM", 1);		//BGM有無
		PlayerPrefs.SetInt("ConfigSE", 1);		//SE有無
		PlayerPrefs.SetInt("ConfigPNS", 0);		//プッシュ通知

		//sort初期値.
		PlayerPrefs.SetInt( "SelectSortIndex", 7 );

		bool news = true;
		bool ev = true;
		bool fullHp = true;
		// Packs the flags as bits 0, 1 and 2, so with all three true the mask is 1 + 2 + 4 = 7.
		// This write replaces the 0 stored above.
		int jjj = (((news) ? 1 : 0) + (((ev) ? 1 : 0) << 1) + (((fullHp) ? 1 : 0) << 2));

		PlayerPrefs.SetInt( "ConfigPNS", jjj );//プッシュ通知フラグ
		PlayerPrefs.SetInt( "TutorialTipsID", 0 );//チュートリアル中のチップス
		PlayerPrefs.SetInt( "HelperSelectTabIndex", 0 );//ヘルパー選択タブ位置
		PlayerPrefs.SetInt( "SelectTabIndex", 0 );
		
		PlayerPrefs.DeleteKey("TGT_Data"); //Pinデータ削除
		string [] list = {
			PanelState._Stat._Battle.ToString(),
			PanelState._Stat._Gacha.ToString(),
			PanelState._Stat._Quest.ToString(),
			PanelState._Stat._Guild.ToString(),
			PanelState._Stat._Card.ToString()
		};
		foreach (string buf in list)
		{
			PlayerPrefs.DeleteKey (("HelpGuide" + buf));
		}

		init();
	}
	
	public void init()
	{
		// PlayerPrefs.GetInt returns 0 for a missing key, so a setting that was never written
		// reads as off.
		_bgm = (PlayerPrefs.GetInt("ConfigBGM") != 0) ? true : false;
		_se = (PlayerPrefs.GetInt("ConfigSE") != 0) ? true : false;
		
		int	n = PlayerPrefs.GetInt("ConfigPNS" );
		// Unpacks the mask from defaultSet. For 5 (binary 101), news and full HP are on and events
		// are off.
		_pushNews = (((n) & 1) != 0) ? true : false;
		_pushEvent = (((n) & 2) != 0) ? true : false;
		_pushFullHp = (((n) & 4) != 0) ? true : false;
	}
	
	public bool _bgm
	{
		get{ return mBgm; }
		set{ mBgm = value; }
	}
	
	public bool _se
	{
		get{ return mSe; }
		set{ mSe = value; }
	}
	
	public bool _pushNews
	{
		get{ return mPushNews; }
		set{ mPushNews = value; }
	}
	
	public bool _pushEvent
	{
		get{ return mPushEvent; }
		set{ mPushEvent = value; }
	}
	
	public bool _pushFullHp
	{
		get{ return mPushFullHp; }
		set{ mPushFullHp = value; }
	}

};
