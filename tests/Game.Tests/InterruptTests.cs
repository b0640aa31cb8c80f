using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the scenes that interrupt the login (a gacha commercial the server schedules) and the boot's network error
	[Collection("Game")]
	public class InterruptTests
	{
		const string CM = "Gacha_cm(Clone)/";

		private GameFixture mFixture;

		public InterruptTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		// the same device logs in again, through the login report
		void Login()
		{
			mFixture.Restart();
			mFixture.Boot();
			mFixture.Tap("Boot/titleRoot/TitleButton");
		}

		[Fact]
		public void TheScheduledCommercialPlaysOnceAndReportsItsEnd()
		{
			// the commercial is for players of level 2 and up
			GameServer.Account account = mFixture.BootToMain("Sora");
			Assert.Empty(account.ScenesSeen);
			// Thirty exp is rank 2, the level the commercial is scheduled for.
			account.Exp = 30;
			Login();
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(CM + "mScene01"), 3000), "no commercial");
			mFixture.Tap(CM + "NextButton");
			// scene 2: the first character the server's argument names
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(CM + "mScene02"), 60));
			Assert.Equal("Yumi", GameObject.Find(CM + "mScene02/original/gacha_cm_scene02_charactor_ogj/dummy_common_nameframe_blue_model/charaName/charaNameText").GetComponent<UILabel>().text);
			mFixture.Tap(CM + "SkipButton");
			Assert.True(GameFixture.RunUntil(mFixture.ReportDone, 3000), "no main screen");
			Assert.False(GameFixture.Shown("Gacha_cm(Clone)"));
			Assert.Contains("1", account.ScenesSeen);

			Login();
			bool shown = false;
			// The flag is kept across frames, so a commercial shown even for one frame before the
			// report ends still fails the test.
			Assert.True(GameFixture.RunUntil(() => (shown |= GameFixture.Shown("Gacha_cm(Clone)")) || mFixture.ReportDone(), 3000));
			Assert.False(shown);
		}

		[Fact]
		public void ABootWithTheServerDownShowsTheNetworkErrorAndARetryGoesOn()
		{
			// A new device, so the boot has no recorded user ID yet; the last assert needs the
			// boot to set one.
			mFixture.NewDevice();
			mFixture.Server.Stop();
			try
			{
				Application.LoadLevel("Boot");
				Assert.True(GameFixture.RunUntil(() => CommonDialog.Exists() && CommonDialog.GetInstance().IsShow() && CommonDialog.GetInstance().getID() == 157, 3000));
			}
			finally
			{
				// In finally, so the server runs again even when the wait fails; the other test
				// classes in the "Game" collection share it.
				mFixture.Server.Start();
			}
			// retried (again while the dialog comes back) until the boot goes on to the title
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown("Boot/titleRoot/TitleButton") || (GameFixture.Shown("CommonDialog/Button0") && mFixture.Host.Click("CommonDialog/Button0") && false)), "no title");
			Assert.False(string.IsNullOrEmpty(MonoBehaviourSingleton<ServerManager>.GetInstance().RecordUserID));
		}
	}
}
