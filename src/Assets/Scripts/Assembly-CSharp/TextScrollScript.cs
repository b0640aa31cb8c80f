/*
 * Moves textBox in a straight line from mStartPos to mEndPos over mSec seconds, restarting
 * whenever init runs, then holds it at mEndPos.
 */
using UnityEngine;

public class TextScrollScript : MonoBehaviour
{
    public GameObject textBox;
    public Vector3 mStartPos;
    public Vector3 mEndPos;
    public float mSec;

    private Vector3 mSpeedVector;
    private Vector3 mPos;
    private float mCount;
    void Awake()
    {
        init();
    }

    void Start()
    {
    }
    public void init()
    {
        mPos = mStartPos;
        textBox.transform.localPosition = mPos;
        mSpeedVector = mEndPos - mStartPos;
        mCount = mSec;
    }
    void Update()
    {

        mCount -= Time.deltaTime;
        if (mCount > 0)
        {

            // Each frame adds its share of the whole path; for example, 0.02 s of a 2 s scroll
            // adds 1%.
            float a = Time.deltaTime / mSec;
            mPos += mSpeedVector * a;
            textBox.transform.localPosition = mPos;
        }
        else
        {
            textBox.transform.localPosition = mEndPos;
        }

    }
}
