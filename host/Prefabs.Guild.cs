// The start: the guild's panels (top, create, search, invitations, settings, board), the guild profile plate and the user board, as their prefabs would hold them
using System;
using UnityEngine;
using UserBoard;

namespace GameHost
{
	public static partial class Prefabs
	{
		/// <summary>
		/// Key under which the user board prefab is registered at the end of RegisterGuild; code
		/// that loads the prefab must use the same string.
		/// </summary>
		public const string USER_BOARD = "UserBoard/UserBoardPanel";
		/// <summary>
		/// Key for the respect list prefab. The registration below uses this constant rather than a
		/// literal, so both sides always share one string.
		/// </summary>
		public const string RESPECT_LIST = "Guild/RespectListPanel";

		/// <summary>
		/// Each registration pairs a key with a factory that builds a new object tree on every
		/// call. Factories built on Panel return Root's scrolled parent, so the caller gets the
		/// whole hierarchy and not only the controller child. The profile plate is built without
		/// Panel, so it returns its own object.
		/// </summary>
		static partial void RegisterGuild()
		{
			PlayerLoop.RegisterPrefab("Panel/_Guild", () => {
				GuildTop top = Panel<GuildTop>("_Guild");
				top.post_url = "guildTop/";
				return Root(top);
			});
			PlayerLoop.RegisterPrefab("Panel/_GuildCreate", () => {
				GuildCreate create = Panel<GuildCreate>("_GuildCreate");
				// Create and resetting share GuildForm, so both forms keep the same 12 and 40
				// character limits and the same handler names; only the decide button's method
				// differs.
				GuildForm(create, create.nameInput, create.nameLabel, create.commentInput, create.commnetLabel);
				Scenes.Button(create.decideButton.gameObject, null, create.gameObject, "GuildCreateButtonClick");
				return Root(create);
			});
			PlayerLoop.RegisterPrefab("Panel/_GuildResetting", () => {
				GuildResetting reset = Panel<GuildResetting>("_GuildResetting");
				GuildForm(reset, reset.nameInput, reset.nameLabel, reset.commentInput, reset.commnetLabel);
				Scenes.Button(reset.decideButton.gameObject, null, reset.gameObject, "GuildResettingButtonClick");
				return Root(reset);
			});
			PlayerLoop.RegisterPrefab("Panel/_RespectGuildSearch", () => {
				GuildSearch search = Panel<GuildSearch>("_RespectGuildSearch");
				// The row made by Template gets its click wiring from GuildRow, whose returned
				// GameObject is the single original the search copies for each result.
				search.guildPanelOriginal = GuildRow(Template<GuildPanelScript>(search, "GuildPanel"));
				// The 12-character limit on the search box matches the name limit GuildForm sets,
				// so any name that can be typed at creation can also be searched.
				Scenes.Input(search.inputGuildNameLabel, search.gameObject, "InputGuildName").characterLimit = 12;
				Scenes.Button(search.inputGuildActiveStateLabel.gameObject, null, search.gameObject, "InputActiveStateClick");
				Scenes.Button(search.searchButton.gameObject, null, search.gameObject, "SerachButtonClick");
				Scenes.Button(search.randomSerachButtton.gameObject, null, search.gameObject, "RandomSerachButtonClick");
				Scenes.Button(search.prevButton.gameObject, null, search.gameObject, "PrevClick");
				Scenes.Button(search.nextButton.gameObject, null, search.gameObject, "NextClick");
				return Root(search);
			});
			PlayerLoop.RegisterPrefab(RESPECT_LIST, () => {
				RespectListScript list = Panel<RespectListScript>("RespectList");
				// The respect list holds ten fixed rows, named GuildPanel0 to GuildPanel9. Unlike
				// the search screen's single template, each row is real and is wired on its own by
				// GuildRow.
				list.guild_datas = new GuildPanelScript[10];
				for (int i = 0; i < list.guild_datas.Length; i++)
				{
					list.guild_datas[i] = Template<GuildPanelScript>(list, "GuildPanel" + i);
					GuildRow(list.guild_datas[i]);
				}
				return Root(list);
			});
			PlayerLoop.RegisterPrefab("Panel/_GuildMemberInvitation", () => {
				GuildMemberInvitation inv = Panel<GuildMemberInvitation>("_GuildMemberInvitation");
				GuildMemberInvitationPanel row = Template<GuildMemberInvitationPanel>(inv, "InvitationPanel");
				// Both row buttons send to the row's own object, so each copy made from this
				// template handles its own taps and not the screen's.
				Scenes.Button(row.gameObject, "CheckButton", row.gameObject, "InvCheckButton");
				Scenes.Button(row.gameObject, "ProfileButton", row.gameObject, "ProfileButton");
				inv.panel_orginal = row.gameObject;
				Scenes.Button(inv.historyButton.gameObject, null, inv.gameObject, "HistoryClick");
				Scenes.Button(inv.reserachButton.gameObject, null, inv.gameObject, "ReserachClick");
				Scenes.Button(inv.allCheckButton.gameObject, null, inv.gameObject, "AllCheckClick");
				Scenes.Button(inv.invtationButton.gameObject, null, inv.gameObject, "InvitationClick");
				return Root(inv);
			});
			PlayerLoop.RegisterPrefab("Panel/_GuildMemberInvitationConfirm", () => {
				GuildMemberInvitationConfirm confirm = Panel<GuildMemberInvitationConfirm>("_GuildMemberInvitationConfirm");
				// Only the template's GameObject is kept; the confirm screen copies it for each
				// invited member.
				confirm.panel_original = Template<GuildMemberInvitationConfirmPanel>(confirm, "ConfirmPanel").gameObject;
				Typed(confirm.commentInput, confirm.commentLabel, confirm.gameObject, "CommentOnChange", 40);
				Scenes.Button(confirm.decideButton.gameObject, null, confirm.gameObject, "InvClick");
				Scenes.Button(confirm.gameObject, "ReturnButton", confirm.gameObject, "ReturnClick");
				return Root(confirm);
			});
			PlayerLoop.RegisterPrefab("Panel/_GuildMemberInvitationHistory", () => {
				GuildMemberInvitationHistory history = Panel<GuildMemberInvitationHistory>("_GuildMemberInvitationHistory");
				GuildMemberInvitationHistoryPanel row = Template<GuildMemberInvitationHistoryPanel>(history, "HistoryPanel");
				Scenes.Button(row.gameObject, "CancelButton", row.gameObject, "CancelClick");
				history.historyGameObject = row.gameObject;
				Scenes.Button(history.invitationButton.gameObject, null, history.gameObject, "InvitationClick");
				Scenes.Button(history.prevButton.gameObject, null, history.gameObject, "PrevClick");
				Scenes.Button(history.nextButton.gameObject, null, history.gameObject, "NextClick");
				return Root(history);
			});
			PlayerLoop.RegisterPrefab("Panel/_GuildBoard", () => {
				GuildBoard board = Panel<GuildBoard>("_GuildBoard");
				GuildBoardPanelScript row = Template<GuildBoardPanelScript>(board, "BoardPanel");
				// The delete button is looked up under the row's buttonRoot, but its message goes
				// to the row object, where the DeleteClick handler is expected.
				Scenes.Button(row.buttonRoot, "DeleteButton", row.gameObject, "DeleteClick");
				board.guildBoardPanelOriginal = row.gameObject;
				Typed(board.GuildBoardCommentInput, board.guildBoardComment, board.gameObject, "BoardCommentInputEnter", 100);
				Scenes.Button(board.guildBoardWriteButton.gameObject, null, board.gameObject, "BoardWriteClick");
				Scenes.Button(board.guildBoardUpdateButton.gameObject, null, board.gameObject, "BoardUpdateClick");
				// Both pager pairs send the same methods, so either set of arrows steps the board
				// the same way.
				foreach (UIImageButton prev in new[] { board.prevButton, board.prevButton2 })
				{
					Scenes.Button(prev.gameObject, null, board.gameObject, "PrevClick");
				}
				foreach (UIImageButton next in new[] { board.nextButton, board.nextButton2 })
				{
					Scenes.Button(next.gameObject, null, board.gameObject, "NextClick");
				}
				return Root(board);
			});
			PlayerLoop.RegisterPrefab("GuildProfile", () => {
				GameObject go = new GameObject("GuildProfile");
				GuildProfile profile = go.AddComponent<GuildProfile>();
				// The scale tween sits on the plate's parent panel, and Finished calls OpenAnimEnd
				// on the profile's root when the tween ends.
				Finished(profile.parentPanel.gameObject.AddComponent<TweenScale>(), go, "OpenAnimEnd");
				Scenes.Button(profile.respectButton.gameObject, null, go, "RespectButtonClick");
				Scenes.Button(profile.campaButton.gameObject, null, go, "CampaButtonClick");
				// the plate closes on a tap of its close button or of the dark background around it
				Scenes.Button(profile.visibleRoot, "CloseButton", go, "Backtap");
				Scenes.Button(profile.backGround.gameObject, null, go, "Backtap");
				return go;
			});
			PlayerLoop.RegisterPrefab(USER_BOARD, UserBoardPanel);
		}

		// a panel's controller on a child of a scrolled root, as the panels stand in the holder's scroll view
		static T Panel<T>(string name) where T : MonoBehaviour
		{
			// The root carries UIPanel and UIScrollView, and the controller is a child named after
			// its type. Root depends on this parent link to hand back the whole tree.
			GameObject root = new GameObject(name);
			root.AddComponent<UIPanel>();
			root.AddComponent<UIScrollView>();
			GameObject go = new GameObject(typeof(T).Name);
			go.transform.parent = root.transform;
			return go.AddComponent<T>();
		}

		static GameObject Root(Component c)
		{
			// Only valid for components that Panel made. A component at the top of its hierarchy
			// has a null parent, and reading gameObject from it throws.
			return c.transform.parent.gameObject;
		}

		// the list row that a screen copies for each entry, kept beside the list
		static T Template<T>(Component owner, string name) where T : MonoBehaviour
		{
			// The template is parented to the owner's object, the controller child, so it ships
			// inside the prefab and is destroyed with it.
			GameObject go = new GameObject(name);
			go.transform.parent = owner.transform;
			return go.AddComponent<T>();
		}

		// a guild's create and settings form: name and comment typed, the activity from a pull-down
		static void GuildForm(MonoBehaviour form, UIInput name, UILabel nameLabel, UIInput comment, UILabel commentLabel)
		{
			// The name is capped at 12 characters and the comment at 40. The activity pull-down is
			// a child named ActiveButton that sends to the form itself.
			Typed(name, nameLabel, form.gameObject, "GuildNameEnter", 12);
			Typed(comment, commentLabel, form.gameObject, "GuildCommentEnter", 40);
			Scenes.Button(form.gameObject, "ActiveButton", form.gameObject, "GuildActiveClick");
		}

		// an input that shows its text on the label the script reads, with its length limit
		static void Typed(UIInput input, UILabel label, GameObject receiver, string function, int limit)
		{
			input.label = label;
			input.eventReceiver = receiver;
			input.functionName = function;
			input.characterLimit = limit;
		}

		// a guild's row: a tap on it opens the guild's plate, its button pays respect
		static GameObject GuildRow(GuildPanelScript row)
		{
			// The old message's object is removed at once, not at frame end. A UIButtonMessage_bis
			// is then added on the row itself and set to send PanelClick.
			UnityEngine.Object.DestroyImmediate(row.this_mes.gameObject);
			row.this_mes = row.gameObject.AddComponent<UIButtonMessage_bis>();
			row.this_mes.functionName = "PanelClick";
			// The label keeps a {0} placeholder for the number of people, to be filled in with the
			// row's count.
			row.guildFollwerNumLabel.text = "{0}人にリスペクトされています。";
			Scenes.Button(row.respectButton.gameObject, null, row.gameObject, "RespectButtonClick");
			return row.gameObject;
		}

		// a short tween that tells the receiver when it has played
		static void Finished(UITweener tween, GameObject receiver, string method)
		{
			// The tween starts disabled so it does not play as soon as the object becomes active.
			// It runs for 0.1 seconds and then calls the named method on the receiver.
			tween.enabled = false;
			tween.duration = 0.1f;
			tween.eventReceiver = receiver;
			tween.callWhenFinished = method;
		}

		// the user board: its controller with the six screens it slides between, each pointing back at it, and their buttons
		static GameObject UserBoardPanel()
		{
			UserBoardController board = Panel<UserBoardController>("UserBoard");
			// UserBoardFrame sits on the scrolled root, so the main screen parts it adds in Awake
			// are removed in OnDestroy when this root goes.
			board.transform.parent.gameObject.AddComponent<UserBoardFrame>();
			board.gameObject.AddComponent<BoxCollider>();
			// When the slide holder's position tween ends, it calls OnFinishAnimation on the
			// controller, the object that Root's parent holds.
			Finished(board.mSlideHolder.AddComponent<TweenPosition>(), board.gameObject, "OnFinishAnimation");
			ThreadPanelComponent thread = Template<ThreadPanelComponent>(board, "ThreadPanel");
			Scenes.Button(thread.gameObject, null, thread.gameObject, "OnClickPanel");
			MessagePanelComponent message = Template<MessagePanelComponent>(board, "MessagePanel");
			message.mLabelUserName.gameObject.AddComponent<TextLinkAnchor>();
			Scenes.Button(message.mLabelUserName.gameObject, null, message.gameObject, "OnClickShowProfile");
			Scenes.Button(message.mBtnDelete, null, message.gameObject, "OnClickDelete");
			ThreadListController list = board.mPanelThreadList;
			// Each screen's parent is pointed back at the controller, and the list gets the thread
			// row as the template it copies.
			list.parent = board;
			list.mThreadPanelPrefab = thread.gameObject;
			Scenes.Button(list.gameObject, "BtnCreate", board.gameObject, "ShowThreadCreate");
			// Names and methods alternate. These eight strings give four buttons, each sending its
			// method to the list screen.
			Buttons(list, "mBtnLatest", "OnClickShowLatest", "mBtnHistory", "OnClickShowHistory", "mBtnPagePrev", "OnClickPagerPrev", "mBtnPageNext", "OnClickPagerNext");
			ThreadDetailController detail = board.mPanelThreadDetail;
			detail.parent = board;
			detail.mMessagePanelPrefab = message.gameObject;
			detail.mLabelOwnerName.gameObject.AddComponent<TextLinkAnchor>();
			Scenes.Button(detail.mLabelOwnerName.gameObject, null, detail.gameObject, "OnClickShowOwnerProfile");
			Buttons(detail, "BtnPost", "OnClickPost", "BtnReload", "OnClickReload", "mBtnPagePrev", "OnClickPagerPrev", "mBtnPageNext", "OnClickPagerNext");
			board.mPanelThreadCreate.parent = board;
			Buttons(board.mPanelThreadCreate, "mBtnGo", "OnClickGo");
			board.mPanelThreadCreateConfirm.parent = board;
			Buttons(board.mPanelThreadCreateConfirm, "BtnGo", "OnClickGo", "BtnModify", "OnClickModify", "BtnPolicy", "OnClickShowPolicy");
			board.mPanelCommentPost.parent = board;
			Buttons(board.mPanelCommentPost, "mBtnGo", "OnClickGo");
			board.mPanelCommentPostConfirm.parent = board;
			Buttons(board.mPanelCommentPostConfirm, "BtnGo", "OnClickGo", "BtnModify", "OnClickModify", "BtnPolicy", "OnClickShowPolicy");
			return Root(board);
		}

		// a screen's buttons by name and method, each on the child of that name (made when the screen has none)
		static void Buttons(MonoBehaviour screen, params string[] pairs)
		{
			// Steps by two, reading a name at i and its method at i+1. An odd count would read
			// past the array's end on the last pair.
			for (int i = 0; i < pairs.Length; i += 2)
			{
				// Transform.Find with a plain name searches only direct children. A button deeper
				// down is not found, and a new child is made in its place.
				Transform child = screen.transform.Find(pairs[i]);
				GameObject button = child != null ? child.gameObject : Scenes.Child(screen.gameObject, pairs[i]);
				Scenes.Button(button, null, screen.gameObject, pairs[i + 1]);
			}
		}
	}

	// The main screen's parts the user board looks for: the grid's closing space, and the tab bar with its back button above the panels; the bar goes with the board.
	public class UserBoardFrame : MonoBehaviour
	{
		/// <summary>
		/// The tab bar made in Awake. It is kept so OnDestroy can remove it from the main screen
		/// when the board goes.
		/// </summary>
		GameObject mTabs;

		void Awake()
		{
			MainScreenScript screen = GameContext.instance.getMainScreenScript();
			// The spacer is added only when the grid has none, so a later board reuses the
			// existing one.
			if (screen.mUIGrid_bis.transform.Find("PanelSpacePrefab") == null)
			{
				Scenes.Child(screen.mUIGrid_bis.gameObject, "PanelSpacePrefab");
			}
			mTabs = Scenes.Child(screen.mFrontTopPanel.gameObject, "TabHolder");
			mTabs.AddComponent<UserBoardTabPanelScript>();
			mTabs.AddComponent<TabNameSetScript>();
			Scenes.Button(mTabs, "RevButton", mTabs, "OnClickRevButton");
		}

		void OnDestroy()
		{
			// Unity's overloaded comparison also treats a destroyed object as null, so a bar
			// already removed by the main screen is skipped.
			if (mTabs != null)
			{
				Destroy(mTabs);
			}
		}
	}
}
