/*
 * Shows one of four dialogs through the shared CommonDialog singleton and records the player's
 * choice so a caller can poll for it. Each open method resets the state, activates this object,
 * opens a dialog and installs button and close callbacks that write to the same three fields. A
 * caller opens a dialog, waits until isClick returns true, then reads clickType.
 */
using UnityEngine;

public class ContinuePanelScript : MonoBehaviour {
	public enum CT {
		YES,
		NO,
		NULL,
	}
	
	private bool mIsClick = false;
	private bool mIsClickButton = false;
	/// <summary>
	/// Holds a CT value as an int. NULL means no choice has been made yet.
	/// </summary>
	private int mClickType = (int)CT.NULL;
	
	
	/// <summary>
	/// Resetting on both enable and disable means a reused panel never reports a stale result.
	/// </summary>
	private void OnEnable() {
		init();
	}
	
	private void OnDisable() {
		init();
	}
	
	private void init() {
		mIsClick       = false;
		mIsClickButton = false;
		mClickType     = (int)CT.NULL;
	}
	
	private void click(int t) {
		// Only the first choice sticks. mIsClickButton latches until init runs, so later presses
		// and the close callback cannot overwrite it.
		if (false == mIsClickButton) {
			mIsClickButton = true;
			mClickType = t;
		}
	}
	
	public bool isClick() {
		return mIsClick;
	}
	
	public CT clickType() {
		return (CT)mClickType;
	}
	
	public void openContinue() {
		init();
		gameObject.SetActive(true);
		
		CommonDialog.GetInstance().Open(CommonDialog.DialogID.CONTINUE);
		
		CommonDialog.GetInstance().SetOpeningCallBack(
			delegate(ref string title, ref string comment, ref string button0, ref string button1, ref string button2) {
				int n = GameContext.instance.GetAssetCount(Item.CountGroup.GOLD_SKULL);
				// The dialog's comment text is used as a format string, and its {0} is replaced by
				// the gold skull count.
				comment = string.Format(comment, n.ToString());
			}
		);
		
		CommonDialog.GetInstance().SetClosedCallBack(
			delegate(){
				// Closing without a button press counts as NO. mIsClick is set only after the
				// choice is fixed, so a poller never sees NULL.
				if (this.clickType() == CT.NULL) {
					this.click((int)CT.NO);
				}
				mIsClick = true;
			}
		);
		
		CommonDialog.GetInstance().SetButton0_CallBack(
			delegate(){
				this.click((int)CT.NO);
				return -1;
			}
		);		
		
		CommonDialog.GetInstance().SetButton1_CallBack(
			delegate(){
				this.click((int)CT.YES);
				return -1;
			}
		);		
	}
	
	public void openConfirm() {
		init();
		gameObject.SetActive(true);
		
		CommonDialog.GetInstance().Open(CommonDialog.DialogID.CONTINUE_CONFIRM);
		
		CommonDialog.GetInstance().SetClosedCallBack(
			delegate(){
				if (this.clickType() == CT.NULL) {
					this.click((int)CT.NO);
				}
				mIsClick = true;
			}
		);
		
		CommonDialog.GetInstance().SetButton0_CallBack(
			delegate(){
				this.click((int)CT.NO);
				return -1;
			}
		);		
		
		CommonDialog.GetInstance().SetButton1_CallBack(
			delegate(){
				this.click((int)CT.YES);
				return -1;
			}
		);
	}
	
	public void openBuy() {
		init();
		gameObject.SetActive(true);
		
		CommonDialog.GetInstance().Open(CommonDialog.DialogID.CONTINUE_BUY);
		
		CommonDialog.GetInstance().SetClosedCallBack(
			delegate(){
				if (this.clickType() == CT.NULL) {
					this.click((int)CT.NO);
				}
				mIsClick = true;
			}
		);
		
		CommonDialog.GetInstance().SetButton0_CallBack(
			delegate(){
				this.click((int)CT.NO);
				return -1;
			}
		);		
		
		CommonDialog.GetInstance().SetButton1_CallBack(
			delegate(){
				this.click((int)CT.YES);
				return -1;
			}
		);		
	}
	
	public void openErr() {
		init();
		gameObject.SetActive(true);
		
		CommonDialog.GetInstance().Open(CommonDialog.DialogID.QUIT);
		
		CommonDialog.GetInstance().SetClosedCallBack(
			delegate(){
				if (this.clickType() == CT.NULL) {
					// In the error dialog, closing without a press counts as YES, unlike the other
					// three dialogs.
					this.click((int)CT.YES);
				}
				mIsClick = true;
			}
		);
		
		CommonDialog.GetInstance().SetButton0_CallBack(
			delegate(){
				this.click((int)CT.YES);
				return -1;
			}
		);
	}
	
}
