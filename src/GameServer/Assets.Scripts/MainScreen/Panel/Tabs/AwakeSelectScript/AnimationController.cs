/*
 * Plays the awakening result animation for the base card and the card it became. Start reads both
 * cards from the shared AwakingController, starts loading their large images and the base card's
 * icon, and sets the name plate by the base card's attribute and the word particle texture by its
 * sex. Update polls the loaders each frame and applies each finished texture. Once all three are
 * in, it waits a few more frames, then activates and samples the animated root. When the reference
 * animation stops or Skip has been called, it shows the result object and hides itself and its
 * root.
 */
using UnityEngine;

namespace Awaking
{
    public class AnimationController : MonoBehaviour
    {
        /// <summary>
        /// Filled by GetAwakingController on first use; the other awakening controllers look up the
        /// same object, so they all share one card state.
        /// </summary>
        private AwakingController mAwakingController;

        //ルート
        [SerializeField]
        private GameObject mRoot;

        //キャラ
        [SerializeField]
        private Transform mMainImage;
        //キャラ
        [SerializeField]
        private Transform mMainImage2;
        //アイコン
        [SerializeField]
        private Transform mIcon;
        //キャラの描画を切り替えるスケールTF
        [SerializeField]
        private Transform mScaleTrans;
        //キャラ名文字群
        [SerializeField]
        private UILabel mName;
        //ネームプレート
        [SerializeField]
        private GameObject mRed;
        [SerializeField]
        private GameObject mGreen;
        [SerializeField]
        private GameObject mBlue;
        [SerializeField]
        private Transform mRef;
        [SerializeField]
        private Transform mResult;
        /// <summary>
        /// Assigned in SetAttribute to whichever coloured plate is enabled; Update copies its local
        /// pose onto the name label every frame.
        /// </summary>
        private Transform mRefPlate;

        [SerializeField]
        private Texture2D mTigerFont01;
        [SerializeField]
        private Texture2D mTigerFont02;
        [SerializeField]
        private Texture2D mTigerFont03;
        [SerializeField]
        private Texture2D mTigerFont04;
        [SerializeField]
        private Texture2D mScorpionFont01;
        [SerializeField]
        private Texture2D mScorpionFont02;
        [SerializeField]
        private Texture2D mScorpionFont03;
        [SerializeField]
        private Texture2D mScorpionFont04;
        [SerializeField]
        private Texture2D mFalconFont01;
        [SerializeField]
        private Texture2D mFalconFont02;
        [SerializeField]
        private Texture2D mFalconFont03;
        [SerializeField]
        private Texture2D mFalconFont04;
        [SerializeField]
        private Transform mFont01;
        [SerializeField]
        private Transform mFont02;
        [SerializeField]
        private Transform mFont03;
        [SerializeField]
        private Transform mFont04;
        //ネームプレートテクスチャ
        [SerializeField]
        private Texture2D[] mNamePlateTexture;
        //フォントの透明度AlphaRef
        [SerializeField]
        private Transform mAlphaRef;
        [SerializeField]
        private Transform mFontRoot;
        [SerializeField]
        private GameObject[] mWords;
        [SerializeField]
        private Texture2D mWord01;
        [SerializeField]
        private Texture2D mWord02;

	    /// <summary>
	    /// Each loader field is non-null while its load is pending and set to null once its texture
	    /// has been applied, which stops Update from polling it again.
	    /// </summary>
	    Gacha.TextureLoader mTextureLoader;
	    Gacha.TextureLoader mTextureLoader2;
	    Fusion.CardPack mIconLoader;

	    /// <summary>
	    /// These flags turn true as each texture arrives; mEndCount only starts counting once all
	    /// three are true.
	    /// </summary>
	    bool mIsTextureLoaded;
	    bool mIsTextureLoaded2;
        bool mIsIconLoaded;
        /// <summary>
        /// Set by Skip, but read only after the post-load delay in Update, so a skip before loading
        /// finishes still waits for the textures.
        /// </summary>
        bool mIsSkipped;
        /// <summary>
        /// mCount counts Update frames from the start and drives the font root move; mEndCount
        /// counts frames since every texture finished loading.
        /// </summary>
        float mCount;
        int mEndCount;

        // Use this for initialization
	    public void Start () {
		    mIsTextureLoaded = false;
		    mIsTextureLoaded2 = false;
            mIsIconLoaded = false;
		    // The animated root stays hidden until StartAnim runs, which happens only after all
		    // textures are in.
		    mRoot.SetActive(false);

		    // StartLoading reads both the base and the new card from AwakingController, so both
		    // must be stored there before this component starts; a null new card fails when its
		    // mImage is read.
		    StartLoading();

		    _Card.CardData baseCard = GetAwakingController().GetBase();

            //キャラ名セット
            SetName(baseCard.mName);            
            //属性セット
            SetAttribute(baseCard.mAttr);

            // The font root starts at y 1045; Update moves it to y 45 once mCount passes 15.
            Vector3 pos = new Vector3(0, 1045, 0);
            mFontRoot.localPosition = pos;

            /*性別セット*/
            if (baseCard.mSex == 0)
            {
                // mSex 0 gives every word particle mWord01; any other value takes the else branch
                // and mWord02.
                for (int i = 0; i < mWords.Length; i++)
                {
                    mWords[i].GetComponent<ParticleSystemRenderer>().material.mainTexture = mWord01;
                }
            }
            else
            {
                for (int i = 0; i < mWords.Length; i++)
                {
                    mWords[i].GetComponent<ParticleSystemRenderer>().material.mainTexture = mWord02;
                }
            }
	    }

        //ローダの消滅チェックなどはやってません
	    private void StartLoading()
	    {
		    // Starts three independent loads: the base card's large image, its icon through a
		    // CardPack, and the new card's large image. None of them finishes here; Update drives
		    // them.
		    mTextureLoader = new Gacha.TextureLoader();
		    _Card.CardData baseCard = GetAwakingController().GetBase();
            mTextureLoader.SetABL(_Card.CardData.GetLargeCardAssetLoader(baseCard.mImage));

            mIconLoader = new Fusion.CardPack();
            mIconLoader.SetCardData(baseCard, false);

		    mTextureLoader2 = new Gacha.TextureLoader();
		    _Card.CardData addedCard = GetAwakingController().GetNew();
            mTextureLoader2.SetABL(_Card.CardData.GetLargeCardAssetLoader(addedCard.mImage));

            // Resetting the counter means a fresh load always waits the full delay before the
            // animation starts.
            mEndCount = 0;
	    }

        void Update()
	    {
		    // Each loader is advanced once per frame; its GetTexture stays null until the load
		    // completes.
		    if(mTextureLoader != null)
		    {
                mTextureLoader.Update();

                if(mTextureLoader.GetTexture() != null)
                {
                    MeshRenderer mr = mMainImage.GetComponent<MeshRenderer>();
                    Texture2D tex = mTextureLoader.GetTexture();
                    
                    //終わったので、中身を更新
                    mr.sharedMaterial.mainTexture =	tex;
                    // The loader is destroyed and dropped right after its texture is handed to the
                    // material, so this branch runs at most once.
                    mTextureLoader.destroy();
                    mTextureLoader = null;
                    mIsTextureLoaded = true;

                    //スケールセットする
                    Vector3 scl = new Vector3(1,1,1);

                    // Only x is scaled, by the texture width over 512. A 1024-wide image gives an
                    // x scale of 2; a 512-wide one leaves it at 1.
                    scl.x = tex.width / 512f;

                    mScaleTrans.localScale = scl;
                }
		    }
		    if(mTextureLoader2 != null)
		    {
                mTextureLoader2.Update();

                if(mTextureLoader2.GetTexture() != null)
                {
                    MeshRenderer mr = mMainImage2.GetComponent<MeshRenderer>();
                    mr.sharedMaterial.mainTexture =	mTextureLoader2.GetTexture();
                    mTextureLoader2.destroy();
                    mTextureLoader2 = null;
                    mIsTextureLoaded2 = true;
                }
		    }
            if (mIconLoader != null)
            {
                mIconLoader.Update();

                if (mIconLoader.GetTexture() != null)
                {
                    // The icon goes to mIcon's sharedMaterial, so every renderer using that same
                    // material shows it too.
                    MeshRenderer mr = mIcon.GetComponent<MeshRenderer>();
                    mr.sharedMaterial.mainTexture = mIconLoader.GetTexture();
                    mIconLoader = null;
                    mIsIconLoaded = true;
                }
            }

            // mEndCount grows by one for each frame after all three loads finish. The flags never
            // reset because finished loaders are nulled.
            if (mIsTextureLoaded && mIsTextureLoaded2 && mIsIconLoaded)
	        {
                ++mEndCount;
	        }

            // With mEndCount > 10, the animation begins on the eleventh frame after loading
            // completes. From then on, StartAnim runs every frame, re-enabling the root and
            // sampling each Animation again.
            if (mEndCount > 10)
            {
                StartAnim();

                // The playing state of mRef's legacy Animation decides the end. When it stops, or
                // Skip was called, the result object is shown and this object deactivates itself,
                // which ends further Update calls.
                bool isAnim = mRef.gameObject.animation.isPlaying;
                if (!isAnim || mIsSkipped)
                {
                    GoToResult();
                    mRoot.SetActive(false);
                    gameObject.SetActive(false);
                }
            }

            // The label follows the active plate's animated local position and rotation, copied
            // every frame.
            mName.gameObject.transform.localPosition = mRefPlate.localPosition;
            mName.gameObject.transform.localRotation = mRefPlate.localRotation;

            Color col = mName.color;
            // Alpha is the inverse of mAlphaRef's z scale: a z scale of 0.25 gives alpha 0.75, and
            // a z scale of 1 makes the text and its effect colour fully transparent.
            col.a = 1.0f - mAlphaRef.localScale.z;
            mName.color = col;

            Color ecol = mName.effectColor;
            ecol.a = 1.0f - mAlphaRef.localScale.z;
            mName.effectColor = ecol;

            // mCount rises by one per frame whether or not loading has finished; from the
            // sixteenth frame on, the font root sits at y 45.
            mCount += 1;

            if (mCount > 15)
            {
                Vector3 pos = new Vector3(0, 45, 0);
                mFontRoot.localPosition = pos;
            }
        }

        /// <summary>
        /// Ends the animation early, but only takes effect once the post-load delay in Update has
        /// passed.
        /// </summary>
        public void Skip()
        {
            mIsSkipped = true;
        }

        private void StartAnim()
        {
            // Activating the root lets the child Animation components run; Sample applies each
            // one's current state in this frame.
            mRoot.SetActive(true);
            Animation[] anims = mRoot.GetComponentsInChildren<Animation>();

            foreach(Animation anim in anims)
            {
                anim.Sample();
            }
        }

        //キャラ名をセットする
        private void SetName(string name)
        {
            mName.text = name;
        }
        //属性によってネームプレートとフォントを切り替える
        private void SetAttribute(_Card.CardParam.ATTR attribute)
        {
            // All three plates are hidden first, so only the one matching the attribute is shown.
            // An attribute outside the three cases leaves every plate hidden and mRefPlate
            // unassigned.
            mBlue.SetActive(false);
            mRed.SetActive(false);
            mGreen.SetActive(false);

            MeshRenderer mr = null;
            switch(attribute)
            {
            // Each case picks a plate colour, the matching mNamePlateTexture entry (tiger 0,
            // scorpion 1, falcon 2), and that attribute's four font textures for mFont01 to
            // mFont04.
            case _Card.CardParam.ATTR.ATTR_TIGER:
                mRed.SetActive(true);
                mRefPlate = mRed.transform;
                mr = mRed.GetComponent<MeshRenderer>();
                mr.sharedMaterial.mainTexture = mNamePlateTexture[0];

                mr = mFont01.GetComponent<MeshRenderer>();
                mr.sharedMaterial.mainTexture = mTigerFont01;
                mr = mFont02.GetComponent<MeshRenderer>();
                mr.sharedMaterial.mainTexture = mTigerFont02;
                mr = mFont03.GetComponent<MeshRenderer>();
                mr.sharedMaterial.mainTexture = mTigerFont03;
                mr = mFont04.GetComponent<MeshRenderer>();
                mr.sharedMaterial.mainTexture = mTigerFont04;
                break;
            case _Card.CardParam.ATTR.ATTR_SCORPION:
                mGreen.SetActive(true);
                mRefPlate = mGreen.transform;
                mr = mGreen.GetComponent<MeshRenderer>();
                mr.sharedMaterial.mainTexture = mNamePlateTexture[1];

                mr = mFont01.GetComponent<MeshRenderer>();
                mr.sharedMaterial.mainTexture = mScorpionFont01;
                mr = mFont02.GetComponent<MeshRenderer>();
                mr.sharedMaterial.mainTexture = mScorpionFont02;
                mr = mFont03.GetComponent<MeshRenderer>();
                mr.sharedMaterial.mainTexture = mScorpionFont03;
                mr = mFont04.GetComponent<MeshRenderer>();
                mr.sharedMaterial.mainTexture = mScorpionFont04;
                break;
            case _Card.CardParam.ATTR.ATTR_FALCON:
                mBlue.SetActive(true);
                mRefPlate = mBlue.transform;
                mr = mBlue.GetComponent<MeshRenderer>();
                mr.sharedMaterial.mainTexture = mNamePlateTexture[2];

                mr = mFont01.GetComponent<MeshRenderer>();
                mr.sharedMaterial.mainTexture = mFalconFont01;
                mr = mFont02.GetComponent<MeshRenderer>();
                mr.sharedMaterial.mainTexture = mFalconFont02;
                mr = mFont03.GetComponent<MeshRenderer>();
                mr.sharedMaterial.mainTexture = mFalconFont03;
                mr = mFont04.GetComponent<MeshRenderer>();
                mr.sharedMaterial.mainTexture = mFalconFont04;
                break;
            }

        }

        private AwakingController GetAwakingController()
        {
            if (mAwakingController == null)
            {
                // Looked up once by path under the panel holder and then cached; the other
                // awakening controllers use the same path, so all of them read and write one
                // AwakingController.
                mAwakingController = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab02").gameObject.GetComponent<AwakingController>();
            }
            return mAwakingController;
        }

        private void GoToResult()
        {
            // Only activates the result object; Update hides this controller and its root right
            // after calling this.
            mResult.gameObject.SetActive(true);
        }
    }
}
