/*
 * Fills one ranking row from a BattleRankingUserListData: name, guild, formatted points and order,
 * one of four order markers, and a background chosen by whether the row is the player's own.
 */
using UnityEngine;

public class BattleRankingUserListComponent : MonoBehaviour
{
	public UILabel mLabelUserName;
	public UILabel mLabelGuildName;
	public UILabel mLabelBP;
	public UILabel mLabelOrder;
	public GameObject mObjOrder1st;
	public GameObject mObjOrder2st;
	public GameObject mObjOrder3st;
	public GameObject mObjOrderOther;
	public UISprite mSprBgNormal;
	public UISprite mSprBgMe;
	public UITexture mTexLeaderCard;
	

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}


	public void SetData(BattleRankingUserListData item)
	{
		mLabelUserName.text = item.mUserName;
		mLabelGuildName.text = (item.mGuildName != string.Empty) ? item.mGuildName : "未所属"; 
		mLabelBP.text = string.Format("{0:#,0} pt", item.mPoint);
		mLabelOrder.text = (item.mOrder > 0) ? string.Format("{0} 位", item.mOrder) : "- 位";
		mObjOrder1st.SetActive(1 == item.mOrder);
		mObjOrder2st.SetActive(2 == item.mOrder);
		mObjOrder3st.SetActive(3 == item.mOrder);
		// Orders 1 to 3 have their own markers; 0 or negative orders, shown as - 位, share the
		// remaining marker with orders above 3, so exactly one marker is active.
		mObjOrderOther.SetActive(3 < item.mOrder || 1 > item.mOrder);
		mSprBgNormal.gameObject.SetActive(!item.mIsMe);
		mSprBgMe.gameObject.SetActive(item.mIsMe);
	}
}
