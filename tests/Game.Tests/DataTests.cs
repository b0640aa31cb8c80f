using System;
using System.Collections;
using System.Globalization;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class DataTests
	{
		// the player's data as the login answer carries it, its last stamina update the given seconds ago
		static UserAccountData Player(double secondsAgo)
		{
			string last = DOCMTimeUtil.getLocalNow().AddSeconds(-secondsAgo).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
			Hashtable json = Dorbetor.NewJSON.JsonDecode("{\"name\":\"Taro\",\"stamina\":\"5\",\"stamina_max\":\"20\",\"stamina_last_date\":\"" + last + "\"}") as Hashtable;
			UserAccountData data = null;
			UserAccountData.ConvertFromJson(ref data, json);
			return data;
		}

		static int RecoveryTime()
		{
			SystemInitData system = new SystemInitData(new SessionData(new Ralnezo.CmnAccount.SessionKey()));
			SystemInitData.ConvertFromJson(ref system, Dorbetor.NewJSON.JsonDecode("{\"stamina_recovery_time\":\"300\"}") as Hashtable);
			return system.StaminaRecoveryTime;
		}

		[Fact]
		public void StaminaComesBackOnePointPerInterval()
		{
			int recovery = RecoveryTime();
			UserAccountData player = Player(1000.5);
			Assert.Equal(300, recovery);
			Assert.Equal(5, player.Stamina);
			// 1000.5 s / 300 s = 3 points
			Assert.Equal(8, player.GetCurrentStamina(recovery));
			// 15 points * 300 s = 4500 s after the last update: 3499.5 s from now
			Assert.Equal("0:58:19", player.GetRemainMaxStaminaString(recovery));
			// 100.5 s into the fourth interval
			Assert.Equal("3:20", player.GetNextStaminaTimeString(recovery));
		}

		[Fact]
		public void StaminaStopsAtTheMaximum()
		{
			int recovery = RecoveryTime();
			// 7200 s would give 24 points; 15 are missing
			UserAccountData player = Player(7200);
			Assert.Equal(20, player.GetCurrentStamina(recovery));
			Assert.Equal("0:00:00", player.GetRemainMaxStaminaString(recovery));
			Assert.Equal("0:00", player.GetNextStaminaTimeString(recovery));
		}

		[Fact]
		public void QuestAreasComeFromTheQuestInfoAnswer()
		{
			// the "quest/getInfo/" answer: per category, chapters by id, each with its quests and the player's progress
			string json = "{\"quest_info\":[{\"1\":{\"chapter_mst_id\":\"1\",\"chapter_type\":\"0\",\"prefab_id\":\"1\",\"stage_name\":\"Chapter 1: School\",\"quests\":["
				+ "{\"quest_mst_id\":\"101\",\"area_name\":\"School gate\",\"next\":\"102\",\"stamina\":\"3\",\"level_limit\":\"1\",\"boss_attribute\":\"1\",\"boss_name\":\"Gate keeper\","
				+ "\"is_open\":\"1\",\"is_new\":\"1\",\"is_clear\":false},"
				+ "{\"quest_mst_id\":\"102\",\"area_name\":\"Back yard\",\"next\":\"103\",\"stamina\":\"4\",\"is_open\":\"0\",\"is_new\":\"0\",\"is_clear\":false}]}}]}";
			QuestDataList list = new QuestDataList();
			list.UpdateQuestData(Dorbetor.NewJSON.JsonDecode(json) as Hashtable);

			QuestCategoryData normal = list.mQuestCategoryDataList[(int)QuestDataList.Category.Normal_Stage];
			Assert.Equal("Chapter 1: School", normal.mQuestStageData[0].mStageName);
			Assert.Equal(2, normal.mQuestAreaData.Length);
			QuestAreaData gate = normal.mQuestAreaData[0];
			Assert.Equal(101, gate.mQuestName);
			Assert.Equal(1, gate.mChapter);
			Assert.Equal("School gate", gate.mAreaName);
			Assert.Equal(102, gate.mNext);
			Assert.Equal(3, gate.mStamina);
			Assert.Equal((_Card.CardParam.ATTR)1, gate.mBossAttribute);
			Assert.Equal(1, gate.mIsOpen);
			Assert.False(gate.mIsClear);
			Assert.Equal(0, normal.mQuestAreaData[1].mIsOpen);
			Assert.Null(list.mQuestCategoryDataList[(int)QuestDataList.Category.Special_Stage]);
		}
	}
}
