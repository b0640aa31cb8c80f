// The start: the guild's panels (top, create, search, invitations, settings, board), the guild profile plate and the user board, as their prefabs would hold them
using System;
using UnityEngine;
using UserBoard;

namespace GameHost
{
	public static partial class Prefabs
	{
		public const string USER_BOARD = "UserBoard/UserBoardPanel";
		public const string RESPECT_LIST = "Guild/RespectListPanel";

		static partial void RegisterGuild()
		{
			PlayerLoop.RegisterPrefab("Panel/_Guild", () => {
				GuildTop top = Panel<GuildTop>("_Guild");
				top.post_url = "guildTop/";
				return Root(top);
			});
			PlayerLoop.RegisterPrefab("Panel/_GuildCreate", () => Root(Panel<GuildCreate>("_GuildCreate")));
			PlayerLoop.RegisterPrefab("Panel/_GuildResetting", () => Root(Panel<GuildResetting>("_GuildResetting")));
			PlayerLoop.RegisterPrefab("Panel/_RespectGuildSearch", () => {
				GuildSearch search = Panel<GuildSearch>("_RespectGuildSearch");
				search.guildPanelOriginal = Template<GuildPanelScript>(search, "GuildPanel").gameObject;
				return Root(search);
			});
			PlayerLoop.RegisterPrefab(RESPECT_LIST, () => {
				RespectListScript list = Panel<RespectListScript>("RespectList");
				list.guild_datas = new GuildPanelScript[10];
				for (int i = 0; i < list.guild_datas.Length; i++)
				{
					list.guild_datas[i] = Template<GuildPanelScript>(list, "GuildPanel" + i);
				}
				return Root(list);
			});
			PlayerLoop.RegisterPrefab("Panel/_GuildMemberInvitation", () => {
				GuildMemberInvitation inv = Panel<GuildMemberInvitation>("_GuildMemberInvitation");
				inv.panel_orginal = Template<GuildMemberInvitationPanel>(inv, "InvitationPanel").gameObject;
				return Root(inv);
			});
			PlayerLoop.RegisterPrefab("Panel/_GuildMemberInvitationConfirm", () => {
				GuildMemberInvitationConfirm confirm = Panel<GuildMemberInvitationConfirm>("_GuildMemberInvitationConfirm");
				confirm.panel_original = Template<GuildMemberInvitationConfirmPanel>(confirm, "ConfirmPanel").gameObject;
				return Root(confirm);
			});
			PlayerLoop.RegisterPrefab("Panel/_GuildMemberInvitationHistory", () => {
				GuildMemberInvitationHistory history = Panel<GuildMemberInvitationHistory>("_GuildMemberInvitationHistory");
				history.historyGameObject = Template<GuildMemberInvitationHistoryPanel>(history, "HistoryPanel").gameObject;
				return Root(history);
			});
			PlayerLoop.RegisterPrefab("Panel/_GuildBoard", () => {
				GuildBoard board = Panel<GuildBoard>("_GuildBoard");
				board.guildBoardPanelOriginal = Template<GuildBoardPanelScript>(board, "BoardPanel").gameObject;
				return Root(board);
			});
			PlayerLoop.RegisterPrefab("GuildProfile", () => {
				GameObject go = new GameObject("GuildProfile");
				GuildProfile profile = go.AddComponent<GuildProfile>();
				Finished(profile.parentPanel.gameObject.AddComponent<TweenScale>(), go, "OpenAnimEnd");
				return go;
			});
			PlayerLoop.RegisterPrefab(USER_BOARD, UserBoardPanel);
		}

		// a panel's controller on a child of a scrolled root, as the panels stand in the holder's scroll view
		static T Panel<T>(string name) where T : MonoBehaviour
		{
			GameObject root = new GameObject(name);
			root.AddComponent<UIPanel>();
			root.AddComponent<UIScrollView>();
			GameObject go = new GameObject(typeof(T).Name);
			go.transform.parent = root.transform;
			return go.AddComponent<T>();
		}

		static GameObject Root(Component c)
		{
			return c.transform.parent.gameObject;
		}

		// the list row that a screen copies for each entry, kept beside the list
		static T Template<T>(Component owner, string name) where T : MonoBehaviour
		{
			GameObject go = new GameObject(name);
			go.transform.parent = owner.transform;
			return go.AddComponent<T>();
		}

		// a short tween that tells the receiver when it has played
		static void Finished(UITweener tween, GameObject receiver, string method)
		{
			tween.enabled = false;
			tween.duration = 0.1f;
			tween.eventReceiver = receiver;
			tween.callWhenFinished = method;
		}

		// the user board: its controller with the six screens it slides between, each pointing back at it
		static GameObject UserBoardPanel()
		{
			UserBoardController board = Panel<UserBoardController>("UserBoard");
			board.gameObject.AddComponent<BoxCollider>();
			Finished(board.mSlideHolder.AddComponent<TweenPosition>(), board.gameObject, "OnFinishAnimation");
			ThreadPanelComponent thread = Template<ThreadPanelComponent>(board, "ThreadPanel");
			MessagePanelComponent message = Template<MessagePanelComponent>(board, "MessagePanel");
			message.mLabelUserName.gameObject.AddComponent<TextLinkAnchor>();
			board.mPanelThreadList.parent = board;
			board.mPanelThreadList.mThreadPanelPrefab = thread.gameObject;
			board.mPanelThreadDetail.parent = board;
			board.mPanelThreadDetail.mMessagePanelPrefab = message.gameObject;
			board.mPanelThreadDetail.mLabelOwnerName.gameObject.AddComponent<TextLinkAnchor>();
			board.mPanelThreadCreate.parent = board;
			board.mPanelThreadCreateConfirm.parent = board;
			board.mPanelCommentPost.parent = board;
			board.mPanelCommentPostConfirm.parent = board;
			return Root(board);
		}
	}
}
