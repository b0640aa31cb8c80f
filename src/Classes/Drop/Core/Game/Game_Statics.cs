/*
 * Score works out the points for beating an enemy or a boss and for clearing a stage, and adds
 * them to the player stats held in GameContext. Every award is scaled down when the ball limit
 * check in isLimitOver is true. GameStatic holds fixed tuning values and a Score object in a
 * singleton that is created on first access. It also hands out one StringBuilder that callers
 * share.
 */
using UnityEngine;
using System;
using System.Text;

[Serializable]
public class Score
{
	public float beatEnemy = 20000f;
	public float mulHpFull = 1.2f;
	public float mulCountFailed = 0.5f;
	public float beatBoss = 400000f;
	public float mulBossCountFailed = 0.5f;
	public float clearBonus = 300000f;
	public float mulClearCountFailed = 0.5f;

	/// <summary>
	/// The limit is 0 in VS battle and in any mode the switch doesn't list. In quest mode it is the
	/// current quest area's mBallQualify, and it stays 0 when no area data is found.
	/// </summary>
	private int getLimit()
	{
		int limit = 0;
		
		StageID.MODE mode = GameContext.instance.getGameMode();
		switch (mode)
		{
		case StageID.MODE.MODE_VS_BATTLE:
			limit = 0;
			break;
			
		case StageID.MODE.MODE_QUEST:
			int mstQuestID = GameContext.instance.QuestMstID;
			QuestAreaData questAreaData = GameContext.instance.GetQuestAreaData(GameContext.instance.mQuestCategory, mstQuestID);
			if (questAreaData != null)
			{
				limit = questAreaData.mBallQualify;
			}
			
			break;
			
		default:
			break;
		}

		return limit;
	}

	/// <summary>
	/// True only when the limit is positive and the remaining ball count is above it. With a limit
	/// of 5, 7 balls gives true and 5 balls gives false. A limit of 0 turns the check off.
	/// </summary>
	private bool isLimitOver()
	{
		bool limitOver = true;
		int limit = this.getLimit();
		if (0 >= limit)
		{
			limitOver = false;
		}
		else
		{
			int remainBall = GameContext.instance.mPlayerStat._ball;
			if (limit >= remainBall)
			{
				limitOver = false;
			}
		}

		return limitOver;
	}

	public void addScore()
	{
		bool limitOver = this.isLimitOver();

		float score = 0f;
		GameControllerScript gcs = GameContext.instance.getGameControllerScript();
		if (gcs.mIsBoss)
		{
			// Boss points shrink with the last shot count, which indexes this table. A count of 3
			// or more uses the last entry. With 2 shots the score is 400000 × 0.5 = 200000, and
			// 100000 when the limit is over.
			float[] mulList = { 1f, 0.8f, 0.5f, 0.2f };
			int shotNum = GameContext.instance.mPlayerStat._lastShotNum;
			if (shotNum >= mulList.Length-1)
			{
				shotNum = mulList.Length - 1;
			}

			float mulShotNum = mulList[shotNum];

			score = this.beatBoss;
			score *= mulShotNum;
			if (limitOver)
			{
				score *= this.mulBossCountFailed;
			}
		}
		else
		{
			// An ordinary enemy gives 20000 points, or 24000 at full life. Full life with the
			// limit over gives 24000 × 0.5 = 12000.
			score = this.beatEnemy;
			bool isLifeFull = this.isLifeFull();
			if (isLifeFull)
			{
				score *= this.mulHpFull;
			}

			if (limitOver)
			{
				score *= this.mulCountFailed;
			}
		}

		// CeilToInt rounds a fractional product up before it is added.
		GameContext.instance.mPlayerStat.addScore(Mathf.CeilToInt(score));
	}

	public void addClearScore()
	{
		bool limitOver = this.isLimitOver();
		
		float score = this.clearBonus;

		if (limitOver)
		{
			score *= this.mulClearCountFailed;
		}

		GameContext.instance.mPlayerStat.addScore(Mathf.CeilToInt(score));
	}

	public bool isLifeFull()
	{
		// Life counts as full when it is not below BaseLife, so a value above the base also counts
		// as full.
		bool isFull = true;
		float value = GameContext.instance.mPlayerStat.Life;
		float limit = GameContext.instance.mPlayerStat.BaseLife;
		if (limit > value)
		{
			isFull = false;
		}
		
		return isFull;
	}
}

public class GameStatic
{
	public float mFeverPower = 0;
	public Score mScore = new Score();
	public float mFeverTime = 3.0f;
	// 現状の値だと３変くらいを安定に遷移させることを推奨した。
	public float mBallLifeTime = 6f;
	public float mShootPower = 800f;
	public float mDefaultSwingPower = 2f;
	public float mVSTimeLimit = 600f;//10分
	public float mAddChackerFever = 0.083333336f;
	public int mResumeCount = 6;
	public float mSEVolume = 1f;

	
	private static GameStatic	s_Instance = null;
	public static StringBuilder TempStrBuilder = new StringBuilder (64);
	
	
	/// <summary>
	/// The instance is created and loaded on first access. After destroyInstance, the next access
	/// builds a new one with default values.
	/// </summary>
	public static GameStatic instance
	{
		get
		{
			if( s_Instance == null	)
			{
				createInstance();
			}
			return	s_Instance;
		}
	}
	public static void createInstance()
	{
		if( s_Instance == null	)
		{
			s_Instance = new GameStatic();
			s_Instance.load();
		}		
	}
	
	public static void destroyInstance()
	{
		s_Instance = null;
	}
	
	public static bool Exists()
	{
		return	!( s_Instance == null	);
	}
	
	public void load()
	{
	}
	
	/// <summary>
	/// Every caller gets the same builder, emptied. Its contents must be used before the next call,
	/// which clears them.
	/// </summary>
	public static StringBuilder getTempStrBuilder()
	{
		TempStrBuilder.Length = 0;
		return TempStrBuilder;
	}
	
}
