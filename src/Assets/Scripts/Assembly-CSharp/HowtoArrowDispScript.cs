/*
 * Points a hint arrow using the angle and marker offset of the preset picked by id. Each frame it
 * then keeps this object at offset pos from the object found at parentPass.
 */
using System;
using UnityEngine;

[Serializable]
public class HortoArrowStat
{
    public float mAngle;
    public Vector3 mPos;
}

public class HowToArrowDispScript : MonoBehaviour
{
    public HortoArrowStat[] mHortoArrowStat;
    public Transform mArrowObj;
    public Transform mHereObj;

    private string mParentPass;
    private GameObject mParentObj;

    private Vector3 mBias;

    public void setArrow(int id, string parentPass, Vector3 pos)
    {
        mArrowObj.localEulerAngles = new Vector3(0.0f, 0.0f, mHortoArrowStat[id].mAngle);
        mHereObj.localPosition = mHortoArrowStat[id].mPos;
        this.mParentPass = parentPass;
        mBias = pos;
        // An empty path skips the lookup, and while mParentObj is null, Update leaves the position
        // alone.
        if (parentPass != string.Empty)
            this.mParentObj = GameObject.Find(parentPass);
    }

    private void Update()
    {
        if (mParentObj)
        {
            transform.position = mParentObj.transform.position + mBias;
        }
    }
}
