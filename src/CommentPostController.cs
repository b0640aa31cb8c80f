/*
 * Edits a board comment: each frame it shows the length against a 200-character limit, red when
 * over, and enables Go only for 1 to 200 characters. Go switches the parent to the confirm panel
 * and hands it the title and text.
 */
using UnityEngine;

namespace UserBoard
{
public class CommentPostController : MonoBehaviour 
{
	private const int MAX_MESSAGE = 200;
	
	public UserBoardController parent;
	
	public UIInput mInputMessage;
	public UILabel mCountMessage;
	public UILabel mLabelTitle;
	public ButtonToggleComponent mBtnGo;



	void Start () 
	{
		// none
	}

	void Update()
	{
		UpdatePanel();
	}

	void UpdatePanel()
	{
		// 現在の文字数確認
		int message = mInputMessage.value.Length;
		// For example, 205 characters shows "[FF0000]205[FFFFFF] / 200".
		mCountMessage.text = ((message > MAX_MESSAGE) ? "[FF0000]" : "") + message + "[FFFFFF] / " +  MAX_MESSAGE;
		
		// 通信の可否
		bool go_ok = true;
		if (message < 1 || message > MAX_MESSAGE) go_ok = false;
		mBtnGo.SetEnable(go_ok);
	}
	
	public void SetThreadInfo(string title)
	{
		mLabelTitle.text = title;
	}
	
	public void ResetInput()
	{
		mInputMessage.value = "";
	}
	
	///////////////////////////
	//		ボタンファンクション用
	///////////////////////////
		
	void OnClickGo()
	{
		// 確認へ遷移
		parent.ShowCommentPostConfirm();
		parent.mPanelCommentPostConfirm.StartInit(mLabelTitle.text, mInputMessage.value);
	}

}
} //namespace UserBoard
