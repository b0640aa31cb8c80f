/*
 * Flies this object from its starting position to mTargetPos over 0.5 s, then destroys it. The
 * path is a straight lerp bent by a sine arc, with a random x offset of up to ±200 and a negative
 * y offset of 100 to 200.
 */
using UnityEngine;

public class hormingScript : MonoBehaviour
{
    private float mCount  = 0.5f;
    public Vector3 mTargetPos;
    public Vector3 mPos;
    private float msx;
    private float msy;
    // Use this for initialization
    void Start()
    {
        mPos = transform.position;
        mPos.z = 0;
        mTargetPos.z = 0;
        
        msx = Random.Range(-10f, 10f) * 20;
        msy = Random.Range(10f, 20f) * -10;
    }

    // Update is called once per frame
    void Update()
    {
        mCount -= Time.deltaTime;
        if(0 > mCount){
            Destroy(gameObject);
        }else{
            float f = 1f - (mCount / 0.5f);
            Vector3 pos = Vector3.Lerp(mPos, mTargetPos, f);
            // Sin(PI·f) is 0 at both ends and peaks mid-flight. For example, msx 100 shifts x by
            // 100 units at f 0.5, while the start and end points stay exact.
            pos.x += Mathf.Sin(Mathf.PI * f) * msx;
            pos.y += Mathf.Sin(Mathf.PI * f) * msy;
            transform.position = pos;
        }
    }
}
