/*
 * selectObject activates only the object whose index matches id and hides the rest; an id outside
 * the array hides them all. allSetActive switches them together. A click latches mIsClick until
 * init clears it.
 */
using UnityEngine;

public class PrefabSelecterScript : MonoBehaviour
{
    public GameObject[] mSelectObj;

    public bool mIsClick;

    public void init()
    {
        mIsClick = false;
    }

    public void selectObject(int id)
    {
        for (int i = 0; i < mSelectObj.Length; ++i)
        {
            bool isCheck = false;
            if (i == id)
            {
                isCheck = true;
            }

            mSelectObj[i].SetActive(isCheck);
        }
    }

    public void allSetActive(bool flag)
    {
        for (int i = 0; i < mSelectObj.Length; ++i)
        {
            mSelectObj[i].SetActive(flag);
        }
    }

    public void OnClickButton()
    {
        mIsClick = true;
    }

    public bool isClick()
    {
        return mIsClick;
    }
}
