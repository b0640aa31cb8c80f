/*
 * Covers the game's start against the fake server: first boot and account creation, maintenance,
 * the terms and name entry, moving an account to a new device by take-over, the news ticker and
 * the main screen after login. NewDevice gives a fresh device identity, Restart keeps it, and Boot
 * or NewPlayer brings the game up on it, so the order of these calls decides which account a boot
 * uses. Each test checks both the UI and the server's account list.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the start: boot, name entry, terms, take-over, the main sequence, the login report and my page
	[Collection("Game")]
	public class StartTests
	{
		/// <summary>
		/// The fixture shared by the "Game" collection; it holds the fake server and the running
		/// game.
		/// </summary>
		private GameFixture mFixture;

		public StartTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		[Fact]
		public void FirstStartCreatesTheAccountAndTheSecondLogsIn()
		{
			mFixture.NewDevice();
			// Counted before the boot, so only the account created by this test is measured.
			int before = mFixture.Server.Accounts.Count;
			mFixture.Boot();
			Assert.Equal("ver 1.0.0:1", GameObject.Find("Boot/gameVerLabel").GetComponent<UILabel>().text);
			// The id that the server records for this device; the second boot must reuse it.
			string uuid = MonoBehaviourSingleton<ServerManager>.GetInstance().RecordUserID;
			Assert.False(string.IsNullOrEmpty(uuid));
			Assert.Equal(before + 1, mFixture.Server.Accounts.Count);
			// A restart keeps the device, so the second boot logs in as the same account instead
			// of creating one.
			mFixture.Restart();
			mFixture.Boot();
			Assert.Equal(uuid, MonoBehaviourSingleton<ServerManager>.GetInstance().RecordUserID);
			Assert.Equal(before + 1, mFixture.Server.Accounts.Count);
		}

		[Fact]
		public void MaintenanceShowsTheMaintenancePage()
		{
			mFixture.NewDevice();
			// Switched on for this test only; the finally block switches it off so that later
			// tests, which share the server, are not blocked by it.
			mFixture.Server.Maintenance = true;
			try
			{
				// Loads the boot scene directly and waits for the web view instead of the title.
				Application.LoadLevel("Boot");
				Assert.True(GameFixture.RunUntil(() => NativeWebView.Current != null && NativeWebView.Current.Url.Contains("/maintenance/disp/")));
			}
			finally
			{
				mFixture.Server.Maintenance = false;
			}
		}

		[Fact]
		public void TheTermsAreAskedOnceAndTheNameIsRegistered()
		{
			GameServer.Account account = mFixture.NewPlayer("Hana");
			Assert.NotNull(account);
			// 1 records that the terms were accepted, so they are not asked again.
			Assert.Equal(1, PlayerPrefs.GetInt("ACCEPTABLE_USE_POLICY"));
			Assert.Equal("Hana", GameContext.instance.mPlayerData.Name);
		}

		[Fact]
		public void AnEmptyNameIsRefused()
		{
			mFixture.NewDevice();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TitleButton");
			// Button1 of the dialog after the title leads on to the name entry.
			mFixture.Tap("CommonDialog/Button1");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("Boot/mInputNamePanel/mInput")));
			// Sets the input's value itself, so the field is empty when OK is tapped.
			GameObject.Find("Boot/mInputNamePanel/mInput").GetComponent<UIInput>().value = "";
			mFixture.Tap("Boot/mInputNamePanel/OkButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("CommonDialog/Contents")));
			Assert.Equal("Please enter a name.", GameObject.Find("CommonDialog/Contents").GetComponent<UILabel>().text);
		}

		[Fact]
		public void TakeOverMovesTheAccountToANewDevice()
		{
			// The second boot is on the same device, so it logs in to this account and sets the
			// take-over password.
			GameServer.Account account = mFixture.NewPlayer("Yuki");
			mFixture.Restart();
			mFixture.Boot();
			string screen = "Boot/takeOverRoot/TakeOver/";
			mFixture.Tap("Boot/titleRoot/TakeOverButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(screen + "passwordSettingLabel")));
			mFixture.Host.Type(screen + "passwordSettingLabel", "secret12");
			// The password is typed twice, in the setting field and in its confirmation field.
			mFixture.Host.Type(screen + "passwordRecomSettingLabel", "secret12");
			mFixture.Tap(screen + "takeOverPasswordSettingButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("CommonDialog/Button0")));
			// The take-over id that the new device has to send with the password.
			string id = GameContext.instance.mPlayerData.TakeOverId;
			Assert.False(string.IsNullOrEmpty(id));

			// A new device gets its own id, checked to differ from the account's, so the take-over
			// has something to move.
			mFixture.NewDevice();
			mFixture.Boot();
			string device = MonoBehaviourSingleton<ServerManager>.GetInstance().RecordUserID;
			Assert.NotEqual(account.Uuid, device);
			mFixture.Tap("Boot/titleRoot/TakeOverButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(screen + "takeOverSendIdLabel")));
			mFixture.Host.Type(screen + "takeOverSendIdLabel", id);
			mFixture.Host.Type(screen + "takeOverSendPasswordLabel", "secret12");
			mFixture.Tap(screen + "takeOverButton");
			// the account answers to the new device from now on, with its player
			Assert.True(GameFixture.RunUntil(() => GameContext.instance.mPlayerData.Name == "Yuki"));
			// The server now ties the account to the new device's id.
			Assert.Equal(device, account.Uuid);
		}

		// the take-over screen shows this device's id at once, and its return button leads back to the title
		[Fact]
		public void TheTakeOverScreenShowsItsIdAndLeadsBackToTheTitle()
		{
			GameServer.Account account = mFixture.NewPlayer("Rin");
			mFixture.Restart();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TakeOverButton");
			// isTakeOver turning true shows that the screen opened.
			Assert.True(GameFixture.RunUntil(() => UnityEngine.Object.FindObjectOfType<bootScript>().isTakeOver()));
			// The id must show on opening, before anything is typed.
			Assert.Equal(account.TakeOverId, GameObject.Find("Boot/takeOverRoot/TakeOver/takeOverIdLabel").GetComponent<UILabel>().text);
			mFixture.Tap("Boot/takeOverRoot/ReturnButton");
			Assert.True(GameFixture.RunUntil(() => !GameFixture.Shown("Boot/takeOverRoot")));
			mFixture.Tap("Boot/titleRoot/TitleButton");
			// From the title the game loads the "BB" scene.
			Assert.True(GameFixture.RunUntil(() => PlayerLoop.LoadedLevelName == "BB"), "no BB");
		}

		// the news ticker runs on my page through the server's news
		[Fact]
		public void TheNewsTickerRunsOnMyPage()
		{
			mFixture.BootToMain("Ticker");
			// The ticker text comes from the server's news; the wait is long because the bar
			// scrolls in after the main screen shows.
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("BB/mMainScreen/mADLinerScript/barObj")
				&& GameObject.Find("BB/mMainScreen/mADLinerScript/sprTxt").GetComponent<UILabel>().text == "  VS battles won bring medals: exchange them in the battle menu.", 900));
		}

		[Fact]
		public void MainScreenShowsThePlayerAndTheLoginBonusIsTaken()
		{
			GameServer.Account account = mFixture.BootToMain("Kenta");
			Assert.Equal("Kenta", GameObject.Find("BB/mMainScreen/mNameLabel").GetComponent<UILabel>().text);
			// A new player is shown with stamina 20.
			Assert.Equal("20", GameObject.Find("BB/mMainScreen/mStaminaValueLabel").GetComponent<UILabel>().text);
			// The first login takes the login bonus once, so one day is counted.
			Assert.Equal(1, account.BonusDays);
			// my page: the leader's attribute from the deck
			Assert.Equal("mypage_element_tora", GameObject.Find("BB/mMainScreen/PanelHolderPrefab(Clone)/_MyPage/leaderAttrIcon").GetComponent<UISprite>().spriteName);
		}
	}
}
