/*
 * Owns one built layout's targets. It links damaging targets to front enemies by horizontal
 * position and counts them per enemy, and it revives targets after a rebone. It also packs each
 * target's HP into a string with one digit per target, which is saved and later restored. init
 * must run before setEnemys, and setEnemys collects the target lists that the restore and resume
 * methods use.
 */
using UnityEngine;

public class TargetHolderScript : MonoBehaviour {
	/// <summary>
	/// Capacity of the resume string, with one character slot per target.
	/// </summary>
	public static int _num=20;
	private GameControllerScript mScrpt;
	public TargetObjScript[] gos;
	public TargetResumeScript[] resumeGos;
	public GameObject mReboneTargetEffectPrefab;
	public int total;
	public int mIndex;
	public string[] mChar = new string[_num];
	public float moveBias;
	
	/// <summary>
	/// Live and starting counts of damaging targets per enemy index.
	/// </summary>
	public int[] mTotal = new int[5];
	public int[] mTotalBase = new int[5];
	
	// Use this for initialization
	void Awake () {
	}
	
	public void init() {
		GameObject Obj = GameContext.instance.getGameScreen();
		mScrpt = Obj.GetComponent<GameControllerScript>();
		initTargetResumeString();
	}
	
	
	//目標物において、敵リストを作る。
	public void setEnemys() {
		
		for( int i=0; mTotal.Length > i ; i++ ) {
			mTotal[i] = 0;
			mTotalBase[i] = 0;
		}
		
		resumeGos = GetComponentsInChildren<TargetResumeScript>();
		gos = GetComponentsInChildren<TargetObjScript>();
		// The 640-wide field is split into one column per front enemy. x runs from -320 to 320, so
		// with 4 enemies a target at x -100 gets w 220 and column 1.
		float total = (float)mScrpt.getTotalFrontEnemy();
		float unitWidth = 640 / total;
		int id = 0;
		
		foreach (TargetObjScript go in gos) {
			go.mGameControllerScript = mScrpt;
			go.mTargetHolderScript = this;
			go.mID = id;
			id++;
			if ( go.mDamagePoint > 0 ) {
				Vector3 tpos = go.transform.position;
				float w = tpos.x + 320;
				int idx = (int)((float)w / unitWidth);
					
				int ret = mScrpt.getEnemyControllerScript().getFrontUseIndex( idx );				
				go.mEnemyIndex = ret;
				
				// Targets that the enemy controller maps to a negative index are not counted.
				if( ret >= 0 ) {
					mTotal[ret]++;
				}
			}
		}
		
		//basementにコピーしておく
		for( int i=0; mTotal.Length > i ; i++ ) {
			mTotalBase[i] = mTotal[i];
		}
		
		// Resume HPs are applied only after resumeGos has been collected above.
		resumeLoadTargetData();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	//目標物におかれている、敵の数を返す。
	public int getTotalTargetNum( int id ) {
		return mTotal[id];
	}
	
	//敵リストから自分を引き算する。0になれば終了。
	public bool subTotalTargetNum( int id ) {
		// Returns true when the enemy's count drops to zero or below, e.g. starting from 2 it
		// returns true on the second call.
		bool isDead = false;
		mTotal[id]--;
		if( 0 >= mTotal[id] ) {
			isDead = true;
		}
		
		return isDead;
	}
	
	
	//パンチターゲットのリスタート
	public bool RestorePunchTarget(bool isLast=false) {
		Vector3 pos = Vector3.zero;
		// Only enemies 0–3 are checked, so each linked target's mEnemyIndex must be below 4.
		bool[] isEnmeyDead = new bool[ 4 ];
		for( int i=0; isEnmeyDead.Length > i ; i++ ) {
			isEnmeyDead[i] = mScrpt.getEnemyControllerScript().isEnemyDead( i );
		}
		
		bool active = false;
		foreach( TargetObjScript go in gos ) {
			if( go.mEnemyIndex >= 0 ) {
				if( false == isEnmeyDead[go.mEnemyIndex]) {
					// Red, S, K and T pins of living enemies always revive; the green bar and
					// G2–G5 pins revive only on the last restore; other pins stay as they are.
					switch( go.mPin ) {
					case TargetControllerScript._PIN._PIN_R:
					case TargetControllerScript._PIN._PIN_S:
					case TargetControllerScript._PIN._PIN_K:
					case TargetControllerScript._PIN._PIN_T:
						active = true;
						go.resetLife();
						go.gameObject.SetActive(true);
						pos = go.gameObject.transform.localPosition;
						makeEffect(pos);
						break;
					case TargetControllerScript._PIN._BAR_G:
					case TargetControllerScript._PIN._PIN_G2:
					case TargetControllerScript._PIN._PIN_G3:
					case TargetControllerScript._PIN._PIN_G4:
					case TargetControllerScript._PIN._PIN_G5:
						if( isLast ) {
							active = true;
							go.resetLife();
							go.gameObject.SetActive(true);
							pos = go.gameObject.transform.localPosition;
							makeEffect(pos);
						}
						break;
					}
				}
			}
		}
		
		// Counts return to their starting values only if something was revived.
		if( active ) {
			for( int i=0; mTotal.Length > i ; i++ ) {
				mTotal[i] = mTotalBase[i];
			}
		}
		
		return active;
	}
	
	public void makeEffect( Vector3 p ) {
		GameObject obj = (GameObject)Instantiate( mReboneTargetEffectPrefab ) as GameObject;
		obj.transform.parent = mScrpt.mEffectHolder.transform;
		// The effect keeps the prefab's own z, so only x and y come from the target.
		p.z = obj.transform.localPosition.z;
		obj.transform.localPosition = p;
	}
	
	// itemが出てるかどうか
	public bool isItemAlive() {
		bool ret = false;
		GameObject[] objs = GameObject.FindGameObjectsWithTag("exObject");
		foreach (GameObject go in objs) {
			if (go.activeSelf) {
				ret = true;
				break;
			}
		}
		
		return ret;
	}
	
	// ダメージ与えるやつは最後か見る時に使用
	public Transform getLastTarget() {
		Transform ret = null;
		// Returns the first damaging target in gos, active or not, or null when there is none.
		foreach (TargetObjScript go in gos) {
			if ( go.mDamagePoint > 0 ) {
				ret = go.transform;
				break;
			}
		}

		return ret;
	}
	
	
	public void initTargetResumeString() {
		for( int i=mChar.Length, j=0; i>j; j++ ) {
			mChar[j] = string.Empty;
		}
		
		mIndex = 0;
	}
	
	//再現用。
	public void resetTargetResumeString() {
		initTargetResumeString();
	}
	
	//stringのリンクリストにつなぐ
	public void setTargetResumeString( int _hp) {
		setTargetResumeString( mIndex, _hp );
		mIndex++;
	}
	
	
	public void setTargetResumeString( int _id, int _hp ) {
		// Ids past the 20 slots are ignored.
		if( mChar.Length > _id ) {
			mChar[_id] = _hp.ToString();
		}
	}
	
	public void loadTargetData() {
	}
	
	public void resumeLoadTargetData() {
		int num = GameContext.instance.mPlayerStat.mTargetResumeStr.Length;
		if( num > 0 ) {
		
			//まずはリンクリストに分解する
			for( int i=0; num > i ; i++ ) {
				// Each character is one target's HP digit, in the same order as resumeGos. The
				// saved string must not exceed 20 characters and must cover every resume target.
				char c = GameContext.instance.mPlayerStat.mTargetResumeStr[i];
				string s = System.Convert.ToString(c);
				mChar[i] = s;
			}
			
			//ターゲットは順番に管理しているため、そのままHPを入れる
			int idx=0;
			foreach( TargetResumeScript go in resumeGos ) {
				int hp = int.Parse( mChar[idx] );
				go.resumeHP = hp;
				
				idx++;
			}
		}
		
		GameContext.instance.mPlayerStat.celanPinStringData();
	}
	
	public void makeResumeTargetData() {
		resetTargetResumeString();
		foreach( TargetResumeScript go in resumeGos ) {
			// HP is clamped to 0–9 so it fits one digit, e.g. 12 is saved as 9 and -1 as 0.
			setTargetResumeString( Mathf.Clamp( (int)go.mHitPoint, 0, 9 ) );
		}
		
		//全リンクリストをつなげる
		int num=mChar.Length;
		GameContext.instance.mPlayerStat.mTargetResumeStr = string.Empty;
		for( int i=0; num > i ; i++ ) {
			// Unused slots are empty, so the string length equals the number of targets written.
			GameContext.instance.mPlayerStat.mTargetResumeStr+=mChar[i];
		}
		
		//保存しておく
		GameContext.instance.mPlayerStat.savePinData();
		GameContext.instance.mPlayerStat.celanPinStringData();
	}
}
