// The start: the VS battle's panels (top menu, opponent lists, deck confirm, history, ranking, rewards) and the medal exchange, as their prefabs would hold them
using System;
using MedalExchange;
using UnityEngine;

namespace GameHost
{
	public static partial class Prefabs
	{
		static partial void RegisterBattle()
		{
			// The top menu: each Scenes.Button call hooks a named child to a handler on the menu
			// itself, found by its string name, so renaming a handler on
			// BattleTopMenuControlVer103 needs the matching string changed here too.
			PlayerLoop.RegisterPrefab("Panel/_Battle", () => {
				BattleTopMenuControlVer103 menu = Panel<BattleTopMenuControlVer103>("_Battle");
				// The ranking area gets a BoxCollider because NGUI only takes touches on objects
				// that have a collider.
				menu.rankingMenuTop.AddComponent<BoxCollider>();
				menu.battle_top_banner_dl.gameObject.SetActive(false);
				Scenes.Button(menu.gameObject, "PlayerSelectButton", menu.gameObject, "PlayerSelectButtonClick");
				Scenes.Button(menu.gameObject, "TicketButton", menu.gameObject, "BattleTicketMenuButtonClick");
				Scenes.Button(menu.gameObject, "HistoryButton", menu.gameObject, "BattleHistoryMenuButtonClick");
				Scenes.Button(menu.gameObject, "RankingButton", menu.gameObject, "BattleRankingMenuButtonClick");
				Scenes.Button(menu.gameObject, "MedalExchangeButton", menu.gameObject, "BattleMedalExchangeMenuButtonClick");
				return Root(menu);
			});
			// The plain VS result is built by VsResult below. The grade-up result after it is a
			// bare object whose whole body is its own button.
			PlayerLoop.RegisterPrefab("QuestResult/VSResultPrefab", VsResult);
			PlayerLoop.RegisterPrefab("QuestResult/VSResultGradeUpPrefab", () => {
				GameObject gradeUp = new GameObject("VSResultGradeUpPrefab");
				gradeUp.AddComponent<QuestResultLevelUpScript>();
				return Scenes.Button(gradeUp, null, gradeUp, "OnClickButton");
			});
			// The ranking announcement is a single component on a new object, with no wiring.
			PlayerLoop.RegisterPrefab("BattleRankingAnnounceContent", () => new GameObject("BattleRankingAnnounceContent").AddComponent<BattleRankingAnnounceDialog>().gameObject);
			// Each opponent list gets a row prefab tied to its own deck confirm stat, plus buttons
			// to the other two lists. Faces then fills the card faces and returns the root, and
			// Digits walks everything under that root.
			PlayerLoop.RegisterPrefab("Panel/_BattlePlayerSelect", () => {
				BattleTopControlNormalVer103 top = Panel<BattleTopControlNormalVer103>("_BattlePlayerSelect");
				top.playerListOrigin = PlayerRow(top, PanelState._Stat._BattleStageSelect);
				Button(top, "RevengeButton", "OnClickRevenge", out top.revengeButtonOn, out top.revengeButtonOff);
				Button(top, "GuildHelpButton", "OnClickGuildHelp", out top.guildHelpButtonOn, out top.guildHelpButtonOff);
				return Digits(Faces(top));
			});
			PlayerLoop.RegisterPrefab("Panel/_BattlePlayerRevengeSelect", () => {
				BattleTopControlRevengeVer103 top = Panel<BattleTopControlRevengeVer103>("_BattlePlayerRevengeSelect");
				top.playerListOrigin = PlayerRow(top, PanelState._Stat._BattlePlayerRevengeStageSelect);
				GameObject off;
				// The panel keeps only the lit face of NormalButton. The unlit face is still made
				// and stays under the button.
				Button(top, "NormalButton", "OnClickNormal", out top.normalButtonOn, out off);
				Button(top, "GuildHelpButton", "OnClickGuildHelp", out top.guildHelpButtonOn, out top.guildHelpButtonOff);
				return Digits(Faces(top));
			});
			PlayerLoop.RegisterPrefab("Panel/_BattlePlayerGuildHelpSelect", () => {
				BattleTopControlGuildHelpVer103 top = Panel<BattleTopControlGuildHelpVer103>("_BattlePlayerGuildHelpSelect");
				top.playerListOrigin = PlayerRow(top, PanelState._Stat._BattlePlayerGuildHelpStageSelect);
				GameObject off;
				Button(top, "NormalButton", "OnClickNormal", out top.normalButtonOn, out off);
				Button(top, "RevengeButton", "OnClickRevenge", out top.revengeButtonOn, out top.revengeButtonOff);
				return Digits(Faces(top));
			});
			// Each of the four stats gets a deck confirm panel at "Panel/" plus its enum name. For
			// example, _BattleHistoryStageSelect is registered as
			// "Panel/_BattleHistoryStageSelect".
			foreach (PanelState._Stat stat in new[] { PanelState._Stat._BattleStageSelect, PanelState._Stat._BattlePlayerRevengeStageSelect,
				PanelState._Stat._BattlePlayerGuildHelpStageSelect, PanelState._Stat._BattleHistoryStageSelect })
			{
				// The name is computed once per stat, so each lambda captures its own string and
				// builds the panel for that stat.
				string name = stat.ToString();
				PlayerLoop.RegisterPrefab("Panel/" + name, () => DeckConfirm(name));
			}
			PlayerLoop.RegisterPrefab("Panel/_BattleHistory", () => {
				BattleHistoryControlVer103 history = Panel<BattleHistoryControlVer103>("_BattleHistory");
				history.gameObject.AddComponent<BoxCollider>();
				// History entries copy this row. Its opponent row jumps to
				// _BattleHistoryStageSelect, so a fight picked from history ends on the history
				// deck confirm.
				BattleHistoryListVer103 row = Template<BattleHistoryListVer103>(history, "HistoryRow");
				row.battlePlayerlist = PlayerRow(row, PanelState._Stat._BattleHistoryStageSelect);
				history.historyGameObject = row.gameObject;
				return Root(history);
			});
			PlayerLoop.RegisterPrefab("Panel/_BattleRanking", () => {
				BattleRankingTopControl ranking = Panel<BattleRankingTopControl>("_BattleRanking");
				ranking.gameObject.AddComponent<BoxCollider>();
				// The ranking keeps the row template as a prefab and copies it for each listed
				// user.
				ranking.mRankingUserListPrefab = Template<BattleRankingUserListComponent>(ranking, "RankingRow").gameObject;
				// Each ButtonToggleComponent gets a message to a handler on the ranking panel, so
				// the panel itself handles the tabs and the pager.
				Toggle(ranking.mBtnShowTop, ranking.gameObject, "OnClickShowTop");
				Toggle(ranking.mBtnShowAroundMe, ranking.gameObject, "OnClickShowArroundMe");
				Toggle(ranking.mBtnPagePrev, ranking.gameObject, "OnClickPagerPrev");
				Toggle(ranking.mBtnPageNext, ranking.gameObject, "OnClickPagerNext");
				Scenes.Button(ranking.gameObject, "HistoryButton", ranking.gameObject, "OnClickRankingHistory");
				Scenes.Button(ranking.gameObject, "RewardButton", ranking.gameObject, "OnClickRankingReward");
				return Root(ranking);
			});
			PlayerLoop.RegisterPrefab("Panel/_BattleRankingLatest", () => {
				BattleRankingLatestControl latest = Panel<BattleRankingLatestControl>("_BattleRankingLatest");
				latest.gameObject.AddComponent<BoxCollider>();
				latest.mRankingUserListPrefab = Template<BattleRankingUserListComponent>(latest, "RankingRow").gameObject;
				return Root(latest);
			});
			PlayerLoop.RegisterPrefab("Panel/_BattleRankingHistory", () => {
				BattleRankingHistoryControl history = Panel<BattleRankingHistoryControl>("_BattleRankingHistory");
				history.gameObject.AddComponent<BoxCollider>();
				// the rows' prefabs, kept apart from the panel as assets are: the code copies them into the lists
				Drop(history, "mRankingHistoryListPrefab");
				Drop(history, "mGradeHistoryListPrefab");
				// The ranking history row is an empty object holding only its component.
				history.mRankingHistoryListPrefab = new GameObject("RankingHistoryRow").AddComponent<BattleRankingHistoryListComponent>().gameObject;
				BattleGradeHistoryListComponent grade = new GameObject("GradeHistoryRow").AddComponent<BattleGradeHistoryListComponent>();
				// The grade row's labels hold "{0}" as formats, in the same way as the VS result
				// labels.
				grade.mLabelDateTime.text = "{0}";
				grade.mLabelGrade.text = "{0}";
				history.mGradeHistoryListPrefab = grade.gameObject;
				Toggle(history.mBtnShowRanking, history.gameObject, "OnClickShowRanking");
				Toggle(history.mBtnShowGrade, history.gameObject, "OnClickShowGrade");
				Toggle(history.mBtnGoLatest, history.gameObject, "OnClickRankingLatest");
				return Root(history);
			});
			PlayerLoop.RegisterPrefab("Panel/_BattleRankingReward", () => Root(Panel<BattleRankingRewardControl>("_BattleRankingReward")));
			PlayerLoop.RegisterPrefab("Panel/_BattleMedalExchange", () => {
				MedalExchangePanelController medal = Panel<MedalExchangePanelController>("_BattleMedalExchange");
				// The list area's slide tween reports its end through Finished to the panel's
				// OnFinishAnimation.
				Finished(medal.mListArea.AddComponent<TweenPosition>(), medal.gameObject, "OnFinishAnimation");
				MedalExchangeItemComponent item = Template<MedalExchangeItemComponent>(medal, "MedalExchangeItem");
				// each exchange button in its area, which the row shows for a card or an item
				item.mBtnItemExchange.transform.parent = item.mAreaItemBtn.transform;
				item.mBtnCardExchange.transform.parent = item.mAreaCardBtn.transform;
				item.mBtnCardDetail.transform.parent = item.mAreaCardBtn.transform;
				// The exchange and detail buttons message the item row, not the panel, so each row
				// handles its own taps.
				Toggle(item.mBtnItemExchange, item.gameObject, "OnClickExchangeItemExec");
				Toggle(item.mBtnCardExchange, item.gameObject, "OnClickExchangeCardExec");
				Toggle(item.mBtnCardDetail, item.gameObject, "OnClickDetailCard");
				Toggle(medal.mBtnShowGroup1, medal.gameObject, "OnClickShowGroup1");
				Toggle(medal.mBtnShowGroup2, medal.gameObject, "OnClickShowGroup2");
				Toggle(medal.mBtnShowGroup3, medal.gameObject, "OnClickShowGroup3");
				// The medal panel copies this item for each exchange entry.
				medal.mMedalExchangeItemPrefab = item.gameObject;
				return Root(medal);
			});
		}

		// the quest result prefab in VS mode: the opponent, the points and their odds, the two squads' power, each label a format;
		// the rescue and revenge odds stand on their marks, shown only for those fights
		static GameObject VsResult()
		{
			// The object is built from QuestResultPrefab with the QuestResult state machine. Its
			// QuestResultScript is then filled in for VS.
			QuestResultScript result = WithFsm<QuestResultScript>("QuestResultPrefab", Fsms.QuestResult).GetComponent<QuestResultScript>();
			// There are twelve formats. Index 4 is the rescue odds and index 5 is the revenge
			// odds.
			string[] texts = { "VS {0}", "{0} pt", "Grade {0}", "x{0}", "Rescue x{0}", "Revenge x{0}", "{0} pt", "{0} pt", "Next: {0} pt", "Next: {0} wins", "{0}", "{0}" };
			result.mLavelVSresque.text = "Rescue";
			result.mLavelVSrevenge.text = "Revenge";
			// The label array is sized from the formats, so adding a format adds a label and a
			// child.
			result.mLabelVS = new UILabel[texts.Length];
			for (int i = 0; i < texts.Length; i++)
			{
				// Trace: i = 4 goes under the Rescue mark, i = 5 goes under the Revenge mark, and
				// i = 9 ("Next: {0} wins") goes under the result root. Hiding a mark therefore
				// hides its odds label with it.
				GameObject parent = i == 4 ? result.mLavelVSresque.gameObject : i == 5 ? result.mLavelVSrevenge.gameObject : result.gameObject;
				// Children are named by index, from mLabelVS0 to mLabelVS11.
				result.mLabelVS[i] = Scenes.Child(parent, "mLabelVS" + i).AddComponent<UILabel>();
				result.mLabelVS[i].text = texts[i];
			}
			Scenes.Button(result.mButtonObj, null, result.gameObject, "OnClickButton");
			return Arrays(result, 3);
		}

		// an opponent's row, a prefab of its own: tapped, it keeps the opponent and jumps to the deck confirm panel
		static GameObject PlayerRow(Component owner, PanelState._Stat jump)
		{
			// The path carries the stat name, for example "Battle/PlayerRow_BattleStageSelect".
			// Each jump target therefore has its own row prefab, and the lists never share one.
			string path = "Battle/PlayerRow" + jump;
			// The builder is registered first. The Resources.Load below asks for this same path
			// right after.
			PlayerLoop.RegisterPrefab(path, () => {
				GameObject go = new GameObject("PlayerRow");
				BattlePlayerListVer103 row = go.AddComponent<BattlePlayerListVer103>();
				go.AddComponent<BoxCollider>();
				go.AddComponent<UIButtonMessage_bis>().functionName = "OnClickPlayerList";
				go.AddComponent<UIButtonOffset>();
				// DestroyImmediate removes the row's jump button object at once, not at the end of
				// the frame. The replacement PanelButtonScript then sits on the row root, which
				// holds the collider.
				UnityEngine.Object.DestroyImmediate(row.jump_button.gameObject);
				row.jump_button = go.AddComponent<PanelButtonScript>();
				row.jump_button.mPanelButtonState = new PanelButtonState();
				row.jump_button.mBadgeStat = Badge(row);
				// This stat decides which deck confirm panel a tapped opponent opens.
				row.jump_button.mJumpStat = jump;
				return go;
			});
			return Resources.Load(path) as GameObject;
		}

		// the squad's five card faces on an opponent list panel
		static GameObject Faces(BattleTopControlBaseVer103 top)
		{
			// The loop runs over the array the component already holds. It fills each slot with a
			// UITexture child but never resizes the array.
			for (int i = 0; i < top.player_image_textures.Length; i++)
			{
				GameObject face = new GameObject("Face" + i);
				face.transform.parent = top.transform;
				top.player_image_textures[i] = face.AddComponent<UITexture>();
			}
			return Root(top);
		}

		// the new-mark of a panel button
		static badgeStat Badge(Component owner)
		{
			badgeStat badge = new badgeStat();
			badge.mSprite = new GameObject("Badge");
			badge.mSprite.transform.parent = owner.transform;
			return badge;
		}

		// the digit counters of the panel's total power plates: each copies its first digit's sprite
		static GameObject Digits(GameObject root)
		{
			// Passing true includes inactive children, so counters on hidden plates are filled
			// too.
			foreach (ComboNumDispScript num in root.GetComponentsInChildren<ComboNumDispScript>(true))
			{
				// A base object is made only when none is set. A scene-set base object is kept.
				if (num.mBaseObj == null)
				{
					num.mBaseObj = new GameObject("Digit");
					num.mBaseObj.transform.parent = num.transform;
				}
				// The sprite is added only if it is absent, so running Digits twice on a root adds
				// nothing.
				if (num.mBaseObj.GetComponent<UISprite>() == null)
				{
					num.mBaseObj.AddComponent<UISprite>();
				}
			}
			return root;
		}

		// a button that sends the function to its own object when tapped
		static void Tap(GameObject button, string function)
		{
			// No target is set here, unlike in Message, so the tap goes to the button's own
			// object.
			button.AddComponent<BoxCollider>();
			button.AddComponent<UIButtonMessage_bis>().functionName = function;
		}

		// a button that lights up when it may be tapped (ButtonToggleComponent switches its message on and off)
		static void Toggle(ButtonToggleComponent button, GameObject target, string function)
		{
			Message(button.gameObject, target, function);
		}

		// the game's button message on the button: a tap sends the function to the target
		static void Message(GameObject button, GameObject target, string function)
		{
			// A new UIButtonMessage_bis is added on every call, so calling this twice on one
			// button sends the function twice.
			UIButtonMessage_bis message = button.AddComponent<UIButtonMessage_bis>();
			message.target = target;
			message.functionName = function;
		}

		// a button whose lit and unlit faces are children of the object that takes the tap; the tap sends the function to the owner
		static void Button(Component owner, string name, string function, out GameObject on, out GameObject off)
		{
			// The tap object is a child of the owner. Its On and Off children are handed back
			// through the out parameters, and callers store them in the panel's fields.
			GameObject button = new GameObject(name);
			button.transform.parent = owner.transform;
			button.AddComponent<BoxCollider>();
			Message(button, owner.gameObject, function);
			button.AddComponent<UIButtonOffset>();
			on = new GameObject("On");
			on.transform.parent = button.transform;
			off = new GameObject("Off");
			off.transform.parent = button.transform;
		}

		// the deck confirm before a VS battle: the opponent, the chosen squad and the start button
		static GameObject DeckConfirm(string name)
		{
			// The name is the stat's enum string, so each of the four deck confirm panels is built
			// from its own panel name.
			BattleDeckSelectControl select = Panel<BattleDeckSelectControl>(name);
			BattleDeckSelectEnemyPlayer enemy = select.opponent_player_list;
			enemy.gameObject.AddComponent<UIButtonMessage_bis>();
			enemy.gameObject.AddComponent<UIButtonOffset>();
			// The opponent's jump button gets a fresh state and a badge under the opponent entry.
			enemy.jump_button.mPanelButtonState = new PanelButtonState();
			enemy.jump_button.mBadgeStat = Badge(enemy);
			// The decide button lives under the panel and sends OnClickButton to its own
			// BattleDecideScript.
			GameObject decide = new GameObject("DecideButton");
			decide.transform.parent = select.transform;
			decide.AddComponent<BattleDecideScript>();
			Tap(decide, "OnClickButton");
			// Root is applied before Digits, so the power counters are completed on the finished
			// tree.
			return Digits(Root(select));
		}
	}
}
