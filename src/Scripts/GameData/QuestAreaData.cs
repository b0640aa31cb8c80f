/*
 * Holds one quest's master values and the player's progress on it, filled from a server JSON
 * hashtable. ConvertFromJson creates the object if needed and reads each field by its key. CopyTo
 * overwrites this object with every field of another object, and copyUserData overwrites only the
 * five progress fields. QuestCategoryData builds these per chapter and sets mChapter before the
 * JSON is read.
 */
using System;
using System.Collections;

/// <summary>
/// One quest (an "area" of a chapter): master values from the quest master, and the player's progress on it.
/// </summary>
[Serializable]
public class QuestAreaData
{
	/// <summary>
	/// An int, read from "quest_mst_id".
	/// </summary>
	public int mQuestName;
	public int mChapter;
	public string mAreaName = string.Empty;
	public string mPanelName = string.Empty;
	/// <summary>
	/// An int, read from "prefab_id".
	/// </summary>
	public int mPrefabName;
	public int mNext;
	public string mText = string.Empty;
	/// <summary>
	/// Read from "stamina". SetEventStamina overwrites it, and a later CopyTo or ConvertFromJson
	/// writes it again.
	/// </summary>
	public int mStamina;
	public int mLevelLimit;
	public int mBallQualify;
	public int mScoreQualify;
	/// <summary>
	/// Cast straight from the JSON int, so a number outside the enum is stored unchanged.
	/// </summary>
	public _Card.CardParam.ATTR mBossAttribute;
	public string mBossJob = string.Empty;
	public string mBossName = string.Empty;
	public string[] mBossMessage = new string[0];
	public string[] mNaviMessage = new string[0];
	public string mOpDemoName;
	public string mEffectiveFromStr = string.Empty;
	public string mEffectiveToStr = string.Empty;
	public string BackGround = string.Empty;
	public string BackGroundBoss = string.Empty;
	public bool GuideLine;
	public string LocationName = string.Empty;
	public string LocationTime = string.Empty;
	/// <summary>
	/// ConvertFromJson does not read these three panel fields; only CopyTo sets them.
	/// </summary>
	public string PanelBgImage = string.Empty;
	public string PanelBossImage = string.Empty;
	public string PanelBossName = string.Empty;

	// the player's progress
	public int mIsOpen;
	/// <summary>
	/// The open and new flags are ints from the JSON, while the three clear flags are bools.
	/// </summary>
	public int mIsNew;
	public bool mIsClear;
	public bool isBallClear;
	public bool isScoreClear;

	public void SetEventStamina(int stamina)
	{
		mStamina = stamina;
	}

	/// <summary>
	/// Takes every value of src.
	/// </summary>
	public void CopyTo(QuestAreaData src)
	{
		// A null source leaves this object unchanged.
		if (src == null) return;
		mQuestName = src.mQuestName;
		mChapter = src.mChapter;
		mAreaName = src.mAreaName;
		mPanelName = src.mPanelName;
		mPrefabName = src.mPrefabName;
		mNext = src.mNext;
		mText = src.mText;
		mStamina = src.mStamina;
		mLevelLimit = src.mLevelLimit;
		mBallQualify = src.mBallQualify;
		mScoreQualify = src.mScoreQualify;
		mBossAttribute = src.mBossAttribute;
		mBossJob = src.mBossJob;
		mBossName = src.mBossName;
		// Arrays are reference types, so after this assignment both objects share the same message
		// arrays, and an element changed later shows in both.
		mBossMessage = src.mBossMessage;
		mNaviMessage = src.mNaviMessage;
		mOpDemoName = src.mOpDemoName;
		mEffectiveFromStr = src.mEffectiveFromStr;
		mEffectiveToStr = src.mEffectiveToStr;
		BackGround = src.BackGround;
		BackGroundBoss = src.BackGroundBoss;
		GuideLine = src.GuideLine;
		LocationName = src.LocationName;
		LocationTime = src.LocationTime;
		PanelBgImage = src.PanelBgImage;
		PanelBossImage = src.PanelBossImage;
		PanelBossName = src.PanelBossName;
		// Progress is copied last through copyUserData, so CopyTo and copyUserData agree on which
		// five fields count as progress.
		copyUserData(src);
	}

	/// <summary>
	/// Takes the player's progress from src (the "quest/getDataInfo/" answer).
	/// </summary>
	public void copyUserData(QuestAreaData src)
	{
		if (src == null) return;
		mIsOpen = src.mIsOpen;
		mIsNew = src.mIsNew;
		mIsClear = src.mIsClear;
		isBallClear = src.isBallClear;
		isScoreClear = src.isScoreClear;
	}

	public static void ConvertFromJson(Hashtable rjson, ref QuestAreaData data)
	{
		// A null data gets a fresh object even when rjson is null, so the caller always gets an
		// instance back.
		if (data == null) data = new QuestAreaData();
		if (rjson == null) return;
		// Each read passes the field's current value as its last argument, so a value set before
		// the call, such as mChapter, is what QuestJson receives for that key.
		data.mQuestName = QuestJson.Int(rjson, "quest_mst_id", data.mQuestName);
		data.mChapter = QuestJson.Int(rjson, "chapter_mst_id", data.mChapter);
		data.mAreaName = QuestJson.Str(rjson, "area_name", data.mAreaName);
		data.mPanelName = QuestJson.Str(rjson, "panel_name", data.mPanelName);
		data.mPrefabName = QuestJson.Int(rjson, "prefab_id", data.mPrefabName);
		data.mNext = QuestJson.Int(rjson, "next", data.mNext);
		data.mText = QuestJson.Str(rjson, "text", data.mText);
		data.mStamina = QuestJson.Int(rjson, "stamina", data.mStamina);
		data.mLevelLimit = QuestJson.Int(rjson, "level_limit", data.mLevelLimit);
		data.mBallQualify = QuestJson.Int(rjson, "ball_qualify", data.mBallQualify);
		data.mScoreQualify = QuestJson.Int(rjson, "score_qualify", data.mScoreQualify);
		data.mBossAttribute = (_Card.CardParam.ATTR)QuestJson.Int(rjson, "boss_attribute", (int)data.mBossAttribute);
		data.mBossJob = QuestJson.Str(rjson, "boss_job", data.mBossJob);
		data.mBossName = QuestJson.Str(rjson, "boss_name", data.mBossName);
		data.mBossMessage = QuestJson.Lines(rjson, "boss_message", data.mBossMessage);
		data.mNaviMessage = QuestJson.Lines(rjson, "navi_message", data.mNaviMessage);
		data.mOpDemoName = QuestJson.Str(rjson, "op_demo_name", data.mOpDemoName);
		data.mEffectiveFromStr = QuestJson.Str(rjson, "effective_from", data.mEffectiveFromStr);
		data.mEffectiveToStr = QuestJson.Str(rjson, "effective_to", data.mEffectiveToStr);
		data.BackGround = QuestJson.Str(rjson, "background", data.BackGround);
		data.BackGroundBoss = QuestJson.Str(rjson, "background_boss", data.BackGroundBoss);
		data.GuideLine = QuestJson.Bool(rjson, "guide_line", data.GuideLine);
		data.LocationName = QuestJson.Str(rjson, "location_name", data.LocationName);
		data.LocationTime = QuestJson.Str(rjson, "location_time", data.LocationTime);
		// Progress keys are read together with the master keys, so one quest table from the server
		// fills both parts.
		data.mIsOpen = QuestJson.Int(rjson, "is_open", data.mIsOpen);
		data.mIsNew = QuestJson.Int(rjson, "is_new", data.mIsNew);
		data.mIsClear = QuestJson.Bool(rjson, "is_clear", data.mIsClear);
		data.isBallClear = QuestJson.Bool(rjson, "is_ball_clear", data.isBallClear);
		data.isScoreClear = QuestJson.Bool(rjson, "is_score_clear", data.isScoreClear);
	}
}
