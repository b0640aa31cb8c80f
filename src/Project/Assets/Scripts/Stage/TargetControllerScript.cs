/*
 * Builds and rebuilds the stage's target layout. Layout patterns are loaded from stage files or
 * quest overrides into a list, and one is chosen by the current pattern index.
 * setTargetBallsFromTxt instantiates a prefab per record under a fresh holder, whose
 * TargetHolderScript then links the targets to enemies. A separate boss-final layout is loaded and
 * built the same way. Restores after a rebone reactivate the holder and let it revive targets, and
 * mReboneNum counts builds and restores.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Extensions;

// 目標物とプレイヤー攻撃の管理
public class TargetControllerScript : MonoBehaviour {
	/// <summary>
	/// Values 0–23 match the positions in pinTbl and in mTargets, so a tag string's index is also
	/// its pin and its prefab index, e.g. "barR" is 6, which is _BAR_R.
	/// </summary>
	public enum _PIN {
		_NULL = -1,
		_PIN_B,
		_PIN_R,
		_PIN_G,
		_PIN_P,
		_CHACKER,
		_BAR_B,
		_BAR_R,
		_BAR_G,
		_PIN_G2,
		_PIN_G3,
		_PIN_G4,
		_PIN_G5,
		_PIN_S,
		_PIN_K,
		_PIN_T,
		/// <summary>
		/// リジューム用
		/// </summary>
		_GOLD,
		_SCORE,
		_FEVER,
		_B_GOLD,
		_B_SCORE,
		_B_FEVER,
		_B_EV,
		_LIFE,
		_CHACKER_BIG,
		/// <summary>
		/// _ResumeMin and _ResumeMax alias _GOLD (15) and _LIFE (22) rather than adding new values.
		/// </summary>
		_ResumeMin=(int)_GOLD,
		_ResumeMax=(int)_LIFE,
	}
	
	public enum _Type {
		_tNULL,
		_tPIN,
		_tCHACKER,
		_tLIFE,
		_tBOX,
	}
	
	private string[] pinTbl =  {
		"pinB",
		"pinR",
		"pinG",
		"pinP",
		"chacker",
		"barB",
		"barR",
		"barG",
		"pinG2",
		"pinG3",
		"pinG4",
		"pinG5",
		"pinS",
		"pinK",
		"pinT",
		"coinGld",
		"coinSc",
		"coinFev",
		"boxGld",
		"boxSc",
		"boxFev",
		"boxEv",
		"life",
		"chackerBig"
	};	// Piling用
	
	/// <summary>
	/// Coin and box kinds and _NULL fall through to _tNULL; _tBOX is not returned here.
	/// </summary>
	public static _Type getType( _PIN _Pin ) {
		_Type ret = _Type._tNULL;
		switch( _Pin ) {
		case _PIN._CHACKER:
		case _PIN._CHACKER_BIG:
			ret = _Type._tCHACKER;
			break;
		case _PIN._LIFE:
			ret = _Type._tLIFE;
			break;
		case _PIN._PIN_B:
		case _PIN._PIN_R:
		case _PIN._PIN_G:
		case _PIN._PIN_P:
		case _PIN._BAR_B:
		case _PIN._BAR_R:
		case _PIN._BAR_G:
		case _PIN._PIN_G2:
		case _PIN._PIN_G3:
		case _PIN._PIN_G4:
		case _PIN._PIN_G5:
		case _PIN._PIN_S:
		case _PIN._PIN_K:
		case _PIN._PIN_T:
			ret = _Type._tPIN;
			break;
		}
		
		return ret;
	}
	
	public GameObject mTargetHolderPrefab;
	public GameObject mTargetHolders;
	public GameObject mTargetGroup;
	public GameObject[] mTargets;			//目標毎のオブジェクト
	public string[] mColorTags;				//色毎のタグ
	public int mStageID;
	/// <summary>
	/// Selects which loaded pattern makeTargetBalls builds; setNextTargetID advances it, and
	/// initTargets and loadStart reset it.
	/// </summary>
	private int mTargetListIndex;			//読み込むターゲットをSTAGE内で区切る
	public GameControllerScript mScrpt;
	public GameObject mBallHolder;			//ボールのホルダー
	public string mFileName=string.Empty;
	public TargetEditData[] mDatas;
	public TargetEditData[] mBossLastDatas;
	/// <summary>
	/// Holds the loaded patterns in load order; loadTargetData appends to it.
	/// </summary>
	public List<TargetEditData[]> _TargetEditData = new List<TargetEditData[]>();
	public TargetHolderScript mTargetHolderScript;
	/// <summary>
	/// Counts builds and restores; each successful pattern load resets it to 0.
	/// </summary>
	public int mReboneNum;
	/// <summary>
	/// Any failed read sets this, and it stays set until loadStart.
	/// </summary>
	public bool mIsLoadErr;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	//初期化
	public void initTargets( int stageID ) {
		mStageID = stageID;
		mTargetListIndex = 0;
		
		_TargetEditData.Clear();
	}
	
	public void makeTargets() {
		makeTargetBalls();
	}
	
	//---------------------OpenCoordPlatformで記述したTargetをすべて削除----------------------------------
	public void AllDestroyTarget() {
		if( mTargetGroup != null ) {
			Destroy( mTargetGroup );
			mTargetGroup = null;
			mTargetHolderScript = null;
		}
	}
	
	// リボーンにより追加
	public void RestorePunchTarget(bool isLast=false) {
		// Without a built group nothing happens. The holder is shown before it revives targets,
		// and the sound plays only if at least one target was revived.
		if( mTargetGroup ) {
			mReboneNum++;
			activeTarget( true );
			bool active = mTargetHolderScript.RestorePunchTarget(isLast);
			if( active ) {
				playTargetMakeSE();
			}
		}
	}
	
	//---------------------OpenCoordPlatformで記述したTargetを配置するデータをファイルから----------------------------------
	public void setTargetBallsFromTxt(TargetEditData[] datas) {
		// The previous group is destroyed first, and the new holder is initialised before any
		// target is parented to it.
		AllDestroyTarget();
		
		//ボールのホルダーを作る
		mTargetGroup = (GameObject)Instantiate( mTargetHolderPrefab );
		mTargetGroup.transform.parent = transform;
		mTargetGroup.transform.localPosition = Vector3.zero;
		
		mTargetHolderScript = mTargetGroup.GetComponent<TargetHolderScript>();
		mTargetHolderScript.init();
		
		{
			// index is each record's position in datas and is counted for every record, including
			// event boxes that are skipped.
			int index = 0;
			foreach (TargetEditData data in datas)
			{
				// Record fields are reused per kind: AngleZ is a rotation for bars but a reward or
				// move value elsewhere, and Scale is a move bias, a bar length or a size factor.
				Vector3 pos = new Vector3(data.X, data.Y, 0);
				Vector3 ang = new Vector3(0, 0, data.AngleZ);
				int tagid = getTagID(data.TagName);
				switch( tagid ) {
				// 4 and 23 are _CHACKER and _CHACKER_BIG.
				case 4:		// CHACKER
				case 23:	// CHACKERBIG
					GameObject cObj = Instantiate( mTargets[tagid] ) as GameObject;
					cObj.transform.parent = mTargetGroup.transform;
					cObj.transform.localPosition = pos;
					cObj.GetComponentInChildren<ChackerScript>().mCtrl = mScrpt;
					cObj.GetComponentInChildren<ChackerScript>().setMoveBias( data.Scale );
					break;
				case (int)_PIN._GOLD:				// TargetCOIN
				case (int)_PIN._SCORE:
				case (int)_PIN._FEVER:
					GameObject cnObj = Instantiate( mTargets[tagid] ) as GameObject;
					cnObj.transform.parent = mTargetGroup.transform;
					cnObj.transform.localPosition = pos;
					cnObj.GetComponentInChildren<TargetCoinScript>().mCtrl = mScrpt;
					cnObj.GetComponentInChildren<TargetCoinScript>().mPin = (_PIN)tagid;
					cnObj.GetComponentInChildren<TargetCoinScript>().mValue = data.AngleZ;
					break;
				case (int)_PIN._B_GOLD:				// TargetTBOX
				case (int)_PIN._B_SCORE:
				case (int)_PIN._B_FEVER:
					GameObject tbObj = Instantiate( mTargets[tagid] ) as GameObject;
					tbObj.transform.parent = mTargetGroup.transform;
					tbObj.transform.localPosition = pos;
					TargetTBoxScript tbScrpt = tbObj.GetComponentInChildren<TargetTBoxScript>();
					tbScrpt.mCtrl = mScrpt;
					tbScrpt.mPin = (_PIN)tagid;
					tbScrpt.mValue = data.AngleZ;
					tbScrpt.mTargetIndex = index;
					tbScrpt.init();
					break;
				case (int)_PIN._B_EV:				// TargetTBOX
					// The player's current event box index picks the point value. A box is built
					// only when that value is positive, and building one moves the index on to the
					// next box.
					int ev_index = GameContext.instance.mPlayerStat.mEventPointBoxIndex;	// イベント宝箱の取得
					int ev_point = getEVPoint(ev_index);
					if( ev_point > 0 ) {
						GameObject tbObjEv = Instantiate( mTargets[tagid] ) as GameObject;
						tbObjEv.transform.parent = mTargetGroup.transform;
						tbObjEv.transform.localPosition = pos;
						TargetTBoxScript tbScrptEv = tbObjEv.GetComponentInChildren<TargetTBoxScript>();
						tbScrptEv.mCtrl = mScrpt;
						tbScrptEv.mPin = (_PIN)tagid;
						tbScrptEv.mEVPoint = ev_point;
						tbScrptEv.mIndex = ev_index;
						tbScrptEv.mTargetIndex = index;
						tbScrptEv.init();
						
						//次のイベント宝箱までのポイント数へ
						GameContext.instance.mPlayerStat.mEventPointBoxIndex++;
					}
					break;
				case (int)_PIN._LIFE:				// TargetHeart
					GameObject lfObj = Instantiate( mTargets[tagid] ) as GameObject;
					lfObj.transform.parent = mTargetGroup.transform;
					lfObj.transform.localPosition = pos;
					lfObj.GetComponentInChildren<TargetHeartScript>().mCtrl = mScrpt;
					lfObj.GetComponentInChildren<TargetHeartScript>().mPin = (_PIN)tagid;
					lfObj.GetComponentInChildren<TargetHeartScript>().mValue = data.AngleZ;
					break;
					
				case (int)_PIN._BAR_B:
				case (int)_PIN._BAR_R:
				case (int)_PIN._BAR_G:
					GameObject bObj = Instantiate( mTargets[tagid] ) as GameObject;
					bObj.transform.parent = mTargetGroup.transform;
					bObj.transform.localPosition = pos;
					bObj.transform.localEulerAngles = ang;
					bObj.GetComponentInChildren<TargetBarScript>().mCtrl = mScrpt;
					bObj.GetComponentInChildren<TargetBarScript>().mPin = (_PIN)tagid;
					bObj.GetComponentInChildren<TargetBarScript>().mSize = data.Scale;
					break;
				default:
					// Plain pins get the prefab's scale multiplied by Scale, a move bias from
					// AngleZ, and a spawn effect at their position; the effect is made even when
					// the prefab has no TargetObjScript.
					GameObject obj = (GameObject)Instantiate( mTargets[tagid] );
					obj.transform.parent = mTargetGroup.transform;
					obj.transform.localPosition = pos;
					TargetObjScript scr = obj.GetComponent<TargetObjScript>();
					if( scr ) {
						scr.mPin = (_PIN)tagid;
						scr.mGameControllerScript = mScrpt;
						scr.mTargetIndex = index;
						Vector3 scal = scr.gameObject.transform.localScale;
						scr.init( new Vector3( scal.x * data.Scale, scal.y * data.Scale, scal.x * data.Scale ) ) ;
						scr.setMoveBias( data.AngleZ );
					}
					mTargetHolderScript.makeEffect( pos );
					break;
				}
				
				index++;
			}
			//敵リストを作る
			setEnemys();
			
			playTargetMakeSE();
			
			mReboneNum++;
		}
	}
	
	//目標物において、敵リストを作る。
	public void setEnemys() {
		mTargetHolderScript.setEnemys();
	}
	
	/// <summary>
	/// Returns the index of the tag in pinTbl, or 0 (_PIN_B) when the tag is unknown or null.
	/// </summary>
	private int getTagID( string str ) {
		int ret = 0;
		for( int i=0; pinTbl.Length > i ; i++ ) {
			if( pinTbl[i] == str ) {
				ret = i;
				break;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// On success the records are appended as the next pattern and mReboneNum resets. A null result
	/// from a not-ready bundle system returns false without setting mIsLoadErr.
	/// </summary>
	public bool loadTargetData(string fileName) {
		bool isLoad = false;
		
		bool error = false;
		mDatas = StageTargetManager.getStageData(fileName, out error);
		
		if( mDatas != null ) {
			_TargetEditData.Add(mDatas);
			isLoad = true;
			mReboneNum=0;
		}
		
		if( false==mIsLoadErr && error ) {
			mIsLoadErr=true;
		}
		
		return isLoad;
	}
	
	
	//現在の自分の番号にあったパターンを作る
	public void makeTargetBalls() {
		// An index past the end reuses the last pattern, e.g. index 5 with 3 patterns builds
		// pattern 2; at least one pattern must be loaded.
		int no = mTargetListIndex;
		if (no >= _TargetEditData.Count) {
			no = _TargetEditData.Count-1;		//最後のパターンを表示する。
		}
		setTargetBallsFromTxt( _TargetEditData[no] );
	}
	
	public void setNextTargetID() {
		mTargetListIndex++;
	}
	
	
	
	
	
	
	//ボス最後のターゲットを読み込む
	bool loadBossLastTargetData(string fileName) {
		bool isLoad = false;
		bool error = false;
		// The result is kept apart from the pattern list, and the error flag is not recorded.
		mBossLastDatas = StageTargetManager.getStageData(fileName, out error);
		
		if( mBossLastDatas != null ) {
			isLoad = true;
		}
		
		return isLoad;
	}
	
	//ボス最後のターゲットを読み込む
	public void makeBossLastTargetBalls() {
		setTargetBallsFromTxt( mBossLastDatas );
	}




	
	
	
	
	
	
	
	
	/// <summary>
	/// Call this before a sequence of loadTargetData calls so the patterns and the error flag start
	/// fresh.
	/// </summary>
	public void loadStart() {
		mIsLoadErr = false;
		mTargetListIndex = 0;
		_TargetEditData.Clear();
	}
	
	//指定ファイルネームのターゲットを読み込む
	public bool loadTargetData() {
		bool isLoad = false;
	
		string layerString="TargetData_";		// TargetData_1140101
		string endString=".bytes";
		
		GameContext context = GameContext.instance;
		// The default name concatenates the stage, area and step IDs between "TargetData_" and
		// ".bytes".
		mFileName = layerString + context.getStageID() + context.getAreaID() + context.getStepID() + endString;
		
		
		//---------- ChangeData ----------
		if( context.mQuestEnemyParam!=null && context.mQuestEnemyParam.mWaveList != null ) {
			// A quest may list override files per pattern for the next step. The entry at the
			// count of patterns already loaded is used, and the default name is used when that
			// entry is empty.
			string[] Dates = context.mQuestEnemyParam.GetTargetData( context.getStepIDNum()+1 );
			if( Dates!=null ) {
				string Date =  Dates[ _TargetEditData.Count];
				if( !string.IsNullOrEmpty(Date) ) {
					mFileName = Date;
					Debug.Log("Change EmemyData Target:"+mFileName+"("+_TargetEditData.Count.ToString()+")");
					// Load
					if( !loadTargetData(mFileName) ) {
						return false;
					}
				}
				else {
					if( !loadTargetData(mFileName) ) {
						return false;
					}
				}
				
				// Returns true only once every listed pattern is loaded, e.g. with three entries
				// the first two calls return false and the third returns true; Count must stay
				// below Dates.Length for the indexing above.
				if( _TargetEditData.Count == Dates.Length ) {
					isLoad = true;
				}
				
				return isLoad;
			}
		}
				
		//---------- Normal ----------
		if( loadTargetData(mFileName) ) {
			isLoad = true;
		}
		
		return isLoad;
	}
	
	
	//ボス最後のターゲットを読み込む
	public bool loadBossLastTargetData() {
		bool isLoad = false;
	
		string layerString="TargetData_";		// TargetData_1140101
		string endString=".bytes";
		
		GameContext context = GameContext.instance;
		// Uses the same naming as loadTargetData but with the last-shot ID; a non-empty quest
		// entry replaces it.
		string fileName = layerString + context.getStageID() + context.getAreaID() + context.getLastShotID() + endString;
		
		if( context.mQuestEnemyParam!=null && context.mQuestEnemyParam.mWaveList != null ) {
			string Date =  context.mQuestEnemyParam.GetLastShotData( context.getStepIDNum()+1 );
			if( !string.IsNullOrEmpty(Date) ) {
				fileName = Date;
				Debug.Log("Change EmemyData Target Boss:"+fileName);
			}
		}
		
		if( loadBossLastTargetData(fileName) ) {
			isLoad = true;
		}
		
		return isLoad;
	}
	
	void playTargetMakeSE() {
		GameContext.instance.playSE( AudioDB.Category.Game, AudioDB.GameSE.tatekomi.GetHashCode() );
	}
	
	//ターゲットをたたすく
	public void activeTarget(bool _isHide) {
		// The argument is the active state: true shows the holder, false hides it.
		if( mTargetHolderScript ) {
			mTargetHolderScript.gameObject.SetActive( _isHide );
		}
	}
	
	
	
	
	/// <summary>
	/// Returns the Meter for the given event box index, or 1 when the parameter table is missing or
	/// too short for the index, so such boxes are still built.
	/// </summary>
	int getEVPoint( int id ) {
		int ret = 1;
		
		if( GameContext.instance.mBakusouEventTresureBoxParam != null && GameContext.instance.mBakusouEventTresureBoxParam.mParam != null ) {
			int num = GameContext.instance.mBakusouEventTresureBoxParam.mParam.Count;
			if( num > id ) {
				ret = GameContext.instance.mBakusouEventTresureBoxParam.mParam[id].Meter;
				
			}
		}
		
		return ret;
	}
}
