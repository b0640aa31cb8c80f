/*
 * Shows a two-layer battle background, a moving layer (mTexMove) and a back layer (mTexBG), whose
 * textures are swapped and animated with the clips named in anim. Loading runs as a small mode
 * chain driven by loadProc. setFileString picks the normal and boss background names and sets
 * MODE_LOAD_ENEMY, which loads the first thumbnail and moves to MODE_LOAD_BOSS, which loads the
 * second, assigns both layers and settles in MODE_WAIT. init must be called first because it
 * creates m_mode, and loadData turns true once both textures are in place. startWalk and walk then
 * rotate textures between the layers and play clip 1, while Update reports the clip's end through
 * isAnimEnd.
 */
using BackGround;
using UnityEngine;
using Util;

public class BackgroundAnimationScript : MonoBehaviour
{
	private enum MODE
	{
		MODE_WAIT,
		MODE_LOAD_ENEMY,
		MODE_LOAD_ENEMY_ERR,
		MODE_LOAD_BOSS,
		MODE_LOAD_BOSS_ERR
	}

	/// <summary>
	/// Clip names: index 0 is played when a clip finishes and index 1 for walking.
	/// </summary>
	public string[] anim;

	/// <summary>
	/// Seconds left in the current clip, counted down each frame in Update.
	/// </summary>
	public float mCount;

	private bool mIsAnimEnd;

	public UITexture mTexBG;

	public UITexture mTexMove;

	public Texture mTextureEnemy;

	public Texture mTextureBoss;

	public Texture mTextureNext;

	private bool isTextureLoadEnd;

	public TargetControllerScript mTargetControllerScript;

	/// <summary>
	/// 0 while a clip is running, 1 once it has finished and been replaced by clip 0.
	/// </summary>
	private int mStat;

	/// <summary>
	/// Holds the two background names (mBG00 normal, mBG01 boss) and the mWalk flag that decides
	/// how textures rotate.
	/// </summary>
	private BGAnimType mBGAnimType = new BGAnimType();

	private Mode<BackgroundAnimationScript, MODE> m_mode;

	/// <summary>
	/// Asset bundle request shared by the enemy and boss load modes; each Init replaces it and each
	/// Term releases it.
	/// </summary>
	private AssetBundleManager.AssetBundleLoading mAbls;

	private void Awake()
	{
	}

	private void Start()
	{
	}

	/// <summary>
	/// When the countdown from playAnimation runs out, clip 0 is started and the back layer hidden.
	/// playAnimation itself sets mStat back to 0 and activates mTexBG, so the hide and mStat = 1
	/// must come after it. mIsAnimEnd turns true one frame later.
	/// </summary>
	private void Update()
	{
		mCount -= Time.deltaTime;
		switch (mStat)
		{
		case 0:
			if (0f > mCount)
			{
				playAnimation(0);
				mTexBG.gameObject.active = false;
				mStat = 1;
			}
			break;
		case 1:
			mIsAnimEnd = true;
			break;
		}
	}

	public void loadProc()
	{
		m_mode.Proc();
	}

	public void MODE_WAIT_Init()
	{
	}

	public void MODE_WAIT_Proc()
	{
	}

	public void MODE_WAIT_Term()
	{
	}

	public void MODE_LOAD_ENEMY_Init()
	{
		isTextureLoadEnd = false;
		// Starts loading the normal background thumbnail, which MODE_LOAD_ENEMY_Proc polls.
		mAbls = BackGroundData.GetBgThumbnailLoader(mBGAnimType.mBG00);
		AssetBundleManager.LoadStart<Texture2D>(mAbls);
	}

	public void MODE_LOAD_ENEMY_Proc()
	{
		bool flag = AssetBundleManager.IsLoaded(mAbls);
		bool isError = mAbls.isError;
		isError = false;
		if (flag)
		{
			// Once loaded, the enemy texture is kept and the boss load follows;
			// MODE_LOAD_ENEMY_Term releases the request.
			mTextureEnemy = AssetBundleManager.GetObject<Texture2D>(mAbls);
			m_mode.Set(MODE.MODE_LOAD_BOSS);
		}
		else
		{
			GameContext.instance.AssetErrCheck<Texture2D>(mAbls);
			if (isError)
			{
				m_mode.Set(MODE.MODE_LOAD_ENEMY_ERR);
			}
		}
	}

	public void MODE_LOAD_ENEMY_Term()
	{
		AssetBundleManager.Release(mAbls);
	}

	/// <summary>
	/// Shows a two-button dialog: button 0 retries the enemy load and button 1 reboots the game,
	/// both through the dialog's next callback.
	/// </summary>
	public void MODE_LOAD_ENEMY_ERR_Init()
	{
		CommonDialog.GetInstance().SetButton0_CallBack(() =>
		{
			CommonDialog.GetInstance().SetNextCallBack(() =>
			{
				m_mode.Set(MODE.MODE_LOAD_ENEMY);
			});
			return -1;
		});
		CommonDialog.GetInstance().SetButton1_CallBack(() =>
		{
			CommonDialog.GetInstance().SetNextCallBack(delegate
			{
				GameContext.instance.sceneControllerScript.rebootGame();
			});
			return -1;
		});
		CommonDialog.GetInstance().Show(1);
	}

	public void MODE_LOAD_BOSS_Init()
	{
		isTextureLoadEnd = false;
		mAbls = BackGroundData.GetBgThumbnailLoader(mBGAnimType.mBG01);
		AssetBundleManager.LoadStart<Texture2D>(mAbls);
	}

	public void MODE_LOAD_BOSS_Proc()
	{
		bool flag = AssetBundleManager.IsLoaded(mAbls);
		bool isError = mAbls.isError;
		isError = false;
		if (flag)
		{
			mTextureBoss = AssetBundleManager.GetObject<Texture2D>(mAbls);
			isTextureLoadEnd = true;
			// The normal texture goes on the moving layer and the boss texture on the back layer;
			// mTextureNext is what startWalk will put on the moving layer next.
			mTexMove.mainTexture = mTextureEnemy;
			mTexMove.gameObject.active = true;
			mTexBG.mainTexture = mTextureBoss;
			mTexBG.gameObject.active = true;
			if (mBGAnimType.mWalk)
			{
				mTextureNext = mTextureEnemy;
			}
			else
			{
				mTextureNext = mTextureBoss;
			}
			m_mode.Set(MODE.MODE_WAIT);
		}
		else
		{
			GameContext.instance.AssetErrCheck<Texture2D>(mAbls);
			if (isError)
			{
				m_mode.Set(MODE.MODE_LOAD_BOSS_ERR);
			}
		}
	}

	public void MODE_LOAD_BOSS_Term()
	{
		AssetBundleManager.Release(mAbls);
		mAbls = null;
	}

	/// <summary>
	/// Same retry-or-reboot dialog as the enemy error mode, retrying the boss load instead.
	/// </summary>
	public void MODE_LOAD_BOSS_ERR_Init()
	{
		CommonDialog.GetInstance().SetButton0_CallBack(() =>
		{
			CommonDialog.GetInstance().SetNextCallBack(() =>
			{
				m_mode.Set(MODE.MODE_LOAD_BOSS);
			});

			return -1;
		});
		CommonDialog.GetInstance().SetButton1_CallBack(() =>
		{
			CommonDialog.GetInstance().SetNextCallBack(delegate
			{
				GameContext.instance.sceneControllerScript.rebootGame();
			});

			return -1;
		});
		CommonDialog.GetInstance().Show(1);
	}

	public void startGame()
	{
	}

	/// <summary>
	/// Resets the animation state and shows only the moving layer, opaque white. It then creates
	/// the mode runner in MODE_WAIT and a fresh bundle request, so it must run before loadProc or
	/// setFileString.
	/// </summary>
	public void init()
	{
		mIsAnimEnd = false;
		mCount = 0f;
		mTexBG.gameObject.active = false;
		mTexMove.gameObject.active = true;
		Color color = new Color(1f, 1f, 1f, 1f);
		mTexBG.color = color;
		mTexMove.color = color;
		m_mode = new Mode<BackgroundAnimationScript, MODE>(this);
		m_mode.Set(MODE.MODE_WAIT);
		mAbls = new AssetBundleManager.AssetBundleLoading();
	}

	public void startWalk()
	{
		// The texture currently on the moving layer is copied to the back layer so the old view
		// stays behind while the moving layer takes mTextureNext.
		mTexBG.mainTexture = mTexMove.mainTexture;
		mTexBG.gameObject.active = true;
		mTexMove.mainTexture = mTextureNext;
		mTexMove.gameObject.active = true;
		playAnimation(1);
	}

	public void walk()
	{
		// With mWalk the back layer gets mTextureNext. Otherwise the two layers swap textures,
		// using mTextureNext as the temporary: move=A, bg=B becomes move=B, bg=A and
		// mTextureNext=A.
		if (mBGAnimType.mWalk)
		{
			mTexBG.mainTexture = mTextureNext;
		}
		else
		{
			mTextureNext = mTexMove.mainTexture;
			mTexMove.mainTexture = mTexBG.mainTexture;
			mTexBG.mainTexture = mTextureNext;
		}
		playAnimation(1);
	}

	/// <summary>
	/// Only true has an effect, making the boss texture the next one; false keeps the previous
	/// choice.
	/// </summary>
	public void setBossBG(bool isBoss)
	{
		if (isBoss)
		{
			mTextureNext = mTextureBoss;
		}
	}

	public bool isAnimEnd()
	{
		return mIsAnimEnd;
	}

	/// <summary>
	/// Restarts clip anim[id] from the beginning and sets the countdown to the length of the
	/// component's default clip (Animation.clip), which Update uses to detect the end.
	/// </summary>
	public void playAnimation(int id)
	{
		mTexBG.gameObject.active = true;
		base.animation.Stop();
		base.animation.Play(anim[id], PlayMode.StopAll);
		mCount = base.animation.clip.length;
		mIsAnimEnd = false;
		mStat = 0;
	}

	public void setBackGroundColor(Color col)
	{
		float duration = 0.25f;
		// Both layers fade to col over a quarter second.
		TweenColor.Begin(mTexBG.gameObject, duration, col);
		TweenColor.Begin(mTexMove.gameObject, duration, col);
	}

	public void setFileString()
	{
		StageID.MODE gameMode = GameContext.instance.getGameMode();
		// Quest mode takes the normal and boss names from the quest area, and a QuestMstID of 0 or
		// less leaves the previous names. Other modes use the stage background for both.
		if (gameMode == StageID.MODE.QUEST)
		{
			int questMstID = GameContext.instance.QuestMstID;
			if (questMstID > 0)
			{
				QuestAreaData questAreaData = GameContext.instance.GetQuestAreaData(GameContext.instance.mQuestCategory, questMstID);
				mBGAnimType.mBG00 = questAreaData.BackGround;
				mBGAnimType.mBG01 = questAreaData.BackGroundBoss;
			}
		}
		else
		{
			mBGAnimType.mBG00 = GameContext.instance.mBattleStageData.Background;
			mBGAnimType.mBG01 = GameContext.instance.mBattleStageData.Background;
		}
		// Starts the load chain; loadProc must be called afterwards for it to progress.
		m_mode.Set(MODE.MODE_LOAD_ENEMY);
	}

	public bool loadData()
	{
		return isTextureLoadEnd;
	}

	/// <summary>
	/// Drops every texture reference and leaves the moving layer active.
	/// </summary>
	public void closeData()
	{
		mTexMove.gameObject.active = true;
		mTexBG.mainTexture = null;
		mTexMove.mainTexture = null;
		mTextureEnemy = null;
		mTextureBoss = null;
		mTextureNext = null;
	}
}
