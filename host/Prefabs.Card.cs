// The start: the card screens' prefabs (card pickers, profile, fusion, awakening, sale, card box, decks, album) as the scene files hold them
using System;
using System.Reflection;
using UnityEngine;

namespace GameHost
{
	public static partial class Prefabs
	{
		static partial void RegisterCard()
		{
			PlayerLoop.RegisterPrefab("CharaPanelPrefs", CharaPanel);
			PlayerLoop.RegisterPrefab("CharaSelectorPrefs", CharaSelector);
			PlayerLoop.RegisterPrefab("ProfilePrefs", Profile);
			PlayerLoop.RegisterPrefab("Panel/CardHolder", CardHolder);
			PlayerLoop.RegisterPrefab("Panel/_Card", CardTop);
			PlayerLoop.RegisterPrefab("Panel/AwakeTop", AwakeTop);
			PlayerLoop.RegisterPrefab("Panel/AwakeResult", AwakeResult);
			PlayerLoop.RegisterPrefab("Panel/_PowerUp", () => CardTab("Tab01"));
			PlayerLoop.RegisterPrefab("Panel/_SellMember", SellPanel);
			PlayerLoop.RegisterPrefab("Panel/OverGangboxPanel", OverGangbox);
			PlayerLoop.RegisterPrefab("Panel/_MemberSelect", DeckTop);
			PlayerLoop.RegisterPrefab("Panel/_MemberSelectMain", DeckMemberSelect);
			PlayerLoop.RegisterPrefab("Panel/_AlbumBonus", Album);
		}

		// a child at the path under root, made on the way
		static GameObject CardPart(GameObject root, string path)
		{
			Transform t = root.transform;
			foreach (string name in path.Split('/'))
			{
				Transform next = t.Find(name);
				if (next == null)
				{
					GameObject go = new GameObject(name);
					go.transform.SetParent(t, false);
					next = go.transform;
				}
				t = next;
			}
			return t.gameObject;
		}

		static T CardPart<T>(GameObject root, string path) where T : Component
		{
			GameObject go = CardPart(root, path);
			T c = go.GetComponent<T>();
			return c != null ? c : go.AddComponent<T>();
		}

		// a serialized field the scene sets (private ones too)
		static void CardSet(object owner, string field, object value)
		{
			FieldInfo f = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			f.SetValue(owner, value);
		}

		// a button of the pickers: its message (to the target's function, where given), its background sprite and its label
		static GameObject CardButton(GameObject root, string path, GameObject target = null, string function = null)
		{
			GameObject b = CardPart(root, path);
			b.AddComponent<BoxCollider>();
			UIButtonMessage message = b.AddComponent<UIButtonMessage>();
			message.target = target;
			message.functionName = function;
			CardPart<UISprite>(b, "Background/Sprite");
			CardPart<UILabel>(b, "Label");
			return b;
		}

		// one card of a picker: its marks (selected, in deck, locked, ...) start hidden
		static GameObject CharaPanel()
		{
			GameObject go = new GameObject("CharaPanel");
			CardPart<UILabel>(go, "Info/Label");
			CardPart<UIDragScrollView>(go, "Button");
			foreach (string mark in new[] { "Selected", "InDeck", "InSubDeck", "isNew", "isLocked", "isSpecial", "isCostOver", "Zeni", "isSameChara" })
			{
				CardPart(go, mark).SetActive(false);
			}
			go.AddComponent<Fusion.CharaPanelController>();
			return go;
		}

		// the card picker: two pages of fifteen that take turns in a scroll view, the count, the page and the arrows
		static GameObject CharaSelector()
		{
			GameObject go = new GameObject("CharaSelector");
			Fusion.CharaSelector selector = go.AddComponent<Fusion.CharaSelector>();
			GameObject info = CardPart(go, "Info0");
			CardPart<UILabel>(info, "Label");
			GameObject scroll = CardPart(go, "ScrollView");
			scroll.AddComponent<UIScrollView>();
			scroll.AddComponent<UICenterOnChild>();
			Transform[] pages = new Transform[2];
			Transform[] boxes = new Transform[2];
			for (int i = 0; i < 2; i++)
			{
				pages[i] = CardPart(scroll, "CharPage" + i).transform;
				boxes[i] = CardPart<UIGrid>(pages[i].gameObject, "CharBox").transform;
			}
			CardSet(selector, "mInfo0", info.transform);
			CardSet(selector, "mScrollView", scroll.transform);
			CardSet(selector, "mCharPage", pages);
			CardSet(selector, "mCharBox", boxes);
			foreach (string page in new[] { "Next", "Prev" })
			{
				CardSet(selector, "m" + page + "Button", CardButton(go, page + "Button", go, page));
			}
			return go;
		}

		// the card profile: the parts its code finds by path
		static GameObject Profile()
		{
			GameObject go = new GameObject("ProfilePrefs");
			go.AddComponent<UIRoot>();
			GameObject cam = CardPart(go, "Camera");
			cam.AddComponent<Camera>();
			GameObject top = CardPart(cam, "ProfilePageTop/ProfileTopRoot");
			CardPart<UISprite>(top, "BaseBoard/NamePlate");
			CardPart<UISprite>(top, "BaseBoard/Rarity");
			for (int i = 0; i < 10; i++)
			{
				CardPart<UISprite>(top, "BaseBoard/RarityPlate/Star" + i);
			}
			CardPart<UITexture>(top, "MainImage").gameObject.AddComponent<TweenAlpha>();
			// the face change (the code turns it on when a caller gives it something to do)
			GameObject face = CardPart(top, "FaceButton");
			face.AddComponent<BoxCollider>();
			face.AddComponent<UIButton>();
			CardPart<UISprite>(face, "Background");
			CardPart<UILabel>(face, "Label");
			UIButtonMessage_bis faceMessage = face.AddComponent<UIButtonMessage_bis>();
			faceMessage.target = go;
			faceMessage.functionName = "ChangeFace";
			CardPart<UILabel>(top, "NameScale/Name");
			foreach (string label in new[] { "Num", "Attack", "Defense", "HP", "Cost", "Friendship", "FriendshipLabel", "Exp/Lv", "Exp/Next" })
			{
				CardPart<UILabel>(top, "StatusTopRoot/" + label);
			}
			CardPart<TweenAlpha>(top, "StatusTopRoot");
			CardPart<Fusion.GaugeController>(top, "StatusTopRoot/Exp/Exp");
			CardPart(top, "StatusTopRoot/Exp/Exp/Bar");
			// the lock, the switch between status and introduction, and the close button
			string[,] buttons = { { "LockButton", "ToggleLock" }, { "ChangeButton", "ToggleMode" }, { "CloseButton", "EndProfile" } };
			for (int i = 0; i < buttons.GetLength(0); i++)
			{
				CardButton(top, buttons[i, 0], go, buttons[i, 1]);
			}
			ProfileController profile = go.AddComponent<ProfileController>();
			CardSet(profile, "mCharaButton", top.transform.Find("ChangeButton").gameObject);
			CardSet(profile, "mFaceButton", face);
			// the board the background is drawn on
			CardSet(profile, "mChart", CardPart<MeshFilter>(top, "Chart").gameObject);
			return go;
		}

		// the card screens that the panel holder keeps in its own tree: fusion (Tab01) and awakening (Tab02), each with its steps
		static GameObject CardHolder()
		{
			GameObject go = new GameObject("CardHolder");
			GameObject fusion = CardPart(go, "Tab01");
			fusion.AddComponent<Fusion.FusionController>();
			fusion.AddComponent<Fusion.BaseSelectController>();
			GameObject topGo = CardPart(fusion, "InnerHolder00/Tab");
			// the top's contents, and the result's, under the names their prefabs made them with (the guide looks for them)
			GameObject fuse = CardButton(topGo, "FusionTopPrefab(Clone)/FusionButton", null, "Fusion");
			GameObject baseChara = CardPart(topGo, "FusionTopPrefab(Clone)/BaseChara");
			CardPart(baseChara, "Unselected");
			CardPart<UITexture>(baseChara, "Selected/Image");
			Fusion.FusionTopController top = topGo.AddComponent<Fusion.FusionTopController>();
			CardSet(top, "mFusionButton", fuse);
			top.mBaseCharaTransform = baseChara.transform;
			// the material choice, under the name the prefab made it with
			GameObject materials = CardPart(fusion, "InnerHolder01/Tab/FusionMaterialSelectPrefab(Clone)");
			materials.AddComponent<Fusion.MaterialSelectController>();
			CardButton(materials, "DecideButton", materials, "Decide");
			GameObject resultGo = CardPart(fusion, "InnerHolder02/Tab/FusionResultPrefab(Clone)");
			CardPart<UITexture>(resultGo, "holder/MainImage");
			CardPart(resultGo, "FusionResultTopRoot");
			resultGo.AddComponent<Fusion.FusionResultController>();
			GameObject awake = CardPart(go, "Tab02");
			awake.AddComponent<Awaking.AwakingController>();
			awake.AddComponent<Awaking.BaseSelectController>();
			// the top and the result are made each time they show (their Start reads the base, the material and the new card)
			CardContent(awake, "InnerHolder00/Tab", "Panel/AwakeTop");
			CardPart(awake, "InnerHolder01/Tab").AddComponent<Awaking.MaterialSelectController>();
			CardContent(awake, "InnerHolder02/Tab", "Panel/AwakeResult");
			foreach (Transform tab in go.transform)
			{
				foreach (Transform inner in tab)
				{
					inner.gameObject.SetActive(false);
				}
				tab.gameObject.SetActive(false);
			}
			go.SetActive(false);
			return go;
		}

		static void CardContent(GameObject root, string path, string prefab)
		{
			GameObject tab = CardPart(root, path);
			tab.SetActive(false);
			tab.AddComponent<HolderContent>().mPrefab = prefab;
		}

		// the awakening's top: the base's status, the material button, the price and the awake button
		static GameObject AwakeTop()
		{
			GameObject go = new GameObject("AwakeTop");
			CardPart<UITexture>(go, "MainImage");
			CardButton(go, "Button", go, "DoAwake");
			CardPart(go, "Waiting");
			CardPart<UILabel>(go, "Base/Value");
			Awaking.AwakeController top = go.AddComponent<Awaking.AwakeController>();
			top.mMaterialSelectButton.AddComponent<BoxCollider>();
			Scenes.Button(top.mMaterialSelectButton, null, go, "GoToMaterialSelect");
			return go;
		}

		// the awakening's result: the old and the new card's values side by side, an up mark for each that grew
		static GameObject AwakeResult()
		{
			GameObject go = new GameObject("AwakeResult");
			CardPart<UITexture>(go, "Box/MainImage");
			CardPart<UILabel>(go, "Box/OldValue");
			CardPart<UILabel>(go, "Box/NewValue");
			GameObject[] ups = new GameObject[6];
			for (int i = 0; i < ups.Length; i++)
			{
				ups[i] = CardPart(go, "Box/Up" + i);
			}
			CardSet(go.AddComponent<Awaking.ResultController>(), "mUpIcons", ups);
			return go;
		}

		// the card tab: the card box, and the buttons to fusion, awakening, sale and the decks
		static GameObject CardTop()
		{
			GameObject go = CardTab(null);
			string[,] buttons = {
				{ "PowerUpButton", "_PowerUp" },
				{ "AwakeButton", "Tab02" },
				{ "SellButton", "_SellMember" },
				{ "DeckButton", "_MemberSelect" },
			};
			for (int i = 0; i < buttons.GetLength(0); i++)
			{
				GameObject b = CardButton(go, "Menu/" + buttons[i, 0]);
				PanelButtonScript panel = b.AddComponent<PanelButtonScript>();
				b.GetComponent<UIButtonMessage>().target = b;
				b.GetComponent<UIButtonMessage>().functionName = "OnClickSelect00";
				panel.mPanelButtonState.mStat = PanelState._Stat._Card;
				panel.mPanelButtonState.mIndex = i;
				if (buttons[i, 1].StartsWith("_", StringComparison.Ordinal))
				{
					panel.mJumpStat = (PanelState._Stat)Enum.Parse(typeof(PanelState._Stat), buttons[i, 1]);
				}
				else
				{
					b.AddComponent<CardHolderOpener>().mTab = buttons[i, 1];
				}
			}
			return go;
		}

		// the card tab (or one of its screens): the sort button the pickers use, and the step of the card holder it opens
		static GameObject CardTab(string tab)
		{
			GameObject go = new GameObject("CardTab");
			CardPart<UILabel>(go, "holder/SortButton/SortLabel");
			CardPart(go, "holder/SortButton").AddComponent<UIButtonMessage>();
			if (tab == null)
			{
				CardPart(go, "Box").AddComponent<MemberBox.MemberBoxController>();
			}
			else
			{
				go.AddComponent<CardHolderOpener>().mTab = tab;
			}
			return go;
		}

		static GameObject SellPanel()
		{
			GameObject go = CardTab(null);
			UnityEngine.Object.DestroyImmediate(go.transform.Find("Box").gameObject);
			GameObject sell = CardPart(go, "Sell");
			CardButton(sell, "FixedParts/FButton", sell, "ShowDialog");
			sell.AddComponent<Sell.SellController>();
			return go;
		}

		static GameObject OverGangbox()
		{
			GameObject go = new GameObject("OverGangboxPanel");
			go.AddComponent<OverGangboxPanelScript>().mLabelGangNum.text = "{0}";
			return go;
		}

		static GameObject DeckTop()
		{
			GameObject go = new GameObject("DeckTop");
			DeckEdit.DeckTopControl top = go.AddComponent<DeckEdit.DeckTopControl>();
			top.mCenterOnChild.gameObject.AddComponent<UIScrollView>();
			top.mLabelSubDeckDialogNum.text = "{0}";
			// a deck's panel: the five members' pictures and levels
			DeckEdit.DeckPanelComponent panel = top.mDeckPanelOriginal;
			panel.mMemberCard = new UITexture[5];
			panel.mMemberLv = new UILabel[5];
			for (int i = 0; i < 5; i++)
			{
				panel.mMemberCard[i] = CardPart<UITexture>(panel.gameObject, "Member" + i + "/Card");
				panel.mMemberLv[i] = CardPart<UILabel>(panel.gameObject, "Member" + i + "/Lv/Label");
				CardButton(panel.gameObject, "Member" + i + "/ChangeButton", panel.gameObject, "OnClickMemberChange_" + i);
			}
			// the total power: its title and a sprite a digit (deeper than the scene's parts are made up)
			TotalPowerComponent power = panel.mTotalPower;
			if (power.mTitle == null)
			{
				power.mTitle = CardPart<UISprite>(power.gameObject, "mTitle");
			}
			if (power.mNum.mBaseObj == null)
			{
				power.mNum.mBaseObj = CardPart(power.mNum.gameObject, "mBaseObj");
			}
			Number(power.mNum);
			return go;
		}

		static GameObject DeckMemberSelect()
		{
			GameObject go = CardTab(null);
			UnityEngine.Object.DestroyImmediate(go.transform.Find("Box").gameObject);
			// the tab's header with its back button, which the member select points at itself: it stands in the tab holder
			GameObject header = CardPart(go, "Header");
			header.AddComponent<PanelAddStatScript>();
			CardPart(header, "holder/buttonRev").AddComponent<UIButtonMessage_bis>();
			go.AddComponent<TabHeader>().mHeader = header;
			GameObject select = CardPart(go, "Select");
			DeckEdit.DeckMemberSelectController members = select.AddComponent<DeckEdit.DeckMemberSelectController>();
			// the remove button (はずす), shown first in the picker when the place holds a card
			GameObject remove = members.mRemoveButtonObject;
			remove.AddComponent<BoxCollider>();
			Scenes.Button(remove, null, select, "OnClickRemove");
			CardPart<UILabel>(remove, "Label").text = "はずす";
			remove.SetActive(false);
			return go;
		}

		static GameObject Album()
		{
			GameObject go = new GameObject("Album");
			Album.AlbumController album = go.AddComponent<Album.AlbumController>();
			album.cellHolders = new Transform[2];
			for (int i = 0; i < 2; i++)
			{
				GameObject holder = CardPart(go, "List/CellHolder" + i);
				holder.AddComponent<BoxCollider>();
				Album.CellHolderComponent cells = holder.AddComponent<Album.CellHolderComponent>();
				album.cellHolders[i] = holder.transform;
			}
			CardPart(go, "List").AddComponent<UIScrollView>();
			CardPart(go, "List").AddComponent<UICenterOnChild>();
			foreach (GameObject arrow in new[] { album.leftArrowRoot, album.rightArrowRoot })
			{
				arrow.AddComponent<UIButtonOffset>();
				arrow.AddComponent<UIButtonMessage_bis>();
				CardPart<UISprite>(arrow, "Sprite");
				CardPart<UILabel>(arrow, "Label");
			}
			GameObject cell = new GameObject("AlbumCell");
			cell.SetActive(false);
			cell.transform.SetParent(go.transform, false);
			cell.AddComponent<BoxCollider>();
			UIButtonMessage_PressHoldOrClick tap = cell.AddComponent<UIButtonMessage_PressHoldOrClick>();
			tap.targetClick = cell;
			tap.functionNameClick = "OnClickProfile";
			cell.AddComponent<TouchSE>();
			cell.AddComponent<Album.ListCellComponent>();
			album.listCellPref = cell;
			return go;
		}
	}

	// A tab's header (its PanelAddStatScript and back button) shown in the scene's tab holder while the tab is, as the panel system placed it
	public class TabHeader : MonoBehaviour
	{
		public GameObject mHeader;

		void Awake()
		{
			mHeader.transform.parent = GameContext.instance.getTabHolder().transform;
		}

		void OnDestroy()
		{
			if (mHeader != null)
			{
				Destroy(mHeader);
			}
		}
	}

	// Opens a step of the card holder that the main screen's panel holder keeps, made anew each visit as the scene makes these screens
	// (their code reads the player's cards when they wake and start): at once on a screen of its own, or on a tap of the panel button it sits on.
	public class CardHolderOpener : MonoBehaviour
	{
		public string mTab;

		void Start()
		{
			PanelHolderScript holder = GameContext.instance.getMainScreenScript().mPanelHolderScript;
			Transform old = holder.transform.Find("CardHolder");
			if (old != null)
			{
				DestroyImmediate(old.gameObject);
			}
			GameObject made = Instantiate(Resources.Load("Panel/CardHolder") as GameObject) as GameObject;
			made.name = "CardHolder";
			made.transform.parent = holder.transform;
			Transform cards = made.transform;
			PanelButtonScript button = GetComponent<PanelButtonScript>();
			if (button != null)
			{
				button.setChildTrans(cards.Find(mTab));
				return;
			}
			holder.jumpPanelFromTo(transform, cards.Find(mTab));
		}
	}
}
