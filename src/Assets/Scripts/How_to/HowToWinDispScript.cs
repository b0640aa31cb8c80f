/*
 * Drives one tutorial message panel. Awake hides the target marker and banner, sizes and places
 * the two character images by resolution, and prepares the line masks. setMessage fits the speech
 * bubble to the text, shows one character pose and starts the masks for up to three lines.
 * setTextureURL starts a banner load, and Update polls it each frame, raising a retry-or-reboot
 * dialog on error. isBannerLoadEnd lets callers wait for that load.
 */
using UnityEngine;

public class HowToWinDispScript : MonoBehaviour {

	public GameObject mTargetObj ;
	public UILabel mLabel ;
	public GameObject mCircleObj ;
	public UISprite mSprFukidashi;
    public GameObject mSuzuObj;
    public GameObject mSuzuSmileObj;

	public GameObject mHolder ;
	public UITexture mTexture ;
	public UITexture mSmileTexture;
	public UISprite mSpriteTarget;

    public EventBannerLoader mEventBannerLoader = new EventBannerLoader();
	private bool isLoadStart = false ;
	private bool isLoadErr = false ;
	public LineMask[] mLineMask ;

	private bool isHighReso = true ;
	private string mFileName = string.Empty ;

	private void Awake() {
		mTargetObj.SetActive (false);
		// 非表示に
        mEventBannerLoader.mBannerTexture.gameObject.SetActive(false);

		isHighReso = GameContext.instance.mResolutionParam.isHighresolution ;

        // 位置だけ修正
        Vector3 scale = Vector3.one;

        // On high resolution both character objects get a scale of 1.1 and the panel moves down 30
        // units; otherwise scale is 1 and the offset is 0.
        scale *= isHighReso ? 1.1f : 1.0f;
        transform.localPosition = new Vector3(0f , isHighReso ? -30 : 0, 0);
        // Textures 0 and 1 from the tutorial resource manager go to mTexture and mSmileTexture,
        // and both are forced to 358x716.
        mTexture.mainTexture = TutorialResourceMngScript.instance.mTextureData[0];
        mTexture.width = 358;
        mTexture.height = 716;

        mSmileTexture.mainTexture = TutorialResourceMngScript.instance.mTextureData[1];
        mSmileTexture.width = 358;
        mSmileTexture.height = 716;

        mSuzuObj.SetActive(false);
        mSuzuObj.transform.localScale = scale;
        mSuzuSmileObj.SetActive(false);
        mSuzuSmileObj.transform.localScale = scale;

        // Every mask gets setUp here before Update calls update on it each frame.
        for (var i = 0; i < mLineMask.Length; i++)
        {
            mLineMask[i].setUp();
        }
    }

	void Update() {
		for (var i = 0; i < mLineMask.Length; i++){
			mLineMask[i].update();
		}

		// isLoadStart means a loader error before any setTextureURL call is ignored; loadErr
		// itself keeps the dialog from reopening every frame.
		if (isLoadStart && mEventBannerLoader.isLoadErr) {
			loadErr() ;
		}
	}

    void OnDestroy() {
        mEventBannerLoader.release();
    }

	public void setMessage(string mss , bool isSmile) {
		mLabel.text = mss ;
		float printedSizeHeight = mLabel.printedSize.y ;
		// The bubble is the printed text height plus 50, so 100 gives 150, and its y becomes minus
		// half of that (-75).
		mSprFukidashi.height = (int)printedSizeHeight + 50 ;

		Vector3 pos = mSprFukidashi.transform.localPosition ;
		pos.y = (float)mSprFukidashi.height * -0.5f ;
		mSprFukidashi.transform.localPosition = pos ;

		if (isSmile) {
			mSuzuSmileObj.SetActive (true);
		} else {
			mSuzuObj.SetActive (true);
		}

		// Integer division gives a line count: height 60 with fontSize 24 and spacingY 6 gives
		// 60/30+1 = 3. Empty text gives 1, and the cap of 3 means only masks 0 to 2 are started.
		int linelen = (int)printedSizeHeight / (mLabel.fontSize + mLabel.spacingY) + 1;
		if (linelen > 3) {
			linelen = 3 ;
		}

		// 一番上に矩形をもってこないとおかしくなる
		mLineMask[0].mMaskSprite.transform.localPosition = new Vector3(0, printedSizeHeight * 0.5f - (float)mLabel.fontSize * 0.5f, 0 ) ;

		// 行数分回す
		for (int i = 0; i < linelen; i++) {
			// Each line's mask gets a value 0.25 larger than the one before: 0.25, 0.5, 0.75.
			mLineMask[i].init (i * 0.25f + 0.25f);
		}
	}

	// 対象を指定するとマスク表示
	public void setTarget(Vector2 pos) {
        // A zero position means no target, so the marker keeps its current state.
        if (pos.x != 0f || pos.y != 0) {
			mTargetObj.SetActive (true);
            mTargetObj.transform.localPosition = new Vector3(pos.x, pos.y, 0);
        }
	}

	public void setTextureURL(string fileName) {
		// An empty name starts no load, so isLoadStart stays false and isBannerLoadEnd keeps
		// returning true.
		if (fileName != string.Empty) {
			mEventBannerLoader.mBannerTexture.gameObject.SetActive (true);
			mEventBannerLoader.load (fileName);
			mHolder.transform.localPosition = new Vector3 (60, -100, 0);
			isLoadStart = true;
			// The name is kept for the retry button. Clearing isLoadErr lets a new failure open
			// the dialog again.
			mFileName = fileName ;
			isLoadErr = false ;
		}
	}

	private void loadErr() {
		// The flag limits the dialog to one per failed load, although Update calls this every
		// frame while the loader reports an error.
		if (isLoadErr == false) {
			// Button 0 retries the same file through setTextureURL, and button 1 reboots the game.
			// Both do their work in the next callback.
			CommonDialog.GetInstance ().SetButton0_CallBack (() => {
				CommonDialog.GetInstance ().SetNextCallBack (() => {
					setTextureURL(mFileName) ;
				});
				return -1 ;	// 無視
			});

			CommonDialog.GetInstance ().SetButton1_CallBack (() => {
				CommonDialog.GetInstance ().SetNextCallBack (() => {
					GameContext.instance.sceneControllerScript.rebootGame() ;
				});
				return -1 ;	// 無視
			});

			CommonDialog.GetInstance ().Show (1) ;
			isLoadErr = true ;
		}
	}

	public bool isBannerLoadEnd() {
		bool isLoadEnd = true ;

		// If no load was started this returns true, so callers do not wait.
		if (isLoadStart == true) {
			isLoadEnd = mEventBannerLoader.isLoadEnd ;
		}


		return isLoadEnd ;
	}

	public void targetSpriteChange(bool isTargetChange) {
		// With false, the sprite is left as it is.
		if (isTargetChange == true) {
			mSpriteTarget.spriteName = "effect_score01" ;
		}
	}
}
