/*
 * Runs a card-selling page on top of a CharaSelector that this component creates in Awake,
 * reparents under itself and destroys in OnDestroy. ResetCard marks every sub-deck card in the
 * selector before the selector's own page reset. Update refreshes the total-price label every
 * frame and turns the sell button on only while cards are selected and no sell request is running.
 * ShowDialog opens a confirmation whose text gets the total price. Its confirm button leads to
 * SellReq, which sends the selected unique IDs to "sell/proc/". RecvResult applies the server
 * reply to GameContext and rebuilds the page.
 */
using Fusion;
using System.Collections.Generic;
using UnityEngine;
using _Card;
using System.Collections;

namespace Sell
{
    public class SellController : MonoBehaviour
    {
        /// <summary>
        /// Upper bound on how many cards can be picked at once, handed to the selector in Awake.
        /// </summary>
        int mSelectLimit = 20;

        CharaSelector mCharaSelector;

        GameObject mSellButton;

        /// <summary>
        /// Created on the first SellReq and reused after that; CanSell reads it to keep the button
        /// off while a sale is in flight.
        /// </summary>
        Util.Request mSellRequest;

        [SerializeField]
        UILabel mPrice;

        void Awake()
        {
            mCharaSelector = CharaSelector.CreateSelector();
            mCharaSelector.gameObject.transform.parent = transform;
            // Panel taps and profile requests come back to this object through the method names
            // ToggleSelect and ShowProfile.
            mCharaSelector.SetCharaPanelFunction(gameObject, "ToggleSelect", gameObject, "ShowProfile");
            mCharaSelector.SetSelectLimit(mSelectLimit);
            // CheckFunc returns false for locked panels.
            mCharaSelector.SetCheckFunc(this.CheckFunc);
            mSellButton = transform.FindChild("FixedParts/FButton").gameObject;
        }

        void Start()
        {
            ResetPage();
            mCharaSelector.transform.localPosition = new Vector3(0f, 0f, 0f);
        }

        public void ResetCard()
        {
            List<CardData> exclusiveList = new List<CardData>();
            mCharaSelector.ResetCard();
            // Walks every deck slot up to DeckMaxNum. Each sub-deck card is flagged in the
            // selector and added to the exclusive list. With 3 decks of 2 cards the list gets 6
            // entries, and a card in two decks is added twice.
            for (int i = 0; i < GameContext.instance.mPlayerData.DeckMaxNum; ++i)
            {
                int deckNumber = i;
                CardData[] subDeckCardData = GameContext.instance.GetDeckSubCardData(deckNumber);

                foreach (CardData cardData in subDeckCardData)
                {
                    mCharaSelector.SetInSubDeck(cardData.mUniqueID);
                    exclusiveList.Add(cardData);
                }
            }
            mCharaSelector.SetExclusiveList(exclusiveList.ToArray());
        }

        public void ResetPage()
        {
            // Card flags are rebuilt before the selector resets its page, so the page is drawn
            // with current sub-deck state.
            ResetCard();
            mCharaSelector.ResetPage();
        }

        void OnDestroy()
        {
            Destroy(mCharaSelector.gameObject);
        }

        void Update()
        {
            // Runs every frame, so the label and button follow the selection without any change
            // events.
            UpdateTabInfo();

            if (CanSell())
            {
                Fusion.Util.ActivateButton(mSellButton);
                mSellButton.GetComponentInChildren<UISprite>().spriteName = "common_button_long_02";
                mSellButton.GetComponentInChildren<UILabel>().color = new Color(1f, 1f, 1f);
            }
            else
            {
                // Disabled look: off sprite and label dimmed to half brightness.
                Fusion.Util.InactivateButton(mSellButton);
                mSellButton.GetComponentInChildren<UISprite>().spriteName = "common_button_long_off_01";
                mSellButton.GetComponentInChildren<UILabel>().color = new Color(0.5f, 0.5f, 0.5f);
            }
        }

        public void Next()
        {
            mCharaSelector.Next();
        }

        public void Prev()
        {
            mCharaSelector.Prev();
        }

        void ToggleSelect(GameObject cpp)
        {
            // The sender is a child of the panel; the CharaPanelController is on its parent.
            Transform b = cpp.transform.parent;
            b.gameObject.GetComponent<CharaPanelController>().ToggleSelect();
        }

        /// <summary>
        /// Returns at once if a profile is already open, so only one exists; its closing callback
        /// is CloseProfile.
        /// </summary>
        public void ShowProfile(GameObject senderObject)
        {
            //すでにプロフィールが出てる場合
            if (ProfileController.GetInstance() != null) return;

            CharaPanelController cpc = senderObject.transform.parent.gameObject.GetComponent<CharaPanelController>();

            CardData cardData = cpc.GetCardData();

            GameObject prefs = ProfileController.CreatePrefs();
            prefs.GetComponentInChildren<ProfileController>().SetClosingFunc(CloseProfile);
            prefs.GetComponentInChildren<ProfileController>().SetCardData(cardData);
        }

        /// <summary>
        /// Rebuilds the selection keeping only cards whose mProtected is 0. Three selected cards
        /// with one now protected leave two selected.
        /// </summary>
        public void CloseProfile()
        {
            List<CardData> selectedCardList = new List<CardData>();

            CardData[] cardList = mCharaSelector.GetSelected();
            foreach (CardData card in cardList)
            {
                if (card.mProtected == 0)
                {
                    selectedCardList.Add(card);
                }
            }

            cardList = selectedCardList.ToArray();

            mCharaSelector.UnselectAll();
            mCharaSelector.Select(cardList);
            mCharaSelector.Refresh();
        }
        
        public void ShowDialog()
        {
            CommonDialog.GetInstance().SetOpeningCallBack(OpningFunction);
            // Confirming does not sell right away: it registers Sell as the dialog's next callback
            // and returns -1.
            CommonDialog.GetInstance().SetButton1_CallBack(() =>
            {
                CommonDialog.GetInstance().SetNextCallBack(() =>
                {
                    Sell();
                });

                return -1;
            });
			
            // The rare-specific confirmation is used when IsIncludeRare finds any card at
            // RARITY_SR or higher in enum order.
            if (IsIncludeRare())
            {
                CommonDialog.GetInstance().Show(CommonDialog.DialogID.KAKUNIN_SELL_RARE);
            }
            else
            {
                CommonDialog.GetInstance().Show(CommonDialog.DialogID.KAKUNIN_SELL);
            }
        }
		
        public bool IsIncludeRare()
        {
            CardData[] sellCardArray = mCharaSelector.GetSelected();
            foreach (CardData cardData in sellCardArray)
            {
                if (cardData.mRarity >= CardParam.RARITY.RARITY_SR)
                    return true;
            }

            return false;
        }
		
        /// <summary>
        /// Only the comment is changed: it is used as a format string with the total price as
        /// argument {0}.
        /// </summary>
        void OpningFunction(ref string title, ref string comment, ref string button0, ref string button1, ref string button2)
        {
            string s = string.Format(comment, GetTotalPrice());
            comment = s;
        }

        int Sell()
        {
            SellReq();
            return -1;
        }

        public void SellReq()
        {
            Hashtable data = new Hashtable();
            CardData[] cardList = mCharaSelector.GetSelected();
            // The ID array keeps the selector's order, one entry per selected card.
            string[] idList = new string[cardList.Length];
            int wk_i = 0;
            foreach (CardData card in cardList)
            {
                idList[wk_i] = card.mUniqueID;
                wk_i++;
            }
            data.Add("cards", idList);

            if (mSellRequest == null) mSellRequest = new Util.Request();
            mSellRequest.Start("sell/proc/", data, null, RecvResult);
        }

        public void RecvResult(Hashtable rjsonHash)
        {
            // Unity's overloaded == is true once this component is destroyed, so a reply arriving
            // after the page is gone is ignored.
            if (this == null) return;
            // Card commands are applied first, then player data, then the page is rebuilt from
            // that new state.
            GameContext.instance.ExecuteCardCommandFromJson(rjsonHash);
            JsonConverter.FromJson<UserAccountData>(rjsonHash, ref GameContext.instance.mPlayerData);
            ResetPage();
        }

        bool CanSell()
        {
            if (mSellRequest != null && mSellRequest.IsRequesting())
            {
                return false;
            }

            CardData[] sellCardArray = mCharaSelector.GetSelected();
            if (sellCardArray.Length <= 0)
            {
                return false;
            }

            return true;
        }

        void UpdateTabInfo()
        {
            // Fixed text prefix followed by the total, e.g. a total of 350 is appended as "350".
            mPrice.text = "価格" + GetTotalPrice().ToString();
        }

        /// <summary>
        /// Sums mPrice over the selection: 100 and 250 give 350; no selection gives 0.
        /// </summary>
        int GetTotalPrice()
        {
            int result = 0;

            CardData[] cardArray = mCharaSelector.GetSelected();
            foreach (CardData card in cardArray)
            {
                result += GetPrice(card);
            }
            return result;
        }

        int GetPrice(CardData cardData)
        {
            return cardData.mPrice;
        }

        public bool CheckFunc(CharaPanelController cpc)
        {
            if (cpc.IsLock())
                return false;
            return true;
        }
    }
}
