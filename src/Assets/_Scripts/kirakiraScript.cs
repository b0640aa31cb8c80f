/*
 * Animates a sparkle: Start randomises speed, peak scale and lifetime and picks a direction. Each
 * frame the sparkle moves along that direction while its scale follows a sine arch. mSn starts at
 * PI and falls by PI/mCount per frame, so the scale rises and then shrinks, and the object is
 * destroyed after about mCount frames.
 */
using UnityEngine;

public class kirakiraScript : MonoBehaviour
{
    Vector3 mVec = new Vector3(0,0,0);
    public float tgtScale = 0.5f;
    public float ScaleRand = 1.0f;
    float mSn;
    public float mSp = 1;
    public float mSpRand = 1.0f;
    public float per = 1.0f;

    public float mCount = 24.0f;
    public float mCountRnd = 1.0f;

    Vector3 mPos;

    public float bias;
	// Use this for initialization
	void Start ()
    {
        mSp += Random.value * mSpRand;
        tgtScale += Random.value * ScaleRand;
        mCount += Random.value * mCountRnd;

        float max = Mathf.PI;
        mSn = max;
        // per and bias are in units of PI. With per 1 and bias 0, the angle lies in 0..PI, so the
        // x direction is never negative.
        float a = Random.value * (Mathf.PI * per) + (bias * Mathf.PI);
        mVec.x = Mathf.Sin(a);
        mVec.y = Mathf.Cos(a);

        refreshPosition();
	}
	
	// Update is called once per frame
	void Update ()
    {
        refreshPosition();

        mSn -= Mathf.PI / mCount;
        if (0.0f > mSn)
        {
            Destroy(gameObject);
        }
	}

    void refreshPosition()
    {
        float sc = Mathf.Sin(mSn) * tgtScale;

        mPos += mVec * mSp;
        transform.localPosition = mPos;
        transform.localScale = new Vector3(sc, sc, 1.0f);
    }
}
