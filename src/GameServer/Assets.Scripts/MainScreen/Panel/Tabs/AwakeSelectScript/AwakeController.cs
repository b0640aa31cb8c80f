/*
 * Runs the awakening confirmation screen: it shows the base card's image and stats, the chosen
 * material's stats and the zeni cost, and sends the awakening request. Start copies the base and
 * material from the shared AwakingController. Update loads the base image, and it enables the
 * button only while both cards are set and the player's Gp covers the price. When the server
 * replies, cards, decks and currency are refreshed. The new card is then found by its unique ID,
 * stored in AwakingController, and the panel jumps to the InnerHolder02 tab.
 */
using UnityEngine;
using System.Collections;

namespace Awaking
{
    public class AwakeController : MonoBehaviour
    {
        /// <summary>
        /// Filled on first use by looking up the shared AwakingController, which the other
        /// awakening controllers also read and write.
        /// </summary>
        private AwakingController mAwakingController;

        //baseのキャラクタ
        private Fusion.CardPack mBasePack;
        /// <summary>
        /// mBasePack is non-null only while the base image is loading; Update puts the texture on
        /// the UITexture under this MainImage child and then drops the pack.
        /// </summary>
        private Transform mBaseCharaTransform;
        private _Card.CardData mBaseCard;
        //新しくできるキャラ
        private _Card.CardData mNewCard;
        //素材のキャラ
        private _Card.CardData mMaterialCard;

        //合成ボタン
        private GameObject mAwakeButton;
        //ゼニ不足で合成できない
        private GameObject mWaitUsage;
        //baseステータス
        private UILabel mBaseValue;
        //素材ステータス
        [SerializeField]
        private UILabel mMaterialValue;
        [SerializeField]
        private UILabel mZeni;
        public GameObject mMaterialSelectButton;
        [SerializeField]
        private UILabel mBaseLabel;
        [SerializeField]
        private UILabel mMaterialLabel;
        /// <summary>
        /// A single request object, created on the first AwakeReq and reused for every later one.
        /// </summary>
        private Util.Request mAwakeRequest; //<!
        // Use this for initialization
        private void Awake()
        {
            // These children are looked up by name, so the object must have MainImage, Button and
            // Waiting children or Awake throws.
            mBaseCharaTransform = transform.FindChild("MainImage");
            mAwakeButton = transform.FindChild("Button").gameObject;
            mWaitUsage = transform.FindChild("Waiting").gameObject;

            //最初は素材見えてると邪魔なので
            mMaterialLabel.gameObject.SetActive(false);
            mMaterialValue.gameObject.SetActive(false);
        }

        void Start()
        {
            // Both cards come from AwakingController, so whatever was chosen on the selection
            // screens must already be stored there when this screen starts.
            SetBase(GetAwakingController().GetBase());
            SetMaterial(GetAwakingController().GetMaterial());
        }

        //ベースキャラを指定、ステータス等設定
        public void SetBase(_Card.CardData baseCard)
        {
            mBaseValue = transform.FindChild("Base/Value").gameObject.GetComponent<UILabel>();

            mBaseCard = baseCard;

            // A null card clears mBaseCard and returns before any loading or text change, so the
            // old labels and any pending image pack stay as they were.
            if (mBaseCard == null)
            {
                return;
            }
            // A new CardPack replaces any earlier one, so Update only applies the image of the
            // latest base.
            mBasePack = null;
            mBasePack = new Fusion.CardPack();
            mBasePack.SetCardData(baseCard, true);

            // Values are one per line in header order: level, hit points, offence, defence, then
            // one line per skill level. A card with two skills gives six lines.
            mBaseValue.text = baseCard.mLevel.ToString()+"\n"
                            + baseCard.mHitPoint.ToString() + "\n"
                            + baseCard.mOffence.ToString()+ "\n"
                            + baseCard.mDefence.ToString();
            _Card.SkillData skillData = baseCard.mSkillData;
            int size = skillData.mSkill.Length;
            for(int i = 0;i < size;i++)
            {
                mBaseValue.text += "\n" + skillData.mSkill[i].mLevel.ToString();
            }
            // The header rows follow the skill count: none gives four rows, one adds a skill-1
            // row, and any larger count shows both skill rows.
            if(size == 0)
            {
                mBaseLabel.text = ""
                                + "Lv:" + "\n"
                                + "体力:" + "\n"
                                + "攻撃力:" + "\n"
                                + "防御力:"; 
            }
            else if(size == 1)
            {
                mBaseLabel.text = ""
                                + "Lv:" + "\n"
                                + "体力:" + "\n"
                                + "攻撃力:" + "\n"
                                + "防御力:" + "\n"
                                + "スキル1Lv:"; 
            }
            else
            {
                mBaseLabel.text = ""
                                + "Lv:" + "\n"
                                + "体力:" + "\n"
                                + "攻撃力:" + "\n"
                                + "防御力:" + "\n"
                                + "スキル1Lv:" + "\n"
                                + "スキル2Lv:";
            }
        }

        //baseキャラを取得
        public _Card.CardData GetBase()
        {
            return mBaseCard;
        }

        //newキャラを取得
        public _Card.CardData GetNew()
        {
            return mNewCard;
        }

        public void SetMaterial(_Card.CardData materialCard)
        {
            mMaterialCard = materialCard;

            // A null material brings back the select button and hides the material stats;
            // RecvResult uses this to clear the material after awakening.
            if(materialCard == null)
            {
                mMaterialSelectButton.SetActive(true);
                mMaterialLabel.gameObject.SetActive(false);
                mMaterialValue.gameObject.SetActive(false);
            }
            else
            {
                mMaterialSelectButton.SetActive(false);
                mMaterialLabel.gameObject.SetActive(true);
                mMaterialValue.gameObject.SetActive(true);

                // Same layout as the base stats in SetBase: four fixed values, then one skill
                // level per line.
                mMaterialValue.text = materialCard.mLevel.ToString()+"\n"
                                + materialCard.mHitPoint.ToString() + "\n"
                                + materialCard.mOffence.ToString()+ "\n"
                                + materialCard.mDefence.ToString();
                int size = materialCard.mSkillData.mSkill.Length;
                for(int i = 0;i < size;i++)
                {
                    mMaterialValue.text += "\n" + materialCard.mSkillData.mSkill[i].mLevel.ToString();
                }

                if(size == 0)
                {
                    mMaterialLabel.text = ""
                                    + "Lv:" + "\n"
                                    + "体力:" + "\n"
                                    + "攻撃力:" + "\n"
                                    + "防御力:"; 
                }
                else if(size == 1)
                {
                    mMaterialLabel.text = ""
                                    + "Lv:" + "\n"
                                    + "体力:" + "\n"
                                    + "攻撃力:" + "\n"
                                    + "防御力:" + "\n"
                                    + "スキル1Lv:"; 
                }
                else
                {
                    mMaterialLabel.text = ""
                                    + "Lv:" + "\n"
                                    + "体力:" + "\n"
                                    + "攻撃力:" + "\n"
                                    + "防御力:" + "\n"
                                    + "スキル1Lv:" + "\n"
                                    + "スキル2Lv:";
                }
            }
        }
        public _Card.CardData GetMaterial()
        {
            return mMaterialCard;
        }

        //合成に必要な料金を取得
        private int GetAwakePrice(_Card.CardData baseCard)
        {
            if(baseCard == null)
            {
                return 0;
            }
            // The tier is (rarity / 10 - 1) / 2 in integer maths, then clamped to the table.
            // Rarity 30 gives (3 - 1) / 2 = 1, so 3000; rarity 10 gives 0, so 1000; rarity 100
            // gives 4, so 22000.
            int rarity = (int)baseCard.mRarity / 10 - 1;
            rarity = rarity / 2;

	        int[] price = {1000,3000,7000,15000,22000};

	        // C# division truncates toward zero, so rarity 5 gives (0 - 1) / 2 = 0. Together, the
	        // two clamps keep the index within 0 to 4 for any rarity.
	        if(rarity < 0) rarity = 0;
	        if(rarity >= price.Length) rarity = price.Length-1;

	        return price[rarity];
        }

        void Update()
        {
	        if(mBasePack != null)
	        {
                mBasePack.Update();

                if(mBasePack.GetTexture() != null)
                {
			        // The UITexture is sized 512 high and half the texture width wide, so a
			        // 1024-wide image is shown at 512 by 512.
			        UITexture texture = mBaseCharaTransform.GetComponentInChildren<UITexture>();
			        Texture2D tex = mBasePack.GetTexture();
			        float harf = tex.width / 2;
			        texture.mainTexture = tex; 
			        texture.height = 512;
			        texture.width = (int)harf;
			        // Dropping the pack ends polling, so the texture is applied once per SetBase.
			        mBasePack = null;
                }
	        }

            //合成ボタンが表示されているかどうか。
            int gp = GameContext.instance.mPlayerData.Gp;
            // Checked every frame, so the button turns on or off as soon as Gp, the base or the
            // material changes. With no base the price is 0, but the base check keeps the button
            // off anyway.
            if (mBaseCard != null && mMaterialCard != null && gp >= GetAwakePrice(mBaseCard))
            {
                ActivateButton(mAwakeButton);
            }
            else
            {
                InactivateButton(mAwakeButton);
            }

            //必要ゼニ表示
	        int price = GetAwakePrice(mBaseCard);

	        // Shows 0 when there is no base card, because GetAwakePrice returns 0 for null.
	        mZeni.text = "必要ゼニ:"+price.ToString();
        }

        /// <summary>
        /// Sends the base and material unique IDs under the keys base and material. Both cards must
        /// be set or reading mUniqueID throws; this is the same condition Update requires before
        /// enabling the button.
        /// </summary>
        public void AwakeReq()
        {
	        //思い出合成
	        _Card.CardData baseCard = mBaseCard;
	        _Card.CardData material = mMaterialCard;

	        System.Collections.Hashtable keys = new System.Collections.Hashtable();
            keys.Add("base", baseCard.mUniqueID);
            keys.Add("material", material.mUniqueID);
            if (mAwakeRequest == null)
            {
                mAwakeRequest = new Util.Request(); //<! インスタンス生成
            }
            // RecvResult is registered as the handler for this call's reply.
            mAwakeRequest.Start("awake/proc/", keys, null, RecvResult); //<! API呼び出し

        }

        public void RecvResult(System.Collections.Hashtable rjsonHash)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // reply that arrives after this screen was destroyed is ignored.
            if (this == null)
            {
                return;
            }
			// The card and deck updates run before the search below, which looks for new_id in
			// GameContext.instance.mCardData.
			string iNewId = rjsonHash["new_id"] as string;
			GameContext.instance.ExecuteCardCommandFromJson(rjsonHash);
			GameContext.instance.UpdateDeckDataFromJson(rjsonHash);

			//通貨データをリアルタイム反映
			JsonConverter.FromJson<UserAccountData>(rjsonHash, ref GameContext.instance.mPlayerData);

            // If no card matches new_id, null is passed to AwakingController and mNewCard keeps
            // its earlier value.
            _Card.CardData newCardData = null;
            _Card.CardData[] card = GameContext.instance.mCardData;

            foreach (_Card.CardData cardData in card)
            {
                if (cardData.mUniqueID == iNewId)
                {
                    newCardData = cardData;
                    mNewCard = newCardData;
                    break;
                }
            }
			GetAwakingController().SetNewCard(newCardData);
            // Clearing the material before the jump puts this screen back into its pick-a-material
            // state.
            SetMaterial(null);
            GoToAnimation();
        }

        //合成のメイン処理
        public int DoAwake()
        {
            // Only starts the request and always returns -1; the outcome is handled in RecvResult.
            AwakeReq();

            return -1;
        }

        private void GoToResult()
        {
	        // Expects a GoToResult child that carries a Fusion.PageChanger.
	        var result = transform.FindChild("GoToResult");

            //合成画面にジャンプ
            result.gameObject.GetComponent<Fusion.PageChanger>().StartPageChange();
        }

        private void GoToAnimation()
        {
            Transform top = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab02/InnerHolder00/Tab");
            Transform anim = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab02/InnerHolder02/Tab");

            GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo(top, anim);
        }


        /// <summary>
        /// Besides the Fusion.Util call, the button is greyed with the off sprite and a half-grey
        /// label; ActivateButton below restores the on sprite and a white label.
        /// </summary>
        private void InactivateButton(GameObject button)
        {
            Fusion.Util.InactivateButton(button);
            button.GetComponentInChildren<UISprite>().spriteName = "common_button_middle_off_01";
            button.GetComponentInChildren<UILabel>().color = new Color(0.5f, 0.5f, 0.5f);
        }

        private void ActivateButton(GameObject button)
        {
            Fusion.Util.ActivateButton(button);
            button.GetComponentInChildren<UISprite>().spriteName = "common_button_middle_02";
            button.GetComponentInChildren<UILabel>().color = new Color(1, 1, 1);
        }

        private AwakingController GetAwakingController()
        {
            if (mAwakingController == null)
            {
                mAwakingController = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab02").gameObject.GetComponent<AwakingController>();
            }
            return mAwakingController;
        }

        /// <summary>
        /// Jumps from the InnerHolder00 tab to the InnerHolder01 tab under CardHolder/Tab02, using
        /// the same path scheme as GoToAnimation.
        /// </summary>
        public void GoToMaterialSelect()
        {
            Transform top = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab02/InnerHolder00/Tab");
            Transform materialSelect = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab02/InnerHolder01/Tab");

            GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo(top, materialSelect);
        }
    }
}
