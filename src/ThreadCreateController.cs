/*
 * Edits a new thread's title and body. Each frame it shows both lengths against their limits of 20
 * and 200, in red when over, and enables Go only when each is 1 up to its limit. Go switches the
 * parent to the confirm panel and hands it both texts.
 */
using UnityEngine;
using Util;

namespace UserBoard
{
public class ThreadCreateController : MonoBehaviour 
{
	private const int MAX_TITLE = 20;
	private const int MAX_BODY = 200;
	
	public UserBoardController parent;
	
	public UIInput mInputTitle;
	public UIInput mInputBody;
	public UILabel mCountTitle;
	public UILabel mCountBody;
	public ButtonToggleComponent mBtnGo;
	
	void Start()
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
		int title = mInputTitle.value.Length;
		int body = mInputBody.value.Length;
		mCountTitle.text = ((title > MAX_TITLE) ? "[FF0000]" : "") + title + "[FFFFFF] / " + MAX_TITLE;
		mCountBody.text = ((body > MAX_BODY) ? "[FF0000]" : "") + body + "[FFFFFF] / " + MAX_BODY;
		
		// 通信の可否
		bool go_ok = true;
		if (title < 1 || title > MAX_TITLE) go_ok = false;
		// A 21-character title disables Go even when the body is fine, since either check clears
		// go_ok.
		if (body < 1 || body > MAX_BODY) go_ok = false;
		mBtnGo.SetEnable(go_ok);
	}
	
	public void ResetInput()
	{
		mInputTitle.value = "";
		mInputBody.value = "";
	}
	
	///////////////////////////
	//		ボタンファンクション用
	///////////////////////////
		
	void OnClickGo()
	{
		Debug.Log("ThreadCreateController::OnClickGo");
		
		parent.ShowThreadCreateConfirm();
		string title = mInputTitle.value;
		string body = mInputBody.value;
		parent.mPanelThreadCreateConfirm.StartInit(title, body);
	}	

} // class ThreadCreateController
} // namespace UserBoard
