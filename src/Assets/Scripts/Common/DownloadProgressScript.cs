/*
 * Shows download progress with two labels, a fill bar and an abort button, and records an abort
 * click in a flag that callers poll through IsAbort. init resets the display but does not clear
 * that flag. Each frame, Update turns the collision blocker off while the common dialog is
 * running. It also drops the blocker sprite's alpha from 0.8 to 0.01 while the connecting screen
 * shows a dialog.
 */
using UnityEngine;

public class DownloadProgressScript : MonoBehaviour
{
	public UILabel mTextPrepare;

	public UILabel mText;

	public UISprite mSpriteBar;

	/// <summary>
	/// Set only by OnClickDownload_Abort; nothing in this class sets it back to false.
	/// </summary>
	private bool mIsAbort;

	public UISprite mAbortButton;

	public GameObject mCollision;

	public UISprite mCollisionSprite;

	public bool IsAbort
	{
		get
		{
			return this.mIsAbort;
		}
	}

	private void Awake()
	{
		this.setPrepareText(string.Empty);
		this.setText(string.Empty);
	}

	public void init()
	{
		this.setPrepareText("データを検証しています");
		this.setProgressBar(0f);
		this.dispButton(true);
		this.mCollision.SetActive(false);
	}

	public void dispButton(bool isDisp)
	{
		if (isDisp)
		{
			this.mAbortButton.spriteName = "common_button_middle_01";
		}
		else
		{
			this.mAbortButton.spriteName = "common_button_middle_off_01";
		}
	}

	public void setText(string txt)
	{
		this.mText.text = txt;
	}

	public void setPrepareText(string txt)
	{
		this.mTextPrepare.text = txt;
	}

	/// <summary>
	/// Written straight to fillAmount, so callers pass a fraction such as 0.5 for half full, not a
	/// percentage.
	/// </summary>
	public void setProgressBar(float per)
	{
		this.mSpriteBar.fillAmount = per;
	}

	public void OnClickDownload_Abort()
	{
		this.mIsAbort = true;
	}

	private void Update()
	{
		bool flag = CommonDialog.GetInstance().IsExec();
		this.mCollision.SetActive(!flag);
		float d = 0.8f;
		if (ConnectingScreen._instance != null && ConnectingScreen.IsShowDialog())
		{
			d = 0.01f;
		}
		this.mCollisionSprite.alpha = d;
	}
}
