/*
 * Shows a summary of one deck: member thumbnails and levels, name, cost, power stats, support-deck
 * status and offence against each of three attributes. The owning DeckTopControl calls SetData,
 * which also stores the parent and deck index used to forward clicks. Update switches the
 * attribute labels between raw values and percentages every mBlinkSecond seconds. The per-slot
 * click handlers pass the panel's deck index and a slot number from 0 to 4 to the parent.
 */
using UnityEngine;

namespace DeckEdit
{
	public class DeckPanelComponent : MonoBehaviour {
				
		/// <summary>
		/// Set only in SetData; OnDestroy reads it and destroys the parent's GameObject.
		/// </summary>
		private DeckTopControl		mParent;	//デッキ一覧のParent　連絡用
		public UILabel				mLabelName;
		public TotalPowerComponent	mTotalPower;
		public UILabel				mLabelCost;
		public UILabel				mLabelSubDeck;
		public UILabel				mLabelOffence;
		public UILabel				mLabelDefence;
		public UILabel				mLabelHitPoint;
		public UILabel				mLabelOffenceAttr1;
		public UILabel				mLabelOffenceAttr2;
		public UILabel				mLabelOffenceAttr3;
		public UITexture[]			mMemberCard;
		public UILabel[]			mMemberLv;
				
		public ButtonToggleComponent	mBtnL;
		public ButtonToggleComponent	mBtnR;

		//サポートデッキ編成可能マーク
		public UISprite				mSubDeckBadge;
		
		/// <summary>
		/// Length of each phase of the attribute blink, in seconds.
		/// </summary>
		public float					mBlinkSecond = 1.8f;
		private bool					mDispOffenceAttrPercent = false;
		private System.DateTime			mStartTime;
		public int						mDragPanelIndex;
		private _Card.DeckStatus		mDeckStatus;
		
		void Start () {
			mStartTime = System.DateTime.Now;
			mLabelOffenceAttr1.color = _Card.CardParam.mCol_Tiger;
			mLabelOffenceAttr2.color = _Card.CardParam.mCol_Falcon;
			mLabelOffenceAttr3.color = _Card.CardParam.mCol_Scorpion;
		}

		void Update () {
			System.TimeSpan passTime = System.DateTime.Now - mStartTime;
			// Even-numbered intervals show percentages. Example with 1.8: from 0 to 1.8 s floor
			// gives 0 (percent), from 1.8 to 3.6 s it gives 1 (raw values). The labels are
			// rewritten only when the phase changes.
			bool disp = (Mathf.FloorToInt((float)passTime.TotalSeconds / mBlinkSecond) % 2 == 0);
			if (disp != mDispOffenceAttrPercent) {
				mDispOffenceAttrPercent = disp;
				SetOffenceAttr();
			}
		}
		
		void OnDestroy()
		{
			if( mParent.gameObject != null){
				Object.Destroy( mParent.gameObject );
			}
		}
		
		/// <summary>
		/// index番デッキをworkに設置する
		/// </summary>
		public void SetData( int index, DeckTopControl parent ) {
			
			// The loop indexes mMemberLv and mMemberCard by card position, so both arrays need at
			// least as many entries as the deck has slots.
			_Card.CardData[] cards = GameContext.instance.GetDeckMainCardData( index );
			mDeckStatus = _Card.DeckStatus.Get(index);
			int cost = _Card.DeckStatus.GetCost( index);
			
			mParent =parent;
			mDragPanelIndex = index;
			
			for( int ii = 0; ii < cards.Length; ii++ ){
				if( cards[ii].EnableUserCard ){
					mMemberLv[ii].transform.parent.gameObject.SetActive(true);
					mMemberLv[ii].text = string.Format("Lv.{0}", cards[ii].mLevel);
					mMemberCard[ii].gameObject.SetActive(true);
					// Thumbnails load in a coroutine on the parent, so they appear after this
					// method returns.
					mParent.StartCoroutine(mParent.ShowThumbnail(mMemberCard[ii], cards[ii].mImage ));
				} else {
					mMemberLv[ii].transform.parent.gameObject.SetActive(false);
					mMemberCard[ii].gameObject.SetActive(false);
				}
			}

			mLabelName.text = string.Format("スカッド{0}/{1}", index + 1, GameContext.instance.mPlayerData.DeckMaxNum );
			mLabelCost.text = string.Format("コスト：{0}/{1}", cost, GameContext.instance.mPlayerData.MaxDeckCost );
			
			//パワー
			mTotalPower.SetNum( mDeckStatus.totalPower );
			mLabelOffence.text = mDeckStatus.offence.ToString();
			mLabelDefence.text = mDeckStatus.defence.ToString();
			mLabelHitPoint.text = mDeckStatus.hitPoint.ToString();

			// Fills the attribute labels right away instead of waiting for the next phase change
			// in Update.
			SetOffenceAttr();

			int subEnableNum = GameContext.instance.GetDeckSubCardEnableNum(index);
			int enableSubDeckNum = GameContext.instance.mPlayerData.MaxSubDeckNum;
			if(enableSubDeckNum > 0)
			{
				if(subEnableNum > 0)
					mLabelSubDeck.text = string.Format("サポート部隊 [FF0000]{0}人[FFFFFF] 参戦", subEnableNum);
				else
					mLabelSubDeck.text = "サポート部隊 編成可能";
				// The badge shows while the support deck has room. Example: max 3 and 1 member
				// shows it; 3 of 3 hides it.
				mSubDeckBadge.gameObject.SetActive(subEnableNum < enableSubDeckNum);
			}
			else
			{
				mLabelSubDeck.text = "サポート部隊";
				mLabelSubDeck.color = new Color(0.7f, 0.7f, 0.7f);
				mSubDeckBadge.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Reads mDeckStatus, which SetData fills. The {0,3} format pads each percentage to width 3
		/// so the labels stay aligned.
		/// </summary>
		private void SetOffenceAttr() {
			if (mDispOffenceAttrPercent ){
				mLabelOffenceAttr1.text = string.Format("{0,3}％", mDeckStatus.GetOffenceVsAttrPercent( _Card.CardParam.ATTR.ATTR_TIGER ));
				mLabelOffenceAttr2.text = string.Format("{0,3}％", mDeckStatus.GetOffenceVsAttrPercent( _Card.CardParam.ATTR.ATTR_FALCON ));
				mLabelOffenceAttr3.text = string.Format("{0,3}％", mDeckStatus.GetOffenceVsAttrPercent( _Card.CardParam.ATTR.ATTR_SCORPION ));
			} else {
				mLabelOffenceAttr1.text = mDeckStatus.GetOffenceVsAttr( _Card.CardParam.ATTR.ATTR_TIGER ).ToString();
				mLabelOffenceAttr2.text = mDeckStatus.GetOffenceVsAttr( _Card.CardParam.ATTR.ATTR_FALCON ).ToString();
				mLabelOffenceAttr3.text = mDeckStatus.GetOffenceVsAttr( _Card.CardParam.ATTR.ATTR_SCORPION ).ToString();
			}
		}
		
		private void OnClickProfile_0()
		{
			mParent.OnClickProfile( mDragPanelIndex, 0 );
		}
		private void OnClickProfile_1()
		{
			mParent.OnClickProfile( mDragPanelIndex, 1 );
		}
		private void OnClickProfile_2()
		{
			mParent.OnClickProfile( mDragPanelIndex, 2 );
		}
		private void OnClickProfile_3()
		{
			mParent.OnClickProfile( mDragPanelIndex, 3 );
		}
		private void OnClickProfile_4()
		{
			mParent.OnClickProfile( mDragPanelIndex, 4 );
		}
		private void OnClickMemberChange_0()
		{
			mParent.OnClickMemberChange( mDragPanelIndex, 0 );
		}
		private void OnClickMemberChange_1()
		{
			mParent.OnClickMemberChange( mDragPanelIndex, 1 );
		}
		private void OnClickMemberChange_2()
		{
			mParent.OnClickMemberChange( mDragPanelIndex, 2 );
		}
		private void OnClickMemberChange_3()
		{
			mParent.OnClickMemberChange( mDragPanelIndex, 3 );
		}
		private void OnClickMemberChange_4()
		{
			mParent.OnClickMemberChange( mDragPanelIndex, 4 );
		}
		private void OnClickSubDeck()
		{
			mParent.ShowSubDeckEditDialog( mDragPanelIndex );
		}
	}
}
