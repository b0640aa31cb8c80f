/*
 * Drives the base card selection screen for awakening. Start creates a Fusion.CharaSelector under
 * this object and filters out cards that cannot be awakened. It also marks sub-deck cards and
 * flags each panel by whether the player has enough Gp for that card's price. Clicking a panel
 * stores the card as the base in the shared AwakingController and jumps to the top tab. When the
 * collection holds no awakable card, a common dialog is shown.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Awaking
{
    public class BaseSelectController : MonoBehaviour
    {
        private Fusion.CharaSelector mCharaSelector;
        private AwakingController mAwakingController;
        // Use this for initialization
        private void Awake()
        {
        }

        private void Start ()
        {
            mCharaSelector = Fusion.CharaSelector.CreateSelector();
            // Panel clicks call SetBase on this object and ShowProfile on the selector; both are
            // named by string, so renaming SetBase breaks the link.
            mCharaSelector.mIsInDeckInActive = false;
            mCharaSelector.gameObject.transform.parent = transform;
            mCharaSelector.SetCharaPanelFunction(gameObject, "SetBase",mCharaSelector.gameObject,"ShowProfile");
            // CheckFunc runs per panel to flag cards the player cannot pay for;
            // filterAwakableCards removes cards that cannot be awakened.
            mCharaSelector.SetCheckFunc(CheckFunc);
            mCharaSelector.ResetCard();
            mCharaSelector.SetCardFilterFunc(filterAwakableCards);
            ResetPage();
            mCharaSelector.transform.localPosition = new Vector3(0f, 0f, 0f);
            // Opening this screen clears any material chosen earlier.
            GetAwakingController().SetMaterial(null);
	    }

        public void ResetCard()
        {
            mCharaSelector.ResetCard();
            // The exclusive list holds the cards that cannot be awakened, and is null when none
            // are excluded.
            mCharaSelector.SetExclusiveList(getExclusiveList());
            int currentDeck = GameContext.instance.mPlayerData.CurrentDeck;
            // Every card in the current deck's sub-deck is marked by its unique ID.
            _Card.CardData[] dataArray = GameContext.instance.GetDeckSubCardData(currentDeck);
            foreach (_Card.CardData data in dataArray)
            {
                mCharaSelector.SetInSubDeck(data.mUniqueID);
            }
        }

		public void ResetPage()
		{
			ResetCard();
			mCharaSelector.ResetPage();

            // When no card qualifies, common dialog 145 is shown; the page has already been reset.
            if (!CanAwake())
            {
                ShowDialog();
            }
        }

        public void ShowDialog()
        {
            CommonDialog.GetInstance().Show(145);
        }

        void OnDestroy()
        {
            // The selector created in Start is destroyed together with this controller.
            Destroy(mCharaSelector.gameObject);

        }

        void Update()
	    {
	    }

        //キャラパネルをクリックした時の処理。合成したいキャラが決まる
        public void SetBase(GameObject button)
        {
            // The clicked button's parent holds the CharaPanelController that carries the card.
            Fusion.CharaPanelController tmpCPC = button.transform.parent.GetComponent<Fusion.CharaPanelController>();
            _Card.CardData aCharacter = tmpCPC.GetCardData();
            GetAwakingController().SetBase(aCharacter);
            // After the base is stored, the panel jumps from CardHolder/Tab02 to its InnerHolder00
            // tab.
            GoToTop();
        }
        /// <summary>
        /// Returns the cards that cannot be awakened: those with mAwakingID 0, or whose mCardID
        /// occurs only once in the collection. Two cards with card ID 7 and a nonzero mAwakingID
        /// both stay selectable, while a lone card ID 8 is excluded. Returns null when there is no
        /// card data or nothing is excluded.
        /// </summary>
        private _Card.CardData[] getExclusiveList()
        {
            _Card.CardData[] dataArray2 = GameContext.instance.mCardData;
            if (dataArray2 == null)
            {
                return null;
            }
            // The first pass counts copies per mCardID so that the second pass can require at
            // least two.
            Dictionary<int, int> dictionary = new Dictionary<int, int>();
            foreach (_Card.CardData data in dataArray2)
            {
                if (dictionary.ContainsKey(data.mCardID))
                {
                    dictionary[data.mCardID]++;
                }
                else
                {
                    dictionary.Add(data.mCardID, 1);
                }
            }
            List<_Card.CardData> lis = new List<_Card.CardData>();
            foreach (_Card.CardData data1 in dataArray2)
            {
                bool flag = true;
                if (data1.mAwakingID == 0)
                {
                    flag = false;
                }
                if (dictionary[data1.mCardID] < 2)
                {
                    flag = false;
                }
                if (!flag)
                {
                    lis.Add(data1);
                }
            }
            int count = lis.Count;
            if (count == 0)
            {
                return null;
            }
            _Card.CardData[] dataArray = new _Card.CardData[count];
            int num2 = 0;
            foreach (_Card.CardData data2 in lis)
            {
                dataArray[num2] = data2;
                num2++;
            }
            return dataArray;
        }
        /// <summary>
        /// Removes from src every card whose unique ID is in the exclusive list; with no exclusive
        /// list, src is returned unchanged.
        /// </summary>
        private _Card.CardData[] filterAwakableCards(_Card.CardData[] src)
        {
            _Card.CardData[] dataArray = getExclusiveList();
            if (dataArray == null)
            {
                return src;
            }
            // The result is sized src.Length minus the excluded count, which fits only when src
            // holds every excluded card exactly once; kept cards stay in src order.
            int num = src.Length - dataArray.Length;
            _Card.CardData[] dataArray2 = new _Card.CardData[num];
            int index = 0;
            foreach (_Card.CardData data in src)
            {
                bool flag = false;
                foreach (_Card.CardData data2 in dataArray)
                {
                    if (data2.mUniqueID == data.mUniqueID)
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    dataArray2[index] = data;
                    index++;
                }
            }
            return dataArray2;
        }

        /// <summary>
        /// Applies the same rule as getExclusiveList in the opposite direction. It returns true as
        /// soon as one card has a nonzero mAwakingID and at least two copies of its mCardID, and
        /// false when there is no card data or no such card.
        /// </summary>
        private bool CanAwake()
        {
            _Card.CardData[] dataArray2 = GameContext.instance.mCardData;
            if (dataArray2 == null)
            {
                return false;
            }
            Dictionary<int, int> dictionary = new Dictionary<int, int>();
            foreach (_Card.CardData data in dataArray2)
            {
                if (dictionary.ContainsKey(data.mCardID))
                {
                    dictionary[data.mCardID]++;
                }
                else
                {
                    dictionary.Add(data.mCardID, 1);
                }
            }
            List<_Card.CardData> lis = new List<_Card.CardData>();
            foreach (_Card.CardData data1 in dataArray2)
            {
                bool flag = true;
                if (data1.mAwakingID == 0)
                {
                    flag = false;
                }
                if (dictionary[data1.mCardID] < 2)
                {
                    flag = false;
                }
                if (flag)
                {
                    return true;
                }
            }
            return false;
        }

        private AwakingController GetAwakingController()
        {
            if (mAwakingController == null)
            {
                mAwakingController = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab02").gameObject.GetComponent<AwakingController>();
            }
            return mAwakingController;
        }

        private void GoToTop()
        {
            Transform gateway = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab02");
            Transform top = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab02/InnerHolder00/Tab");

            GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo(gateway, top);
        }

        /// <summary>
        /// True when Gp minus the price is zero or more, so having exactly enough Gp still passes.
        /// </summary>
        private bool IsEnoughZeni(_Card.CardData card)
        {
            int num = GetAwakePrice(card);
            if ((GameContext.instance.mPlayerData.Gp - num) >= 0)
            {
                return true;
            }
            return false;
        }

        private int GetAwakePrice(_Card.CardData baseCard)
        {
            if (baseCard == null)
            {
                return 0;
            }
            // Same tiering as AwakeController.GetAwakePrice: rarity 50 gives (5 - 1) / 2 = 2,
            // which is 7000.
            int index = (((int)baseCard.mRarity / 10) - 1) / 2;
            int[] numArray = new int[] { 1000, 3000, 7000, 15000, 22000 };
            if (index < 0)
            {
                index = 0;
            }
            if (index >= numArray.Length)
            {
                index = numArray.Length - 1;
            }
            return numArray[index];
        }

        /// <summary>
        /// Returns whether the card's price is affordable, and sets the panel's not-enough-zeni
        /// mark to the opposite.
        /// </summary>
        public bool CheckFunc(Fusion.CharaPanelController cpc)
        {
            if (this.IsEnoughZeni(cpc.GetCardData()))
            {
                cpc.SetNotEngoughZeni(false);
                return true;
            }
            cpc.SetNotEngoughZeni(true);
            return false;
        }
   }
}
