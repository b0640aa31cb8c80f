/*
 * Lets the player pick a material card for awakening. Start builds a CharaSelector as a child,
 * routes panel taps to SetMaterial, rejects locked panels and keeps only cards sharing the base
 * card's mCardID. A chosen card is passed to the AwakingController under CardHolder/Tab02, and the
 * view jumps back to the awakening tab.
 */
using UnityEngine;
using System.Collections.Generic;

using Fusion;
using _Card;

namespace Awaking
{
	public class MaterialSelectController : MonoBehaviour {

		CharaSelector mCharaSelector = null;
		AwakingController mAwakingController = null;

		public MaterialSelectController()
		{
		}

		// Use this for initialization
		void Awake () {

		}
		void Start () {
			mCharaSelector = CharaSelector.CreateSelector();
			mCharaSelector.gameObject.transform.parent = this.transform;
			// The callbacks are given by name together with their receivers: this object for
			// picking, the selector itself for the profile view.
			mCharaSelector.SetCharaPanelFunction(this.gameObject, "SetMaterial",
				mCharaSelector.gameObject, "ShowProfile");
			mCharaSelector.SetCheckFunc(CheckFunc);
			mCharaSelector.SetCardFilterFunc(filterAwakableCards);
			ResetPage();
			mCharaSelector.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
		}

		public void ResetCard() {
			mCharaSelector.ResetCard();
			mCharaSelector.SetExclusiveList(this.getExclusiveList());
			// Every sub deck from 0 to DeckMaxNum-1 is scanned, and each of its cards is flagged
			// in the selector.
			for( int i = 0; i < GameContext.instance.mPlayerData.DeckMaxNum; ++i ) {
				int idx = i;
				var cardList = GameContext.instance.GetDeckSubCardData(idx);
				foreach(CardData card in cardList) {
					mCharaSelector.SetInSubDeck(card.mUniqueID);
				}
			}

		}
		public void ResetPage()
		{
			ResetCard();
			mCharaSelector.ResetPage();
		}

		void OnDestroy()
		{
			Destroy(mCharaSelector.gameObject);
		}
		void Update () {
		}

		public void SetMaterial(GameObject button)
		{
			CharaPanelController cpc = button.transform.parent.GetComponent<CharaPanelController>();
			CardData cd = cpc.GetCardData();
			GetAwakingController().SetMaterial(cd);

			GoToTop();
		}

		/// <summary>
		/// Lists each card with a different mCardID, the base card itself and every sub-deck card.
		/// With a base of ID 5 and unique ID 100, a free card of ID 5 and unique ID 101 is left
		/// out, while a card of ID 7 is listed. Returns null when no base is set or nothing is
		/// listed.
		/// </summary>
		CardData[] getExclusiveList() {
			AwakingController ac = GetAwakingController();
			CardData baseCard = ac.GetBase();
			if( baseCard == null ) return null;
			CardData[] cards = GameContext.instance.mCardData;
			List<CardData> list  = new List<CardData>();
			foreach(CardData card in cards) {
				bool isEx = true;
				if( card.mCardID != baseCard.mCardID ) isEx = false;
				if( card.mUniqueID == baseCard.mUniqueID ) isEx = false;

				for( int i = 0; i < GameContext.instance.mPlayerData.DeckMaxNum; ++i ) {
					int idx = i;
					var cardList = GameContext.instance.GetDeckSubCardData(idx);
					foreach(CardData SubCard in cardList) {
						if( SubCard.mUniqueID == card.mUniqueID ) { isEx = false; break; }
					}
				}
				if( !isEx ) list.Add(card);
			}
			int size = list.Count;
			if( size == 0 ) return null;

			CardData[] ret = new CardData[size];
			int j = 0;
			foreach(CardData card in list) {
				ret[j] = card; ++j;
			}
			return ret;
		}

		/// <summary>
		/// Counts matching cards first to size the array, then copies them; a base card must
		/// already be set.
		/// </summary>
		CardData[] filterAwakableCards( CardData[] src )
		{
			AwakingController ac = GetAwakingController();
			CardData baseCard = ac.GetBase();
			int size = 0;
			foreach(CardData srcCard in src) {
				if( baseCard.mCardID == srcCard.mCardID ) ++size;
			}

			CardData[] ret = new CardData[size];
			int count = 0;
			foreach(CardData srcCard in src) {
				if( baseCard.mCardID == srcCard.mCardID ) {
					ret[count] = srcCard;
					++count;
				}
			}

			return ret;
		}
		void GoToTop()
		{
			// Jumps from the InnerHolder01 tab back to the InnerHolder00 tab.
			Transform tr0 = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab02/InnerHolder01/Tab");
			Transform tr1 = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab02/InnerHolder00/Tab");
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo(tr0,tr1);
		}

		AwakingController GetAwakingController()
		{
			// Looked up once and cached for later calls.
			if( mAwakingController == null ) {
				mAwakingController = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab02").gameObject.GetComponent<AwakingController>();
			}
			return mAwakingController;
		}

		public bool CheckFunc( CharaPanelController cpc )
		{
			if(cpc.IsLock() ) return false;
			return true;
		}
	}
}
