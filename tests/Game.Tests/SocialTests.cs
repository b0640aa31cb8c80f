using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class SocialTests
	{
		readonly GameFixture mFixture;

		public SocialTests(GameFixture fixture)
		{
			mFixture = fixture;
		}

		// a new device booted until it is logged in, and the server's record of its player
		GameServer.Account Boot(string name)
		{
			mFixture.NewDevice();
			Application.LoadLevel("Boot");
			Assert.True(GameFixture.RunUntil(() => GameContext.instance != null && GameContext.instance.IsStartStat));
			PlayerLoop.RunFrames(100);
			GameServer.Account a = mFixture.Server.AccountBySid(GameContext.instance.mPlayerData.sId);
			a.Name = name;
			return a;
		}

		static GameObject Open(string panel)
		{
			GameObject go = UnityEngine.Object.Instantiate(Resources.Load(panel) as GameObject) as GameObject;
			PlayerLoop.RunFrames(2);
			return go;
		}

		static void Tap(GameObject root, string path)
		{
			Assert.True(UICamera.Click(root.transform.Find(path).gameObject), path);
			PlayerLoop.RunFrames(2);
		}

		// types the id and taps search; true when the answer shows the root expected
		static bool Search(BookmarkUser.UserSearchPanelControl search, string id, GameObject shown)
		{
			search.mInputLabel.GetComponent<UIInput>().value = id;
			Tap(search.gameObject, "BtnSearch");
			return GameFixture.RunUntil(() => shown.activeSelf, 300);
		}

		[Fact]
		public void SearchBookmarkAndGreetAPlayer()
		{
			GameServer.Account friend = Boot("Kenji");
			GameServer.Account me = Boot("Taro");
			BookmarkUser.UserSearchPanelControl search = Open("Panel/Menu/UserSearch").GetComponent<BookmarkUser.UserSearchPanelControl>();

			Assert.True(Search(search, "100000000", search.mWarnRoot));
			Assert.True(Search(search, friend.PublicId, search.mUserRoot));
			BookmarkUser.BookmarkedUserPanelComponent row = search.GetComponentInChildren<BookmarkUser.BookmarkedUserPanelComponent>();
			Assert.Equal("Kenji", row.mName.text);
			Assert.True(search.mAddBtn.activeSelf);
			Tap(search.mAddBtn, "Btn");
			Tap(CommonDialog.GetInstance().gameObject, "Button1");
			Assert.True(GameFixture.RunUntil(() => search.mRemoveBtn.activeSelf, 300));
			Assert.Equal(new[] { friend.PublicId }, me.Bookmarks.ToArray());
			Assert.Equal("1 / 20", search.mBookMarkNum.text);

			Tap(row.gameObject, "BtnGreeting");
			GameFixture.RunUntil(() => CommonDialog.IsShowDialog(), 100);
			GreetingDialog.GetInstance().inputText.value = "Hello!";
			Tap(CommonDialog.GetInstance().gameObject, "Button0");
			Assert.True(GameFixture.RunUntil(() => friend.Greetings.Count == 1, 300));
			Assert.Equal("Hello!", friend.Greetings[0].Message);
			Assert.Equal(me.PublicId, friend.Greetings[0].FromPublicId);
		}
	}
}
