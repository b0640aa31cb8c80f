/*
 * Runs one wave of up to four pooled enemies and reports back to the battle flow. setEnemyTbl
 * picks the wave from mEnemyDataTbl by step ID, clears the previous wave and starts loading
 * textures. makeEnemys then fills the pooled objects from that wave and seats them in rear and
 * front slots. Damage, combo-gauge hits, front-slot bookkeeping and save/restore through
 * PlayerPrefs all share the isDead, mFrontUseInex, mIsAllDead and mEnemyEntryNum state.
 * dummyDataLoad can rebuild the wave table from quest data before any of this runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using _Card;

using UI_COMMON;
using AssetBundles;

/// <summary>
/// Speech bubble: start shows the object, replays its scale tween and arms a 0.3 s timer, and
/// update plays a sound effect once when that timer runs out.
/// </summary>
[System.Serializable]
public class EnemyFukidashi
{
	public GameObject mFukidashiObj;
	public UILabel mLabelFukidashi;
	public TweenScale mTweenScale;

	public string[] mMss;

	/// <summary>
	/// A negative value means no sound is pending; start sets it to 0.3.
	/// </summary>
	private float mCount = -1.0f;

	public void setText( string mss )
	{
		mLabelFukidashi.text = mss;
	}

	public void start()
	{
		{
			mFukidashiObj.SetActive( true );
			mTweenScale.Restart();
			
			mCount = 0.3f;
		}

	}

	public void init()
	{
		mFukidashiObj.SetActive( false );
	}

	public void setPosition( float y )
	{
		// Only the local y offset is set; x and z are pinned to 0.
		mTweenScale.gameObject.transform.localPosition = new Vector3( 0, y, 0 );
	}

	public void update()
	{
		// Only a positive count ticks, so the sound fires once, on the frame the count drops below
		// zero, and then stops until start runs again.
		if ( mCount > 0 )
		{
			mCount -= Time.deltaTime;
			if ( 0 > mCount )
			{
				GameContext.instance.playSE( AudioDB.Category.Game, 14 );
			}
		}
	}
}

public class EnemyControllerScript : MonoBehaviour
{
	/// <summary>
	/// isDead and mFrontUseInex are sized by this, so no wave may have more entries or front slots
	/// than this.
	/// </summary>
	private const int _TotalMember = 4;

	/// <summary>
	/// Indexed first by the wave's front count minus one, then by front slot.
	/// </summary>
	public PointList[] mFrontPosition;
	/// <summary>
	/// Indexed first by the wave's entry count minus one, then by entry index.
	/// </summary>
	public PointList[] mRearPosition;

	/// <summary>
	/// Maps each front slot to the enemy index in it; -1 marks a free slot.
	/// </summary>
	public int[] mFrontUseInex;

	public bool[] isDead;

	/// <summary>
	/// setFrontEnemy sets this to the lowest-index living enemy, or -1 when none is alive.
	/// </summary>
	public int mFrontEnemyID = 0;
	public int mDeadNumber = 0;

	public Transform mEnemyHolder;
	public GameObject[] mEnemyStock;
	public int mEnemyEntryNum;

	public int mEnemyFrontNum;

	public NormalEnemyScript mNormalEnemyScript = null;
	public PlayerScript mPlayerScript = null;

	private int mEnemyID = 0;

	/// <summary>
	/// Copied from the wave's first enemy and passed to the combo gauge each time addCombo runs.
	/// </summary>
	private float mBaseAttackCount = 0.0f;

	/// <summary>
	/// Starts true, so LateUpdate deals no enemy damage before the first wave exists; makeEnemys,
	/// ReboneEnemys and loadEnemys clear it and addDamage recomputes it.
	/// </summary>
	private bool mIsAllDead = true;

	public ComboGaugeScript mComboGaugeScript = null;
	
	public List<EnemyDataList> mEnemyDataTbl = new List<EnemyDataList>();

	public GameObject mMaskSpriteObj = null;	

	public GameObject mLifeGaugePrefab;
	public Vector3[] mLifeGaugePos;

	public EnemyFukidashi mFukidashi;
	public TotalDamageDisp mTotalDamageDisp;

	/// <summary>
	/// Pending texture loads, one per entry; each is released and nulled once its texture is
	/// applied, or in closeEnemy.
	/// </summary>
	private AssetBundleManager.AssetBundleLoading[] mAbls = null;

	public EnemyBreakoutEffectScript mEnemyBreakoutEffectScript = null;
	public CriticalInfoScript mCriticalInfoScript = null;

	public bool mIsSomeActive = false;

	/// <summary>
	/// The arrays must be allocated before setDefaultParam writes into them.
	/// </summary>
	void Awake()
	{
		isDead = new bool[ _TotalMember ];
		mFrontUseInex = new int[ _TotalMember ];
		setDefaultParam();

		gaugeDisp(false);

	}

	void Start ()
	{
	}

	public void initEnemys( int stageid )
	{

		mFukidashi.init();
		mTotalDamageDisp.init();
		mEnemyBreakoutEffectScript.initialize();
	}

	/// <summary>
	/// False while TextureLoadCoroutine runs; it turns true after every texture is applied.
	/// </summary>
	private bool mIsTextureLoadEnd = false;

	private void setDefaultParam()
	{
		// Marks every slot alive and every front slot free.
		for ( int i = 0; i < _TotalMember; ++ i )
		{
			isDead[ i ] = false;
			mFrontUseInex[ i ] = -1;
		}
	}
	
	/// <summary>
	/// Advances the combo gauge every frame. When the gauge signals a hit while the player and at
	/// least one enemy are alive, the summed enemy attack is applied.
	/// </summary>
	void LateUpdate()
	{
		mComboGaugeScript.calc();

		if ( mPlayerScript.isDead() == false && mIsAllDead == false )
		{
			if ( mComboGaugeScript )
			{
				bool isDmg = mComboGaugeScript.isDamage(); 
				if ( isDmg )
				{
					addPlayerDamage();
				}
			}
		}

		mFukidashi.update();

	}

	/// <summary>
	/// Only living entries count: with attack powers 30, 50 and a dead third, the player takes 80
	/// in one call.
	/// </summary>
	public void addPlayerDamage()
	{
		float dam = 0;
		for( int i=0;i<mEnemyEntryNum;i++)
		{
			NormalEnemyScript scrpt = getScript( i );
			if ( scrpt.isDead() == false )
			{
				dam += scrpt.mEnemyParam.mAttackPower;
			}
		}

		mPlayerScript.AddPlayerDamage( dam );
	}

	/// <summary>
	/// Only enemies that hold a front slot and are alive play the attack.
	/// </summary>
	public void attackAnimation()
	{
		for( int i=0;i<mEnemyEntryNum;i++)
		{
			NormalEnemyScript scrpt = getScript( i );
			if ( scrpt.mFrontID != -1 )
			{
				
				if ( scrpt.isDead() == false )
				{
					scrpt.ActionAttack();
				}
			}
		}
	}

	public void resetCombo()
	{
		if ( mComboGaugeScript )
		{
			mComboGaugeScript.resetCombo();
		}
	}

	public void setDefeat( int id )
	{
		// Also kept in mNormalEnemyScript as the last enemy acted on.
		mNormalEnemyScript = getScript( id );
		mNormalEnemyScript.ActionDefeat();
	}
	//
	// stageIDを書き換えて敵データ差し替え
	//

	public void setEnemyTbl()
	{

		// The step ID wraps over the table, for example step 5 with 3 waves selects wave 2. The
		// table must not be empty, since a modulo by zero throws.
		mEnemyID = GameContext.instance.getStepIDNum();

		mEnemyID = mEnemyID % mEnemyDataTbl.Count;

		// defaultSet must come first: closeEnemy stops TextureLoadCoroutine, so running it after
		// the new load would cancel that load.
		defaultSet();
		loadTextureImage();
	}

	void defaultSet()
	{
		setDefaultParam();

		closeEnemy();

		// Both counts come from the wave just chosen, and the front count is already clamped by
		// getFront.
		mEnemyFrontNum = getTotalFrontEnemy();
		mEnemyEntryNum = getTotalEnemy();
	}

	public void closeEnemy()
	{
		resetCombo();

		if ( mAbls != null )
		{
			int max = mAbls.Length;
			for ( int i = 0; i != max; i++ )
			{
				if ( mAbls[i] != null )
				{
					AssetBundleManager.Release( mAbls[i] );
					mAbls[i] = null;
				}
			}
			mAbls = null;
		}


		// Stopping by name only affects coroutines started by name, as loadTextureImage does.
		StopCoroutine( "TextureLoadCoroutine" );
		
		for( int i=0, max = mEnemyStock.Length;i<max;i++)
		{
			// Each pooled object is made active for closeNLife and is left inactive afterwards,
			// whatever its earlier state.
			mEnemyStock[ i ].SetActive( true );
			
			NormalEnemyScript scrpt = mEnemyStock[ i ].GetComponent< NormalEnemyScript >();
			scrpt.closeNLife();
			
			mEnemyStock[ i ].SetActive( false );
		}
		
		
		mTotalDamageDisp.close();	
		// White with zero alpha, applied with a zero-length tween.
		Color col = new Color( 1, 1, 1, 0 );
		setMaskColor( 0, col );
	}
	
	public void ReboneEnemys( float reboneLife )
	{
		// Revives every entry of the current wave with the given life and clears the all-dead
		// flag.
		int memberMax = getTotalEnemy();

		for ( int i = 0; i < memberMax; ++ i )
		{
			NormalEnemyScript scrpt = getScript( i );
			scrpt.rebone( reboneLife );
			isDead[ i ] = false;
		}
		mTotalDamageDisp.close();
		mIsAllDead = false;
	}

	public void destroyEnemy()
	{
		closeEnemy();
		mComboGaugeScript.gaugeDisp( false ); 

	}

	public void makeEnemys()
	 {
		 // All four slots start dead, so slots this wave does not fill count as dead in
		 // addDamage's all-dead scan.
		 for (int i = 0; i < isDead.Length; ++i)
		 {
			 isDead[i] = true;
		 }
		 if (mEnemyEntryNum > 0)
		 {
			 bool isBossBattle = false;

			 // The last wave in the table is treated as the boss battle.
			 if (mEnemyID == mEnemyDataTbl.Count - 1)
			 {
				 isBossBattle = true;
			 }

			 int entryNum = 0;

			 bool isNormalMode = GameContext.instance.isNormalGameMode();
			 // In normal mode, mEntryID is offset by the enemy counts of the earlier steps. For
			 // example, steps of 3 and 2 enemies before step 2 give that wave's enemies IDs 5, 6
			 // and so on.
			 if (isNormalMode)
			 {
				 int stepnum = GameContext.instance.getStepIDNum();
				 for (int i = 0; i < stepnum; ++i)
				 {
					 entryNum += mEnemyDataTbl[i].mEnemyParam.Count;
				 }
			 }

			 for (int i = 0; mEnemyEntryNum > i; i++)
			 {
				 mEnemyStock[i].SetActive(true);
				 NormalEnemyScript enemyScript = getScript(i);

				 enemyScript.mEnemyParam = mEnemyDataTbl[mEnemyID].mEnemyParam[i];
				 enemyScript.mEnemyControllerScript = this;
				 enemyScript.InitRear(getRearPosition(i));
				 enemyScript.mIsBoss = isBossBattle;
				 enemyScript.mPlayerScript = mPlayerScript;
				 enemyScript.mEntryID = entryNum + i;

				 enemyScript.ActionInit();

				 isDead[i] = false;
			 }

			 // Runs only after every entry's dead flag is cleared, so each living entry can claim
			 // a front slot.
			 setFrontEnemy();
			 GameContext.instance.mMemberData.setEnemyAttr();

			 mBaseAttackCount = mEnemyDataTbl[mEnemyID].mEnemyParam[0].mBaseAttackCount;

			 mIsAllDead = false;
		 }
	 }

	 public bool isSomebodyActive()
	 {
		 bool ret = false;
		 // Scans every pooled object, not just this wave's entries, and caches the result in
		 // mIsSomeActive.
		 for (int i = 0, max = mEnemyStock.Length; i < max; i++)
		 {
			 if (mEnemyStock[i].activeSelf)
			 {
				 ret = true;
			 }
		 }

		 mIsSomeActive = ret;

		 return ret;
	 }

	public NormalEnemyScript getScript( int id )
	{
		NormalEnemyScript ret = mEnemyStock[ id ].GetComponent< NormalEnemyScript >();
		return ret;
	}

	public bool addDamage( int id, float dam, Vector3 pos, ShotParamScript.ShotStat stat )
	{
		mNormalEnemyScript = getScript( id );
		// The enemy reports whether this hit killed it. The loop below then rescans all four
		// slots, so unfilled slots, which stay dead, never block the all-dead result.
		isDead[ id ] = mNormalEnemyScript.addDamage( dam, pos );
		
		mIsAllDead = true;
		for ( int i = 0, max = isDead.Length; i < max; ++ i )
		{
			if ( isDead[ i ] == false )
			{
				mIsAllDead = false;
			}
		}

		CardParam.ATTR attr = mNormalEnemyScript.mEnemyParam.mAttr;
		// Every hit feeds the running total display and the player's attack statistic, even a hit
		// that kills.
		mTotalDamageDisp.addNum( dam, attr, stat );

		GameContext.instance.mPlayerStat.addAttackPoint( dam );


		return mIsAllDead;
	}

	/// <summary>
	/// The parameter isDead hides the field of the same name within this method.
	/// </summary>
	public void addCombo(  bool isDead )
	{
		gaugeDisp( true );
		mComboGaugeScript.setSecound( mBaseAttackCount, true );
		mComboGaugeScript.stopSecond( isDead );

	}

	public int getCombo()
	{
		int ret = 0;

		if ( mComboGaugeScript )
		{
			ret = mComboGaugeScript.getCombo();
		}
		return ret;
	}


	// 全滅判定
	public bool isAllDead()
	{
		return mIsAllDead;
	}

	public void deadFallCheck()
	{
		for ( int i = 0; i < mEnemyEntryNum; ++ i )
		{
			NormalEnemyScript scrpt = getScript( i );
			scrpt.deadFallCheck();
		}
	}

	public bool isFrontDead()
	{
		// Stays true unless some front-slot enemy is alive, so a wave with nobody in front also
		// reports true.
		bool isDead = true;

		for ( int i = 0; i < mEnemyEntryNum; ++ i )
		{
			NormalEnemyScript scrpt = getScript( i );
			if ( scrpt.mFrontID != -1 )
			{
				if ( scrpt.isDead() == false )
				{
					isDead = false;
				}
			}
		}
		return isDead;
	}


	public bool isEnemyDead( int id )
	{
		return isDead[ id ];
	}

	//全体の敵数を算出
	int stageTotalEnemyNum()
	{
		// Counts enemies across every wave; setDropItem uses this to size its array.
		int areaMax = mEnemyDataTbl.Count;
		int ret = 0;
		for ( int i = 0; i < areaMax; ++ i )
		{
			ret += mEnemyDataTbl[ i ].mEnemyParam.Count;
		}

		return ret;
	}

	public int getTotalEnemy()
	{
		int ret = mEnemyDataTbl[ mEnemyID ].mEnemyParam.Count; 
	
		return ret;
	}

	public int getTotalFrontEnemy()
	{
		// getFront caps the wave's front count at its enemy count.
		int ret = mEnemyDataTbl[ mEnemyID ].getFront(); 
		
		return ret;
	}

	public int getTotalArea()
	{
		return mEnemyDataTbl.Count;
	}

	public Vector3 getHeadPos( int id )
	{
		return getScript( id ).getHeadPos();
	}
	
	public Vector3 getHeadArea( int id )
	{
		return getScript( id ).getHeadArea();
	}

	
	public void setMaskColor( float sec, Color col )
	{
		TweenColor.Begin( mMaskSpriteObj, sec, col );
	}

	public Vector3 getRearScale()
	{
		// Scaled by 1.4, this gives (0.98, 0.98, 1.4).
		Vector3 ret = new Vector3( 0.7f, 0.7f ,1 );
		return ret * 1.4f;
	}
	
	public Vector3 getFrontScale()
	{
		return Vector3.one * 1.4f;
	}
	
	public Vector3 getEncountScale()
	{
		return Vector3.one * 2.38f;
	}

	public Vector3 getRearPosition( int num )
	{
		// The rear layout is chosen by entry count: with 3 entries, the position comes from
		// mRearPosition[2].mPosition[num].
		int tableNum = mEnemyEntryNum - 1;
		Vector3 ret = mRearPosition[ tableNum ].mPosition[ num ];
		return ret;
	}
	
	public Vector3 getFrontPosition( int num )
	{
		// The front layout is chosen by front count, and num is the front slot.
		Vector3 ret = mFrontPosition[ mEnemyFrontNum - 1 ].mPosition[ num ];
		return ret;
	}
	
	public void setFrontEnemy()
	{
		// Each living enemy first drops its front ID, then takes the lowest free front slot and a
		// life gauge at that slot's position. Once the slots run out, the rest stay in the rear.
		// For example, with 3 living enemies, a front count of 2 and empty slots, enemies 0 and 1
		// take slots 0 and 1.
		mFrontEnemyID = -1;
		
		for ( int i = 0; i < mEnemyEntryNum; ++ i )
		{
			if ( isEnemyDead( i ) == false )
			{
				NormalEnemyScript mEnemyScript = getScript( i );
				mEnemyScript.mFrontID = -1;
				
				if ( mFrontEnemyID == -1 )
				{
					mFrontEnemyID = i;		// 前衛冒険家が死んでいる時に真っ先にセットする居場所
				}
				
				for ( int j = 0; j < mEnemyFrontNum; ++ j )
				{
					if ( mFrontUseInex[ j ] == -1 )
					{
						mFrontUseInex[ j ] = i;
						
						Vector3 tmpVec = getFrontPosition( j );
						mEnemyScript.goFront( j, tmpVec );
						mEnemyScript.initLifegauge( mLifeGaugePrefab, mLifeGaugePos[ j ] );
						break;
					}
				}
			}
		}
		mTotalDamageDisp.close();
	}

	public void clearFrontUseIndex( int id )
	{
		// Ids outside 0 to mEnemyEntryNum-1 are ignored.
		if ( id >= 0 && id < mEnemyEntryNum )
		{
			mFrontUseInex[ id ] = -1;
		}
	}

	public int getFrontUseIndex( int id )
	{
		return mFrontUseInex[ id ];
	}

	public bool isMoving()
	{
		bool ret = false;
		
		// True if any entry is still moving.
		for ( int i = 0; i < mEnemyEntryNum; ++ i )
		{
			NormalEnemyScript scrpt = getScript( i );
			
			if ( scrpt.isMoving() )
			{
				ret = true;
			}
		}
		return ret;
	}

	public bool isDeadWait()
	{
		// Only front-slot enemies are checked; rear enemies never hold this up.
		bool ret = true;
		
		for ( int i = 0; i < mEnemyEntryNum; ++ i )
		{
			NormalEnemyScript scrpt = getScript( i );
			if ( scrpt.mFrontID != -1 )
			{
				if ( scrpt.isDeadWait() == false )
				{
					ret = false;
				}
			} 
		}
		return ret;
	}
	

	public void BossDefeat()
	{
		for ( int i = 0; i < mEnemyEntryNum; ++ i )
		{
			NormalEnemyScript scrpt = getScript( i );
			if ( scrpt.mFrontID != -1 )
			{
				scrpt.BossDefeat();
			}
		}
		GameContext.instance.playSE( AudioDB.Category.Game, 46 );
	}

	public void ActionDamage()
	{
		// Front-slot enemies shake, and every living entry, front or rear, plays its damage
		// action.
		for ( int i = 0; i < mEnemyEntryNum; ++ i )
		{
			NormalEnemyScript scrpt = getScript( i );
			if ( scrpt.mFrontID != -1 )
			{
				scrpt.damageVib( Vector3.zero );
			}

			if ( scrpt.isDead() == false )
			{
				scrpt.ActionDamage();
			}
		}
	}

	public void dummyDataLoad()
	{
		// Replaces the table with one wave per quest wave, skipping wave 0. Each wave's front
		// count comes from its first enemy, and base attack speed is fixed at 1. Does nothing when
		// no quest data is set.
		if ( GameContext.instance.mQuestEnemyParam != null )
		{
			mEnemyDataTbl.Clear();
			for ( int j = GameContext.instance.mQuestEnemyParam.mWaveList.Length, i = 0; j > i; i++ )
			{
				if ( i == 0 )
				{
					continue;
				}
				int front = 0;
				int num = GameContext.instance.mQuestEnemyParam.mWaveList[ i ].enemydata.Length;
				List<EnemyParam> enemyParam = new List<EnemyParam>();
				for ( int k = 0; num > k; k++ )
				{
					QuestEnemyData qd = GameContext.instance.mQuestEnemyParam.mWaveList[ i ].enemydata[ k ];
					EnemyParam param = new EnemyParam();
					if ( k == 0 )
					{
						front = qd.Front;
					}
					
					param.mScore = qd.Score;
					param.mTexture = qd.Texture0;
					param.mAttr = qd.Attr;
					param.mAttackPower = qd.Pow;
					param.mDeffencePower = qd.Def;
					param.mEnemyLife = qd.Life;
					param.mAssetTypeId = qd.AssetTypeId;
					param.mDropRate = qd.DropRate;
					param.mBaseAttackCount = qd.Count;
					param.mBaseAttackSpeed = 1;
                    param.mPartingShot = qd.Direction;

                    enemyParam.Add(param);
				}

				EnemyDataList edl = new EnemyDataList();
				edl.mEnemyParam = enemyParam;
				edl.mFront = front;

				mEnemyDataTbl.Add( edl );
			}

			// ドロップアイテム名リストを作成 クエストリザルトテキスト用.
			setDropItem();
		}
	}

	void loadTextureImage()
	{
		// The flag is cleared before the coroutine starts, so isLoadEnd is false until every
		// texture is in place.
		mIsTextureLoadEnd = false;
		StartCoroutine( "TextureLoadCoroutine" );
	}

	/// <summary>
	/// Sends every load request first, then waits on them in index order. Each frame it checks the
	/// current index and yields if that load is not done, so a later load that finishes early still
	/// waits its turn.
	/// </summary>
	IEnumerator TextureLoadCoroutine()
	{
		List<EnemyParam> enemyParam;
		enemyParam = mEnemyDataTbl[ mEnemyID ].mEnemyParam; 

		mAbls = new AssetBundleManager.AssetBundleLoading[ enemyParam.Count ];
		
		// リクエスト送信.
		for ( int i = 0; i < mAbls.Length; i++)
		{
			string fileName = enemyParam[ i ].mTexture;
			if ( fileName == string.Empty )
			{
				fileName = "_000000";
			}

			mAbls[i] = CardData.GetLargeCardAssetLoader( fileName );
			AssetBundleManager.LoadStart<Texture2D>( mAbls[ i ] );
		}

		
		
		int len = mAbls.Length;
		
		int count = 0;
		while ( count != len )
		{
			if ( AssetBundleManager.IsLoaded( mAbls[count] ) )
			{
				NormalEnemyScript scrpt = getScript( count );
				
				Texture2D tex = AssetBundleManager.GetObject<Texture2D>( mAbls[ count ] );
				
				scrpt.mTexture.mainTexture = tex;
				
				// Display width is half the texture width, so a 1024-wide texture shows 512 wide,
				// and the height is fixed at 512.
				int w = scrpt.mTexture.mainTexture.width >> 1;
				
				scrpt.mTexture.width = w;
				scrpt.mTexture.height = 512;
				
				AssetBundleManager.Release( mAbls[ count ] );
				mAbls[count] = null;
				
				count++;
			}
			else
			{
				// The error check runs on every frame the current load is still pending.
				GameContext.instance.AssetErrCheck<Texture2D>( mAbls[ count ] );
				yield return 0;
			}
		}
		
		mIsTextureLoadEnd = true;
		
		yield return 1;
	}

	void setDropItem()
	{
		int num = stageTotalEnemyNum();
		if ( num > 0 )
		{
			// One entry per enemy across all waves, in wave order; for example, waves of 2 and 1
			// give three entries. Each entry holds the enemy's asset type id when its drop rate is
			// above zero, and 0 otherwise.
			int[] ary = new int[ num ];
			
			int j = 0;
			for( int max = mEnemyDataTbl.Count, i = 0;i<max;i++)
			{
				for( int max2 = mEnemyDataTbl[i].mEnemyParam.Count, k = 0;k<max2;k++)
				{
					if ( mEnemyDataTbl[ i ].mEnemyParam[ k ].mDropRate > 0 )
					{
						ary[ j ] = mEnemyDataTbl[ i ].mEnemyParam[ k ].mAssetTypeId; 
					}
					else
					{
						ary[ j ] = 0; 
					}
					j ++;
					
					
				}
				
			}
			GameContext.instance.mPlayerStat.setDropItem( ary );
		}
	}

	public void turnChangeAction( bool isPlayerTurn )
	{
		mComboGaugeScript.switchComboGauge( isPlayerTurn );
		mTotalDamageDisp.close();

	}

	public void gaugeDisp( bool isDisp )
	{
		mComboGaugeScript.gaugeDisp( isDisp );
	}

	public bool isGaugeDisp()
	{
		return mComboGaugeScript.isGaugeDisp();
	}

	public void initComboGauge()
	{
		mComboGaugeScript.gaugeDisp( true );
		mComboGaugeScript.resetCombo();
		
	}

	// フルコンボ中
	public void fullCombo( bool isDisp )
	{
		mComboGaugeScript.gaugeDisp( isDisp );
		mComboGaugeScript.resetCombo();
		mComboGaugeScript.mFullcomboSprite.gameObject.SetActive( isDisp );	// フルーコンボ文字

	}

	public bool isLoadEnd()
	{
		return mIsTextureLoadEnd;
	}


	public void saveEnemys()
	{


		for ( int i = 0; i < mEnemyEntryNum; ++ i )
		{
			NormalEnemyScript scrpt = getScript( i );

			saveEnemy( scrpt, i );
		}


	}

	public void saveEnemy( NormalEnemyScript scrpt, int i )
	{
		resumeEnemyStat stat = scrpt.getEnemyStat();
		// Keys use a two-digit index, so entry 3 is saved as EN_Life03 and EN_Dead03.
		string stri = i.ToString( "00" );

		
		PlayerPrefs.SetFloat( "EN_Life" + stri, stat.mTargetLife );
		PlayerPrefs.SetInt( "EN_Dead" + stri, ( stat.mIsDead ) ? 1 : 0 );

	}
	
	public void loadEnemys()
	{
		// Must follow makeEnemys for the same wave, since it relies on mEnemyEntryNum. A missing
		// key reads as life 0 and not dead, because the PlayerPrefs getters return 0 by default.
		for ( int i = 0; i < mEnemyEntryNum; ++ i )
		{
			clearFrontUseIndex( i );     // 先にFrontを消しておく

			string stri = i.ToString( "00" ); 
			
			NormalEnemyScript scrpt = getScript( i );

			resumeEnemyStat stat = new resumeEnemyStat();
			stat.mTargetLife = PlayerPrefs.GetFloat( "EN_Life" + stri );

			stat.mIsDead = ( PlayerPrefs.GetInt( "EN_Dead" + stri ) == 1 ) ? true : false;
			
			scrpt.resumeEnemy( stat );

			isDead[ i ] = stat.mIsDead;

		}

		// Front slots were cleared above, so setFrontEnemy reseats only the enemies restored as
		// alive.
		setFrontEnemy();

		mIsAllDead = false;
	}


	//
	// Critical Turn Info 処理
	//

	public bool initCriticalInfo( bool isBoss, bool isLastBattle )
	{
		bool ret = false;

		// The critical info turn is set to 3 only for a boss fight that is not the last battle;
		// every other case gets -1.
		if ( isBoss == true && isLastBattle == false )
		{
			ret = true;
		}

		if ( ret == true )
		{
			GameContext.instance.mPlayerStat.mCriticalInfoTurn = 3;
		}
		else
		{
			GameContext.instance.mPlayerStat.mCriticalInfoTurn = -1;
		}
	return ret;
	}

	public void updateCriticalInfo()
	{
		// Spawns the effect whenever the turn count is positive; the count is not changed here.
		if ( GameContext.instance.mPlayerStat.mCriticalInfoTurn > 0 )
		{
			GameObject cev = AssetBundleManager.DirectResourcesLoad( "Effect/CriticalInfoPrefab" ) as GameObject;
			if (cev)
			{
				GameObject effectObj = Instantiate( cev ) as GameObject;
				
				// Zero is set while the object has no parent, making it the world origin, and
				// assigning parent keeps that world position.
				effectObj.transform.localPosition = Vector3.zero; 
				effectObj.transform.parent = GameContext.instance.getGameControllerScript().mEffectHolder.transform;
				
				mCriticalInfoScript = effectObj.GetComponent< CriticalInfoScript >();

				mCriticalInfoScript.init();
			}
		}
	}

	public bool isCriticalInfoEnd()
	{
		// With no effect spawned, it reports finished.
		bool ret = true;

		if ( mCriticalInfoScript )
		{
			ret = mCriticalInfoScript.isDispEnd();
		}

		return ret;
	}

	public void closeCriticalInfo()
	{
		if ( mCriticalInfoScript )
		{
			GameObject.Destroy( mCriticalInfoScript.gameObject );
			mCriticalInfoScript = null;
		}

	}

	//
	// ボス登場演出
	//
	public void setBossEncount( bool isEncount )
	{
		// The boss encounter is always played on entry 0.
		NormalEnemyScript scrpt = getScript( 0 );
		scrpt.setBossEncount( isEncount );
	}

	public void tutorialAttrSet( CardParam.ATTR attr )
	{
		// Overwrites the attribute of the first enemy in the first wave.
		mEnemyDataTbl[ 0 ].mEnemyParam[ 0 ].mAttr = attr;
	}
}

[System.Serializable]
public class resumeEnemyStat
{
	/// <summary>
	/// A default stat means no life target and dead.
	/// </summary>
	public float mTargetLife = -1;
	public bool mIsDead = true;
}
