/*
 * Plays a card fusion cutscene as a state machine driven from Update. LOAD streams the textures of
 * the base card and of each material. SHOW plays two cut objects in turn. PUNCH throws each
 * material icon away with its own Punch tracker. SUCESS waits for the success logo's animation and
 * then swaps to the result object. The fusion controller found under the main screen supplies the
 * base card, the materials and whether the result is a big success. LateUpdate resets the PuruPuru
 * scales on frames where no punch ran.
 */
using System;
using UnityEngine;
using _Card;

namespace Fusion
{
	/// <summary>
	/// Animates one material icon. After a random delay it slides the icon to a random target over
	/// 15 frame units, then throws it under gravity. On first contact it spawns a punch object for
	/// a while.
	/// </summary>
	class Punch
	{
		/// <summary>
		/// Counts frame units, where 60 units make one second, so timings hold at any frame rate.
		/// </summary>
		float mCount = 0;
		int mBirth = 0;
		int mEnd = 0;
		float mMoveCnt = 0;

		GameObject mPunch = null;
		GameObject mPunchPrefab = null;
		Transform mParent = null;

		bool mIsEnd = false;
		bool mIsFirstContact = true;

		Transform mIcon = null;
		float mX = 0;
		float mY = 0;
		float mBx = 0;
		float mBy = 0;
		float mVx = 0;
		float mVy = 0;

		public Punch(GameObject punchPrefab, Transform parent)
		{
			mPunchPrefab = punchPrefab;
			mParent = parent;

			// Integer Random.Range excludes its max, so the start delay is 0 to 14 units and the
			// lifetime is 60 to 89 units.
			mBirth = UnityEngine.Random.Range(0, 15);
			mEnd = mBirth + UnityEngine.Random.Range(60, 90);

			// The target x is 200 - r with r from 0 to 399, giving -199 to 200; the target y is 1
			// to 400. The upward speed is 45 to 67.05.
			mX = -UnityEngine.Random.Range(0, 400) + 200;
			mY = 400 - UnityEngine.Random.Range(0, 400);
			mVy = 45.0f * (1.0f + UnityEngine.Random.Range(0, 50) / 100.0f);
		}

		public void SetIcon(Transform icon)
		{
			mIcon = icon;
			Vector3 vec = mIcon.localPosition;
			mBx = vec.x;
			mBy = vec.y;

			// Integer Random.Range(0, 1) returns 0, so the sign term is -1. The horizontal
			// velocity then points from the target back past the start, scaled by 1 to 1.99. For
			// example, mX = 100 and mBx = -50 give 150 / 30 = 5, times -1, times 1.5, which is
			// -7.5 per unit.
			mVx = (mX - mBx) / 30 * (UnityEngine.Random.Range(0, 1) * 2.0f - 1.0f) * (1.0f + UnityEngine.Random.Range(0, 100) / 100.0f) ;
		}

		public void Update()
		{
			mCount += Time.deltaTime * 60.0f;

			if(mPunch == null)
			{

			}else{
				// Destroying the punch at mEnd - 25 is the only place IsEnd turns true.
				if(mCount > (mEnd - 25))
				{
					UnityEngine.GameObject.Destroy(mPunch);
					mPunch = null;
					mIsEnd = true;
				}
			}

			if(mCount > mBirth)
			{
				Trac();
			}
		}

		void Trac()
		{
			mMoveCnt += Time.deltaTime * 60.0f;
		
			float x;
			float y;
			
			// The icon moves in a straight line from its start (mBx, mBy) to (mX, mY) while ratio
			// goes from 0 to 1, which takes 15 frame units.
			float ratio = mMoveCnt / 15.0f;
			Vector3 vec = mIcon.localPosition;
			if(ratio <= 1.0f)
			{
				float n = ratio;
				x = (mX - mBx) * n + mBx;
				y = (mY - mBy) * n + mBy;
			}else{
				// On the first frame past the target, the hit sound plays once and the punch
				// object appears at the target. The negative x scale mirrors it.
				if(mIsFirstContact)
				{
					GameContext.instance.playSE(AudioDB.Category.Game, (int)AudioDB.Game.UPGRADE_TORNADO_HIT);
					mIsFirstContact = false;
					if(mCount > mBirth + 10)
					{
						mPunch = UnityEngine.GameObject.Instantiate(mPunchPrefab) as GameObject;
						mPunch.transform.parent = mParent;
						mPunch.transform.localPosition = new Vector3(mX, mY, 80);
						mPunch.transform.localRotation = Quaternion.identity;
						mPunch.transform.localScale = new Vector3(-1.0f, 1.0f, 0.2f);
					}
				}

				// Gravity takes 4 per call without time scaling, so from 45 the icon starts
				// falling after about 12 calls.
				mVy += -4.0f;
				x = vec.x + mVx * Time.deltaTime * 60.0f;
				y = vec.y + mVy * Time.deltaTime * 60.0f;
			}
			mIcon.localPosition = new Vector3(x, y, 98);
		}

		public bool IsEnd()
		{
			return mIsEnd;
		}
	}

	class AnimationController : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]  GameObject mCut01 = null;
		[UnityEngine.SerializeField]  Animation mCut01Ref = null;
		[UnityEngine.SerializeField]  GameObject mCut02 = null;
		[UnityEngine.SerializeField]  Animation mCut02Ref = null;
		[UnityEngine.SerializeField]  GameObject mCut03 = null; // punch
		[UnityEngine.SerializeField]  GameObject mCut04 = null;
		[UnityEngine.SerializeField]  Animation mCut04Ref = null; // ok
		[UnityEngine.SerializeField]  GameObject mResult = null;
		GameObject[] mCuts = null;
		Animation[] mRefs = null;
		int mIndex = 0;
		bool mIsEnd = false;
		int mCount = 0;

		CardPack mCardPack = null;

		[UnityEngine.SerializeField]  Transform mMainImage = null;

		FusionController mFusionController = null;

		//名前周り
		[UnityEngine.SerializeField]  Texture2D[] mNamePlateTexture = null;
		[UnityEngine.SerializeField]  MeshRenderer mNamePlate = null;
		[UnityEngine.SerializeField]  UILabel[] mNameLabels = null;

		/// <summary>
		/// Each array holds the parts of one material's icon. Part 0 receives the texture and part
		/// 2 is moved by Punch. Only ten sets exist, so an eleventh material would index past
		/// mIcons.
		/// </summary>
		[UnityEngine.SerializeField]  UnityEngine.Transform[] mIcon1 = null;
		[UnityEngine.SerializeField]  UnityEngine.Transform[] mIcon2 = null;
		[UnityEngine.SerializeField]  UnityEngine.Transform[] mIcon3 = null;
		[UnityEngine.SerializeField]  UnityEngine.Transform[] mIcon4 = null;
		[UnityEngine.SerializeField]  UnityEngine.Transform[] mIcon5 = null;
		[UnityEngine.SerializeField]  UnityEngine.Transform[] mIcon6 = null;
		[UnityEngine.SerializeField]  UnityEngine.Transform[] mIcon7 = null;
		[UnityEngine.SerializeField]  UnityEngine.Transform[] mIcon8 = null;
		[UnityEngine.SerializeField]  UnityEngine.Transform[] mIcon9 = null;
		[UnityEngine.SerializeField]  UnityEngine.Transform[] mIcon10 = null;

		UnityEngine.Transform[][] mIcons = null;
		CardPack[] mMaterialPack = null;


		[UnityEngine.SerializeField]  Transform[] mMainImageHolder;

		// パンチ周り
		[UnityEngine.SerializeField]  GameObject mPunchPrefab;
		int mMaterialNum = 0;
		[UnityEngine.SerializeField]  Transform mPunchRoot;

		Punch[] mPunches;


		[UnityEngine.SerializeField]  GameObject mSuccessLogo;
		[UnityEngine.SerializeField]  GameObject mBigSuccessLogo;

		[UnityEngine.SerializeField]  GameObject mSuccessSound;
		[UnityEngine.SerializeField]  GameObject mBigSuccessSound;

		[UnityEngine.SerializeField]  Transform[] mPuruPuru;
		[UnityEngine.SerializeField]  bool mGoPuruPuru = false;

		[UnityEngine.SerializeField]  GameObject[] mWords;
		[UnityEngine.SerializeField]  Texture2D mWord01;
		[UnityEngine.SerializeField]  Texture2D mWord02;

		global::Util.Mode<AnimationController, STATE> mMode;
		private enum STATE
		{
			LOAD,
			SHOW,
			PUNCH,
			SUCESS,
		}

		/// <summary>
		/// Chooses the normal or the big success logo and its sound. mCut04Ref is replaced by that
		/// logo's Animation, so SUCESS waits for the logo that is shown.
		/// </summary>
		private void Start()
		{
			mMode = new global::Util.Mode<AnimationController, STATE>(this);
			mMode.Set(STATE.LOAD);

			FusionController fusionController = GetFusionController();

			if(fusionController.IsBigSuccess())
			{
				mSuccessLogo.SetActive(false);
				mBigSuccessLogo.SetActive(true);
				
				mBigSuccessSound.SetActive(true);

				mCut04Ref = mBigSuccessLogo.GetComponent<Animation>();
			}else{
				mSuccessLogo.SetActive(true);
				
				mSuccessSound.SetActive(true);

				mBigSuccessLogo.SetActive(false);

				mCut04Ref = mSuccessLogo.GetComponent<Animation>();
			}
		}

		/// <summary>
		/// Detaches the loaded card texture from the shared material, which outlives this object.
		/// </summary>
		private void OnDestroy()
		{
	        if (mMainImage != null)
	        {
	            MeshRenderer meshrender = mMainImage.GetComponent<MeshRenderer>();
	
	            if (meshrender != null)
	            {
	                meshrender.sharedMaterial.mainTexture = null;
	            }
	        }
		}

		private void Update()
		{
			// Only PUNCH_Proc sets this flag again. LateUpdate runs after Update, so the scale
			// reset happens only on frames without punching.
			mGoPuruPuru = false;
			mMode.Proc();
		}

		private void LateUpdate()
		{
			if(!mGoPuruPuru)
			{
				int num = mPuruPuru.Length;
				for(int n = 0;n < num;n ++)
				{
					mPuruPuru[n].localScale = new Vector3(1.0f, 1.0f, 1.0f);
				}
			}
		}

		private FusionController GetFusionController()
		{
			if (mFusionController == null)
	        {
				// Found by hierarchy path on first use, then cached.
				mFusionController = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.
																				   transform.FindChild("CardHolder/Tab01").gameObject.
																				   GetComponent<FusionController>();
			}

			return mFusionController;
		}

		private void GoToResult()
		{
			mResult.SetActive(true);
			this.gameObject.SetActive(false);
		}

		private void LOAD_Init()
		{
			//カードを読み込む
			mCardPack = new CardPack();
			CardData data = GetFusionController().GetBaseCardData();
			mCardPack.SetCardData(data, true);

			if(data.mSex == 0)
			{
				for(int n = 0;n < mWords.Length;n ++)
				{
					mWords[n].GetComponent<ParticleSystemRenderer>().material.mainTexture = mWord01;
				}
			}else{
				for(int n = 0;n < mWords.Length;n ++)
				{
					mWords[n].GetComponent<ParticleSystemRenderer>().material.mainTexture = mWord02;
				}
			}

			// Other attributes keep plate 0.
			int index = 0;
			if(data.mAttr == _Card.CardParam.ATTR.ATTR_TIGER) index = 0;
			if(data.mAttr == _Card.CardParam.ATTR.ATTR_FALCON) index = 1;
			if(data.mAttr == _Card.CardParam.ATTR.ATTR_SCORPION) index = 2;

			mNamePlate.sharedMaterial.mainTexture = mNamePlateTexture[index];

			foreach(UILabel label in mNameLabels)
			{
				label.text = data.mName;
			}

			mIcons = new Transform[][]{
				mIcon1, mIcon2, mIcon3, mIcon4, mIcon5, mIcon6, mIcon7, mIcon8, mIcon9, mIcon10
            };

			// The materials are read and then cleared on the fusion controller.
			CardData[] materials = GetFusionController().GetMaterials();
			GetFusionController().SetMaterials(null);
			
			// All ten icon sets are hidden first, then one set per material is shown again, in
			// order.
			foreach(Transform[] iconParts in mIcons)
			{
				foreach(Transform icon in iconParts)
				{
					icon.gameObject.SetActive(false);
				}
			}

			int count = 0;
			
			mMaterialNum = materials.Length;
			mMaterialPack = new CardPack[materials.Length];
			foreach(CardData cd in materials)
			{
				foreach(Transform icon in mIcons[count])
				{
					icon.gameObject.SetActive(true);
				}

				mMaterialPack[count] = new CardPack();
				mMaterialPack[count].SetCardData(cd, false);
				count ++;
			}
		}

		/// <summary>
		/// Polls every pending pack each frame and drops each one to null once its texture arrives.
		/// The state moves to SHOW on the first frame where nothing is pending, at once if there
		/// are no materials.
		/// </summary>
		private void LOAD_Proc()
		{
			bool isEnd = true;
	
	        if (mCardPack != null)
	        {
				isEnd = false;

				mCardPack.Update();
				if(mCardPack.GetTexture() != null)
				{
					MeshRenderer meshrender = mMainImage.GetComponent<MeshRenderer>();
	                Texture2D texture = mCardPack.GetTexture();
					meshrender.sharedMaterial.mainTexture = texture;

					foreach(Transform trans in mMainImageHolder)
					{
						// Integer division: a width of 1024 gives 2, 700 gives 1, and below 512
						// gives 0.
						trans.localScale = new Vector3((float)(texture.width / 512), 1.0f, 1.0f);
					}
					mCardPack = null;
				}
	        }

			if(mMaterialPack != null)
			{
				int count = 0;
				foreach(CardPack pack in mMaterialPack)
				{
					if(pack != null)
					{
						isEnd = false;
						pack.Update();

						if(pack.GetTexture() != null)
						{
							MeshRenderer meshrender = mIcons[count][0].gameObject.GetComponent<MeshRenderer>();
							Texture2D texture = pack.GetTexture();
							meshrender.sharedMaterial.mainTexture = texture;
							
							mMaterialPack[count] = null;
						}
					}
					// count advances for null entries too, so each pack stays matched to its icon
					// set.
					count ++;
				}
			}
			
			if(isEnd)
			{
				mMode.Set(STATE.SHOW);
			}
		}

		private void LOAD_Term()
		{
		}

		private void SHOW_Init()
		{
			mCuts = new GameObject[]{
				mCut01, mCut02
			};

			mRefs =  new Animation[]{
				mCut01Ref, mCut02Ref
			};

			mIndex = 0;
			mCuts[0].SetActive(true);
		}

		/// <summary>
		/// A cut advances when its Animation stops playing, or, when it has none, after more than
		/// 180 calls. mCount is reset on each advance. After the last cut, the punch cut is shown.
		/// </summary>
		private void SHOW_Proc()
		{
			mCount ++;
			if(mRefs[mIndex] != null && mRefs[mIndex].isPlaying == false ||
				mRefs[mIndex] == null && mCount > 3 * 60)
			{
				if(mIndex < mCuts.Length - 1)
				{
					mCuts[mIndex].SetActive(false);
					mIndex ++;
					mCuts[mIndex].SetActive(true);
					
					mCount = 0;
				}else{
					mCuts[mIndex].SetActive(false);

					//次
					mCut03.SetActive(true);
					mMode.Set(STATE.PUNCH);
				}
			}
		}

		private void SHOW_Term()
		{
		}

		private void PUNCH_Init()
		{
			// Creates one Punch per material. Each Punch drives part 2 of the matching icon set.
			mPunches = new Punch[mMaterialNum];
			for(int n = 0;n < mMaterialNum;n ++)
			{
				mPunches[n] = new Punch(mPunchPrefab, mPunchRoot);
				mPunches[n].SetIcon(mIcons[n][2].transform);
			}
		}

		private void PUNCH_Proc()
		{
			bool isEnd = true;
			for(int n = 0;n < mMaterialNum;n ++)
			{
				mPunches[n].Update();
				if(!mPunches[n].IsEnd())
				{
					isEnd = false;
				}
				
				// With zero materials this loop is skipped, isEnd stays true and the state goes
				// straight to SUCESS.
				mGoPuruPuru = true;
			}

			if(isEnd)
			{
				mMode.Set(STATE.SUCESS);
			}
		}

		private void PUNCH_Term()
		{
			mCut03.SetActive(false);
		}

		private void SUCESS_Init()
		{
			mCut04.SetActive(true);
		}

		private void SUCESS_Proc()
		{
			// Waits for the logo animation chosen in Start.
			if(mCut04Ref.isPlaying == false)
			{
				GoToResult();
			}
		}


		private void SUCESS_Term()
		{
		}

		/// <summary>
		/// Can be called in any state. It only swaps to the result object and does not finish the
		/// state machine.
		/// </summary>
		public void Skip()
		{
			GoToResult();
			Debug.Log("SkpAnim!!");
		}

	}
}
