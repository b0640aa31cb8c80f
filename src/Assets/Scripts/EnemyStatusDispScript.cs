/*
 * Drives one enemy's life gauge. mSprite jumps to the current life at once, while mSpriteRed
 * follows through LerpUtil after a one-second pause that each hit restarts. The label shows the
 * whole-number life. setTotalLife sets the start values, and addDamage subtracts and replays the
 * scale tween.
 */
using UnityEngine;

using Util;
using UI_COMMON;

using _Card;

public class EnemyStatusDispScript : MonoBehaviour
{
	public UILabel mText;
	public UISprite mSprite;
	public UISprite mSpriteRed;

	public UISprite mSpriteAttr;
	public UISprite mSpriteBase;
	public LerpUtil life = new LerpUtil();

	public float mBaseLife = 1.0f;
	public float mTargetLife = 1.0f;
	public float lifeScale = 1.0f;

	public TweenScale mTweenScale;

	public ComboNumDispScript mComboNumDispScript = null;
	
	private float mCount = 0;
	
	private bool mIsDead = false;

	void Awake()
	{		
		mIsDead = false;
		mCount = 0;
		life.val = 1.0f;
	}


	void Update ()
	{
		float rate = 0;
		
		if ( mBaseLife > 0 )
		{
			rate = ( float ) mTargetLife / ( float ) mBaseLife; 
		}

		// Maps the life ratio 0..1 to a fill of 0.05..0.95, so half life gives 0.5.
		mSprite.fillAmount = rate * 0.9f + 0.05f;

		// mCount holds the trailing gauge still until a second after the last hit.
		mCount -= Time.deltaTime;
		if ( mCount < 0 )
		{
			life.update();
		}

		rate = ( float ) life.val / ( float ) mBaseLife; 

		mSpriteRed.fillAmount = rate * 0.9f + 0.05f;


		// The displayed life is truncated, so 12.7 shows as 12.
		int dispLife = ( int ) mTargetLife;
		

		mComboNumDispScript.setNum( dispLife );
	}

	public void setAttr( CardParam.ATTR attr )
	{
		// Any attribute other than falcon or scorpion falls through to the red sprites.
		switch ( attr )
		{

			case CardParam.ATTR.ATTR_TIGER:
			default:
				mSpriteAttr.spriteName = "enemy_element_red";
				mSprite.spriteName = "enemy_hpgauge_red";

				break;
			case CardParam.ATTR.ATTR_FALCON:
				mSpriteAttr.spriteName = "enemy_element_blue";
				mSprite.spriteName = "enemy_hpgauge_blue";
				break;
			case CardParam.ATTR.ATTR_SCORPION:
				mSpriteAttr.spriteName = "enemy_element_green";
				mSprite.spriteName = "enemy_hpgauge_green";
				break;
		}


	}

	public void setTotalLife( float _l, float _bl )
	{
		mBaseLife = _bl;
		life.val = _l;
		mTargetLife = _l;

		if ( mTargetLife > 0 )
		{
			mIsDead = false;
		}
		else
		{
			mIsDead = true;
		}


	}

	public bool addDamage( float dam )
	{
		mIsDead = false;
		mTargetLife -= dam;
		
		mCount = 1.0f;
		// Life below 1 counts as dead and is clamped to 0: 5 life minus 4.5 damage leaves 0.5,
		// which becomes 0 and dead.
		if ( 1.0f > mTargetLife )
		{
			mTargetLife = 0;
			mIsDead = true;
		}

		// The trailing red gauge eases toward the new life once the pause ends.
		life.to = mTargetLife;

		mTweenScale.enabled = true;
		mTweenScale.ResetToBeginning();
		mTweenScale.PlayForward();

		return mIsDead;
	}

	public float getLife()
	{
		return mTargetLife;
	}

	
	public bool isDead()
	{
		return mIsDead;
	}
	


}
