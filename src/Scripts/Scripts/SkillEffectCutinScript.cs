/*
 * Shows a skill cut-in for a main deck member. cutInSkill(true) fills the skill name, text and
 * timing labels and an optional speech bubble. It then starts a coroutine that loads the member's
 * large card image from an asset bundle, polling each frame. Once loaded, the panel appears with
 * tweens and a sound. mCount keeps it up for 2.5 s, after which Update hides it and clears the
 * texture. OnDestroy stops the coroutine and releases any bundle still held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillEffectCutinScript : MonoBehaviour
{
	public GameObject mCutInSkill;
	public TweenAlpha mBaseTweenAlpha;
	public UILabel mCutInSkillName;
	public UILabel mCutInSkillTxt;
	public UILabel mCutInSkillNote;
	public TweenPosition mTweenPosition;
	public TweenAlpha mTweenAlpha;
	public bool mIsTextureLoadEnd;
	public UITexture mTexture;
	public TweenScale mScaleMss;
	public UILabel mFukidashi;
	int mID;
	float mCount;
	bool mIsActive;


	private AssetBundleManager.AssetBundleLoading mAbls = new AssetBundleManager.AssetBundleLoading();

	public void init()
	{
	}

	void OnDestroy()
	{
		this.mTexture = null;
		StopAllCoroutines();
		if( this.mAbls != null )
		{
			AssetBundleManager.Release( this.mAbls );
			this.mAbls = null;
		}
	}

	void Start()
	{
	}

	void Update ()
	{
		// Counts only while positive. Crossing zero hides the cut-in once; the count then stays
		// negative and idle.
		if( 0.0f < mCount )
		{
			mCount -= Time.deltaTime;
			if( 0.0f > mCount )
			{
				cutInSkill( false, 0, null );
			}
		}
	}

	public void cutInSkill( bool isActive, int id, _Card.Skill skill )
	{
		if( isActive == true )
		{
			// The panel stays hidden while the texture loads; the coroutine turns it back on.
			mCutInSkill.SetActive( false );
			
			mCutInSkillName.text = skill.mSkillName;
			mCutInSkillTxt.text = skill.mSkillPlayText;
			mCutInSkillNote.text = skill.mPassiveSkillTiming;


			GameObject mfukidashi = this.mFukidashi.transform.parent.gameObject;
			string comment = GameContext.instance.mMemberData.mMainMember[ id ].mCardData.mSkillText;
			// The bubble is hidden when the member's skill text is null or empty. Otherwise that
			// text is used as a format string, with the skill name as {0}.
			if( comment == null || comment == string.Empty )
			{
				mfukidashi.SetActive( false );
			}
			else
			{
				mfukidashi.SetActive( true );
				mFukidashi.text = string.Format( comment, skill.mSkillName );
			}

			mIsTextureLoadEnd = false;
			
			mID = id;

			mBaseTweenAlpha.Restart();

			StartCoroutine( "TextureLoadCoroutine" );
		}
		else
		{
			mCutInSkill.SetActive( false );
			mTexture.mainTexture = null;
		}

		mIsActive = isActive;
	}

	IEnumerator TextureLoadCoroutine()
	{
		string fileName = GameContext.instance.mMemberData.mMainMember[ mID ].mCardData.mImage;
		// An empty image name falls back to a fixed default asset name.
		if( fileName == string.Empty ) fileName = "_000000";
		this.mAbls = _Card.CardData.GetLargeCardAssetLoader( fileName );
		AssetBundleManager.LoadStart<Texture2D>( this.mAbls );

		bool loading = true;
		while( loading )
		{
			// Each frame either takes the loaded texture or runs the asset error check, then
			// yields one frame.
			if( AssetBundleManager.IsLoaded( this.mAbls ) == true )
			{
				this.mTexture.mainTexture = AssetBundleManager.GetObject<Texture2D>( this.mAbls );
				// Halving then doubling drops an odd pixel before scaling by 0.7: 1024 gives 716
				// (716.8 truncated).
				int w = this.mTexture.mainTexture.width >> 1;
				this.mTexture.width = ( int ) ( (w*2) * 0.7f );
				this.mTexture.height = 716;
				
				// The bundle is released and the field nulled, so OnDestroy does not release it a
				// second time.
				AssetBundleManager.Release( this.mAbls );
				this.mAbls = null;
				loading = false;
				break;
			}
			else
			{
				GameContext.instance.AssetErrCheck<Texture2D>( this.mAbls );
			}
			yield return 0;
		}

		this.mIsTextureLoadEnd = true;

		GameContext.instance.playSE( AudioDB.Category.Game, 28 );


		this.mCutInSkill.SetActive( true );
		this.mTweenPosition.Restart();
		this.mTexture.enabled = true;
		this.mScaleMss.Restart();
		// Update counts this down and then calls cutInSkill(false) to hide the panel.
		this.mCount = 2.5f;
		yield return 1;
	}
}
