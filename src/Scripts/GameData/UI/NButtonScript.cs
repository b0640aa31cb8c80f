/*
 * Latches a button click. OnClick sets mIsClick when clicks are allowed, and it stays set until
 * init clears it. Callers read it through isClick.
 */
using UnityEngine;

public class NButtonScript : MonoBehaviour
{
    //ボタンのステート
    public PanelButtonState mPanelButtonState;

    //クリック判定用
    public bool mIsClick = false;

    public bool mIsClickOk = true;

    public NButtonScript() :
        base()
    {
    }

    // Use this for initialization
    void Start()
    {
        init();
    }

    public void init()
    {
        mIsClickOk = true;
        mIsClick = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (mIsClick)
        {
        }
    }

    #region ボタンイベント登録用
    //ボタンを押した
    public void OnClick()
    {
        // When mIsClickOk is false, clicks are ignored.
        if (mIsClickOk)
        {
            mIsClick = true;
        }
    }
    #endregion

    public bool isClick()
    {
        return mIsClick;
    }
}
