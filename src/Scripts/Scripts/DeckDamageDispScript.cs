/*
 * Keeps a running total of damage for display. addNum adds to the total, reveals the panel on the
 * first add after a reset and shows the attack percentage against the attribute. The colour comes
 * from the attribute, or from the fever values for fever shots. init and close hide the panel and
 * zero the numbers. The attribute row is shown only in normal game mode.
 */
using UnityEngine;

[System.Serializable]
public class TotalDamageDisp
{
	public GameObject mTotalDamageObj;
	public ComboNumDispScript mComboNumDispScript;
	float mAddDamage;

	public ComboNumDispScript mAttrNumDispScript;
	public UISprite mAttrChar;
	public UISprite mAttrPer;
	public GameObject mAttrObj;

	public TweenPosition mTweenPosition;

	public void init()
	{
		this.mTotalDamageObj.SetActive( false );

		this.initNum();
	}

	public void initNum()
	{
		this.mAddDamage = 0;
		this.mComboNumDispScript.setNum( (int)this.mAddDamage );

		bool isNormal = GameContext.instance.isNormalGameMode();

		this.mAttrObj.SetActive( isNormal );
		this.mAttrNumDispScript.setNum( 0 );
	}
	
	public void addNum( float n, _Card.CardParam.ATTR attr, ShotParamScript.ShotStat stat )
	{
		// An attribute value of 0 is treated as the tiger attribute.
		if( attr == 0 )
		{
			attr = _Card.CardParam.ATTR.ATTR_TIGER;
		}

		// The panel becomes visible when the total is still zero or below before adding, i.e. on
		// the first hit after init.
		if( 0.0f >= this.mAddDamage ) this.mTotalDamageObj.SetActive( true );

		this.mAddDamage += n;
		// The total is shown truncated, e.g. 12.7 plus 30.6 gives 43.3, displayed as 43.
		this.mComboNumDispScript.setNum( (int)this.mAddDamage );
		setAttr( attr, stat );

		this.mTweenPosition.enabled = true;
		this.mTweenPosition.ResetToBeginning();
		this.mTweenPosition.PlayForward();
	}

	public void close()
	{
		this.init();
	}

	void setAttr( _Card.CardParam.ATTR attr, ShotParamScript.ShotStat stat )
	{
		int deckIndex = GameContext.instance.mPlayerData.CurrentDeck;
		
		Color color = _Card.CardParam.getAttrColor( attr );
		int per = _Card.DeckStatus.GetByMemberData( deckIndex ).GetOffenceVsAttrPercent( attr );
		// A fever shot replaces both the colour and the percentage with the player's fever values.
		if( ShotParamScript.ShotStat._FEVER == stat )
		{
			color = GameContext.instance.mPlayerStat.mFeverDecideColor;
			per = GameContext.instance.mPlayerStat.mFeverPer;
		}

		this.mAttrNumDispScript.setNum( per );
		this.mAttrNumDispScript.setColor( color );

		this.mAttrChar.color = color;
		this.mAttrPer.color = color;
	}
}
