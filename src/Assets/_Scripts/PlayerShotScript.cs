/*
 * Removes a fired ball once mLifeTime, taken from GameStatic, runs out or its local y drops to
 * -320. In the last battle, Start attaches a ZoomCtrlScript wired to the last target and the
 * cameras. FixedUpdate kicks a stalled ball upward.
 */
using UnityEngine;

public class PlayerShotScript : MonoBehaviour
{
    public float mLifeTime;     //  弾の寿命  1.0f
    /// <summary>
    /// Local y at or below this value deletes the ball on the next Update.
    /// </summary>
    float mLimit = -320.0f;
    ZoomCtrlScript mZoomCtrlScript;

    float mFreezeCount;

    public float rp;

	// Use this for initialization
	void Awake ()
    {
        mLifeTime = GameStatic.instance.mBallLifeTime;
	}

    void Start ()
    {
        GameContext.instance.playSE(AudioDB.Category.Game, (int)AudioDB.Game.SE_ball_shoot);

        GameControllerScript gameControllerScript = GameContext.instance.getGameControllerScript();

        if (GameContext.instance.isLastBattle)
        {
            mZoomCtrlScript = gameObject.AddComponent<ZoomCtrlScript>();
            mZoomCtrlScript.mBallTransform = transform;
            mZoomCtrlScript.mTargetTransform = gameControllerScript.mTargetControllerScript.mTargetHolderScript.getLastTarget();
            mZoomCtrlScript.mCam = gameControllerScript.mCamera;
            mZoomCtrlScript.mMCam = gameControllerScript.mMainCamera;
            mZoomCtrlScript.mAnchor = gameControllerScript.mAnchor;
        }
	}

	// Update is called once per frame
	void Update ()
    {
        bool isDel = false;
        float v = rigidbody.velocity.magnitude;         //  当たり判定後の速度
        

        mLifeTime -= Time.deltaTime;
        if(0.0f > mLifeTime)
        {
            isDel = true;
        }
        if (mLimit >= transform.localPosition.y)
        {
            isDel = true;
        }
        if (isDel)
        {
            isDead();
        }
    }

    void FixedUpdate()
    {
        //  球移動の強制補正
        Vector3 vel = rigidbody.velocity;
        float v = vel.magnitude;
        float rp = 10;
        // The local rp of 10, not the public field, is the threshold. After five slow physics
        // steps in a row, velocity is set to (0,20,0). The counter only resets once speed
        // recovers, so the kick repeats every step while the ball stays slow.
        if (v < rp)        //   止まってたら
        {
            mFreezeCount++;
            if (mFreezeCount >= 5)
            {
                rigidbody.velocity = new Vector3(0, 20, 0);
            }
        }
        else
        {
            mFreezeCount = 0;
        }
    }

    public void isDead()
    {
        //  死んでる動作
        //---------------
        Destroy(gameObject);        //  弾を削除したら
    }
}
