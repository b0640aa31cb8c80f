/*
 * Fills one board message row and handles its delete and profile taps. SetData copies the IDs and
 * text from a MessagePanelData and styles the row by poster. An empty public ID marks a system
 * message, and the player's own ID gets a red name. Only other users' names get an active profile
 * link. OnClickDelete passes the stored message ID to the thread detail panel, and
 * OnClickShowProfile opens the profile panel for anyone but the player.
 */
using UnityEngine;

/// <summary>
/// メッセージパネル用スクリプト
/// </summary>
namespace UserBoard
{
public class MessagePanelComponent : MonoBehaviour
{
	public UserBoardController parent;

	public UILabel	mLabelUserName;
	public UILabel	mLabelGuildName;
	public UILabel	mLabelSeq;
	public UILabel	mLabelMessage;
	public UILabel mLabelPostDate;
	public UISprite mAreaMessage;
	public UITexture mTexCard;
	public GameObject mBtnDelete;
	private string mMessageID;	// メッセージタップ用
	private string mPublicID; 

	/// <summary>
	/// unity event
	/// </summary>
	void Start () 
	{
		// none
	}

	/// <summary>
	/// unity event
	/// </summary>
	void Update ()
	{
		// none
	}

	/// <summary>
	/// データの受け渡し
	/// </summary>
	/// <param name="item">表示用パネルスクリプトに設定する値</param>
	public void SetData(MessagePanelData item)
	{
		mMessageID = item.mMessageID;
		mPublicID = item.mPublicID;
		mLabelSeq.text = string.Format("[{0}]", item.mSeq);
		mLabelUserName.text = item.mUserName;
		// An empty guild name leaves the label blank instead of showing the wrapper text.
		mLabelGuildName.text = (item.mGuildName != "") ? string.Format("(連合：{0})", item.mGuildName) : "";
		mLabelMessage.text = item.mMessage;
		mLabelPostDate.text = item.mPostDate;
		mBtnDelete.SetActive(item.mDeletable);
		mTexCard.mainTexture = null;

		if (mPublicID == "")
		{
			// システムメッセージ
			mLabelUserName.GetComponent<TextLinkAnchor>().SetEnable(false);
			mLabelUserName.color = Color.white;
			mLabelMessage.color = new Color(0.7f, 0.7f, 0.7f);
		}
		else if (mPublicID == GameContext.instance.mPlayerData.PublicId)
		{
			// 自分のコメント
			mLabelUserName.GetComponent<TextLinkAnchor>().SetEnable(false);
			mLabelUserName.color = Color.red;
			mLabelMessage.color = Color.white;
		}
		else
		{
			// それ以外
			mLabelUserName.GetComponent<TextLinkAnchor>().SetEnable(true);
			// The name colour needs no setting here: SetEnable(true) runs Refresh, which gives the
			// label the link colour.
			mLabelMessage.color = Color.white;
		}
	}
	
	void OnClickDelete()
	{
		parent.mPanelThreadDetail.ShowDeleteMessageDialog(mMessageID);
	}

	public void OnClickShowProfile()
	{
		if (mPublicID != GameContext.instance.mPlayerData.PublicId) {
			AnyoneProfileFloatPanel.GetInstance().SetPublicId(mPublicID);
			AnyoneProfileFloatPanel.GetInstance().Show();
		} else {
			Debug.Log("自分自身のプロフィールは見れないッス。");
		}
	}
}
} // namespace UserBoard
