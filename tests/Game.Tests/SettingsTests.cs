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

		// the settings panel opened from the menu, as a menu button's panel is made
		static GameObject OpenSettings()
		{
			MainScreenScript main = GameContext.instance.getMainScreenScript();
			GameObject panel = UnityEngine.Object.Instantiate(Resources.Load("Panel/Menu/Config") as GameObject) as GameObject;
			panel.transform.parent = main.mPanelHolderScript.transform;
			main.makePanel(panel.transform, null);
			PlayerLoop.RunFrames(2);
			return panel;
		}

		static void Tap(GameObject root, string path)
		{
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
			Assert.True(GameContext.instance.mConfig._pushNews);
			Assert.False(GameContext.instance.mConfig._pushEvent);
			Assert.NotNull(pNote.GetInstance().DeviceToken);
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
				return shown != null && progress == null;
			}));
			// every file of the server's asset list checked: the bar full
			Assert.Equal("ダウンロード中100％ 1", shown);
		}
	}
}
