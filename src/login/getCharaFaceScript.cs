/*
 * Drives one character face on the quest result. It stays inert until init supplies the card.
 * After that, a press opens a profile for that card, and closing the profile returns it to the
 * ready state. setObject shows the thumbnail and, through mCount, switches on the new-card effect
 * in a later Update.
 */
using UnityEngine;
using _Card;

public class getCharaFaceScript : MonoBehaviour 
{
	public bool				mIsReady = false;
	private enum MODE
	{
		MODE_WAIT,
		MODE_READY,
		MODE_FULLDISP,
	}
	private Util.Mode<getCharaFaceScript, MODE> m_mode;

	private QuestResultScript mQuestResultScript;
	private _Card.CardData mCardData;
	public bool				mIsPress = false;

	public float			mPressCount = 0.0f;
	private float			mCount = -1.0f;

	public UITexture		mTex;
	public GameObject		mNewObj;
	public GameObject		mNewEffectObj;
	public TweenScale		mTweenScale;
	public TweenAlpha		mTweenAlpha;

	private bool			isNewEffect = false;

	void Awake()
	{
		m_mode = new Util.Mode<getCharaFaceScript, MODE>(this);
		m_mode.Set(MODE.MODE_WAIT);
		mNewEffectObj.SetActive(false);
	}

	// Update is called once per frame
	void Update () 
	{
		m_mode.Proc();

		// While non-negative, mCount counts down in seconds. When it reaches zero, the effect is
		// shown and its tweens restart once, and mCount goes back to -1 until setObject rearms it.
		if( mCount >= 0 )
		{
			mCount -= Time.deltaTime;

			if( mCount <= 0.0f)
			{
				if( isNewEffect == false )
				{
					mCount = -1.0f;
					isNewEffect = true;
					mNewEffectObj.SetActive(true);

					mTweenAlpha.ResetToBeginning();
					mTweenScale.ResetToBeginning();
				}
			}
		}
	}

	public void MODE_WAIT_Init()
	{

	}
	public void MODE_WAIT_Proc()
	{

	}
	public void MODE_WAIT_Term()
	{

	}	

	public void MODE_READY_Init()
	{
		// Clearing the flag on each return to READY keeps a press made while the profile was open
		// from reopening it.
		mIsPress = false;
	}
	public void MODE_READY_Proc()
	{
		if( mIsPress == true )
		{
			m_mode.Set(MODE.MODE_FULLDISP);
		}
	}
	public void MODE_READY_Term()
	{

	}	

	public void MODE_FULLDISP_Init()
	{
		GameObject profile = ProfileController.CreatePrefs();
		ProfileController profileController = profile.GetComponentInChildren<ProfileController>();

		//プロフィールのクローズイベントを登録
		profileController.SetClosingFunc (CloseCard);
		profileController.SetCardData (mCardData);
		profileController.mQuestResultMasks.resultMask (true);
	}
	public void MODE_FULLDISP_Proc()
	{

	}
	public void MODE_FULLDISP_Term()
	{

	}	


	public void CloseCard()
	{
		m_mode.Set(MODE.MODE_READY);
	}

	public void init( QuestResultScript scrpt, _Card.CardData card )
	{
		mQuestResultScript = scrpt;
		mCardData = card;
		mIsReady = true;
		m_mode.Set(MODE.MODE_READY);
	}


	public void OnPressButtonCharaFace()
	{
		// Presses before init are ignored, since mIsReady is set only there.
		if( mIsReady == true )
		{
			mIsPress = true;
		}
	}

	public void setObject( Texture tex	, bool isNew )
	{
		mTex.mainTexture = tex;
		mTex.width = 100;

		mNewObj.SetActive(isNew);

		mCount = Time.frameCount - Time.frameCount;

		isNewEffect = false;
	}
}
