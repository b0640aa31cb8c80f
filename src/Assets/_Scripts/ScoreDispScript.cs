/*
 * ScoreTextDisp shows one number that moves toward a target through LerpUtil and replays a scale
 * tween on each new target. ScoreDispScript updates an array of them every frame, with index 0 for
 * score, 1 for coins and 2 for items. In VS battle mode it also shows the remaining limit time.
 */
using UnityEngine;
using Util;

[System.Serializable()]
public class ScoreTextDisp
{
    public UILabel mScoreText;
    public TweenScale mTweenScale;
    public LerpUtil mScore = new LerpUtil();

    public void init()
    {
        mScore.val = 0.0f;
        mScore.to = 0.0f;
        disp();
    }

    public void setScore(int score)
    {
        mScore.to = score;
        if (mTweenScale != null)
        {
            mTweenScale.ResetToBeginning();
            mTweenScale.PlayForward();
        }
    }

    public void update()
    {
        mScore.update();
        disp();
    }

    private void disp()
    {
        // The value is truncated, so the label only shows a new number once the lerp passes the
        // next whole value.
        int ival = (int)mScore.val;
        mScoreText.text = ival.ToString();
    }
}


public class ScoreDispScript : MonoBehaviour
{
    public ScoreTextDisp[] mScoreTextDisp;
    public UILabel mTimeText;
    private bool mIsLimitTimeDisp;      //  制限時間表示  ボス戦
    private GameControllerScript mGameControllerScript;

    public GameObject mVSFrameObj;
    public GameObject mNormalFrameObj;

    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
        for (int disp = 0; disp < mScoreTextDisp.Length; ++disp)
        {
            mScoreTextDisp[disp].update();
        }

        calcPlayTime();
	}

    public void init()
    {
        for (int disp = 0; disp < mScoreTextDisp.Length; ++disp)
        {
            mScoreTextDisp[disp].init();
        }
        mGameControllerScript = GameContext.instance.getGameControllerScript();

        // VS battle mode shows the time frame and timer; all other modes show the normal frame.
        mIsLimitTimeDisp = GameContext.instance.mPlayerStat.mStageID.mode == StageID.MODE.MODE_VS_BATTLE ? true : false;

        mVSFrameObj.SetActive(mIsLimitTimeDisp);
        mNormalFrameObj.SetActive(!mIsLimitTimeDisp);

        if (mIsLimitTimeDisp)
        {
            timeDisp();
        }
    }

    public void setScore(int s)
    {
        mScoreTextDisp[0].setScore(s);
    }

    public void setCoin(int c)
    {
        mScoreTextDisp[1].setScore(c);
    }

    public void setItemNum(int i)
    {
        mScoreTextDisp[2].setScore(i);
    }

    public void calcPlayTime()
    {
        if (mIsLimitTimeDisp)
        {
            timeDisp();
        }
    }
    private void timeDisp()
    {
        // Example: 5.8 s left gives m 0, s 5 and diff 0.3, so the scale is 2.8. In the lower half
        // of each second the scale is 1. Above ten seconds the scale is not written at all.
        float mTime = GameContext.instance.mPlayerStat.mVsLimitTime;
        if (0.0f > mTime)
        {
            mTime = 0.0f;
        }
        int m = (int)(mTime / 60.0f);
        int s = (int)mTime % 60;

        float scale = 1.0f;
        if (1.0f > m && 10.0f > s)
        {
            float diff = mTime - (int)mTime - 0.5f;
            if (0.0f > diff)
            {
                diff = 0.0f;
            }
            scale = diff * 6.0f + 1.0f;
            mTimeText.transform.localScale = new Vector3(scale, scale, 1.0f);
        }
        // Example: 75 seconds gives m 1 and s 15 and displays "1:15".
        string strTime = m + ":" + s.ToString("d2");
        mTimeText.text = strTime;
    }
}
