/*
 * One character panel on the selection screen, run by a three-mode state object. Call init first,
 * because it creates m_mode. Each update counts mCount down by frame time and runs the current
 * mode's Proc. scrollIn and scrollOut store a direction and switch to the in or out mode. Those
 * modes slide the character between x = 640*dir and the centre, replay the name and copy tweens,
 * and return to wait once mCount falls below zero; out also hides mBase. setCardData fills the
 * labels, attribute sprite and colour from the string fields.
 */
using UnityEngine;
using _Card;

[System.Serializable]
public class selectCharacter {
	public GameObject mBase ;
	public UITexture  mObjChara;
	public UISprite   mObjName ;
	public UISprite   mObjCopy ;
	public UILabel    mLabelName ;
	public UISprite   mSpriteAttr ;
	public TweenPosition mTweenChara;
	public TweenScale mTweenName ;
	public TweenPosition mTweenCopy ;
	public UILabel 	  mLabelTitle ;

	private Vector3   mPos ;
	/// <summary>
	/// Seconds the in and out modes wait before going back to wait.
	/// </summary>
	private float     mCountBase = 0.25f ;
	public UITexture mTexture ;

	private CardData mCardData ;

    public string mName;
    public string mImage;
    public string mAttr;
    public string mTitle;

	private int mIndex ;
	private int mDir ;
	private float mCount ;

	enum MODE {
		MODE_WAIT,
		MODE_IN,
		MODE_OUT,
	};

	/// <summary>
	/// Stays null until init, so update and the scroll calls fail before it.
	/// </summary>
	Util.Mode<selectCharacter, MODE> m_mode;

	public void init(int index) {
		this.m_mode = new Util.Mode<selectCharacter, MODE>(this);
		this.mPos = Vector3.zero ;
		this.mIndex = index ;
	}

	public void update() {
		// The countdown also runs in wait mode; only the in and out Proc methods read it.
		mCount -= Time.deltaTime ;

		m_mode.Proc();
	}

	public void close() {
		mTexture = null ;
	}

	public void scrollIn(int dir) {
		mDir = dir ;
		this.m_mode.Set (MODE.MODE_IN) ;
	}

	public void scrollOut(int dir) {
		mDir = dir ;
		this.m_mode.Set (MODE.MODE_OUT) ;
	}

	public void setCardData() {
		mLabelName.text = mName ;
        mLabelTitle.text = mTitle;

		Color attrColor = Color.white;
        // mAttr must parse as an integer, or this throws. A value outside the three cases keeps
        // the old sprite and uses white.
        switch ((CardParam.ATTR)int.Parse(mAttr))
        {
		case CardParam.ATTR.ATTR_TIGER:
			mSpriteAttr.spriteName = "characterselect_tora";
			attrColor = new Color (1.0f,0.26666668f,0.23137255f);
			break;
		case CardParam.ATTR.ATTR_FALCON:
			mSpriteAttr.spriteName = "characterselect_hayabusa" ;
			attrColor = new Color (0.0f,0.8627451f,0.93333334f);
			break;
		case CardParam.ATTR.ATTR_SCORPION:
			mSpriteAttr.spriteName = "characterselect_sasori" ;
			attrColor = new Color (0.0f,0.85882354f,0.08627451f);
			break;
		}
		this.mObjCopy.color = attrColor;
		this.mLabelName.effectColor = attrColor;
	}

	public void setTexture(Texture tex) {
		mTexture.mainTexture = tex ;
		int width = tex.width ;
		// Sources wider than 1000 pixels are shown 500 wide, others 250. Height is always 500.
		if (width > 1000) {
			mTexture.width = 500 ;
		} else {
			mTexture.width = 250 ;
		}
		mTexture.height = 500 ;
	}

	// ここから先は自動生成


	public void MODE_WAIT_Init() {

	}

	public void MODE_WAIT_Proc() {

	}

	public void MODE_WAIT_Term() {

	}

	public void MODE_IN_Init() {
		mBase.SetActive (true);
		mCount = mCountBase;
		// dir picks the entry side: 1 starts at x = 640, -1 at x = -640. y stays at -3.
		mTweenChara.from = new Vector3(640 * mDir, -3.0f, 0.0f);
		mTweenChara.to = new Vector3(0.0f, -3.0f, 0.0f);
		mTweenChara.enabled = true;
		mTweenChara.ResetToBeginning() ;
		mTweenChara.PlayForward() ;
		mTweenName.enabled = true;
		mTweenName.ResetToBeginning() ;
		mTweenName.PlayForward() ;
		mTweenCopy.enabled = true;
		mTweenCopy.ResetToBeginning() ;
		mTweenCopy.PlayForward() ;
	}

	public void MODE_IN_Proc() {
		// Leaves once mCount is below zero, about 0.25 s of updates after Init.
		if (0.0f > mCount) {
			m_mode.Set (MODE.MODE_WAIT) ;
		}
	}
	
	public void MODE_IN_Term() {

	}
	

	public void MODE_OUT_Init() {
		mBase.SetActive (true);
		mCount = mCountBase;
		mTweenChara.from = new Vector3(0.0f, -3.0f, 0.0f);
		// The reverse of MODE_IN: from the centre out to 640*dir.
		mTweenChara.to = new Vector3(640 * mDir, -3.0f, 0.0f);
		mTweenChara.enabled = true;
		mTweenChara.ResetToBeginning() ;
		mTweenChara.PlayForward() ;
		mTweenName.enabled = true;
		mTweenName.ResetToBeginning() ;
		mTweenName.PlayForward() ;
		mTweenCopy.enabled = true;
		mTweenCopy.ResetToBeginning() ;
		mTweenCopy.PlayForward() ;
	}

	public void MODE_OUT_Proc() {
		if (0.0f > mCount) {
			// The panel is hidden only after the out countdown ends.
			mBase.SetActive (false);
			m_mode.Set (MODE.MODE_WAIT) ;
		}
	}
	
	public void MODE_OUT_Term() {

	}
	

}
