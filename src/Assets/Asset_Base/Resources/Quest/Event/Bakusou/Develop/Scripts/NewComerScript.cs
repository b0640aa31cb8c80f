/*
 * Shows a newly obtained card: its texture, name, rarity and attribute icons, and a comment text
 * looked up by rarity, attribute, type and sex. Clicks are ignored until 0.5 s after creation or
 * init; after that a click raises mIsNext for whatever code polls it.
 */
using UnityEngine;

/// <summary>
/// One row that maps a rarity, attribute and type to the ID part of a comment text key.
/// </summary>
[System.Serializable]
public class NewComerCommentList {
	public string			ID;
	public _Card.CardParam.RARITY	mRarity;
	public _Card.CardParam.ATTR		mAttr;
	public _Card.CardParam.TYPE		mType;
}

public class NewComerScript : MonoBehaviour {
	public UITexture		mTexture;
	public bool				mIsNext;
	public UILabel			mCardName;
	public UILabel			mCardText;
	public UISprite			mSpriteRarity;
	public UISprite			mSpriteAttr;
	
	public NewComerCommentList[]	mNewComerCommentList;
	
	//--------------------------------------------------

	private float			mCount = 0.5f;

	// Use this for initialization
	void Awake () {
		mTexture.gameObject.SetActive(false);
	}

	public void init()
	{
		// Restarts the 0.5 s click guard and clears any earlier click.
		mCount = 0.5f;
		mIsNext = false;
	}
	
	void OnDestroy()
	{
		mTexture = null;
	}
	
	// Update is called once per frame
	void Update () {
		mCount -= Time.deltaTime;
	}

	public void OnClickNewComerButton()
	{
		// Clicks that come while mCount is still positive are dropped.
		if( 0.0f > mCount ) {
		mIsNext = true;
		}
	}

    public void setTexture( Texture2D tex )
    {
        mTexture.mainTexture = tex;
		// Rounds the width down to an even number, so 1023 becomes 1022; the height is fixed at
		// 1024.
		int w = mTexture.mainTexture.width >> 1;
        mTexture.width = w * 2;
        mTexture.height = 1024;
        mTexture.gameObject.SetActive(true);
    }

	public void setCardData( _Card.CardData card )
	{
		mCardName.text = card.mName;

		// comment
		string id = "DROPCHARA_";
		//a: プレイヤー、 b: F/ヘタ、 c:F/並、 d:F/とても、 e:F/最高、 f:S/ヘタ、 g:S/並、 h:S/とても、 i:S/最高
		string cardQuality = "NULL";

		int len = mNewComerCommentList.Length;
		for( int i=0; len > i; i++ ) {
			_Card.CardParam.RARITY a = mNewComerCommentList[i].mRarity;
			// ※ミニは対象外
			if( a == card.mRarity || (a+10) == card.mRarity ) {
				// Later rows overwrite earlier matches, so the last matching row wins; with no
				// match the key part stays "NULL".
				if( mNewComerCommentList[i].mAttr == card.mAttr && mNewComerCommentList[i].mType == card.mType ) {
					cardQuality = mNewComerCommentList[i].ID;
				}
			}
		}
		// SEXで切り分ける
		string sex = string.Empty;
		// "_G" is added for every sex except FEMALE, giving keys like DROPCHARA_ + ID + _G.
		if( _Card.CardParam.SEX.FEMALE != card.mSex) {
			sex = "_G";
		}
		TextDBData data = MonoBehaviourSingleton<TextManager>.GetInstance().DB.GetTextData("DROPCHARA",  id + cardQuality + sex );
		mCardText.text = data.Texts;

		// Rarity
		mSpriteRarity.spriteName = _Card.CardParam.getRaritySpriteName( card.mRarity );
		mSpriteRarity.MakePixelPerfect();

		// Attr
		mSpriteAttr.spriteName = _Card.CardParam.getAttrSpriteName( card.mAttr );
		mSpriteAttr.MakePixelPerfect();
	}
}
