/*
 * Holds the base card and the material cards picked for a fusion. It works out the experience the
 * fusion would give and its GP price, and checks that the player can afford it. Fusion() shows a
 * confirm dialog, whose button chain ends in FusionCallback sending the card unique IDs to the
 * server. RecvResult parses the reply's experience lists and totals into fields, applies the reply
 * to GameContext and points the base at the refreshed card. It then jumps to the result panel,
 * whose controller reads the getters and compares GetOldBaseCardData with GetBaseCardData.
 */
using UnityEngine;
using System.Collections;

namespace Fusion
{
    /// <summary>
    /// So Fusionシステム
    /// </summary>
    public class FusionController : MonoBehaviour
    {
        /// <summary>
        /// Multiplier taken from the reply's "bonus" key; it starts at 1.0 and keeps its last value
        /// when a reply has no such key. IsBigSuccess reports any value above 1.0.
        /// </summary>
        private float mBonus = 1.0f;

        private _Card.CardData mBaseCardData;
        /// <summary>
        /// Set to the base card reference when the request is sent, before UpdateBase swaps
        /// mBaseCardData for the refreshed card, so the result screen can show before and after
        /// values.
        /// </summary>
        private _Card.CardData mOldBaseCardData;
        private _Card.CardData[] mMaterials;

        /// <summary>
        /// Level experience thresholds from the reply. The result screen treats entry 0 as the
        /// start of the old level and each later entry as the next level's threshold. mAddExp is
        /// the gain to animate and mBaseExp the value the animation starts from.
        /// </summary>
        private int[] mExpList;
        private int mAddExp;
        private int mBaseExp;

        /// <summary>
        /// Same three values as the level ones, for the first skill (mSkill1*) and the second skill
        /// (mSkill2*).
        /// </summary>
        private int[] mSkill1ExpList;
        private int mSkill1AddExp;
        private int mSkill1BaseExp;

        private int[] mSkill2ExpList;
        private int mSkill2AddExp;
        private int mSkill2BaseExp;

        /// <summary>
        /// Percentage, where 10 means 10 %. ResetCampaignBonus zeroes it.
        /// </summary>
        private float mCampaignBonus;

        /// <summary>
        /// Created on the first FusionCallback and reused afterwards; CanFusion refuses while it is
        /// still requesting, so a second fusion cannot be sent during the first.
        /// </summary>
        private global::Util.Request mFusionRequest;

        /// <summary>
        /// キャンペーンのボーナスを取得
        /// </summary>
        /// <returns>キャンペーンによる合体経験値増加分(単位は％＝10なら10％)</returns>
        public float GetCampaignBonus()
        {
            return this.mCampaignBonus;
        }

        /// <summary>
        /// ボーナスをリセットする
        /// </summary>
        public void ResetCampaignBonus()
        {
            this.mCampaignBonus = 0;
        }

        /// <summary>
        /// ベースのカードデータを取得
        /// </summary>
        /// <returns>The base card data.</returns>
        public _Card.CardData GetBaseCardData()
        {
            return this.mBaseCardData;
        }

        /// <summary>
        /// 合体前のベースのカードデータを取得
        /// </summary>
        /// <returns>The old base card data.</returns>
        public _Card.CardData GetOldBaseCardData()
        {
            return this.mOldBaseCardData;
        }

        /// <summary>
        /// ベースのカードをセット
        /// </summary>
        /// <param name="baseCard">Base card.</param>
        public void SetBase(_Card.CardData baseCard)
        {
            this.mBaseCardData = baseCard;
        }

        /// <summary>
        /// 素材のカードをセットする
        /// </summary>
        /// <param name="materials">カードデータリスト.</param>
        public void SetMaterials(_Card.CardData[] materials)
        {
            this.mMaterials = materials;
        }

        /// <summary>
        /// 選択中の素材のカードを取得
        /// </summary>
        public _Card.CardData[] GetMaterials()
        {
            return this.mMaterials;
        }

        public void ClearMaterials()
        {
            this.mMaterials = null;
        }

        /// <summary>
        /// 合体条件を満たしているかどうか判定します
        /// </summary>
        /// <returns><c>true</c>, 合体可能, <c>false</c> それ以外.</returns>
        public bool CanFusion()
        {
            // Blocks a new fusion while a fusion request is still in flight.
            if (mFusionRequest != null && mFusionRequest.IsRequesting())
            {
                return false;
            }

            _Card.CardData baseCard = this.GetBaseCardData();
            _Card.CardData[] materials = this.GetMaterials();

            //ベースが素材が選択されていない=無理
            if (baseCard == null || materials == null || materials.Length == 0)
            {
                return false;
            }
            // Affordability uses the same price shown in the confirm dialog; equal GP is enough.
            int gp = GameContext.instance.mPlayerData.Gp;
            int use = this.GetFusionPrice(baseCard, materials);
            if (use > gp)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 合体に必要な料金を計算
        /// </summary>
        public int GetFusionPrice(_Card.CardData baseCard, _Card.CardData[] materials)
        {
            // Without a base or materials the price is 0 rather than an error.
            if (baseCard == null || materials == null || materials.Length == 0)
            {
                return 0;
            }

            int price = 0;

            price = baseCard.mCompoundBasePrice;

            int exp = this.GetFusionExp(baseCard, materials);

            // Base price plus a fifth of the fusion experience. Example: base 100 and exp 51 give
            // f = 110.2.
            float f = (float)price + exp * 0.2f;

            // Rounds up through hundredths: 110.2 × 100 is about 11020, +90 = 11110, /100 = 111. A
            // fraction below 0.1 (for example 110.05 → 11095 → 110) is dropped.
            price = (int)(f * 100f);
            price += 90;
            price /= 100;

            return price;
        }

        /// <summary>
        /// レアカードが含まれているか判定
        /// </summary>
        public bool IsIncludeRare(_Card.CardData[] list)
        {
            // A card counts as rare when its rank's integer value is SR or higher, so any later
            // ranks in the enum also count.
            foreach(_Card.CardData card in list)
            {
                if((int)card.mRarity >= (int)_Card.RANK.SR)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 合体開始処理
        /// </summary>
        public void Fusion()
        {
            if (this.CanFusion() == false)
            {
                Debug.Log("You can't fusion.");
                return;
            }

            //プロフィール画面から行ったらプロフィールを終了する
            ProfileController profile = ProfileController.GetInstance();
            // A fusion started from the profile screen closes that screen first.
            if (profile != null)
            {
                //プロフィール画面終了処理
                profile.EndProfile();
            }

            // Confirming the dialog does not send at once. It registers FusionCallback as the
            // dialog's next callback, so the request starts after the dialog's own flow continues.
            CommonDialog.GetInstance().SetButton1_CallBack(() =>
            {
                CommonDialog.GetInstance().SetNextCallBack(() =>
                {
                    this.FusionCallback();
                });
                return -1;
            });

            // Fills the dialog text's placeholders with the current exp, price and remaining GP
            // just before it opens.
            CommonDialog.GetInstance().SetOpeningCallBack(OpningFunction);

            _Card.CardData[] materials = this.GetMaterials();
            // Rare materials get a separate confirmation dialog ID.
            if (IsIncludeRare(materials))
            {
                CommonDialog.GetInstance().Show((int)CommonDialog.ID.FUSION_INCLUDE_RARE);
            }
            else
            {
                CommonDialog.GetInstance().Show((int)CommonDialog.ID.FUSION_CONFIRM);
            }
        }

        private void OpningFunction(ref string title, ref string comment, ref string button0, ref string button1, ref string button2)
        {
            _Card.CardData baseCard = this.GetBaseCardData();
            _Card.CardData[] materials = this.GetMaterials();
            // {0} is the fusion exp, {1} the price and {2} the GP left after paying; the price is
            // computed twice with the same inputs.
            string str = string.Format(comment, this.GetFusionExp(baseCard, materials), this.GetFusionPrice(baseCard, materials),
                GameContext.instance.mPlayerData.Gp - this.GetFusionPrice(baseCard, materials));

            comment = str;
        }

        /// <summary>
        /// Sends "base" as the base card's unique ID and "materials" as a string array of the
        /// material IDs, in selection order, to "fusion/proc/" with RecvResult as the reply
        /// handler.
        /// </summary>
        public int FusionCallback()
        {
            _Card.CardData baseData = this.GetBaseCardData();
            _Card.CardData[] materials = this.GetMaterials();

            if (this.mFusionRequest == null)
            {
                this.mFusionRequest = new global::Util.Request();
            }

            Hashtable sendHash = new Hashtable();
            sendHash.Add("base", baseData.mUniqueID);
            string[] materialArray = new string[materials.Length];
            int i = 0;
            foreach (_Card.CardData material in materials)
            {
                materialArray[i] = material.mUniqueID;
                ++i;
            }
            sendHash.Add("materials", materialArray);

            this.mFusionRequest.Start("fusion/proc/", sendHash, null, this.RecvResult);

            // The old base is recorded when the request starts, so it is in place before
            // RecvResult runs.
            mOldBaseCardData = mBaseCardData;
            return -1;
        }

        /// <summary>
        /// Parses the fusion reply. Every number arrives as a string, so int.Parse or float.Parse
        /// throws on a non-numeric value.
        /// </summary>
        public void RecvResult(Hashtable rjsonHash)
        {
            //コントローラが無ければ終了
            if (this == null)
            {
                return;
            }

            // Only the level list is cleared first; the two skill lists keep their previous arrays
            // when their keys are missing.
            this.mExpList = null;
            if (rjsonHash.ContainsKey("exp_list") == true)
            {
                ArrayList expList = rjsonHash["exp_list"] as ArrayList;
                int size = expList.Count;
                this.mExpList = new int[size];
                for (int i = 0; i < size; i++)
                {
                    this.mExpList[i] = int.Parse(expList[i] as string);
                }
            }
            if (rjsonHash.ContainsKey("skill_exp_list_1") == true)
            {
                ArrayList expList2 = rjsonHash["skill_exp_list_1"] as ArrayList;
                int size2 = expList2.Count;
                this.mSkill1ExpList = new int[size2];
                for (int i = 0; i < size2; i++)
                {
                    this.mSkill1ExpList[i] = int.Parse(expList2[i] as string);
                }
            }
            if (rjsonHash.ContainsKey("skill_exp_list_2") == true)
            {
                ArrayList expList2 = rjsonHash["skill_exp_list_2"] as ArrayList;
                int size2 = expList2.Count;
                this.mSkill2ExpList = new int[size2];
                for (int i = 0; i < size2; i++)
                {
                    this.mSkill2ExpList[i] = int.Parse(expList2[i] as string);
                }
            }

            // Each total falls back to 0 when its key is missing.
            this.mAddExp = 0;
            if (rjsonHash.ContainsKey("add_exp") == true)
            {
                this.mAddExp = int.Parse(rjsonHash["add_exp"] as string); ;
            }
            this.mBaseExp = 0;
            if (rjsonHash.ContainsKey("base_exp") == true)
            {
                this.mBaseExp = int.Parse(rjsonHash["base_exp"] as string); ;
            }

            this.mSkill1AddExp = 0;
            if (rjsonHash.ContainsKey("skill_1_add_exp") == true)
            {
                this.mSkill1AddExp = int.Parse(rjsonHash["skill_1_add_exp"] as string); ;
            }
            this.mSkill1BaseExp = 0;
            if (rjsonHash.ContainsKey("skill_1_base_exp") == true)
            {
                this.mSkill1BaseExp = int.Parse(rjsonHash["skill_1_base_exp"] as string); ;
            }

            this.mSkill2AddExp = 0;
            if (rjsonHash.ContainsKey("skill_2_add_exp") == true)
            {
                this.mSkill2AddExp = int.Parse(rjsonHash["skill_2_add_exp"] as string); ;
            }
            this.mSkill2BaseExp = 0;
            if (rjsonHash.ContainsKey("skill_2_base_exp") == true)
            {
                this.mSkill2BaseExp = int.Parse(rjsonHash["skill_2_base_exp"] as string); ;
            }

            if (rjsonHash.ContainsKey("bonus") == true)
            {
                this.mBonus = float.Parse(rjsonHash["bonus"] as string); ;
            }

            // Card changes and player data (including GP) are applied before UpdateBase, so the
            // base lookup finds the card as updated by this reply.
            GameContext.instance.ExecuteCardCommandFromJson(rjsonHash);
            JsonConverter.FromJson(rjsonHash, ref GameContext.instance.mPlayerData);

            this.UpdateBase();
            GoToReult();
        }

        /// <summary>
        /// Replaces the base reference with the card in GameContext.instance.mCardData that has the
        /// same unique ID. If none matches, the old reference stays.
        /// </summary>
        public void UpdateBase()
        {
            if (this.mBaseCardData == null)
            {
                return;
            }

            _Card.CardData[] cardList = GameContext.instance.mCardData;

            foreach (_Card.CardData card in cardList)
            {
                if (card.mUniqueID == this.mBaseCardData.mUniqueID)
                {
                    this.mBaseCardData = card;
                    break;
                }
            }
        }

        /// <summary>
        /// Sums each material's compound exp, multiplied by 1.5 when its attribute matches the
        /// base's. The result is truncated per material. Example: 100 matching → 150, plus 15
        /// matching → 22, plus 30 not matching → 30, for 202 in total.
        /// </summary>
        public int GetFusionExp(_Card.CardData baseCard, _Card.CardData[] materials)
        {
            int exp = 0;

            if (baseCard == null || materials == null)
            {
                return 0;
            }

            foreach (_Card.CardData material in materials)
            {
                float rate = 1f;

                if (material.mAttr == baseCard.mAttr)
                {
                    rate = 1.5f;
                }

                exp += (int)((float)material.mCompoundExp * rate);
            }

            return exp;
        }

        /**
         合体結果画面に遷移する。
        */
        private void GoToReult()
        {
            // Jumps from the CardHolder/Tab01 panel to its InnerHolder02/Tab child, the fusion
            // result panel.
            Transform parentTr = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab01");
            Transform childTr = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab01/InnerHolder02/Tab");
            GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo(
                parentTr
                , childTr
            );
        }

        /// <summary>
        /// 合体に関する経験値情報を取得
        /// </summary>
        /// <returns>経験値リスト</returns>
        public int[] GetExpList()
        {
            return this.mExpList;
        }

        /// <summary>
        /// 合体による増加経験値を取得
        /// </summary>
        /// <returns>増加経験値</returns>
        public int GetAddExp()
        {
            return this.mAddExp;
        }

        /// <summary>
        /// 合体ベースにおける経験値
        /// </summary>
        /// <returns>経験値</returns>
        public int GetBaseExp()
        {
            return this.mBaseExp;
        }

        /// <summary>
        /// （スキル１）合体に関する経験値情報を取得
        /// </summary>
        /// <returns>経験値リスト</returns>
        public int[] GetSkill1ExpList()
        {
            return this.mSkill1ExpList;
        }

        /// <summary>
        /// （スキル１）合体による増加経験値を取得
        /// </summary>
        /// <returns>増加経験値</returns>
        public int GetSkill1AddExp()
        {
            return this.mSkill1AddExp;
        }

        /// <summary>
        /// （スキル１）合体ベースにおける経験値
        /// </summary>
        /// <returns>経験値</returns>
        public int GetSkill1BaseExp()
        {
            return this.mSkill1BaseExp;
        }

        /// <summary>
        /// （スキル２）合体に関する経験値情報を取得
        /// </summary>
        /// <returns>経験値リスト</returns>
        public int[] GetSkill2ExpList()
        {
            return this.mSkill2ExpList;
        }

        /// <summary>
        /// （スキル２）合体による増加経験値を取得
        /// </summary>
        /// <returns>増加経験値</returns>
        public int GetSkill2AddExp()
        {
            return this.mSkill2AddExp;
        }

        /// <summary>
        /// （スキル２）合体ベースにおける経験値
        /// </summary>
        /// <returns>経験値</returns>
        public int GetSkill2BaseExp()
        {
            return this.mSkill2BaseExp;
        }

        /// <summary>
        /// 合体大成功かどうか
        /// </summary>
        /// <returns><c>true</c>, 合体大成功, <c>false</c> それ以外.</returns>
        public bool IsBigSuccess()
        {
            // Any bonus above 1.0 counts as a big success; exactly 1.0 does not.
            return this.mBonus > 1.0f;
        }

        /// <summary>
        /// カードを１００％合体させたかどうか
        /// レベルとスキルLvがマックスならtrue
        /// </summary>
        /// <returns><c>true</c>, 最大まで合体済み, <c>false</c> それ以外.</returns>
        public bool IsMax(_Card.CardData cardData)
        {
            // Max means the card level equals its max level and every skill level equals its max
            // level. A card with no skills is judged on level alone.
            if (cardData.mLevel != cardData.mMaxLevel)
            {
                return false;
            }

            _Card.SkillData skillData = cardData.mSkillData;

            int skillNum = skillData.mSkill.Length;

            for(int i = 0; i < skillNum; ++i)
            {
                if(skillData.mSkill[i].mLevel != skillData.mSkill[i].mMaxLv)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
