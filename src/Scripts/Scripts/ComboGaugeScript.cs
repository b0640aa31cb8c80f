/*
 * Tracks a combo count and a countdown gauge that shows how long the combo survives. setSecound
 * starts or refreshes the timer and can also add one to the combo. calc drains the timer at the
 * member skill countdown rate, holds it during fever or while stopped, and on timeout flags damage
 * and hides the gauge. Update redraws the fill from mSecond/mBaseSecond, eases a pop scale back to
 * rest and flashes below half fill. switchComboGauge swaps between the timer gauge and an
 * enemy-turn sprite, with a particle effect and a sound.
 */
using UnityEngine;

public class ComboGaugeScript : MonoBehaviour
{
	public UISprite mSpriteGauge;
	public UISprite mSpriteEmptyGauge;

	bool mIsDamage;
	float mSecond;
	float mBaseSecond;
	int mCombo;
	bool mIsTimerStop;

	public PlayerScript mPlayerScript;

	bool mIsFever;

	public ComboNumDispScript mComboNumDispScript;
	public Transform mGaugeHolder;

	public GameObject mGaugeSprite;
	public TweenPosition mGaugeTween;

	public UISprite mEnemySprite;
	public TweenPosition mEnemyTween;
	public TweenAlpha mEnemyTweenAlpha;

	public TweenColor mFlashColor;
	public UISprite mFullcomboSprite;

	float mTurnChangeSECount;
	int mTurnChangeSE = -1;
	public GameObject mParticleObj;

	Vector3 mScale = Vector3.one;

	void Awake()
	{
		this.mCombo = 0;
		GameContext.instance.setCombo( this.mCombo );

		// Resting scale; setSecound bumps it to 1.5 so the gauge pops and then shrinks back in
		// Update.
		this.mScale = new Vector3( 0.7f, 0.7f, 1.0f );
	
		this.mFlashColor.enabled = false;

		this.mFullcomboSprite.gameObject.SetActive( false );
	}

	void OnDisable()
	{
	}

	public void setSecound( float sec, bool comboDisp=true )
	{
		this.mIsDamage = false;
		this.mSecond = sec;
		this.mBaseSecond = sec;
		this.mScale = new Vector3( 1.5f, 1.5f, 1.0f );

		if( comboDisp == true )
		{
			this.mCombo++;
			GameContext.instance.setCombo( this.mCombo );
			this.mComboNumDispScript.gameObject.SetActive( true );
			this.mComboNumDispScript.setNum( this.mCombo );
		}
	}

	public void calc()
	{
		updateFever();

		// The timer only counts while the gauge is visible and time remains. After reaching zero
		// it stays idle until setSecound is called again.
		if( this.isGaugeDisp() == true && this.mSecond > 0.0f  )
		{
			if( !mIsTimerStop && !this.mIsFever )
			{
				// The rate scales the drain: at a rate of 0.5, a 4-second gauge lasts 8 seconds.
				this.mSecond -= Time.deltaTime * GameContext.instance.mMemberData._SkillCountDownRate;
			}
			
			// Clamps to zero and raises the flag read by isDamage. The flag stays set until
			// setSecound or resetCombo clears it.
			if( 0.0f > this.mSecond  )
			{
				this.mIsDamage = true;
				this.mSecond = 0.0f;
				gaugeDisp(false);
			}
		}
	}

	void Update()
	{
		float amount = 0.0f;
		if( this.mBaseSecond > 0.0f  )
		{
			// Fill fraction, e.g. 1.5 s left of 3 s gives 0.5. After resetCombo mBaseSecond is
			// zero, so the fill stays 0 and no division happens.
			amount = this.mSecond / this.mBaseSecond;
		}
		this.mSpriteGauge.fillAmount = amount;
		// Moves 10% of the remaining way toward 0.7 each frame: 1.5 becomes 1.42, then 1.348. The
		// holder shows 1.5 times this value.
		this.mScale += (new Vector3( 0.7f, 0.7f, 1.0f ) - this.mScale) * 0.1f;
		this.mGaugeHolder.localScale = this.mScale * 1.5f;

		// The flash only starts when it is not already running and the fill is under half. An
		// empty gauge instead sets the empty sprite to white. timerGauge switches the flash off.
		if( false == this.mFlashColor.enabled )
		{
			if( 0.0f >= amount )
			{
				this.mSpriteEmptyGauge.color = Color.white;
			}
			else if( 0.5f > amount )
			{
				this.mFlashColor.ResetToBeginning();
				this.mFlashColor.PlayForward();
			}
		}

		// Counts down the window set in switchComboGauge, then returns the marker to -1.
		if( -1 != this.mTurnChangeSE )
		{
			mTurnChangeSECount -= Time.deltaTime;
			if( 0.0f > this.mTurnChangeSECount )
			{
				this.mTurnChangeSE = -1;
			}
		}
	}
	
	public bool isDamage()
	{
		return this.mIsDamage;
	}

	public void stopSecond(bool isStop )
	{
		mIsTimerStop = isStop;
	}

	void updateFever()
	{
		bool playerIsFever = GameContext.instance.mPlayerStat._IsFever;

		// Acts only when the player's fever state changes, so feverStart and feverEnd run once per
		// transition.
		if( playerIsFever != mIsFever )
		{
			if( playerIsFever )
			{
				feverStart();
			}
			else
			{
				feverEnd();
			}
			mIsFever = playerIsFever;
		}
	}

	public void feverStart()
	{
		this.stopSecond( true );
		// Fever refills the timer to full and freezes it until fever ends.
		this.mSecond = this.mBaseSecond;
	}

	public void feverEnd()
	{
		this.stopSecond( false );
	}

	public void resetCombo()
	{
		this.mIsDamage = false;
		this.mSecond = 0.0f;
		this.mBaseSecond = 0.0f;
		this.mCombo = 0;
		GameContext.instance.setCombo( this.mCombo );
		// Clearing mIsFever means that if the player is still in fever, the next calc runs
		// feverStart again.
		this.mIsFever = false;

		this.mComboNumDispScript.setNum( this.mCombo );
		this.mComboNumDispScript.gameObject.SetActive( false );
	}

	public int getCombo()
	{
		return this.mCombo;
	}

	void timerGauge( bool isDisp )
	{
		this.mGaugeSprite.SetActive( isDisp );
		if( isDisp == true )
		{
			this.mGaugeTween.ResetToBeginning();
			this.mGaugeTween.PlayForward();
		}
		// The tween restarts first, then the tweened object's position is reset to zero.
		this.mGaugeTween.gameObject.transform.localPosition = Vector3.zero;

		this.mFlashColor.enabled = false;
		this.mSpriteEmptyGauge.color = Color.white;
	}

	public void gaugeDisp( bool isDisp )
	{
		timerGauge( isDisp );
		this.mEnemySprite.gameObject.SetActive( false );
	}

	public bool isGaugeDisp()
	{
		return this.mGaugeSprite.activeSelf;
	}

	public void switchComboGauge( bool gaugeMode )
	{
		timerGauge( gaugeMode );
		this.mEnemySprite.gameObject.SetActive( !gaugeMode );

		if( this.mTurnChangeSE != -1 )
		{
			this.mTurnChangeSE = -1;
		}

		// Entering enemy mode restarts the enemy tweens, spawns the particle under the game
		// controller's effect holder, gives it a 1.5 delete count and plays a sound.
		if( gaugeMode == false )
		{
			this.mEnemyTween.ResetToBeginning();
			this.mEnemyTween.PlayForward();
			this.mEnemyTweenAlpha.ResetToBeginning();
			this.mEnemyTweenAlpha.PlayForward();

			GameObject effect = Instantiate( mParticleObj ) as GameObject;
			Transform effectHolder = GameContext.instance.getGameControllerScript().mEffectHolder.transform;
			effect.transform.parent = effectHolder;
			GameContext.instance.playSE( AudioDB.Category.Game, 10 );


			DeleteCountScript dc = effect.AddComponent<DeleteCountScript>();
			dc.mCount = 1.5f;

			mTurnChangeSE = 11;
			mTurnChangeSECount = 0.8f;
		}
	}
}
