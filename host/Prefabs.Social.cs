// The start: the menu and other tabs of the main screen, with the screens the panel holder keeps in its tree, and the prefabs of the bookmark, user search, greeting, profile and user data screens
using System;
using System.Reflection;
using UnityEngine;

namespace GameHost
{
	public static partial class Prefabs
	{
		/// <summary>
		/// The tab and holder entries use lambdas, so each load runs TabPanel or Holder again with
		/// its table and builds a fresh tree.
		/// </summary>
		static partial void RegisterSocial()
		{
			Add<GreetingDialog>("GreetingDialogContent");
			PlayerLoop.RegisterPrefab("Prefabs/BookmarkedUserPanel", BookmarkedUserPanel);
			PlayerLoop.RegisterPrefab("Prefabs/GreetedPanel", GreetedPanel);
			PlayerLoop.RegisterPrefab("Panel/Menu/BookmarkUser", BookmarkUserPanel);
			PlayerLoop.RegisterPrefab("Panel/Menu/UserSearch", UserSearchPanel);
			PlayerLoop.RegisterPrefab("Panel/Menu/UserProfile", UserProfilePanel);
			PlayerLoop.RegisterPrefab("Panel/Menu/GreetingList", GreetingListPanel);
			PlayerLoop.RegisterPrefab("Panel/Menu/UserData", UserDataPanel);
			PlayerLoop.RegisterPrefab("Panel/_Menu", () => TabPanel("_Menu", MenuButtons));
			PlayerLoop.RegisterPrefab("Panel/_Other", () => TabPanel("_Other", OtherButtons));
			PlayerLoop.RegisterPrefab("Panel/MenuHolder", () => Holder("MenuHolder", MenuTabs));
			PlayerLoop.RegisterPrefab("Panel/SubHolder", () => Holder("SubHolder", SubTabs));
		}

		// the menu tab's buttons: a screen the panel holder keeps in its own tree (MenuHolder/TabNN), or a panel of its own
		static readonly string[,] MenuButtons = {
			{ "EventNotice", "MenuHolder/Tab00" },
			{ "EventOpen", "MenuHolder/Tab01" },
			{ "EventClosed", "MenuHolder/Tab02" },
			{ "UserBoard", "SubHolder/UserBoardHolder" },
			{ "UserData", "MenuHolder/Tab04" },
			{ "Profile", "MenuHolder/Tab05" },
			{ "Bookmark", "MenuHolder/Tab06" },
			{ "Guild", "_Guild" },
			{ "Album", "_AlbumBonus" },
			{ "Item", "SubHolder/ItemHolder" },
		};

		/// <summary>
		/// Same pairs as the menu tab; a row's position becomes its button's index.
		/// </summary>
		static readonly string[,] OtherButtons = {
			{ "CodeInput", "MenuHolder/Tab07" },
			{ "Invite", "MenuHolder/Tab08" },
			{ "Config", "MenuHolder/Tab09" },
		};

		// the screens of the holder's tree and the prefab each shows while it is open
		static readonly string[,] MenuTabs = {
			{ "Tab00", "Panel/Event/EventNotice" },
			{ "Tab01", "Panel/Event/EventOpen" },
			{ "Tab02", "Panel/Event/EventClosed" },
			{ "Tab03", Prefabs.RESPECT_LIST },
			{ "Tab04", "Panel/Menu/UserData" },
			{ "Tab05", "Panel/Menu/UserProfile" },
			{ "Tab06", "Panel/Menu/BookmarkUser" },
			{ "Tab07", "Panel/Menu/CodeInput" },
			{ "Tab08", "Panel/Menu/Invite" },
			{ "Tab09", "Panel/Menu/Config" },
		};

		/// <summary>
		/// The first column names the screens reached as SubHolder/name, the second the prefab each
		/// screen shows.
		/// </summary>
		static readonly string[,] SubTabs = {
			{ "UserSearchHolder", "Panel/Menu/UserSearch" },
			{ "ItemHolder", ITEM_LIST },
			{ "PresentBoxHolder", PRESENT_BOX },
			{ "UserBoardHolder", Prefabs.USER_BOARD },
			{ "GreeHolder", "Panel/Menu/GreetingList" },
		};

		// a tab of the bottom menu: its help button, and a list of panel buttons (PanelButtonScript, OnClickSelect00)
		static GameObject TabPanel(string name, string[,] buttons)
		{
			// The button state is _Menu only when the panel is named exactly _Menu; any other
			// name, _Other included, gets _Other.
			GameObject go = new GameObject(name);
			PanelAddStatScript stat = go.AddComponent<PanelAddStatScript>();
			Scenes.Button(stat.mHelpButton, null, go, "OnClickHelp");
			for (int i = 0; i < buttons.GetLength(0); i++)
			{
				// Built with no target, since the PanelButtonScript that answers OnClickSelect00
				// is only added to the button afterwards; the target is then pointed at the button
				// itself.
				GameObject b = Button(go, buttons[i, 0], null, "OnClickSelect00");
				b.AddComponent<BoxCollider>();
				PanelButtonScript panel = b.AddComponent<PanelButtonScript>();
				b.GetComponent<UIButtonMessage>().target = b;
				panel.mPanelButtonState.mStat = go.name == "_Menu" ? PanelState._Stat._Menu : PanelState._Stat._Other;
				// The index is the table row, so Album in the menu table gets 8.
				panel.mPanelButtonState.mIndex = i;
				string to = buttons[i, 1];
				// A target starting with an underscore is taken as a state name, so "_Guild"
				// parses to PanelState._Stat._Guild; a name with no matching member makes
				// Enum.Parse throw.
				if (to.StartsWith("_", StringComparison.Ordinal))
				{
					panel.mJumpStat = (PanelState._Stat)Enum.Parse(typeof(PanelState._Stat), to);
				}
				else
				{
					// Other targets are holder paths, resolved only when the link starts.
					b.AddComponent<HolderLink>().mPath = to;
				}
			}
			return go;
		}

		static GameObject Holder(string name, string[,] tabs)
		{
			GameObject go = new GameObject(name);
			for (int i = 0; i < tabs.GetLength(0); i++)
			{
				// Each screen starts inactive, so its HolderContent makes its prefab only when the
				// screen is later activated.
				GameObject tab = Scenes.Child(go, tabs[i, 0]);
				tab.AddComponent<HolderContent>().mPrefab = tabs[i, 1];
				tab.SetActive(false);
			}
			return go;
		}

		// a child that sends its tap to a method of the target
		public static GameObject Button(GameObject parent, string name, GameObject target, string function)
		{
			// A new child is made on every call, even if one with that name already exists; a
			// later transform.Find returns the first one.
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			UIButtonMessage message = go.AddComponent<UIButtonMessage>();
			message.target = target;
			message.functionName = function;
			return go;
		}

		static void SetField(object owner, string name, object value)
		{
			// Only instance fields declared on or visible from the runtime type are found; a
			// private field of a base class does not match, and a name that is not found makes
			// SetValue throw on null.
			owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
		}

		// a scrolled panel: the scroll view at the root, the screen's controller on its child
		static T Scrolled<T>(string name, out GameObject root) where T : Component
		{
			// Callers return the root, not the controller's object, so the root is what gets
			// registered.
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
			// All four buttons send their messages to the row itself.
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
			// The pager buttons get their UIButtonMessage directly, not on a Btn child as in the
			// present box.
			c.mBtnPagePrev.gameObject.AddComponent<UIButtonMessage>().target = c.gameObject;
			c.mBtnPagePrev.GetComponent<UIButtonMessage>().functionName = "OnClickPagerPrev";
			c.mBtnPageNext.gameObject.AddComponent<UIButtonMessage>().target = c.gameObject;
			c.mBtnPageNext.GetComponent<UIButtonMessage>().functionName = "OnClickPagerNext";
			Button(c.gameObject, "BtnUserSearch", c.gameObject, "UserSearchClick");
			return root;
		}

		static GameObject UserSearchPanel()
		{
			GameObject root = new GameObject("UserSearch");
			BookmarkUser.UserSearchPanelControl c = root.AddComponent<BookmarkUser.UserSearchPanelControl>();
			UIInput input = c.mInputLabel.gameObject.AddComponent<UIInput>();
			input.label = c.mInputLabel;
			// The message must match the handler name exactly as written.
			Button(root, "BtnSearch", root, "SerachButtonClick");
			// the found player's row, with its buttons
			GameObject row = BookmarkedUserPanel();
			row.transform.parent = c.mUserRoot.transform;
			UnityEngine.Object.DestroyImmediate(c.mAddBtn);
			UnityEngine.Object.DestroyImmediate(c.mRemoveBtn);
			c.mAddBtn = row.transform.Find("BtnAdd").gameObject;
			// The controller's own add and remove objects are replaced by the row's buttons, found
			// by the names the row builder gave them, so switching these fields acts on the row's
			// buttons.
			c.mRemoveBtn = row.transform.Find("BtnRemove").gameObject;
			return root;
		}

		static GameObject UserProfilePanel()
		{
			GameObject root = new GameObject("UserProfile");
			UserProfile.UserProfileController c = root.AddComponent<UserProfile.UserProfileController>();
			// Set through SetField, so a non-public field is found as well.
			SetField(c, "mGreetedPanelPrefab", Resources.Load("Prefabs/GreetedPanel") as GameObject);
			Button(root, "BtnComment", root, "OpenCommentDialog");
			Button(root, "BtnGreetingList", root, "GoGreetingList");
			Button(root, "BtnRespect", root, "GoRespect");
			return root;
		}

		static GameObject GreetingListPanel()
		{
			GameObject root = new GameObject("GreetingList");
			Greeting.GreetingListPanelController c = root.AddComponent<Greeting.GreetingListPanelController>();
			c.mGreetedPanelPrefab = Resources.Load("Prefabs/GreetedPanel") as GameObject;
			Button(root, "BtnBack", root, "OnClickBack");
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

	// Points a panel button at a screen of the panel holder's tree, making the holder's MenuHolder and SubHolder once, as the scene held them.
	public class HolderLink : MonoBehaviour
	{
		public string mPath;

		void Start()
		{
			// Each link looks up the main screen's panel holder through the game context.
			Transform holder = GameContext.instance.getMainScreenScript().mPanelHolderScript.transform;
			foreach (string part in new[] { "MenuHolder", "SubHolder" })
			{
				// Built only when missing, so a second link starting finds the holders already
				// there and does not duplicate them.
				if (holder.Find(part) == null)
				{
					GameObject made = Instantiate(Resources.Load("Panel/" + part) as GameObject) as GameObject;
					// Instantiate adds a clone suffix to the name; renaming lets the Find above
					// and paths such as MenuHolder/Tab00 match it.
					made.name = part;
					made.transform.parent = holder;
				}
			}
			// A path with a slash descends, so MenuHolder/Tab06 finds Tab06 under MenuHolder; a
			// path that matches nothing passes null on.
			GetComponent<PanelButtonScript>().setChildTrans(holder.Find(mPath));
		}
	}

	// A screen of the holder's tree: its prefab is made while it shows and goes when it hides.
	public class HolderContent : MonoBehaviour
	{
		public string mPrefab;
		GameObject mMade;

		void OnEnable()
		{
			// Each enable makes a new copy of the prefab.
			mMade = Instantiate(Resources.Load(mPrefab) as GameObject) as GameObject;
			// Named after the last segment of the path, so Panel/Menu/UserData gives UserData.
			mMade.name = System.IO.Path.GetFileName(mPrefab);
			mMade.transform.parent = transform;
		}

		void OnDisable()
		{
			// The reference is cleared once the copy is destroyed, so the next enable starts with
			// a new one.
			if (mMade != null)
			{
				Destroy(mMade);
				mMade = null;
			}
		}
	}
}
