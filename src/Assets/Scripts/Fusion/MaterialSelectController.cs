/*
 * Awake makes a CharaSelector child allowed 10 picks, whose panel taps come back to ToggleSelect
 * here. Each time the screen is enabled, ResetCard rebuilds the exclusions (the base card and
 * every sub-deck card of every deck) and marks the FusionController's current materials, and then
 * the page is reset. Decide hands the picks to FusionController and FusionTopController, both
 * found by fixed paths under the main screen's panel holder, and jumps from the InnerHolder01 tab
 * to the InnerHolder00 tab. The FusionController is looked up once and then cached.
 */
using UnityEngine;
using System.Collections.Generic;
using _Card;

namespace Fusion
{
	// The fusion's material choice: the cards but the base, those chosen before marked; the decision hands them to the fusion and its top
	public class MaterialSelectController : MonoBehaviour
	{
		const int mSelectLimit = 10;

		CharaSelector mCharaSelector = null;
		FusionController mFusionController = null;

		void Awake()
		{
			mCharaSelector = CharaSelector.CreateSelector();
			mCharaSelector.gameObject.transform.parent = transform;
			// ToggleSelect is sent to this object's method below, and ShowProfile to the selector
			// itself.
			mCharaSelector.SetCharaPanelFunction(gameObject, "ToggleSelect", mCharaSelector.gameObject, "ShowProfile");
			mCharaSelector.SetSelectLimit(mSelectLimit);
			// CheckFunc returns false for locked panels.
			mCharaSelector.SetCheckFunc(CheckFunc);
		}

		// each time the choice shows: the base may have changed since
		void OnEnable()
		{
			ResetPage();
			// The selector is put back at its parent's origin each time the screen shows.
			mCharaSelector.transform.localPosition = Vector3.zero;
		}

		public void ResetCard()
		{
			// Clearing first keeps exclusions from the last showing from piling up.
			mCharaSelector.ResetCard();
			List<CardData> exclusiveList = new List<CardData>();
			CardData baseCard = GetFusionController().GetBaseCardData();
			if (baseCard != null)
			{
				exclusiveList.Add(baseCard);
			}
			// Each sub-deck card of each deck index is flagged in the selector and excluded, like
			// the base card.
			for (int i = 0; i < GameContext.instance.mPlayerData.DeckMaxNum; ++i)
			{
				foreach (CardData card in GameContext.instance.GetDeckSubCardData(i))
				{
					mCharaSelector.SetInSubDeck(card.mUniqueID);
					exclusiveList.Add(card);
				}
			}
			mCharaSelector.SetExclusiveList(exclusiveList.ToArray());
			// The earlier picks are marked after the exclusions are set.
			mCharaSelector.Select(GetFusionController().GetMaterials());
		}

		public void ResetPage()
		{
			ResetCard();
			mCharaSelector.ResetPage();
		}

		void OnDestroy()
		{
			if (mCharaSelector != null)
			{
				Destroy(mCharaSelector.gameObject);
			}
		}

		void ToggleSelect(GameObject button)
		{
			// The tapped object is a child of the panel, so toggling goes through its parent's
			// CharaPanelController.
			button.transform.parent.GetComponent<CharaPanelController>().ToggleSelect();
		}

		public void Decide()
		{
			CardData[] materials = mCharaSelector.GetSelected();
			GetFusionController().SetMaterials(materials);
			Transform holder = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform;
			// Tab01 here is the same holder that GetFusionController reads; InnerHolder00 holds
			// the top and InnerHolder01 holds this choice.
			Transform top = holder.FindChild("CardHolder/Tab01/InnerHolder00/Tab");
			top.GetComponent<FusionTopController>().SetMaterials(materials);
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo(holder.FindChild("CardHolder/Tab01/InnerHolder01/Tab"), top);
		}

		FusionController GetFusionController()
		{
			if (mFusionController == null)
			{
				// The lookup happens at first use only, so later changes to the hierarchy are not
				// seen.
				mFusionController = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab01").gameObject.GetComponent<FusionController>();
			}
			return mFusionController;
		}

		public bool CheckFunc(CharaPanelController cpc)
		{
			return !cpc.IsLock();
		}
	}
}
