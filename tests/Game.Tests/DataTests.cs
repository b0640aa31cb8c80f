/*
 * Checks how the client turns server data into game state and how its texts line up: stamina
 * recovery computed from login-style JSON, quest chapters and areas read from a quest info answer,
 * a scan of the game's source requiring every dialog id it names to have a row in
 * SystemMessage.txt, and the take-over screen's dialogs driven through the fixture. Player and
 * RecoveryTime build their objects through the same ConvertFromJson calls the client uses, so the
 * stamina tests run on parsed values. Ids turns the argument of each dialog call found by the scan
 * into one or more numbers, by parsing it, reflecting over the game assembly or searching the same
 * file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The shared "Game" collection serialises these tests with the other game test classes.
	/// </summary>
	[Collection("Game")]
	public class DataTests
	{
		readonly GameFixture mFixture;

		public DataTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		// the player's data as the login answer carries it, its last stamina update the given seconds ago
		static UserAccountData Player(double secondsAgo)
		{
			// The time comes from the game's own local clock and is formatted with the invariant
			// culture; the .fff part keeps fractions such as the half second in 1000.5.
			string last = DOCMTimeUtil.getLocalNow().AddSeconds(-secondsAgo).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
			Hashtable json = Dorbetor.NewJSON.JsonDecode("{\"name\":\"Taro\",\"stamina\":\"5\",\"stamina_max\":\"20\",\"stamina_last_date\":\"" + last + "\"}") as Hashtable;
			// ConvertFromJson receives a null reference and is relied on to create the object.
			UserAccountData data = null;
			UserAccountData.ConvertFromJson(ref data, json);
			return data;
		}

		static int RecoveryTime()
		{
			// The constructor requires a session, so a new one is built; only
			// stamina_recovery_time is read back.
			SystemInitData system = new SystemInitData(new SessionData(new Ralnezo.CmnAccount.SessionKey()));
			SystemInitData.ConvertFromJson(ref system, Dorbetor.NewJSON.JsonDecode("{\"stamina_recovery_time\":\"300\"}") as Hashtable);
			return system.StaminaRecoveryTime;
		}

		[Fact]
		public void StaminaComesBackOnePointPerInterval()
		{
			int recovery = RecoveryTime();
			// The half second shows the two strings' rounding: the 3499.5 s left to the maximum
			// shows as 0:58:19, while the 199.5 s left in the current interval shows as 3:20.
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
			// 5 + 24 = 29 points, capped at stamina_max 20.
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

			// The one category object in quest_info lands at Normal_Stage.
			QuestCategoryData normal = list.mQuestCategoryDataList[(int)QuestDataList.Category.Normal_Stage];
			Assert.Equal("Chapter 1: School", normal.mQuestStageData[0].mStageName);
			Assert.Equal(2, normal.mQuestAreaData.Length);
			QuestAreaData gate = normal.mQuestAreaData[0];
			// mQuestName holds quest_mst_id as a number, 101.
			Assert.Equal(101, gate.mQuestName);
			Assert.Equal(1, gate.mChapter);
			Assert.Equal("School gate", gate.mAreaName);
			Assert.Equal(102, gate.mNext);
			Assert.Equal(3, gate.mStamina);
			Assert.Equal((_Card.CardParam.ATTR)1, gate.mBossAttribute);
			Assert.Equal(1, gate.mIsOpen);
			// is_clear arrives as a JSON boolean, not a numeric string.
			Assert.False(gate.mIsClear);
			// The second quest lacks level_limit and the boss fields and is still read.
			Assert.Equal(0, normal.mQuestAreaData[1].mIsOpen);
			// A category absent from the answer stays null rather than empty.
			Assert.Null(list.mQuestCategoryDataList[(int)QuestDataList.Category.Special_Stage]);
		}

		// the id a call names: a number, a constant or enum member of the game, or a field or local set to numbers in the same file
		static IEnumerable<int> Ids(string name, string file)
		{
			int id;
			if (int.TryParse(name, out id))
			{
				return new[] { id };
			}
			// A bare identifier is found as "name = digits;" in the same file; every such
			// assignment counts, so the result may hold several ids or none.
			int dot = name.LastIndexOf('.');
			if (dot < 0)
			{
				return Regex.Matches(file, @"\b" + name + @"\s*=\s*(\d+)\s*;").Select(m => int.Parse(m.Groups[1].Value));
			}
			// The leading dot makes "Owner.Field" match only whole type names at the end of a full
			// name, with nested-type '+' turned into '.'.
			string owner = "." + name.Substring(0, dot);
			foreach (Type type in typeof(CommonDialog).Assembly.GetTypes())
			{
				// Static fields of any visibility cover constants and enum members alike; the
				// first type that matches wins.
				FieldInfo field = type.GetField(name.Substring(dot + 1), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
				if (field != null && ("." + type.FullName.Replace('+', '.')).EndsWith(owner, StringComparison.Ordinal))
				{
					return new[] { Convert.ToInt32(field.GetValue(null)) };
				}
			}
			// An unresolved name fails the test instead of being skipped.
			throw new Xunit.Sdk.XunitException("no constant " + name);
		}

		[Fact]
		public void EveryDialogIdTheCodeNamesHasItsText()
		{
			// Matches CommonDialog.ShowDialog, GetInstance().Show or Open on CommonDialog or a
			// generic over it, and ShowCommonDialog, with an optional (int) cast; it captures the
			// first argument only when it is a plain name or number followed by ',' or ')'.
			Regex call = new Regex(@"(?:CommonDialog\.ShowDialog|CommonDialog>?\.GetInstance\s*\(\s*\)\s*\.\s*(?:Show|Open)|\bShowCommonDialog)\s*\(\s*(?:\(\s*int\s*\)\s*)?([\w.]+)\s*[,)]");
			// The sources are searched from the parent directory of the GAME_RESOURCES path.
			string src = Path.GetDirectoryName(Environment.GetEnvironmentVariable("GAME_RESOURCES"));
			// Only lines starting with a digit are message rows; the id is the text before the
			// first tab.
			HashSet<int> rows = new HashSet<int>(File.ReadAllLines(Path.Combine(src, "Resources", "SystemMessage.txt"))
				.Where(l => l.Length > 0 && char.IsDigit(l[0])).Select(l => int.Parse(l.Substring(0, l.IndexOf('\t')))));
			List<string> missing = new List<string>();
			int named = 0;
			foreach (string path in Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories))
			{
				string file = File.ReadAllText(path);
				foreach (Match m in call.Matches(file))
				{
					foreach (int id in Ids(m.Groups[1].Value, file))
					{
						named++;
						// CommonDialog.CUSTOM_ID is accepted without a row.
						if (!rows.Contains(id) && id != CommonDialog.CUSTOM_ID)
						{
							missing.Add(id + " (" + m.Groups[1].Value + ", " + Path.GetFileName(path) + ")");
						}
					}
				}
			}
			// Requiring more than 300 named ids keeps a regex or path that finds nothing from
			// passing trivially.
			Assert.True(named > 300, named.ToString());
			// Each missing entry names the id, the argument text and the file.
			Assert.True(missing.Count == 0, string.Join("\n", missing));
		}

		[Fact]
		public void TheTakeOverDialogsShowTheirTexts()
		{
			mFixture.NewDevice();
			mFixture.Boot();
			string screen = "Boot/takeOverRoot/TakeOver/";
			mFixture.Tap("Boot/titleRoot/TakeOverButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(screen + "takeOverSendIdLabel")));
			mFixture.Host.Type(screen + "takeOverSendIdLabel", "NOSUCHID");
			mFixture.Host.Type(screen + "takeOverSendPasswordLabel", "secret12");
			mFixture.Tap(screen + "takeOverButton");
			Assert.Equal("This take-over ID does not exist.", mFixture.DialogText());
			// The check follows only the two typed password fields; no button is tapped before the
			// second dialog is read.
			mFixture.Host.Type(screen + "passwordSettingLabel", "secret12");
			mFixture.Host.Type(screen + "passwordRecomSettingLabel", "secret13");
			Assert.Equal("The passwords do not match.", mFixture.DialogText());
		}
	}
}
