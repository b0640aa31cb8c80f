/*
 * Plays BGM 0 on Start and latches mIsStart on a button click for callers that poll isStart.
 */
using UnityEngine;

public class TitleControlScript : MonoBehaviour
{
    private bool mIsStart = false;

    void Start()
    {
        GameContext.instance.playBGM(0);

    }

    public bool isStart()
    {
        return mIsStart;
    }

    public void OnClickButton()
    {
        mIsStart = true;
    }
}
