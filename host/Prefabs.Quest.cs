// The start: the quest screens' prefabs (the quest lists and their buttons, helper rows, the deck select, the qualify dialog, the stamina panel, the opening and the result parts) as the scene files hold them
using System;
using HutongGames.PlayMaker;
using UnityEngine;

namespace GameHost
{
	public static partial class Prefabs
	{
		static partial void RegisterQuest()
		{
			PlayerLoop.RegisterPrefab("Panel/PanelHolderPrefab", PanelHolder);
			PlayerLoop.RegisterPrefab("Quest/QuestStageNode", () => ListNode("QuestStageNode", PanelState._Stat._QuestStageSelect, "SelectQuestStagePrefab"));
			PlayerLoop.RegisterPrefab("Quest/QuestAreaNode", () => ListNode("QuestAreaNode", PanelState._Stat._QuestAreaSelect, "SelectQuestAreaPrefab"));
			PlayerLoop.RegisterPrefab("Panel/PanelTabPrefab", () => new GameObject("PanelTab").AddComponent<PanelAddStatScript>().gameObject);
			PlayerLoop.RegisterPrefab("Panel/SelectQuestStagePrefab", StageButton);
			PlayerLoop.RegisterPrefab("Panel/SelectQuestAreaPrefab", AreaButton);
			PlayerLoop.RegisterPrefab("Panel/_QuestAreaSelect", HelperSelect);
			PlayerLoop.RegisterPrefab("Panel/_QuestFriendSelect", QuestDeckSelect);
			PlayerLoop.RegisterPrefab("Panel/SelectFriendPanelPrefab", HelperRow);
			PlayerLoop.RegisterPrefab("Panel/QuestQualifyDialogPanel", QuestQualify);
			PlayerLoop.RegisterPrefab("Panel/StaminaRecoverPanel", StaminaRecover);
			PlayerLoop.RegisterPrefab("TipsBGPrefab", Tips);
			PlayerLoop.RegisterPrefab("QuestResult/QuestResultPrefab", QuestResult);
			PlayerLoop.RegisterPrefab("QuestResult/ResultDispPrefab", ResultDisp);
			PlayerLoop.RegisterPrefab("QuestResult/EventResultPrefab", EventResult);
			PlayerLoop.RegisterPrefab("QuestResult/EventRewardPrefab", EventReward);
			PlayerLoop.RegisterPrefab("QuestResult/BattleEventResultPrefab", () => WithFsm<BattleEventResultScript>("BattleEventResultPrefab", Fsms.BattleEventResult));
			PlayerLoop.RegisterPrefab("QuestResult/NewComerDispPrefab", NewComer);
			Add<NewChallengerDispScript>("QuestResult/NewChallengerPrefab");
		}

		// a new card met in a quest's drops: a tap on it goes on
		static GameObject NewComer()
		{
			GameObject go = new GameObject("NewComerDispPrefab");
			go.AddComponent<NewComerScript>();
			go.AddComponent<BoxCollider>();
			return Scenes.Button(go, null, go, "OnClickNewComerButton");
		}

		// the main screen's panel holder with a quest list maker a category; the makers' chapters and quests are list nodes
		static GameObject PanelHolder()
		{
			GameObject go = new GameObject("PanelHolderPrefab");
			PanelHolderScript holder = go.AddComponent<PanelHolderScript>();
			int count = (int)QuestDataList.Category.CategoryMax;
			holder.mQuestPanelMakerScript = new QuestPanelMakerScript[count];
			for (int i = 0; i < count; i++)
			{
				GameObject maker = Scenes.Child(go, "QuestHolder" + i);
				maker.SetActive(false);
				QuestPanelMakerScript script = maker.AddComponent<QuestPanelMakerScript>();
				script.mStagePrefab = Resources.Load("Quest/QuestStageNode") as GameObject;
				script.mAreaPrefab = Resources.Load("Quest/QuestAreaNode") as GameObject;
				holder.mQuestPanelMakerScript[i] = script;
			}
			// the gacha page and the shop tab jump from their holders to the coin shop's
			Scenes.Child(go, "GachaHolder").SetActive(false);
			Scenes.Child(Scenes.Child(go, "Tab00"), "Shop");
			go.transform.Find("Tab00").gameObject.SetActive(false);
			GameObject coins = Scenes.Child(go, "CoinShopHolder");
			coins.SetActive(false);
			coins.AddComponent<PanelStateScript>().mStat = PanelState._Stat._CoinShop;
			coins.AddComponent<HolderContent>().mPrefab = "Panel/_CoinShop";
			return go;
		}

		// a node of the quest lists: the state it leads to and the button prefab that shows it in a list
		static GameObject ListNode(string name, PanelState._Stat stat, string button)
		{
			GameObject go = new GameObject(name);
			PanelMakerScript maker = go.AddComponent<PanelMakerScript>();
			maker.mPanelMakeList.mStat = stat;
			maker.mPanelMakeList.mPanelObjectName = button;
			return go;
		}

		// a chapter's button: its name, new and cleared marks, boss and background pictures
		static GameObject StageButton()
		{
			GameObject go = new GameObject("SelectQuestStagePrefab");
			PanelButtonScript button = go.AddComponent<PanelButtonScript>();
			button.mPanelButtonState = new PanelButtonState();
			button.mBadgeStat = Badge(button);
			PanelButtonQuestStageScript stage = go.AddComponent<PanelButtonQuestStageScript>();
			stage.mPanelButtonScript = button;
			Tap(go, "OnClickSelectStageSet");
			return go;
		}

		// a quest's button: name, stamina, boss attribute, clear marks; a tap goes to the helper select
		static GameObject AreaButton()
		{
			GameObject go = new GameObject("SelectQuestAreaPrefab");
			PanelButtonScript button = go.AddComponent<PanelButtonScript>();
			button.mPanelButtonState = new PanelButtonState();
			button.mBadgeStat = Badge(button);
			button.mJumpStat = PanelState._Stat._QuestAreaSelect;
			PanelButtonQuestAreaScript area = go.AddComponent<PanelButtonQuestAreaScript>();
			area.mPanelButtonScript = button;
			area.mClearSprName = new[] { "quest_clear_complete", "quest_clear" };
			area.mStarSprite = new GameObject[3];
			for (int i = 0; i < area.mStarSprite.Length; i++)
			{
				area.mStarSprite[i] = Scenes.Child(go, "Star" + i);
			}
			area.recoverPanelPrefab = Resources.Load("Panel/StaminaRecoverPanel") as GameObject;
			Tap(go, "OnClickSelectAreaSet");
			Scenes.Button(area.mDetailButtonObj, null, go, "questDetailButtonClick");
			return go;
		}

		// the helper list of a quest: a chosen helper leads on to the deck select
		static GameObject HelperSelect()
		{
			GameObject go = new GameObject("_QuestAreaSelect");
			PanelFriendSelectScript select = go.AddComponent<PanelFriendSelectScript>();
			select.sortString = new[] { "Level", "Attack" };
			select.matchingList = new[] { Fusion.CharaPanelController.InfoType.IT_LEVEL, Fusion.CharaPanelController.InfoType.IT_ATTACK };
			PanelButtonScript button = go.AddComponent<PanelButtonScript>();
			button.mPanelButtonState = new PanelButtonState();
			button.mBadgeStat = Badge(button);
			button.mJumpStat = PanelState._Stat._QuestFriendSelect;
			return go;
		}

		// a helper's row: the row script, its press-or-hold button and the box its height is read from
		static GameObject HelperRow()
		{
			GameObject go = new GameObject("SelectFriendPanelPrefab");
			go.AddComponent<BoxCollider>().size = new Vector3(600f, 120f, 1f);
			go.AddComponent<UIButtonMessage_PressHoldOrClick>();
			// the money the helper gives, as the row's format says it
			go.AddComponent<PanelButtonFriendSelectScript>().mLabelCoin.text = "+{0} money";
			return go;
		}

		// the deck select before a quest: a squad a page, the start button
		static GameObject QuestDeckSelect()
		{
			QuestDeckSelectControl select = Panel<QuestDeckSelectControl>("_QuestFriendSelect");
			QuestDeckControl deck = select.deckControlOriginal;
			deck.gangObject = new DeckMemberComponent[0];
			// each squad's arrows turn the select to the squad beside it
			Scenes.Button(deck.mButttonL.gameObject, null, select.gameObject, "OnClickLeft");
			Scenes.Button(deck.mButttonR.gameObject, null, select.gameObject, "OnClickRight");
			GameObject decide = Scenes.Child(select.gameObject, "DecideButton");
			decide.AddComponent<QuestDecideScript>();
			Tap(decide, "OnClickButton");
			return Digits(Root(select));
		}

		// the quest details in dialog 152: a picture slot for each enemy's drop, the boss's last
		static GameObject QuestQualify()
		{
			GameObject go = new GameObject("QuestQualifyDialogPanel");
			QuestQualifyDialogControl control = go.AddComponent<QuestQualifyDialogControl>();
			control.images = new UITexture[4];
			for (int i = 0; i < control.images.Length; i++)
			{
				GameObject slot = Scenes.Child(go, "Image" + i);
				slot.AddComponent<UISprite>();
				control.images[i] = slot.AddComponent<UITexture>();
			}
			return go;
		}

		// the panel of too little stamina: the stamina and the next point's time, the drink, the gold skulls and close
		static GameObject StaminaRecover()
		{
			GameObject go = new GameObject("StaminaRecoverPanel");
			StaminaRecoverPanelControllScript panel = go.AddComponent<StaminaRecoverPanelControllScript>();
			panel.mLabelStamina.text = "Not enough stamina: {0}/{1}";
			panel.mLabelNextTime.text = "Next point in {0}";
			Scenes.Button(go, "ItemButton", go, "OnClickItem");
			Scenes.Button(go, "CoinButton", go, "OnClickCoin");
			Scenes.Button(go, "CloseButton", go, "OnClickClose");
			return go;
		}

		// the tips shown while the quest starts: a tap goes on
		static GameObject Tips()
		{
			GameObject go = new GameObject("TipsBGPrefab");
			go.AddComponent<TipsBGScript>();
			Tap(go, "OnClickButton");
			return go;
		}

		// the quest result: stars, money counted up, the drops one by one; the button goes on
		static GameObject QuestResult()
		{
			QuestResultScript result = WithFsm<QuestResultScript>("QuestResultPrefab", Fsms.QuestResult).GetComponent<QuestResultScript>();
			// the quest's stars for balls and score, as their format says them
			result.mLabelUseBall.text = "{0} balls or fewer";
			result.mLabelGetScore.text = "{0} points or more";
			Scenes.Button(result.mButtonObj, null, result.gameObject, "OnClickButton");
			// a card met for the first time shows on the display the result makes from its prefab, the one a tap goes on from
			Drop(result, "mNewComerScript");
			return Arrays(result, 3);
		}

		// the exp result: the bond of the squad's five members, the quest's and the bond's exp and their total, the rank and its gauge,
		// the rank-up cut-in; the next button, and the rank-up's skip
		static GameObject ResultDisp()
		{
			GameObject go = WithFsm<ResultDispScript>("ResultDispPrefab", Fsms.ResultDisp);
			Transform[] icons = new Transform[5];
			Transform[] nothing = new Transform[5];
			for (int i = 0; i < 5; i++)
			{
				GameObject chara = Part(go, "DachiDo/Charas/Chara" + i);
				Part(chara, "Info/Value").AddComponent<UILabel>();
				Part(chara, "Up").AddComponent<UILabel>();
				Part(chara, "max");
				Part(chara, "Thumbnail").AddComponent<UITexture>();
				icons[i] = Part(chara, "UpIcon").transform;
				icons[i].gameObject.AddComponent<UISprite>();
				nothing[i] = Part(chara, "Nothing").transform;
			}
			foreach (string label in new[] { "DachiDo/Info/clear/clearExpValue", "DachiDo/Info/dachido/dachiExpValue", "DachiDo/Info/total/text/totalValue", "DachiDo/Info/rank/exp/Next", "LevelUp/RunkUpText", "LevelUp/StaminaUpText", "LevelUp/SubdeckUp" })
			{
				Part(go, label).AddComponent<UILabel>();
			}
			ResultDispScript disp = go.GetComponent<ResultDispScript>();
			typeof(ResultDispScript).GetField("mUpIcons", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(disp, icons);
			typeof(ResultDispScript).GetField("mDachiNothing", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(disp, nothing);
			Scenes.Button(go.transform.Find("mButtonTrns").gameObject, null, go, "GoNext");
			// the rank-up's skip shows with its cut-in
			Transform rankup = go.transform.Find("mRankupRoot");
			Scenes.Button(go.transform.Find("mRankupSkipButton").gameObject, null, go, "endRankup").transform.parent = rankup;
			rankup.gameObject.SetActive(false);
			return go;
		}

		// the object at a path below the root, made with the parts on the way
		static GameObject Part(GameObject root, string path)
		{
			GameObject go = root;
			foreach (string name in path.Split('/'))
			{
				Transform t = go.transform.Find(name);
				go = t != null ? t.gameObject : Scenes.Child(go, name);
			}
			return go;
		}

		// the event quest's result: clear points, achievement and box bonuses, the multiple and the distance run, each counted up; the next reward's distance; the OK button
		static GameObject EventResult()
		{
			EventResultScript result = WithFsm<EventResultScript>("EventResultPrefab", Fsms.EventResult).GetComponent<EventResultScript>();
			Arrays(result, 5);
			foreach (EVResultNumDisp num in result.mEVResultNumDisp)
			{
				num.mLabel.text = "{0}km";
			}
			// the fourth is the multiplier
			result.mEVResultNumDisp[3].mLabel.text = "×{0}";
			result.mLabelGetItemName.text = "Next: {0}";
			result.mLabelGetItemNum.text = "x{0}";
			result.mLabelDistance.text = "{0}km to go";
			result.mItemGetAnimation = Resources.Load("QuestResult/EventRewardPrefab") as GameObject;
			Scenes.Button(result.mButtonObj, null, result.gameObject, "OnClickOkButton");
			return result.gameObject;
		}

		// a reward reached on the way: the distance it lay at, the item; a tap goes on
		static GameObject EventReward()
		{
			GameObject go = new GameObject("EventRewardPrefab");
			evBakusouShinozakiScript reward = go.AddComponent<evBakusouShinozakiScript>();
			reward.mLabelDistance.text = "{0}km reached";
			Tap(go, "GoNext");
			return go;
		}

		// the script's view lists, each with n parts (stars, item slots, the battle types)
		static GameObject Arrays(MonoBehaviour owner, int n)
		{
			foreach (System.Reflection.FieldInfo f in owner.GetType().GetFields())
			{
				Type e = f.FieldType.GetElementType();
				Array current = f.GetValue(owner) as Array;
				bool plain = e != null && e.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(e) && e != typeof(string) && e.GetConstructor(Type.EmptyTypes) != null;
				if (e == null || (!plain && e != typeof(GameObject) && !typeof(Component).IsAssignableFrom(e)) || (current != null && current.Length > 0 && current.GetValue(0) != null))
				{
					continue;
				}
				Array parts = Array.CreateInstance(e, current != null && current.Length > 0 ? current.Length : n);
				for (int i = 0; i < parts.Length; i++)
				{
					GameObject part = Scenes.Child(owner.gameObject, f.Name + i);
					parts.SetValue(plain ? Parts(Activator.CreateInstance(e), part) : e == typeof(GameObject) ? (object)part : part.AddComponent(e), i);
				}
				f.SetValue(owner, parts);
			}
			return owner.gameObject;
		}

		// a PlayMaker-driven prefab: its FSM table (made for each copy), then the script whose state methods it runs
		static GameObject WithFsm<T>(string name, Action<Fsm> table) where T : Component
		{
			GameObject go = WithTable(new GameObject(name), table);
			go.AddComponent<T>();
			return go;
		}
	}
}
