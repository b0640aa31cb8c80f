/*
 * Result screen for a fusion. Awake takes the before and after base card from the FusionController
 * on CardHolder/Tab01, shows the old stats and skill gauges, and starts loading the card image
 * through CardPack. Start runs a STATE machine through methods named after each state with Init,
 * Proc and Term suffixes. UP_EXP animates level experience, UP_PARAM runs only after a level up
 * and tweens HP, attack and defense, UP_SKILL_1 and UP_SKILL_2 animate skill experience, and DUMMY
 * idles. Update polls the image load and advances the current state each frame. Durations are
 * counted in 60 fps frames. GoToTop leaves the screen.
 */
using UnityEngine;
namespace Fusion
{
    /// <summary>
    /// 合体結果画面
    /// </summary>
    public class FusionResultController : MonoBehaviour
    {
        /// <summary>
        /// Order of the result animation; transitions only move forward through this list,
        /// sometimes skipping UP_PARAM or jumping straight to DUMMY.
        /// </summary>
        private enum STATE
        {
            UP_EXP,
            UP_PARAM,
            UP_SKILL_1,
            UP_SKILL_2,
            DUMMY
        };

        /// <summary>
        /// Pending card image load; Update sets it to null once its texture has been applied.
        /// </summary>
        private CardPack mCardPack;

        /// <summary>
        /// Old values go in the plain labels, new ones in the "New" labels. SetHP, SetAttack and
        /// SetDefense colour the new label and show the up icon when the two differ.
        /// </summary>
        [SerializeField]
        private UILabel mHPValueLabel;

        [SerializeField]
        private UILabel mAttackValueLabel;

        [SerializeField]
        private UILabel mDefenseValueLabel;

        [SerializeField]
        private UILabel mNewHPValueLabel;

        [SerializeField]
        private UILabel mNewAttackValueLabel;

        [SerializeField]
        private UILabel mNewDefenseValueLabel;

        /// <summary>
        /// Experience still needed for the next level, or "--" once maxed or when no level list
        /// came back.
        /// </summary>
        [SerializeField]
        private UILabel mNextValueLabel;

        [SerializeField]
        private UILabel mLevelLabel;

        [SerializeField]
        private GaugeController mExpGauge;

        [SerializeField]
        private GameObject mHPUpIcon;

        [SerializeField]
        private GameObject mAttackUpIcon;

        [SerializeField]
        private GameObject mDefenceUpIcon;

        /// <summary>
        /// Hidden in SetCardData and shown only for skills the fused card actually has.
        /// </summary>
        [SerializeField]
        private GameObject mSkill1Root;

        [SerializeField]
        private GameObject mSkill2Root;

        [SerializeField]
        private GameObject mSkill1UpIcon;

        [SerializeField]
        private GameObject mSkill2UpIcon;

        [SerializeField]
        private UILabel mSkill1Label;

        [SerializeField]
        private UILabel mSkill2Label;

        [SerializeField]
        private GaugeController mSkill1Gauge;

        [SerializeField]
        private GaugeController mSkill2Gauge;

        [SerializeField]
        private GameObject mLvUpAnim;

        [SerializeField]
        private GameObject mSkillLvUpAnim;

        private FusionController mFusionController;
        private _Card.CardData mOldCardData;
        private _Card.CardData mCardData;
        /// <summary>
        /// Drives the result states; created in Start, so Update must not run before Start.
        /// </summary>
        private global::Util.Mode<FusionResultController, STATE> mMode;

        /// <summary>
        /// Elapsed time in frames at 60 fps, reset by each state's Init.
        /// </summary>
        private float mCount;
        /// <summary>
        /// In those frames the level gain takes 180 (3 s) and the stat and skill gains 60 (1 s)
        /// each.
        /// </summary>
        private const int mUpExpTime = 180;
        private const int mParamUpTime = 60;
        private const int mSkillUpExpTime = 60;
        private const int mExtraTime = 120;
        /// <summary>
        /// Set when experience passes the last threshold in the list. Afterwards the threshold walk
        /// is skipped and the final level is shown with a full gauge.
        /// </summary>
        private bool mBeMax;
        /// <summary>
        /// Latches the first level up of a stage so its animation starts once; after UP_EXP it
        /// decides whether UP_PARAM runs.
        /// </summary>
        private bool mIsLvUp;

        /// <summary>
        /// Card data must be set in Awake, before Start begins the animation that reads
        /// mOldCardData and mCardData.
        /// </summary>
        void Awake()
        {
            this.SetCardData(this.GetFusionController().GetOldBaseCardData(), this.GetFusionController().GetBaseCardData());
        }

        void Start()
        {
            this.mMode = new global::Util.Mode<FusionResultController, STATE>(this);
            this.mMode.Set(STATE.UP_EXP);
            // The campaign bonus is cleared once the result screen starts.
            this.GetFusionController().ResetCampaignBonus();
        }

        /// <summary>
        /// Drops the card texture from MainImage when the screen is destroyed.
        /// </summary>
        void OnDestroy()
        {
            //カードの画像は他の合体では使わないので、外す
            Transform cardObj = gameObject.transform.FindChild("holder/MainImage");
            if(cardObj != null)
            {
                UITexture uiTexture = cardObj.GetComponent<UITexture>();
                if (uiTexture != null)
                {
                    uiTexture.mainTexture = null;
                }
            }
        }

        //経験値アップ
        void UP_EXP_Init()
        {
            this.mCount = 0;
            this.mBeMax = false;
        }

        void UP_EXP_Proc()
        {
            // Frame-rate independent: at 30 fps deltaTime is about 0.033, adding about 2 per
            // frame, so 180 is still reached in about 3 s.
            this.mCount += Time.deltaTime*1000 / 16.667f;
            bool isLvUp = false;

            float per = this.mCount / mUpExpTime;

            int addExp = this.mFusionController.GetAddExp();

            if (per > 1.0f)
            {
                per = 1f;
            } 

            // Current experience as it moves from base to base + gain. Example: base 500, gain
            // 300, per 0.5 → 650.
            int exp = (int)((float)addExp * per) + this.mFusionController.GetBaseExp();

            int[] expList = this.mFusionController.GetExpList();
            int level = this.mOldCardData.mLevel;
            if (expList != null && this.mBeMax == false)
            {
                // Walks the thresholds from index 1, adding a level for each one reached, counting
                // from the old level. Reaching a threshold exactly counts as reaching it. Example:
                // list {0,100,250,450}, old level 1 and exp 300 pass 100 and 250, giving level 3
                // and rest 150.
                int index = 1;
                int rest = 0;
                while (true)
                {
                    if (exp - expList[index] < 0)
                    {
                        rest = expList[index] - exp;
                        break;
                    }
                    ++index;
                    ++level;

                    if (index >= expList.Length)
                    {
                        this.mBeMax = true;
                        break;
                    }
                }

                if (this.mOldCardData.mLevel != level)
                {
                    isLvUp = true;
                }

                if (this.mBeMax == false)
                {
                    // Gauge in per-mille of the current level's span. Continuing the example, span
                    // 450 − 250 = 200 and (200 − 150) / 200 × 1000 = 250.
                    int total = expList[index] - expList[index - 1];
                    int now = (int)(((float)(total - rest) / (float)total) * 1000f);
                    this.SetLevel(level, this.mCardData.mMaxLevel, now);
                    this.SetNext(rest);
                }
            }

            // No level list or maxed: the final level is shown with a full gauge and "--".
            if (expList == null || this.mBeMax)
            {
                level = this.mCardData.mLevel;
                this.SetLevel(level, this.mCardData.mMaxLevel, -1);
                this.SetNext(-1);
            }
            if (this.mIsLvUp == false && isLvUp == true)
            {
                this.mIsLvUp = true;
                this.mLvUpAnim.SetActive(true);    // Lvup
            }

            // Without a level list the stage ends on its first frame; after a level up the stat
            // stage runs, otherwise the skill stages follow.
            if (this.mCount >= mUpExpTime || expList == null)
            {
                if (this.mIsLvUp == true)
                {
                    this.mMode.Set(STATE.UP_PARAM);
                }
                else
                {
                    this.mMode.Set(STATE.UP_SKILL_1);
                }
            }
        }

        void UP_EXP_Term()
        {
        }

        //ステータスアップ
        void UP_PARAM_Init()
        {
            this.mCount = 0;
            // The level-up animation stays active through the stat tween and is hidden in
            // UP_PARAM_Term.
            this.mLvUpAnim.SetActive(true);
        }

        void UP_PARAM_Proc()
        {
            this.mCount += Time.deltaTime * 1000 / 16.667f;

            float per = this.mCount / mParamUpTime;
            if (per > 1.0f)
            {
                per = 1f;
            }

            // Linear tween from old to new, truncated to int. Example: HP 1000 → 1200 at per 0.25
            // shows 1050.
            this.SetHP(this.mOldCardData.mHitPoint,
                (int)(this.mOldCardData.mHitPoint + (this.mCardData.mHitPoint - this.mOldCardData.mHitPoint) * per));

            this.SetAttack(this.mOldCardData.mOffence,
                (int)(this.mOldCardData.mOffence + (this.mCardData.mOffence - this.mOldCardData.mOffence) * per));

            this.SetDefense(this.mOldCardData.mDefence,
                (int)(this.mOldCardData.mDefence + (this.mCardData.mDefence - this.mOldCardData.mDefence) * per));

            if (this.mCount >= mParamUpTime)
            {
                this.mMode.Set(STATE.UP_SKILL_1);
            }
        }

        void UP_PARAM_Term()
        {
            this.mLvUpAnim.SetActive(false);
        }

        /// <summary>
        /// Both flags are reset so a level up from an earlier stage does not count as a skill level
        /// up.
        /// </summary>
        void UP_SKILL_1_Init()
        {
            this.mCount = 0;
            this.mBeMax = false;
            this.mIsLvUp = false;
        }

        void UP_SKILL_1_Proc()
        {
            this.mCount += Time.deltaTime * 1000 / 16.667f;

            _Card.SkillData oldCardData = this.mOldCardData.mSkillData;
            _Card.SkillData cardData = this.mCardData.mSkillData;

            // A card without skills skips both skill stages.
            if (cardData.mSkill.Length > 0)
            {
                bool isLvUp = false;
                float per = this.mCount / mSkillUpExpTime;

                int addExp = this.mFusionController.GetSkill1AddExp();

                if (per > 1.0f)
                {
                    per = 1f;
                }

                // Same threshold walk as UP_EXP, on the first skill's list and starting from the
                // old skill level.
                int exp = (int)((float)addExp * per) + this.mFusionController.GetSkill1BaseExp();

                int[] expList = this.mFusionController.GetSkill1ExpList();
                int level = oldCardData.mSkill[0].mLevel;
                if (expList != null && this.mBeMax == false)
                {
                    int index = 1;
                    int rest = 0;
                    while (true)
                    {
                        if (exp - expList[index] < 0)
                        {
                            rest = expList[index] - exp;
                            break;
                        }
                        ++index;
                        ++level;

                        if (index >= expList.Length)
                        {
                            this.mBeMax = true;
                            break;
                        }
                    }

                    if (oldCardData.mSkill[0].mLevel != level)
                    {
                        isLvUp = true;
                    }

                    if (this.mBeMax == false)
                    {
                        int total = expList[index] - expList[index - 1];
                        int now = (int)(((float)(total - rest) / (float)total) * 1000f);
                        this.SetSkillLevel(level, now, 0);
                    }
                }

                if (expList == null || this.mBeMax)
                {
                    level = cardData.mSkill[0].mLevel;
                    this.SetSkillLevel(level, -1, 0);
                }

                if (this.mIsLvUp == false && isLvUp == true)
                {
                    this.mIsLvUp = true;
                    this.mSkillLvUpAnim.SetActive(true);    // SkillLvup
                }

                // After a skill level up the stage waits until the count reaches 180 rather than
                // 60, leaving the skill level-up animation on screen longer.
                if (this.mCount >= mSkillUpExpTime || expList == null)
                {
                    if (this.mIsLvUp == true)
                    {
                        if (this.mCount >= mUpExpTime)
                        {
                            this.mMode.Set(STATE.UP_SKILL_2);
                        }
                    }
                    else
                    {
                        this.mMode.Set(STATE.UP_SKILL_2);
                    }
                }
            }
            else
            {
                this.mMode.Set(STATE.DUMMY);
            }
        }

        void UP_SKILL_1_Term()
        {
            // The skill level-up animation is hidden here before the second skill's stage starts,
            // so UP_SKILL_2 can show it again.
            this.mSkillLvUpAnim.SetActive(false);    // SkillLvup

        }

        void UP_SKILL_2_Init()
        {
            this.mCount = 0;
            this.mBeMax = false;
            this.mIsLvUp = false;
        }

        void UP_SKILL_2_Proc()
        {
            this.mCount += Time.deltaTime * 1000 / 16.667f;

            _Card.SkillData oldCardData = this.mOldCardData.mSkillData;
            _Card.SkillData cardData = this.mCardData.mSkillData;

            // Runs only when the card has a second skill; otherwise it moves on to DUMMY.
            if (cardData.mSkill.Length > 1)
            {
                bool isLvUp = false;
                float per = this.mCount / mSkillUpExpTime;
                int addExp = this.mFusionController.GetSkill2AddExp();

                if (per > 1.0f)
                {
                    per = 1f;
                }

                int exp = (int)((float)addExp * per) + this.mFusionController.GetSkill2BaseExp();

                int[] expList = this.mFusionController.GetSkill2ExpList();
                int level = oldCardData.mSkill[1].mLevel;
                if (expList != null && this.mBeMax == false)
                {
                    int index = 1;
                    int rest = 0;
                    while (true)
                    {
                        if (exp - expList[index] < 0)
                        {
                            rest = expList[index] - exp;
                            break;
                        }
                        ++index;
                        ++level;

                        if (index >= expList.Length)
                        {
                            this.mBeMax = true;
                            break;
                        }
                    }

                    if (oldCardData.mSkill[1].mLevel != level)
                    {
                        isLvUp = true;
                    }

                    if (this.mBeMax == false)
                    {
                        int total = expList[index] - expList[index - 1];
                        int now = (int)(((float)(total - rest) / (float)total) * 1000f);
                        this.SetSkillLevel(level, now, 1);
                    }
                }

                if (expList == null || this.mBeMax)
                {
                    level = cardData.mSkill[1].mLevel;
                    this.SetSkillLevel(level, -1, 1);
                }

                if (this.mIsLvUp == false && isLvUp == true)
                {
                    this.mIsLvUp = true;
                    this.mSkillLvUpAnim.SetActive(true);    // SkillLvup
                }

                // Unlike the first skill, this stage ends after 60 frames even when a level up
                // happened.
                if (this.mCount >= mSkillUpExpTime || expList == null)
                {
                    this.mMode.Set(STATE.DUMMY);
                }
            }
            else
            {
                this.mMode.Set(STATE.DUMMY);
            }
        }

        void UP_SKILL_2_Term()
        {
        }

        /// <summary>
        /// Final state that does nothing; the screen stays until GoToTop is called.
        /// </summary>
        void DUMMY_Init()
        {
        }

        void DUMMY_Proc()
        {
        }

        void DUMMY_Term()
        {
        }

        void Update()
        {
            if (this.mCardPack != null)
            {
                this.mCardPack.Update();

                // Once the texture is ready it replaces the MainImage texture at 512 high and half
                // the texture's width wide, and the pack is dropped so this runs only once.
                if (this.mCardPack.GetTexture() != null)
                {
                    Debug.Log("SetTextrue");
                    //3Dのやつと置き換え
                    Transform cardObj = gameObject.transform.FindChild("holder/MainImage");
                    UITexture uiTexture = cardObj.GetComponent<UITexture>();
                    Texture2D texture = this.mCardPack.GetTexture();

                    float width = texture.width / 2;

                    uiTexture.mainTexture = texture;
                    uiTexture.height = 512;
                    uiTexture.width = (int)width;

                    this.mCardPack = null;
                }
            }

            this.mMode.Proc();
        }

        /// <summary>
        /// Shows the starting values. Passing the old value twice leaves the stat labels
        /// uncoloured, and each skill gauge starts at the old skill's progress within its first
        /// list span.
        /// </summary>
        public void SetCardData(_Card.CardData oldCardData, _Card.CardData cardData)
        {
            this.mCardData = cardData;
            this.mOldCardData = oldCardData;

            this.mCardPack = null;
            this.mCardPack = new CardPack();
            this.mCardPack.SetCardData(cardData, true);

            this.SetHP(oldCardData.mHitPoint, oldCardData.mHitPoint);
            this.SetAttack(oldCardData.mOffence, oldCardData.mOffence);
            this.SetDefense(oldCardData.mDefence, oldCardData.mDefence);

            this.mSkill1Root.SetActive(false);
            this.mSkill2Root.SetActive(false);

            _Card.SkillData oldCardData2 = oldCardData.mSkillData;
            _Card.SkillData cardData2 = cardData.mSkillData;

            int skillNum = cardData2.mSkill.Length;

            for (int i = 0; i < skillNum; ++i)
            {
                int next = 1000;
                if (i == 0)
                {
                    this.mSkill1Root.SetActive(true);
                    int[] expList = this.mFusionController.GetSkill1ExpList();
                    if (expList != null)
                    {
                        // Example: list {200,500} and old skill exp 350 give (350 − 200) / 300 ×
                        // 1000 = 500 per mille. Without a list the gauge is shown full.
                        int total = expList[1] - expList[0];
                        next = (int)(((float)(oldCardData2.mSkill[i].mExp - expList[0]) / (float)total) * 1000f);
                    }
                    else
                    {
                        next = -1;
                    }
                }
                if (i == 1)
                {
                    this.mSkill2Root.SetActive(true);
                    int[] expList = this.mFusionController.GetSkill2ExpList();
                    if (expList != null)
                    {
                        int total = expList[1] - expList[0];
                        next = (int)(((float)(oldCardData2.mSkill[i].mExp - expList[0]) / (float)total) * 1000f);
                    }
                    else
                    {
                        next = -1;
                    }
                }

                this.SetSkillLevel(oldCardData2.mSkill[i].mLevel, next, i);
            }
        }

        /// <summary>
        /// Looked up once on the CardHolder/Tab01 panel and then cached.
        /// </summary>
        private FusionController GetFusionController()
        {
            if (this.mFusionController == null)
            {
                this.mFusionController = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab01").gameObject.GetComponent<FusionController>();
            }

            return this.mFusionController;
        }

        /// <summary>
        /// A card with level and every skill at max has its base selection cleared, and the jump
        /// goes to CardHolder/Tab01. Otherwise the base stays selected and the jump goes to
        /// InnerHolder00/Tab under it.
        /// </summary>
        public void GoToTop()
        {
            FusionController fusionController = this.GetFusionController();
            //レベルマックスだったら戻る先を一番上に
            if (fusionController.IsMax(fusionController.GetBaseCardData()))
            {
                fusionController.SetBase(null);

                System.GC.Collect();
                Transform parentTr = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder");
                Transform childTr = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab01");
                GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo(
                    parentTr
                    , childTr
                );
            }
            else
            {
                System.GC.Collect();
                Transform parentTr = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder");
                Transform childTr = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab01/InnerHolder00/Tab");
                GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo(
                    parentTr
                    , childTr
                );
            }
        }

        /// <summary>
        /// Only ever turns the new value red and shows the icon; nothing here restores the colour
        /// or hides the icon, so once a change is shown it stays. SetAttack and SetDefense behave
        /// the same way.
        /// </summary>
        public void SetHP(int oldHp, int hp)
        {
            this.mHPValueLabel.text = oldHp.ToString();
            this.mNewHPValueLabel.text = hp.ToString();

            if (oldHp != hp)
            {
                this.mNewHPValueLabel.color = new Color(1f, 0f, 0f);
                this.mHPUpIcon.SetActive(true);
            }
        }

        public void SetAttack(int oldAttack, int attack)
        {
            this.mAttackValueLabel.text = oldAttack.ToString();
            this.mNewAttackValueLabel.text = attack.ToString();

            if (oldAttack != attack)
            {
                this.mNewAttackValueLabel.color = new Color(1f, 0f, 0f);
                this.mAttackUpIcon.SetActive(true);
            }
        }

        public void SetDefense(int oldDefense, int defense)
        {
            this.mDefenseValueLabel.text = oldDefense.ToString();
            this.mNewDefenseValueLabel.text = defense.ToString();

            if (oldDefense != defense)
            {
                this.mNewDefenseValueLabel.color = new Color(1f, 0f, 0f);
                this.mDefenceUpIcon.SetActive(true);
            }
        }

        /// <summary>
        /// Negative values mean no next level and show "--".
        /// </summary>
        public void SetNext(int next)
        {
            if (next < 0)
            {
                this.mNextValueLabel.text = "--";
            }
            else
            {
                this.mNextValueLabel.text = next.ToString();
            }
        }

        /// <summary>
        /// The label reads "level/max". A value of 0 or more sets the gauge through SetValue2, and
        /// the callers pass per-mille values; a negative value fills the gauge.
        /// </summary>
        public void SetLevel(int level, int maxLevel, int val)
        {
            this.mLevelLabel.text = level.ToString() + "/" + maxLevel.ToString();

            if (val >= 0)
            {
                this.mExpGauge.SetValue2(val);
            }
            else
            {
                this.mExpGauge.SetFull();
            }
        }

        public void SetSkillData(int index, _Card.Skill oldSkill, _Card.Skill skill)
        {
            // Percentage of the skill's current exp over its exp to the next level, set with
            // SetValue rather than the per-mille SetValue2 that SetSkillLevel uses.
            int val = (int)(((float)skill.mExp / (float)skill.mToNextExp) * 100f);

            if (index == 0)
            {
                this.mSkill1Root.SetActive(true);
                this.mSkill1Label.text = skill.mLevel.ToString();
                this.mSkill1Gauge.SetValue(val);

                if (skill.mLevel != oldSkill.mLevel)
                {
                    this.mSkill1UpIcon.SetActive(true);
                    this.mSkill1Label.color = new Color(1f, 0f, 0f);
                }
            }
            else
            {
                this.mSkill2Root.SetActive(true);
                this.mSkill2Label.text = skill.mLevel.ToString();
                this.mSkill2Gauge.SetValue(val);

                if (skill.mLevel != oldSkill.mLevel)
                {
                    this.mSkill2UpIcon.SetActive(true);
                    this.mSkill2Label.color = new Color(1f, 0f, 0f);
                }
            }
        }

        /// <summary>
        /// Index 0 updates the first skill's widgets and any other index the second's. A negative
        /// value fills the gauge, as in SetLevel.
        /// </summary>
        public void SetSkillLevel(int lv, int value, int index)
        {
            if (index == 0)
            {
                this.mSkill1Label.text = lv.ToString();
                if(value < 0)
                {
                    this.mSkill1Gauge.SetFull();
                }
                else
                {
                    this.mSkill1Gauge.SetValue2(value);
                }
            }
            else
            {
                this.mSkill2Label.text = lv.ToString();
                if (value < 0)
                {
                    this.mSkill2Gauge.SetFull();
                }
                else
                {
                    this.mSkill2Gauge.SetValue2(value);
                }
            }
        }
    }
}
