/*
 * Creates a card selector as a child of this object in Awake, with "ShowProfile" as the profile
 * callback on the selector's own object. In Start it resets the cards and marks every card found
 * in any deck's sub deck, then resets the page. The selector is destroyed along with this object.
 */
using System;
using UnityEngine;

namespace MemberBox
{
	public class MemberBoxController : MonoBehaviour
	{
		private Fusion.CharaSelector mCharaSelector;

		private void Awake()
		{
			this.mCharaSelector = Fusion.CharaSelector.CreateSelector();
			this.mCharaSelector.mIsInDeckInActive = false;
			this.mCharaSelector.gameObject.transform.parent = base.transform;
			this.mCharaSelector.SetCharaPanelFunction(null, null, this.mCharaSelector.gameObject, "ShowProfile");
		}

		private void Start()
		{
			this.mCharaSelector.ResetCard();
			// Covers deck numbers 0 to DeckMaxNum minus 1, marking every sub-deck card of each
			// one.
			for (int i = 0; i < GameContext.instance.mPlayerData.DeckMaxNum; i++)
			{
				int deckNumber = i;
				_Card.CardData[] deckSubCardData = GameContext.instance.GetDeckSubCardData(deckNumber);
				_Card.CardData[] array = deckSubCardData;
				for (int j = 0; j < array.Length; j++)
				{
					_Card.CardData cardData = array[j];
					this.mCharaSelector.SetInSubDeck(cardData.mUniqueID);
				}
			}
			this.mCharaSelector.ResetPage();
			this.mCharaSelector.transform.localPosition = new Vector3(0f, 0f, 0f);
		}

		private void OnDestroy()
		{
			UnityEngine.Object.Destroy(this.mCharaSelector.gameObject);
		}
	}
}
