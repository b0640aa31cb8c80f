/*
 * Drives one small skill cut-in bubble. setTexture stores the face texture and material, then
 * setSkillProc applies them, fills the labels and restarts the slide tween. Update counts down in
 * GameContext frame time and sets mIsEnd, which the owning CutInSmallScript polls to hide the
 * bubble. For skills with isBattleProc it waits 0.2, slows global time to 1% for another 0.2, then
 * restores it and shows the bubble for 1.4 instead of 1.
 */
using _Card;
using UnityEngine;

public class CutInSmallCommentScript : MonoBehaviour
{
	public TweenPosition mTweenPosition;

	public GameObject mHolder;

	public UITexture mFaceTexture;

	public UILabel mLabelSkillEffect;

	public UILabel mLabelSkillName;

	public UISprite mSpriteSkillVolume;

	public bool mIsEnd;

	private Texture2D mTex;

	private Material mMat;

	private Skill mSkill;

	private float mPauseCount;

	private int mStat;

	private float mCount = 1f;

	private void Start()
	{
	}

	private void OnDestroy()
	{
		// Restores normal time so destroying the bubble during the slowdown does not leave the
		// game at 1% speed.
		Time.timeScale = 1f;
		mFaceTexture = null;
	}

	public void setSkillProc(Skill skill)
	{
		mCount = 1f;
		mFaceTexture.material = mMat;
		mFaceTexture.mainTexture = mTex;
		mTweenPosition.enabled = true;
		mTweenPosition.ResetToBeginning();
		mIsEnd = false;
		mSkill = skill;
		// An empty volume name hides the volume sprite.
		if (skill.mSkillVolumeName == string.Empty)
		{
			mSpriteSkillVolume.gameObject.SetActive(false);
		}
		else
		{
			mSpriteSkillVolume.spriteName = skill.mSkillVolumeName;
			mSpriteSkillVolume.MakePixelPerfect();
		}
		mStat = 0;
		if (mSkill.isBattleProc)
		{
			mPauseCount = 0.2f;
			mStat = 1;
		}
		mLabelSkillEffect.text = skill.mSkillPlayText;
		mLabelSkillName.text = skill.mSkillName;
		GameContext.instance.playSE(AudioDB.Category.Game, 48);
	}

	public void setTexture(Texture2D tex, Material mat)
	{
		mTex = tex;
		mMat = mat;
	}

	private void Update()
	{
		switch (mStat)
		{
		case 0:
			mCount -= GameContext.instance.frameTime;
			if (0f > mCount)
			{
				mIsEnd = true;
			}
			break;
		case 1:
			mPauseCount -= GameContext.instance.frameTime;
			if (0f > mPauseCount)
			{
				mPauseCount = 0.2f;
				Time.timeScale = 0.01f;
				mStat = 2;
			}
			break;
		case 2:
			mPauseCount -= GameContext.instance.frameTime;
			if (0f > mPauseCount)
			{
				Time.timeScale = 1f;
				mStat = 0;
				mCount = 1.4f;
			}
			break;
		}
	}
}
