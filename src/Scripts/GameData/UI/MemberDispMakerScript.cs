/*
 * When enabled with no rows, instantiates one row object for every five card slots in
 * GameContext.mMaxCardHold, rounded up, and parents them to this object. Any rows already stored
 * are destroyed before new ones are built.
 */
using UnityEngine;

public class MemberDispMakerScript : MonoBehaviour
{
    //UI表示Prefab
    public GameObject mCardDispSelectObj;
    //UI群
    public GameObject[] mChilds;

    //Make用
    public GameObject mMakeObject;

    public MemberDispMakerScript():base()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }

    //活性化されたとき
    void OnEnable()
    {
        int maxObj = mChilds.Length;
        // Builds only when the array is empty, so re-enabling keeps the existing rows.
        if (maxObj == 0)
        {
            makeCardObj();
        }
    }
    //不活性化されたとき
    void OnDisable()
    {
    }
    //実際にカードを生成しているメソッド
    void makeCardObj()
    {
        int maxObj = mChilds.Length;
        if (maxObj > 0)
        {
            for (int i = 0; maxObj > i; i++)
            {
                Destroy(mChilds[i]);
            }
            mChilds = null;
        }

        // 23 slots give 4 full rows plus a remainder of 3, so 5 rows; 20 slots give exactly 4
        // rows.
        int count = GameContext.instance.mMaxCardHold / 5;
        int amari = GameContext.instance.mMaxCardHold % 5;

        if (amari > 0)
        {
            count++;
        }

        mChilds = new GameObject[count];

        for (int i = 0; count > i; i++)
        {
            mChilds[i] = Instantiate(mMakeObject) as GameObject;
            mChilds[i].transform.parent = transform;
        }
    }
}
