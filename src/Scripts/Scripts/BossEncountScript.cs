/*
 * Drives a boss introduction through PlayMaker state callbacks. The Opening state waits briefly.
 * In normal game mode it then fills the boss class and name labels and loads the boss messages
 * from the current quest's area data, and it sends "ok". The MssDisp state shows one boss message
 * each time it is entered and sends "end" when the messages run out or none were loaded.
 */
using UnityEngine;

public class BossEncountScript : PlayMakerCustom.ActionBase
{
	public UILabel mLabelClass;
	public UILabel mLabelNamePlate;
	public UILabel mLabelComment;
	public TweenScale mTweenScale;
	public TweenAlpha mTweenAlpha;
	int mCommentID;

	public GameObject mNamePlateObj;

	float mCount;

	string[] comment;

	void Start()
	{
	}

	void Update()
	{
	}

	public void Opening_Enter()
	{
		// Stops all sound, then waits about 0.61 seconds before the boss labels appear.
		this.mCount = 0.61f;

		GameContext.instance.stopAllSound();
	}

	public void Opening_Update()
	{
		this.mCount -= Time.deltaTime;
		// Outside normal game mode "ok" is still sent, but comment stays null, so MssDisp sends
		// "end" straight away.
		if( 0.0f > this.mCount )
		{
			if( GameContext.Exists() && GameContext.instance.isNormalGameMode() ) {
				int mLevelIndex = GameContext.instance.QuestMstID;
				QuestAreaData qad = GameContext.instance.GetQuestAreaData( GameContext.instance.mQuestCategory, mLevelIndex );
				comment = new string[ qad.mBossMessage.Length ];
				comment = qad.mBossMessage;

				this.mLabelClass.text = qad.mBossJob;
				this.mLabelNamePlate.text = qad.mBossName;
				this.mNamePlateObj.SetActive( true );
			}
			send("ok");
		}
	}

	public void Opening_Exit()
	{
	}

	public void MssDisp_Enter()
	{
		if( comment == null ) {
			send("end");
		} else {
			// mCommentID advances by one per entry, so repeated entries step through the messages
			// in order. With two messages, the third entry sends "end".
			if( mCommentID >= comment.Length ) {
				send("end");
			} else {
				mLabelComment.text = comment[ mCommentID ];
				mCommentID++;
				
				mTweenScale.enabled = true;
				mTweenScale.ResetToBeginning();
				mTweenScale.PlayForward();
				mTweenAlpha.ResetToBeginning();
				mTweenAlpha.PlayForward();
				mTweenAlpha.enabled = true;

				GameContext.instance.playSE( AudioDB.Category.Game, 14 );
			}
		}
	}

	public void MssDisp_Update()
	{
	}

	public void MssDisp_Exit()
	{
	}
}
