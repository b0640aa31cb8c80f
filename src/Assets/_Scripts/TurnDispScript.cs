/*
 * Shows area progress as padded "current/total" and the remaining ball count, replaying each
 * label's scale tween on every change. setAreaNum turns the zero-based step ID into a one-based
 * area number.
 */
using UnityEngine;

public class TurnDispScript : MonoBehaviour
{
    public UILabel mAreaText;
    public TweenScale mAreaTween;
    public UILabel mShotText;
    public TweenScale mShotTween;

    private int mTotalArea;

    public void init()
    {
        setTotalShot();
    }

    public void setAreaNum()
    {
        int id = GameContext.instance.getStepIDNum();
        id++;
        dispAreaNum(id);
    }

    public void dispAreaNum(int s)
    {
        int total = mTotalArea;
        // Each number is padded to width 2, so area 3 of 12 shows as " 3/12".
        mAreaText.text = s.ToString().PadLeft(2) + "/" + total.ToString().PadLeft(2);
        mAreaTween.ResetToBeginning();
        mAreaTween.PlayForward();
    }

    public void initAreaNum(int t)
    {
        mTotalArea = t;
        dispAreaNum(1);
    }

    public void setTotalShot()
    {
        int c = GameContext.instance.mPlayerStat._ball;
        mShotText.text = c.ToString();
        mShotTween.ResetToBeginning();
        mShotTween.PlayForward();
    }
}
