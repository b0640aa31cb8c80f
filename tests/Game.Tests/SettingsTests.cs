/*
 * Runs the settings panel for a player booted to the main screen. One test checks that sound and
 * push choices survive a restart of the same device, and the other that the asset download runs
 * its progress bar to the end. OpenSettings finds the panel once, and the local Tap clicks its
 * controls by paths relative to that panel.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class SettingsTests
	{
		readonly GameFixture mFixture;

		public SettingsTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		// the settings panel opened from the other tab of the menu
		GameObject OpenSettings()
		{
			mFixture.Tap("BB/mMainScreen/Menu/buttonOther");
			mFixture.Tap("BB/mMainScreen/PanelHolderPrefab(Clone)/_Other/Config");
			string path = "BB/mMainScreen/PanelHolderPrefab(Clone)/MenuHolder/Tab09/Config";
			Assert.True(GameFixture.RunUntil(() => GameFixture.Shown(path), 300));
			// The two frames after the panel shows let its controls set up before the first tap.
			PlayerLoop.RunFrames(2);
			return GameHost.Commands.Find(path);
		}

		static void Tap(GameObject root, string path)
		{
			// Find is relative to the panel root, so a path like BGM/Off names a child of the
			// settings panel; a missing child throws on the null result. Each click is followed by
			// two frames so the panel can react.
			Assert.True(UICamera.Click(root.transform.Find(path).gameObject), path);
			PlayerLoop.RunFrames(2);
		}

		[Fact]
		public void SoundAndPushChoicesAreKeptAcrossARestart()
		{
			mFixture.BootToMain("Quiet");
			GameObject panel = OpenSettings();
			Tap(panel, "BGM/Off");
			Tap(panel, "SE/Off");
			Tap(panel, "PNSevent/Off");
			Tap(panel, "SaveButton");
			// a push choice changed: the device registers with the push service before the save
			mFixture.Tap("CommonDialog/Button0");
			PlayerLoop.RunFrames(10);
			Assert.False(GameContext.instance.mConfig._bgm);
			Assert.False(GameContext.instance.mConfig._se);
			// News push was never tapped, so it is still on while event push is off.
			Assert.True(GameContext.instance.mConfig._pushNews);
			Assert.False(GameContext.instance.mConfig._pushEvent);
			Assert.NotNull(pNote.GetInstance().DeviceToken);
			// Restart keeps the data path, so the second Boot reads the saved choices back instead
			// of defaults.
			mFixture.Restart();
			mFixture.Boot();
			Assert.False(GameContext.instance.mConfig._bgm);
			Assert.False(GameContext.instance.mConfig._se);
			Assert.False(GameContext.instance.mConfig._pushEvent);
		}

		[Fact]
		public void TheAssetDownloadShowsItsProgressToTheEnd()
		{
			mFixture.BootToMain("Loader");
			GameObject panel = OpenSettings();
			Tap(panel, "DownloadButton");
			mFixture.Tap("CommonDialog/Button1");
			string shown = null;
			Assert.True(GameFixture.RunUntil(() => {
				DownloadProgressScript progress = UnityEngine.Object.FindObjectOfType<DownloadProgressScript>();
				if (progress != null)
				{
					shown = progress.mText.text + " " + progress.mSpriteBar.fillAmount;
				}
				// the end is told in a dialog
				if (GameFixture.Shown("CommonDialog/Button0"))
				{
					mFixture.Host.Click("CommonDialog/Button0");
				}
				// The loop ends only once a progress readout has been seen and the progress object
				// has since gone; shown keeps the last readout taken before that.
				return shown != null && progress == null;
			}));
			// every file of the server's asset list checked: the bar full
			Assert.Equal("ダウンロード中100％ 1", shown);
		}
	}
}
