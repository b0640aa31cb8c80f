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
			PlayerLoop.RegisterPrefab("Panel/_Battle", () => {
				BattleTopMenuControlVer103 menu = Panel<BattleTopMenuControlVer103>("_Battle");
				menu.rankingMenuTop.AddComponent<BoxCollider>();
				menu.battle_top_banner_dl.gameObject.SetActive(false);
				foreach (string click in new[] { "PlayerSelectButtonClick", "BattleTicketMenuButtonClick", "BattleHistoryMenuButtonClick",
					"BattleRankingMenuButtonClick", "BattleMedalExchangeMenuButtonClick", "RankingRewardMenuButtonClick" })
				{
					Tap(new GameObject(click.Replace("Click", string.Empty)), menu.gameObject, menu.gameObject, click);
				}
				return Root(menu);
			});
			PlayerLoop.RegisterPrefab("BattleRankingAnnounceContent", () => new GameObject("BattleRankingAnnounceContent").AddComponent<BattleRankingAnnounceDialog>().gameObject);
			PlayerLoop.RegisterPrefab("Panel/_BattlePlayerSelect", () => {
				BattleTopControlNormalVer103 top = Panel<BattleTopControlNormalVer103>("_BattlePlayerSelect");
				top.playerListOrigin = PlayerRow(top, PanelState._Stat._BattleStageSelect);
				Button(top, "RevengeButton", out top.revengeButtonOn, out top.revengeButtonOff);
				Button(top, "GuildHelpButton", out top.guildHelpButtonOn, out top.guildHelpButtonOff);
				return Root(top);
			});
			PlayerLoop.RegisterPrefab("Panel/_BattlePlayerRevengeSelect", () => {
				BattleTopControlRevengeVer103 top = Panel<BattleTopControlRevengeVer103>("_BattlePlayerRevengeSelect");
				top.playerListOrigin = PlayerRow(top, PanelState._Stat._BattlePlayerRevengeStageSelect);
				GameObject off;
				Button(top, "NormalButton", out top.normalButtonOn, out off);
				Button(top, "GuildHelpButton", out top.guildHelpButtonOn, out top.guildHelpButtonOff);
				return Root(top);
			});
			PlayerLoop.RegisterPrefab("Panel/_BattlePlayerGuildHelpSelect", () => {
				BattleTopControlGuildHelpVer103 top = Panel<BattleTopControlGuildHelpVer103>("_BattlePlayerGuildHelpSelect");
				top.playerListOrigin = PlayerRow(top, PanelState._Stat._BattlePlayerGuildHelpStageSelect);
				return Root(top);
			});
			foreach (PanelState._Stat stat in new[] { PanelState._Stat._BattleStageSelect, PanelState._Stat._BattlePlayerRevengeStageSelect,
				PanelState._Stat._BattlePlayerGuildHelpStageSelect, PanelState._Stat._BattleHistoryStageSelect })
			{
				string name = stat.ToString();
				PlayerLoop.RegisterPrefab("Panel/" + name, () => DeckConfirm(name));
			}
			PlayerLoop.RegisterPrefab("Panel/_BattleHistory", () => {
				BattleHistoryControlVer103 history = Panel<BattleHistoryControlVer103>("_BattleHistory");
				history.gameObject.AddComponent<BoxCollider>();
				BattleHistoryListVer103 row = Template<BattleHistoryListVer103>(history, "HistoryRow");
				row.battlePlayerlist = PlayerRow(row, PanelState._Stat._BattleHistoryStageSelect);
				history.historyGameObject = row.gameObject;
				return Root(history);
			});
			PlayerLoop.RegisterPrefab("Panel/_BattleRanking", () => {
				BattleRankingTopControl ranking = Panel<BattleRankingTopControl>("_BattleRanking");
				ranking.gameObject.AddComponent<BoxCollider>();
				ranking.mRankingUserListPrefab = Template<BattleRankingUserListComponent>(ranking, "RankingRow").gameObject;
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
				history.mRankingHistoryListPrefab = Template<BattleRankingHistoryListComponent>(history, "RankingHistoryRow").gameObject;
				history.mGradeHistoryListPrefab = Template<BattleGradeHistoryListComponent>(history, "GradeHistoryRow").gameObject;
				return Root(history);
			});
			PlayerLoop.RegisterPrefab("Panel/_BattleRankingReward", () => Root(Panel<BattleRankingRewardControl>("_BattleRankingReward")));
			PlayerLoop.RegisterPrefab("Panel/_BattleMedalExchange", () => {
				MedalExchangePanelController medal = Panel<MedalExchangePanelController>("_BattleMedalExchange");
				Finished(medal.mListArea.AddComponent<TweenPosition>(), medal.gameObject, "OnFinishAnimation");
				MedalExchangeItemComponent item = Template<MedalExchangeItemComponent>(medal, "MedalExchangeItem");
				Tap(item.mBtnItemExchange.gameObject, item.gameObject, item.gameObject, "OnClickExchangeItemExec");
				Tap(item.mBtnCardExchange.gameObject, item.gameObject, item.gameObject, "OnClickExchangeCardExec");
				medal.mMedalExchangeItemPrefab = item.gameObject;
				return Root(medal);
			});
		}

		// an opponent's row: tapped, it keeps the opponent and jumps to the deck confirm panel
		static GameObject PlayerRow(Component owner, PanelState._Stat jump)
		{
			BattlePlayerListVer103 row = Template<BattlePlayerListVer103>(owner, "PlayerRow");
			row.gameObject.AddComponent<BoxCollider>();
			row.gameObject.AddComponent<UIButtonMessage_bis>().functionName = "OnClickPlayerList";
			row.gameObject.AddComponent<UIButtonOffset>();
			row.jump_button = row.gameObject.AddComponent<PanelButtonScript>();
			row.jump_button.mPanelButtonState = new PanelButtonState();
			row.jump_button.mBadgeStat = new badgeStat();
			row.jump_button.mJumpStat = jump;
			return row.gameObject;
		}

		// a button under the parent that sends the function to the target when tapped
		static void Tap(GameObject button, GameObject parent, GameObject target, string function)
		{
			if (button.transform.parent == null)
			{
				button.transform.parent = parent.transform;
			}
			button.AddComponent<BoxCollider>();
			UIButtonMessage_bis message = button.AddComponent<UIButtonMessage_bis>();
			message.target = target;
			message.functionName = function;
		}

		// a button whose lit and unlit faces are children of the object that takes the tap
		static void Button(Component owner, string name, out GameObject on, out GameObject off)
		{
			GameObject button = new GameObject(name);
			button.transform.parent = owner.transform;
			button.AddComponent<UIButtonMessage_bis>();
			button.AddComponent<UIButtonOffset>();
			on = new GameObject("On");
			on.transform.parent = button.transform;
			off = new GameObject("Off");
			off.transform.parent = button.transform;
		}

		// the deck confirm before a VS battle: the opponent, the chosen squad and the start button
		static GameObject DeckConfirm(string name)
		{
			BattleDeckSelectControl select = Panel<BattleDeckSelectControl>(name);
			BattleDeckSelectEnemyPlayer enemy = select.opponent_player_list;
			enemy.gameObject.AddComponent<UIButtonMessage_bis>();
			enemy.gameObject.AddComponent<UIButtonOffset>();
			enemy.jump_button.mPanelButtonState = new PanelButtonState();
			enemy.jump_button.mBadgeStat = new badgeStat();
			GameObject decide = new GameObject("DecideButton");
			decide.transform.parent = select.transform;
			decide.AddComponent<BattleDecideScript>();
			Tap(decide, select.gameObject, decide, "OnClickButton");
			return Root(select);
		}
	}
}
