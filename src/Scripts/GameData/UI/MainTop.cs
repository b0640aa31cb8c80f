/*
 * Serializable holder for the top bar UI references, plus runtime state the inspector does not
 * save. That state is the player data snapshot, the cached skull and battle ticket counts
 * MainScreenScript compares each frame, and the stamina text mode. The two widths are the full
 * gauge widths in pixels.
 */
using UnityEngine;

[System.Serializable]
public class MainTop
{
    //ユーザー名ラベル
    public UILabel mNameLabel;
    //ユーザーLvラベル
    public UILabel mLvLabel;
    //ギルドエンブレム部
    public UITexture mGuildEmblemIcon;
    //ゲージ部：スタミナ
    public UISprite mStaminaGauge;
    public UILabel mStaminaValueLabel;
    public UILabel mStaminaMaxValueLabel;
    public UILabel mStaminaMaxRemainTimeLabel;
    //経験値ゲージ部：
    public UISprite mLvGauge;
    public UILabel mLvRemainLabel;
    //RightTop:
    public UILabel mZeniLabel;
    public UILabel mSkullLabel;
    public UILabel mBattleTicket;

    [System.NonSerialized]
    [HideInInspector]
    public UserAccountData recordeData;
    [System.NonSerialized]
    [HideInInspector]
    public int Cp;
    [System.NonSerialized]
    [HideInInspector]
    public int battleTickt;



    /// <summary>
    /// MAX is the number of modes, not a display mode; StaminaClick wraps modulo it.
    /// </summary>
    public enum STAMINA_DISP
    {
        REMAIN_TOTAL,
        REMAIN_AT_NEXT,
        FULL_TIME,
        MAX,
    }
    [System.NonSerialized]
    [HideInInspector]
    public STAMINA_DISP staminaState;

    public float stamina_max_width = 140.0f;
    public float lv_max_width = 140.0f;
}
