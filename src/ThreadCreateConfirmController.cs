/*
 * Shows the confirmation screen for a new board thread and sends it to the server.
 * ThreadCreateController calls StartInit with the title and body. StartInit fills the labels,
 * starts loading the thumbnail of the first main card of the current deck on the parent's
 * coroutine, and creates the mode the click handlers rely on. While the request is out, the mode
 * is SENDING and all three buttons are ignored. On success the new thread becomes the parent's
 * current thread and both lists are cleared. Errors set the mode back to waiting and pick a dialog
 * by error code.
 */
using UnityEngine;
using Util;

namespace UserBoard
{
public class ThreadCreateConfirmControl : MonoBehaviour 
{
	private enum Mode
	{
		WAITING,
		SENDING,
	}

	public UserBoardController parent;

	public UILabel mLabelTitle;
	public UILabel mLabelBody;
	public UILabel mLabelUserName;
	public UILabel mLabelGuildName;
	public UITexture mTexCard;

	private Request mCreateRequest = null;
	private string mValueTitle;
	private string mValueBody;
	private Util.Mode<ThreadCreateConfirmControl, Mode> mMode = null;

	public void StartInit(string title, string body)
	{
		mValueTitle = title;
		mValueBody = body;
		mLabelTitle.text = mValueTitle;
		mLabelBody.text = mValueBody;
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

		mMode = new Util.Mode<ThreadCreateConfirmControl, Mode>(this);
		mMode.Set(ThreadCreateConfirmControl.Mode.WAITING);
	}

	void Update()
	{
		if (mMode != null) {
			mMode.Proc();
		}
	}

	void OnClickGo()
	{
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
		
		if (mCreateRequest == null)
			mCreateRequest = new Request();
		var args = new System.Collections.Hashtable();
		args.Add("ttl", mValueTitle);
		args.Add("cmt", mValueBody);
		mCreateRequest.Start("userBoard/threadCreate/", args, ErrorProc, RecvResult);
		mMode.Set(Mode.SENDING);
	}
	
	public void RecvResult(System.Collections.Hashtable rjsonHash)
	{
		if (this == null) return;
		mMode.Set(Mode.WAITING);

		// The server sends thread_info as a positional array, so these names must stay in the
		// order of its elements. Each name is paired with the value at the same index to build a
		// hashtable that ThreadPanelData can read.
		if (rjsonHash.ContainsKey("thread_info"))
		{
			ThreadPanelData threadData = new ThreadPanelData();
			string[] threadItemNames = new string[]{
				"thread_id", "title", "description",
				"mes_num", "last_date", "owner_id", "owner_name", "owner_image", "owner_guild"
			};


			var argslist = rjsonHash["thread_info"] as System.Collections.ArrayList;

			System.Collections.Hashtable args = new System.Collections.Hashtable();
			int threadItemNum = threadItemNames.Length;
			// Index i maps to name i, so element 1 becomes "title"; the array needs at least nine
			// elements.
			for(int i = 0; i < threadItemNum; ++i){
				var threadVal = threadItemNames[i];
				args[threadVal] = argslist[i];
			}

			ThreadPanelData.SetData(args, ref threadData);
                        
			//detailのトップに、今書き込んだスレッドを表示する
			parent.mThreadID = threadData.mThreadID;
			parent.mPanelThreadDetail.SetThreadInfo(threadData);
		}

		// Both lists are cleared whether or not thread_info was present.
		parent.mPanelThreadList.ClearListData();
		parent.mPanelThreadDetail.ClearListData();

		CommonDialog.GetInstance().SetButton0_CallBack(() => {
			parent.ShowThreadDetail();
			return -1;
		});
		CommonDialog.ShowDialog(CommonDialogMsg.MSG_USERBOARD_THREAD_SENDOK);
	}

	public bool ErrorProc(System.Collections.Hashtable rjsonHash)
	{
		mMode.Set(Mode.WAITING);
		if (rjsonHash["err"] as string == "3")
		{
			CommonDialog.GetInstance().SetButton0_CallBack(() => {
				parent.OnClickRev();
				return -1;
			});
			CommonDialog.ShowDialog(CommonDialogMsg.MSG_USERBOARD_INPUT_NG);
			return true;
		}
		else if (rjsonHash["err"] as string == "27")
		{
			// Error "27" shows its own message, with a button that only closes the dialog.
			CommonDialog.GetInstance().SetButton0_CallBack(() => {
				return -1;
			});
			CommonDialog.ShowDialog(CommonDialogMsg.MSG_USERBOARD_INPUT_ERR1);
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
} // namespace UserBoard
