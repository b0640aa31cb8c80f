/*
 * Help window. setAddr stores and shows the address. Enabling the object instantiates testPrefab
 * as a child, and disabling destroys it, so each opening gets a fresh instance.
 * MainScreenScript.openHelpWin calls setAddr and then activates the object.
 */
using UnityEngine;

public class HelpPanelScript : MonoBehaviour
{
    //テスト表示用Prefab
    public GameObject testPrefab;

    //WEBアドレス表示
    public UILabel mLabel;
    //テスト用のprefab
    GameObject testObj;
    //HelpWebアドレス
    private string mHelpWebAddr = string.Empty;

    // Use this for initialization
    void Awake()
    {
        PanelState._Stat stat = GameContext.instance.getMainScreenScript().getStat();
    }

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
        openWin();
    }

    void OnDisable()
    {
        closeWin();
    }

    // Update is called once per frame
    void Update()
    {

    }

    //初期化
    public void setAddr(string webAddr)
    {
        mHelpWebAddr = webAddr;
        mLabel.text = webAddr;
    }

    //Win表示
    private void openWin()
    {
        // The null check keeps a second OnEnable without an OnDisable between them from creating a
        // duplicate.
        if (testObj == null)
        {
            testObj = Instantiate(testPrefab) as GameObject;
            testObj.transform.parent = transform;
        }
    }
    //Win表示解除
    private void closeWin()
    {
        if (testObj != null)
        {
            Destroy(testObj);
            testObj = null;
        }
    }
}
