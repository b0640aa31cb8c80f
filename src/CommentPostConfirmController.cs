/*
 * Shows the confirmation screen for a board comment and posts it to the server.
 * CommentPostController calls StartInit with the thread title and text, which fills the labels and
 * starts loading the thumbnail of the first main card of the current deck on the parent's
 * coroutine. A two-state mode ignores all buttons while a request is out. SendRequest posts the
 * parent's thread ID and the text; RecvResult or ErrorProc then sets the mode back to waiting and
 * shows a dialog.
 */
using System.Collections;
using UnityEngine;
using Util;

namespace UserBoard
{
public class CommentPostConfirmController : MonoBehaviour 
{
	private enum Mode
	{
		WAITING,
		SENDING,
	}

	public UserBoardController parent;

	public UILabel mLabelTitle;
	public UILabel mLabelMessage;
	public UILabel mLabelUserName;
	public UILabel mLabelGuildName;
	public UITexture mTexCard;

	private string mValueTitle;
	private string mValueMessage;
	private Request mPostRequest = null;
	/// <summary>
	/// Created in StartInit; Update skips while it is null, and the click handlers need it set.
	/// </summary>
	private Util.Mode<CommentPostConfirmController, Mode> mMode = null;

	public void StartInit(string title, string message)
	{
		mValueTitle = title;
		mValueMessage = message;
		mLabelTitle.text = mValueTitle;
		mLabelMessage.text = mValueMessage;
		mLabelUserName.text = GameContext.instance.mPlayerData.Name;
		mLabelGuildName.text = GameContext.instance.mPlayerData.GuildName;
		mTexCard.mainTexture = null;

		var cnt = GameContext.instance.GetDeckMainCardData(GameContext.instance.mPlayerData.CurrentDeck);
		if(cnt.Length > 0) {
			if (!string.IsNullOrEmpty(cnt[0].mImage)) // DataPacth - なしならImageがnullで帰ってくる
			{
				parent.StartCoroutine(parent.ShowThumbnail(mTexCard, cnt[0].mImage));
			}
		}
		
		mMode = new Util.Mode<CommentPostConfirmController, Mode>(this);
		mMode.Set(CommentPostConfirmController.Mode.WAITING);
	}
	
	void Update()
	{
		if (mMode != null) {
			mMode.Proc();
		}
	}

	void OnClickGo()
	{
		// Taps are ignored while a post is in flight, so the same comment is not sent twice.
		if (mMode.Get() != Mode.WAITING) return;

		SendRequest();
	}
	void OnClickModify()
	{
		if (mMode.Get() != Mode.WAITING) return;

		parent.OnClickRev();
	}

	void OnClickShowPolicy()
	{
		if (mMode.Get() != Mode.WAITING) return;

		parent.ShowPolicyDialog();
	}

	void SendRequest()
	{
		if(GameContext.instance == null || GameContext.instance.mSession == null){
			return;
		}
		
		// One Request object is reused for every post from this panel.
		if (mPostRequest == null)
			mPostRequest = new Request();
		var args = new System.Collections.Hashtable();
		args.Add("tid", parent.mThreadID);
		args.Add("msg", mValueMessage);
		mPostRequest.Start("userBoard/messagePost/", args, ErrorProc, RecvResult);
		mMode.Set(Mode.SENDING);
	}
	
	public void RecvResult(System.Collections.Hashtable rjsonHash)
	{
		// Unity's overloaded == makes this true once the component is destroyed, so a late
		// response does nothing.
		if (this == null) return;
		mMode.Set(Mode.WAITING);

		// The dialog's first button empties both parent lists and then shows the thread detail
		// again.
		CommonDialog.GetInstance().SetButton0_CallBack(() => {
			parent.mPanelThreadDetail.ClearListData();
			parent.mPanelThreadList.ClearListData();
			parent.ShowThreadDetail();
			return -1;
		});
		CommonDialog.ShowDialog(CommonDialogMsg.MSG_USERBOARD_COMMENT_SENDOK);
	}

	public bool ErrorProc(System.Collections.Hashtable rjsonHash)
	{
		mMode.Set(Mode.WAITING);
		// Error code "3" gets a dialog whose button calls parent.OnClickRev, as the Modify button
		// does; any other code shows the same message with its contents replaced.
		if (rjsonHash["err"] as string == "3")
		{
			CommonDialog.GetInstance().SetButton0_CallBack(() => {
				parent.OnClickRev();
				return -1;
			});
			CommonDialog.ShowDialog(CommonDialogMsg.MSG_USERBOARD_INPUT_NG);
			return true;
		}

		CommonDialog.GetInstance().SetOpeningCallBack(
			(ref string title, ref string contents, ref string button0, ref string button1, ref string button2) =>
			{
				contents = "投稿できませんでした";
			}
		);
		CommonDialog.ShowDialog(CommonDialogMsg.MSG_USERBOARD_INPUT_NG);
		return true;
	}

}
} //namespace UserBoard
