using System.Collections;
using UnityEngine;
using BookmarkUser;

// The floating profile of another player, by public id: the player as the search finds them (userIdSearch/), with a greeting button; its CloseButton closes it
public class AnyoneProfileFloatPanel : MonoBehaviourSingleton<AnyoneProfileFloatPanel>
{
	public delegate void ClosedFunction();
	public delegate void GreetingRegistFunction(bool result);

	// the "err" of userIdSearch/ for an id no player has (a computer opponent): only the id shows
	const string ERR_USER_NOT_FOUND = "32";
	// the dialog that tells a greeting was written
	const int DIALOG_GREETING_SENT = 117;

	/// <summary>
	/// The IsInstance check makes a click after the singleton is gone do nothing.
	/// </summary>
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

	public class GreetingButton : MonoBehaviour
	{
		public void OnClick()
		{
			if (IsInstance())
			{
				GetInstance().OpenGreeting();
			}
		}
	}

	UILabel mIdLabel;
	UILabel mNameLabel;
	UILabel mLevelLabel;
	UILabel mCommentLabel;
	UILabel mGuildLabel;
	UITexture mLeader;
	GameObject[] mParts;
	string mPublicId;
	ClosedFunction mClosed;
	GreetingRegistFunction mGreetingRegist;
	bool mShow;
	Util.Request mRequest = new Util.Request();
	Gacha.TextureLoader mLeaderLoader;
	GreetingDialog mGreeting;
	bool mGreeted;

	public static bool IsShowDialog()
	{
		return IsInstance() && GetInstance().mShow;
	}

	public static bool IsExecDialog()
	{
		return IsShowDialog();
	}

	protected override void PostAwake()
	{
		mIdLabel = Part("PublicId").AddComponent<UILabel>();
		mNameLabel = Part("Name").AddComponent<UILabel>();
		mLevelLabel = Part("Level").AddComponent<UILabel>();
		mCommentLabel = Part("Comment").AddComponent<UILabel>();
		mGuildLabel = Part("Guild").AddComponent<UILabel>();
		mLeader = Part("Leader").AddComponent<UITexture>();
		Part("GreetingButton").AddComponent<GreetingButton>();
		Part("CloseButton").AddComponent<CloseButton>();
		// Children are collected once, after the parts above exist. Children added later are not
		// shown or hidden by SetPartsActive.
		mParts = new GameObject[transform.childCount];
		for (int i = 0; i < mParts.Length; i++)
		{
			mParts[i] = transform.GetChild(i).gameObject;
		}
	}

	GameObject Part(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = transform;
		go.SetActive(false);
		return go;
	}

	void SetPartsActive(bool active)
	{
		foreach (GameObject part in mParts)
		{
			part.SetActive(active);
		}
	}

	public void SetPublicId(string publicId)
	{
		mPublicId = publicId;
	}

	public void SetClosedCallBack(ClosedFunction func)
	{
		mClosed = func;
	}

	// called with the result when a greeting is registered from this profile
	public void SetGreetingRegistFunction(GreetingRegistFunction func)
	{
		mGreetingRegist = func;
	}

	public void Show()
	{
		// Fields are cleared before the request so a previous profile never shows while waiting.
		// If the reply is the not-found err, only the id stays.
		mIdLabel.text = mPublicId;
		mNameLabel.text = mLevelLabel.text = mCommentLabel.text = mGuildLabel.text = string.Empty;
		mLeader.mainTexture = null;
		SetPartsActive(true);
		mShow = true;
		Hashtable send = new Hashtable();
		send["search_public_id"] = mPublicId;
		mRequest.Start("userIdSearch/", send, rjsonHash => rjsonHash["err"].ToString() == ERR_USER_NOT_FOUND, RecvProfile);
	}

	// the player as a search row knows them, and their comment
	void RecvProfile(Hashtable rjsonHash)
	{
		// A reply that comes after Close is dropped, so a closed panel is not filled.
		if (!mShow)
		{
			return;
		}
		BookmarkedUserData data = new BookmarkedUserData();
		BookmarkedUserData.SetData(rjsonHash, ref data);
		mNameLabel.text = data.mUserName;
		mLevelLabel.text = "俺ランク: " + data.mLv;
		mCommentLabel.text = QuestJson.Str(rjsonHash, "comment", string.Empty);
		mGuildLabel.text = "所属連合： " + data.mGuildName;
		mLeaderLoader = new Gacha.TextureLoader();
		mLeaderLoader.SetABL(_Card.CardData.GetSmallCardAssetLoader(data.mUserImage));
	}

	void OpenGreeting()
	{
		// This is reset for every opening, so a sent dialog from an earlier greeting does not
		// count.
		mGreeted = false;
		mGreeting = GreetingDialog.GetInstance();
		mGreeting.ShowDialog(mPublicId);
	}

	void Update()
	{
		if (mLeaderLoader != null)
		{
			mLeaderLoader.Update();
			// The loader ends on a texture or on an error. On error the texture is null and the
			// leader stays blank.
			if (mLeaderLoader.GetTexture() != null || mLeaderLoader.IsError())
			{
				mLeader.mainTexture = mLeaderLoader.GetTexture();
				mLeaderLoader.destroy();
				mLeaderLoader = null;
			}
		}
		// the greeting dialog goes when its last dialog closes: it was written if it said so
		if ((object)mGreeting != null)
		{
			// The result is ORed every frame, so one frame of the sent dialog is enough.
			mGreeted |= CommonDialog.IsExecDialog() && CommonDialog.GetInstance().getID() == DIALOG_GREETING_SENT;
			// The (object) test above checks the reference only, while this == uses
			// GreetingDialog's own equality. The block runs when the latter reports null but the
			// reference is still held.
			if (mGreeting == null)
			{
				// Clearing the field makes the result callback fire only once.
				mGreeting = null;
				if (mGreetingRegist != null)
				{
					mGreetingRegist(mGreeted);
				}
			}
		}
	}

	public void Close()
	{
		if (mShow == false)
		{
			return;
		}
		mShow = false;
		SetPartsActive(false);
		if (mLeaderLoader != null)
		{
			mLeaderLoader.destroy();
			mLeaderLoader = null;
		}
		// The callback is copied and cleared before it is called. A second Close does not call it
		// again, and a callback set inside it is kept. mGreetingRegist is cleared so a greeting
		// finished after closing reports nothing.
		ClosedFunction closed = mClosed;
		mClosed = null;
		mGreetingRegist = null;
		if (closed != null)
		{
			closed();
		}
	}
}
