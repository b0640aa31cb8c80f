/*
 * Switches the main screen background by mode id. changeBGAnim gives every BGEffectScript a frame
 * count, sprite name and position mode, shows the mesh layer only for id 0, and shows the my-page
 * background prefab only for id 2. init creates that prefab under this object if needed, selects
 * mode 1 and hides the tiger object. OnDisable destroys the prefab instance, so the next init
 * creates a fresh one. defaultPanel toggles the tiger object and caches the last state it applied.
 */
using UnityEngine;

public class MainBackGroundCtrlScript : MonoBehaviour
{
    public BGEffectScript[] mBGEffectScript;
    public string[] mSpriteName;
    public GameObject mBackGroundMeshObj;
    public GameObject mMeshPartsObj;
    public GameObject mToraObj;

    //マイページ用背景画像prefabパス
    public string mMypageBgStr;
    private GameObject mMypageBgObj;

    //虎表示フラグ
    private int mIsDisp = -1;

    public MainBackGroundCtrlScript()
        : base()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    public void init()
    {
        if (mMypageBgObj == null)
        {
            GameObject prefab = Resources.Load(mMypageBgStr) as GameObject;
            mMypageBgObj = Instantiate(prefab) as GameObject;
            mMypageBgObj.transform.parent = transform;
            mMypageBgObj.transform.localPosition = Vector3.zero;
        }

        changeBGAnim(1);
        mToraObj.SetActive(false);
        // init has just hidden the tiger object, so the cache is reset and the next defaultPanel
        // call always applies.
        mIsDisp = -1;
    }

    void OnDisable()
    {
        //マイページ用背景画像obj削除
        if (mMypageBgObj != null)
        {
            Destroy(mMypageBgObj);
            mMypageBgObj = null;
        }
    }

    public void changeBGAnim(int id)
    {
        //アニメーション変更
        int max = 2;
        int mode = 0;
        if (id == 1)
        {
            max = 4;
            mode = 1;
        }
        if(id == 2)
        {
            max = 2;
            mode = 2;
        }
        for (int i = 0; mBGEffectScript.Length > i; i++)
        {
            // mSpriteName is indexed by id, so it needs an entry for every id passed in; each
            // effect also receives its own index i.
            mBGEffectScript[i].setBackGroundAnimation(i, max, mSpriteName[id]);
            //位置も変更
            mBGEffectScript[i].mPositionMode = mode;
        }

        //ポーカーのときだけ表側にメッシュ表示する
        bool flag = id == 0 ? true : false;
        mBackGroundMeshObj.SetActive(flag);
        if( flag )
        {
            //メッシュだけ位置設定する
            Vector3 meshPos = Vector3.zero;
            meshPos.x = 320.0f;
            // The mesh x is always 320, and y is -700 on high resolution and -512 otherwise.
            meshPos.y = (GameContext.instance.mResolutionParam.isHighresolution) ? -700.0f : -512.0f;
            mMeshPartsObj.transform.localPosition = meshPos;
        }

        //背景画像
        if (mMypageBgObj != null)
        {
            mMypageBgObj.SetActive(id == 2);
        }
    }

    public void defaultPanel(bool flag)
    {
        int f = 0;
        if (flag == true)
            f = 1;

        // SetActive is called only when the state changes, so two true calls in a row toggle the
        // object once.
        if (f != mIsDisp)
        {
            mIsDisp = f;
            mToraObj.SetActive(flag);
        }
    }
}
