/*
 * Shows and hides a singleton panel of labels for a player's name, guild and public id. PostAwake
 * builds the child objects and hides them all. The Set methods fill the labels, and Show reveals
 * them. Close, reached from the CloseButton child's OnClick, hides them again and fires a one-shot
 * callback set with SetClosedCallBack. The background child has its own switch, EnableBackGround,
 * and Show leaves it as that switch set it.
 */
using UnityEngine;

// The panel presenting the helper player of a quest after the result (name, guild, leader card); its CloseButton closes it
public class GuestPanel : MonoBehaviourSingleton<GuestPanel>
{
	public delegate void ClosedFunction();

	public class CloseButton : MonoBehaviour
	{
		public void OnClick()
		{
			if (IsInstance())
			{
				GetInstance().Close();
			}
		}
	}

	UILabel mNameLabel;
	UILabel mGuildLabel;
	UILabel mIdLabel;
	GameObject mBackGround;
	GameObject mCloseButton;
	_Card.CardData mLeaderCard;
	ClosedFunction mClosed;
	bool mShow;

	protected override void PostAwake()
	{
		mNameLabel = makeLabel("Name");
		mGuildLabel = makeLabel("GuildName");
		mIdLabel = makeLabel("PublicId");
		mBackGround = new GameObject("BackGround");
		mBackGround.transform.parent = transform;
		mCloseButton = new GameObject("CloseButton");
		mCloseButton.transform.parent = transform;
		mCloseButton.AddComponent<CloseButton>();
		setVisible(false);
	}

	UILabel makeLabel(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = transform;
		return go.AddComponent<UILabel>();
	}

	/// <summary>
	/// Hiding turns off every child, including the background; showing turns on every child except
	/// the background.
	/// </summary>
	void setVisible(bool show)
	{
		foreach (Transform child in transform)
		{
			if (child.gameObject != mBackGround)
			{
				child.gameObject.SetActive(show);
			}
		}
		if (show == false)
		{
			mBackGround.SetActive(false);
		}
	}

	public void SetPublicId(string publicId)
	{
		mIdLabel.text = publicId;
	}

	public void SetName(string name)
	{
		mNameLabel.text = name;
	}

	public void SetGuildName(string name)
	{
		mGuildLabel.text = name;
	}

	public void SetLeaderCard(_Card.CardData card)
	{
		mLeaderCard = card;
	}

	public void EnableBackGround(bool enable)
	{
		mBackGround.SetActive(enable);
	}

	public void SetClosedCallBack(ClosedFunction func)
	{
		mClosed = func;
	}

	public void Show()
	{
		// Remembered across setVisible so that the background stays as EnableBackGround last left
		// it.
		bool back = mBackGround.activeSelf;
		setVisible(true);
		mBackGround.SetActive(back);
		mShow = true;
	}

	public void Close()
	{
		// Close without a preceding Show does nothing and does not fire the callback.
		if (mShow == false)
		{
			return;
		}
		mShow = false;
		setVisible(false);
		// The callback is cleared before it runs, so each SetClosedCallBack fires at most once,
		// and a new callback set from inside it is kept.
		ClosedFunction closed = mClosed;
		mClosed = null;
		if (closed != null)
		{
			closed();
		}
	}
}
