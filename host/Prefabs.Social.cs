// The start: the prefabs of the bookmark, user search, greeting and profile screens, with the parts their code reaches
using System;
using System.Reflection;
using UnityEngine;

namespace GameHost
{
	public static partial class Prefabs
	{
		static partial void RegisterSocial()
		{
			Add<GreetingDialog>("GreetingDialogContent");
			PlayerLoop.RegisterPrefab("Prefabs/BookmarkedUserPanel", BookmarkedUserPanel);
			PlayerLoop.RegisterPrefab("Prefabs/GreetedPanel", GreetedPanel);
			PlayerLoop.RegisterPrefab("Panel/Menu/BookmarkUser", BookmarkUserPanel);
			PlayerLoop.RegisterPrefab("Panel/Menu/UserSearch", UserSearchPanel);
			PlayerLoop.RegisterPrefab("Panel/Menu/UserProfile", UserProfilePanel);
			PlayerLoop.RegisterPrefab("Panel/Menu/UserData", UserDataPanel);
		}

		// a child that sends its tap to a method of the target
		public static GameObject Button(GameObject parent, string name, GameObject target, string function)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			UIButtonMessage message = go.AddComponent<UIButtonMessage>();
			message.target = target;
			message.functionName = function;
			return go;
		}

		static void SetField(object owner, string name, object value)
		{
			owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
		}

		// a scrolled panel: the scroll view at the root, the screen's controller on its child
		static T Scrolled<T>(string name, out GameObject root) where T : Component
		{
			root = new GameObject(name);
			root.AddComponent<UIScrollView>();
			GameObject contents = new GameObject("Contents");
			contents.transform.parent = root.transform;
			return contents.AddComponent<T>();
		}

		static GameObject BookmarkedUserPanel()
		{
			GameObject go = new GameObject("BookmarkedUserPanel");
			go.AddComponent<BookmarkUser.BookmarkedUserPanelComponent>();
			Button(go, "BtnGreeting", go, "OnClickBtnGreeting");
			Button(go, "BtnRemove", go, "OnClickBtnRemove");
			Button(go, "BtnAdd", go, "OnClickBtnAdd");
			Button(go, "BtnProfile", go, "ShowUserProfile");
			return go;
		}

		static GameObject GreetedPanel()
		{
			GameObject go = new GameObject("GreetedPanel");
			go.AddComponent<GreetedPanelComponent>();
			return go;
		}

		static GameObject BookmarkUserPanel()
		{
			GameObject root;
			BookmarkUser.BookmarkUserPanelController c = Scrolled<BookmarkUser.BookmarkUserPanelController>("BookmarkUser", out root);
			c.mBookmarkUserPanelPrefab = Resources.Load("Prefabs/BookmarkedUserPanel") as GameObject;
			TweenPosition tween = c.mListHolder.AddComponent<TweenPosition>();
			tween.duration = 0.3f;
			tween.eventReceiver = c.gameObject;
			tween.callWhenFinished = "OnFinishAnimation";
			c.mBtnPagePrev.gameObject.AddComponent<UIButtonMessage>().target = c.gameObject;
			c.mBtnPagePrev.GetComponent<UIButtonMessage>().functionName = "OnClickPagerPrev";
			c.mBtnPageNext.gameObject.AddComponent<UIButtonMessage>().target = c.gameObject;
			c.mBtnPageNext.GetComponent<UIButtonMessage>().functionName = "OnClickPagerNext";
			Button(c.mTopArea.gameObject, "BtnUserSearch", c.gameObject, "UserSearchClick");
			return root;
		}

		static GameObject UserSearchPanel()
		{
			GameObject root = new GameObject("UserSearch");
			BookmarkUser.UserSearchPanelControl c = root.AddComponent<BookmarkUser.UserSearchPanelControl>();
			UIInput input = c.mInputLabel.gameObject.AddComponent<UIInput>();
			input.label = c.mInputLabel;
			Button(root, "BtnSearch", root, "SerachButtonClick");
			// the found player's row, with its buttons
			GameObject row = BookmarkedUserPanel();
			row.transform.parent = c.mUserRoot.transform;
			Button(c.mAddBtn, "Btn", row, "OnClickBtnAdd");
			Button(c.mRemoveBtn, "Btn", row, "OnClickBtnRemove");
			return root;
		}

		static GameObject UserProfilePanel()
		{
			GameObject root = new GameObject("UserProfile");
			UserProfile.UserProfileController c = root.AddComponent<UserProfile.UserProfileController>();
			SetField(c, "mGreetedPanelPrefab", Resources.Load("Prefabs/GreetedPanel") as GameObject);
			Button(root, "BtnComment", root, "OpenCommentDialog");
			Button(root, "BtnGreetingList", root, "GoGreetingList");
			return root;
		}

		static GameObject UserDataPanel()
		{
			GameObject root = new GameObject("UserData");
			root.AddComponent<UserInfo.UserDataPanelController>();
			Button(root, "BtnCoin", root, "OnClickPurchaseCoin");
			Button(root, "BtnAgeLimit", root, "OnClickExchangePiece");
			return root;
		}
	}
}
