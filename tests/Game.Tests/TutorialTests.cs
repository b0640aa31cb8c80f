using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class TutorialTests
	{
		readonly GameFixture mFixture;

		public TutorialTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		static void Tap(GameObject root, string path)
		{
			UICamera.Click(root.transform.Find(path).gameObject);
			PlayerLoop.RunFrames(2);
		}

		[Fact]
		public void ANewPlayerChoosesAStarterCharacter()
		{
			mFixture.NewDevice();
			Application.LoadLevel("Boot");
			Assert.True(GameFixture.RunUntil(() => GameContext.instance != null && GameContext.instance.IsStartStat));
			PlayerLoop.RunFrames(100);
			GameServer.Account me = mFixture.Server.AccountBySid(GameContext.instance.mPlayerData.sId);
			GameObject mng = UnityEngine.Object.Instantiate(Resources.Load("Tutorial/TutorialMngPrefab") as GameObject) as GameObject;
			TutorialCharSelScript sel = mng.GetComponent<TutorialCharSelScript>();
			// the opening's pages and the guide's words, each tapped on when it may be, until the choice waits
			bool guided = false;
			for (int i = 0; i < 60; i++)
			{
				PlayerLoop.RunFrames(120);
				bool window = GameObject.Find("HowToWindow(Clone)") != null;
				guided |= window;
				if (guided && !window && !sel.mBlackBG.activeSelf)
				{
					break;
				}
				Tap(mng, "ButtonMap");
				Tap(mng, "ButtonBG");
			}
			Assert.True(guided);
			PlayerLoop.RunFrames(60);
			Assert.Equal("Hanako", sel.mCharacter[1].mLabelName.text);
			Tap(mng, "ButtonR");
			Assert.Equal("2 / 3", sel.mLabel.text);
			Tap(mng, "ButtonOK");
			Tap(CommonDialog.GetInstance().gameObject, "Button1");
			Assert.True(GameFixture.RunUntil(() => sel.isEnd(), 600));
			GameServer.Account.Card card = me.Cards[me.Cards.Count - 1];
			Assert.Equal("1002", card.MstId);
			Assert.Equal(card.Id.ToString(), me.Decks[0][0]);
			Assert.Equal(1, GameContext.instance.mPlayerData.TutorialIndex);
			Assert.Contains(GameContext.instance.mCardData, c => c.mCardID == 1002);
			UnityEngine.Object.Destroy(mng);
			PlayerLoop.RunFrames(2);
		}
	}
}
