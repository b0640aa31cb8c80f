/*
 * Shows the pulled cards one at a time: for the card at mIndex in mController's card list it loads
 * a large image through a TextureLoader, then fills in the R or SR panel, attribute icon, name and
 * image. Update polls the loader each frame and only builds the display once a texture has
 * arrived. On a load error it offers a dialog to retry or reboot. GoNext moves mIndex forward and
 * starts the next load, or hands off to GoToResult2 after the last card.
 */
using System.Collections;
using UnityEngine;

namespace Gacha
{
    /// <summary>
    /// The panel's transforms (mMainImage, mImageScale, mIcon, mRef, mLabelPlate) are looked up
    /// again in SetRarity for each card, so they point into whichever panel is active.
    /// </summary>
    public class ResultController : MonoBehaviour
    {
        public GachaController mController;

        Transform mR;
        Transform mSR;
        Transform mMainImage;
        Transform mImageScale;
        Transform mLabel;
        Transform mLabelPlate;
        Transform mIcon;
        Transform mRef;
        [SerializeField]
        private Texture2D[] mIconTex;
        [SerializeField]
        private Texture2D mURIcon;
        [SerializeField]
        private Texture2D mSRIcon;
        [SerializeField]
        private MeshRenderer mRarityIcon;

        TextureLoader mTextureLoader;
        private Texture2D mTexture;
        [SerializeField]
        private GameObject mSoundData;
        [SerializeField]
        private GameObject mAnimRoot;

        private int mIndex;
        /// <summary>
        /// Counts elapsed time in units of 16.667 ms, so it rises by about 60 per second; it is
        /// reset to 0 for each card in InitEtc.
        /// </summary>
        private float mCount;

        void Start()
        {
            this.MyInit();
        }

        public void MyInit()
        {
            // Starts from the first card and begins its load right away; the animation root stays
            // hidden until Update gets the texture.
            this.mIndex = 0;
            this.mLabel = this.transform.FindChild("Anim/LabelPanel/NameLabel");
            this.StartLoad();
            this.mAnimRoot.SetActive(false);
        }

        private void StartLoad()
        {
            // A loader that is still pending is left alone, so repeated calls never start a second
            // load for the same card.
            if(this.mTextureLoader == null)
            {
                this.mTexture = null;
                this.mTextureLoader = new TextureLoader();
                ArrayList cardlist = this.mController.GetCardList();
                Hashtable card = cardlist[this.mIndex] as Hashtable;
                // The card's "image" entry picks the asset; the result is collected later by
                // Update, not here.
                this.mTextureLoader.SetABL(_Card.CardData.GetLargeCardAssetLoader(card["image"] as string));
            }
        }

        private void InitEtc()
        {
            // Switching it off and on again re-runs activation on the sound object, so each card
            // replays its sound.
            this.mSoundData.SetActive(false);
            this.mSoundData.SetActive(true);

            this.mCount = 0;
            this.mR = this.transform.FindChild("Anim/R");

            this.mSR = this.transform.FindChild("Anim/SR");

            this.mRef = null;


            ArrayList cardlist = this.mController.GetCardList();
            Hashtable card = cardlist[this.mIndex] as Hashtable;

            // TryParse leaves 0 for a missing or non-numeric value, which SetRarity clamps to the
            // R panel.
            int rarity = 0;
            int.TryParse(card["rarity"] as string, out rarity);
            // SetRarity has to run before ResetMainImage and SetAttribute because it picks the
            // transforms they use.
            this.SetRarity(rarity);

            this.ResetMainImage();

            int attr = 0;
            int.TryParse(card["attribute"] as string, out attr);
            int attribute = 0;
            // Maps raw values 1, 2 and 4 to icon indexes 0, 1 and 2; any other value falls back to
            // index 0.
            if (attr == 1)
            {
                attribute = 0;
            }
            if (attr == 2)
            {
                attribute = 1;
            }
            if (attr == 4)
            {
                attribute = 2;
            }
            this.SetAttribute(attribute);

            this.SetName(card["name"] as string);
        }


        private void SetRarity(int rarity)
        {
            this.mR.gameObject.SetActive(false);
            this.mSR.gameObject.SetActive(false);               

            // For example, 70 gives 70/10 - 1 = 6, then 6/2 = 3, which selects SR with the UR
            // icon; 30 gives 2, then 1, which selects R.
            rarity = rarity / 10 - 1;               //0or1or2or3or4=>0or0or1or1or2
            rarity /= 2;
            if (rarity < 0) rarity = 0;
            if (rarity > 3) rarity = 3;
            
            Debug.Log(rarity);

            // Values 0 and 1 use the R panel; values 2 and 3 use the SR panel, where only 3 gets
            // the UR icon.
            if (rarity < 2)
            {
                this.mR.gameObject.SetActive(true);
                this.mMainImage = this.transform.FindChild("Anim/R/image/dummy_gang_l1_nomal_model");
                this.mImageScale = this.transform.FindChild("Anim/R/image");
                this.mIcon = this.transform.FindChild("Anim/R/dummy_common_nameframe_blue_model");
                this.mRef = this.transform.FindChild("Anim/R/gacha_s02_logo_sanjou_model");
                this.mLabelPlate = mIcon;
            }
            else
            {
                this.mSR.gameObject.SetActive(true);
                this.mMainImage = this.transform.FindChild("Anim/SR/image/dummy_gang_l1_nomal_model");
                this.mImageScale = this.transform.FindChild("Anim/SR/image");
                this.mIcon = this.transform.FindChild("Anim/SR/dummy_common_nameframe_blue_model");
                this.mRef = this.transform.FindChild("Anim/SR/gacha_s02_logo_sanjou_model");
                this.mLabelPlate = mIcon;

                if(rarity == 3)
                {
                    // Setting sharedMaterial changes the material for every renderer that uses it,
                    // not just this icon.
                    this.mRarityIcon.sharedMaterial.mainTexture = this.mURIcon;
                }
                else
                {
                    this.mRarityIcon.sharedMaterial.mainTexture = this.mSRIcon;
                }                 
            }
        }


        private void SetMainImage()
        {
            MeshRenderer image = this.mMainImage.GetComponent<MeshRenderer>();
            image.sharedMaterial.mainTexture = this.mTexture;
            
            // The width is scaled relative to 512 pixels, so a 1024-wide texture gives an x scale
            // of 2.0.
            this.mImageScale.localScale = new Vector3(this.mTexture.width / 512.0f, 1.0f, 1.0f);
        }

        private void ResetMainImage()
        {
            MeshRenderer image = this.mMainImage.GetComponent<MeshRenderer>();
            image.sharedMaterial.mainTexture = null;

            // Clears the texture but still sizes the image from mTexture, so it needs a texture to
            // have been loaded already.
            this.mImageScale.localScale = new Vector3(this.mTexture.width / 512.0f, 1.0f, 1.0f);
        }

        private void SetAttribute(int attr)
        {
            MeshRenderer icon = this.mIcon.GetComponent<MeshRenderer>();
            icon.sharedMaterial.mainTexture = this.mIconTex[attr];
        }

        private void SetName(string name)
        {
            UILabel label = this.mLabel.gameObject.GetComponent<UILabel>();
            label.text = name;
        }

        void Update()
        {
            this.transform.parent.localPosition = new Vector3(0.0f, -325, -150.0f);     //画面タッチ邪魔にならないように。

            // At 60 fps each frame adds about 1.
            this.mCount += Time.deltaTime * 1000.0f / 16.667f;

            if(this.mTextureLoader != null)
            {
                this.mTextureLoader.Update();

                // On failure the loader is released and cleared, so this block will not run again
                // until a retry creates a new loader.
                if (this.mTextureLoader.IsError())
                {
                    ConnectingScreen.HideIndicator();
                    this.mTextureLoader.destroy();
                    this.mTextureLoader = null;

                    // The first button reloads the current card and shows the indicator again.
                    CommonDialog.GetInstance().SetButton0_CallBack(delegate ()
                    {
                        CommonDialog.GetInstance().SetNextCallBack(delegate ()
                        {
                            this.StartLoad();

                            ConnectingScreen.ShowIndicator();
                        });
                        return -1;
                    });

                    // The second button reboots the whole game instead of retrying.
                    CommonDialog.GetInstance().SetButton1_CallBack(delegate ()
                    {
                        CommonDialog.GetInstance().SetNextCallBack(delegate ()
                        {
                            GameContext.instance.sceneControllerScript.rebootGame();
                        });
                        return -1;
                    });
                    CommonDialog.ShowDialog(1);
                }
                else if (this.mTextureLoader.GetTexture() != null)
                {
                    ConnectingScreen.HideIndicator();
                    // The texture is taken before destroy, which only releases the bundle handle.
                    this.mTexture = this.mTextureLoader.GetTexture();

                    this.mTextureLoader.destroy();
                    this.mTextureLoader = null;

                    // The root is activated before InitEtc so that the FindChild lookups and
                    // SetActive calls act on the shown hierarchy.
                    this.mAnimRoot.SetActive(true);

                    this.InitEtc();
                    this.SetMainImage();
                    this.mController.EndAnim();
                }
            }


            // Keeps the name label on top of the plate as the plate animates; this is null until
            // the first card is set up.
            if (this.mLabelPlate != null)
            {
                this.mLabel.localPosition = this.mLabelPlate.localPosition;
            }
        }

        private void GoNext()
        {
            // Does nothing while a load is pending or before any card has been shown.
            if (this.mRef != null && this.mTextureLoader == null)
            {
                bool isplaying = this.mRef.gameObject.animation.isPlaying;

                
                // The first 15 counts, about a quarter second, ignore the request.
                if(this.mCount < 15.0f)
                {

                }
                else
                {
                    ArrayList cardlist = this.mController.GetCardList();
                    this.mIndex++;
                    if (this.mIndex >= cardlist.Count)
                    {
                        this.mController.GoToResult2();
                    }
                    else
                    {
                        this.StartLoad();
                    }
                }
            }
        }
    }
}
