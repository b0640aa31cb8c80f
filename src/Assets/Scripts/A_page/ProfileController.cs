/*
 * Shows one card's profile page: its status, skills, flavor text, rarity stars, portrait and a
 * tilt-driven background. CreatePrefs builds the single page from a prefab, then a caller fills it
 * with SetCardData, SetCardMst, or SetCardDataForMaster followed by SetCardDataForMasterStatus.
 * The setters write labels at once but only start texture loads; Update polls the card pack and
 * TexLoaders each frame and applies each texture once it exists. Lock changes and text lookups go
 * to the server through Util.Request, and the UI changes in the reply handlers. EndProfile runs
 * the closing callback, destroys the page and clears the shared static state.
 */
using UnityEngine;
using System.Collections;

using System;

/// <summary>
/// Works as a singleton: the static _instance and mIsOpen track the one open page and are reset
/// together in EndProfile.
/// </summary>
public class ProfileController : MonoBehaviour
{
	public delegate void VoidDelegate();

	public GameObject mFlavorTop;
	public GameObject mStatusTop;
	/// <summary>
	/// Pending portrait loader; Update sets it back to null once its texture has been applied, so
	/// non-null means the portrait is still loading.
	/// </summary>
	Fusion.CardPack mCardPack;
	private static ProfileController _instance;
	GameObject mNamePlate;
	/// <summary>
	/// Ten star objects, Star0 to Star9, found in Awake and started hidden; SetRarity turns on a
	/// prefix of them.
	/// </summary>
	GameObject[] mRarityStars;
	[SerializeField]
	GameObject mRarity;
	Transform mMainImage;
	UILabel mButtonLabel0;

	[SerializeField]
	private UILabel mSkillName0;
	[SerializeField]
	private UILabel mSkillName1;
	
	[SerializeField]
	private GameObject mSkillRoot0;
	[SerializeField]
	private GameObject mSkillRoot1;

	[SerializeField]
	private UILabel mSkillText0;
	[SerializeField]
	private UILabel mSkillText1;

	[SerializeField]
	private UILabel mSkillLv0;
	[SerializeField]
	private UILabel mSkillLv1;

	[SerializeField]
	private UILabel mSkillNext0;
	[SerializeField]
	private UILabel mSkillNext1;

	[SerializeField]
	private Fusion.GaugeController mSkillGauge0;
	[SerializeField]
	private Fusion.GaugeController mSkillGauge1;

	[SerializeField]
	private UILabel mRole;
	[SerializeField]
	private UILabel mTitle;
	[SerializeField]
	private UILabel mText;

	[SerializeField]
	private UISprite mLockImage;
	[SerializeField]
	private UILabel mType;

	[SerializeField]
	private MeshRenderer mRenderer;
	[SerializeField]
	private Texture2D mBlack;
	[SerializeField]
	private UISprite mRarityPlate;

	[SerializeField]
	private GameObject mFaceButton;

	[SerializeField]
	private GameObject mCharaButton;

	[SerializeField]
	private GameObject mChart;

	[SerializeField]
	private UILabel mIllustrator;
	[SerializeField]
	private Transform mIllustratorBoard;

	/// <summary>
	/// Mirrors the lock state the server last confirmed; SetLock does not change it, only
	/// RecvLockResult and the card setters do.
	/// </summary>
	bool mIsLocked;
	_Card.CardData mCardData;
	/// <summary>
	/// Called by ChangeFace; if it is null, pressing the face button only logs.
	/// </summary>
	VoidDelegate mCallbackChangeFace;
	/// <summary>
	/// Run by EndProfile before the page is destroyed, so it can still reach the page's objects.
	/// </summary>
	VoidDelegate mClosingFunc;

	/// <summary>
	/// Background texture loaders; each stays non-null until Update has put its texture on the
	/// material.
	/// </summary>
	TexLoader mBGLoader;
	TexLoader mAttrColorLoader;
	TexLoader mAttrMaskLoader;
	TexLoader mRefrectionLoader;

	/// <summary>
	/// Last background tier loaded by SetBG; -1 means none yet, so the first call always loads.
	/// </summary>
	int bkRarity = -1;

	/// <summary>
	/// M_MAX and M_INVALID are never shown as a panel; M_INVALID only marks that no mode has been
	/// chosen, and Start replaces it.
	/// </summary>
	enum Mode
	{
		M_STATUS,
		M_FLAVOR,
		M_MAX,
		M_INVALID,
	}
	Mode mMode = Mode.M_INVALID;
	/// <summary>
	/// When true, Update feeds the device acceleration into the background shader every frame.
	/// </summary>
	private bool mGyroEnable = false;

	public QuestResultMasks mQuestResultMasks;
	public QuestResultMasks mHelperSelectMasks;

	private Util.Request mLockRequest = null;
	private Util.Request mTextRequest = null;
	private float mCount;
	
	/// <summary>
	/// Static so IsOpen can be read with no instance; set in CreatePrefs and cleared in EndProfile.
	/// </summary>
	private static bool mIsOpen = false;
	public static bool IsOpen
	{
		get{ return mIsOpen; }
	}
	/// <summary>
	/// Ends any page that is already open before loading the "ProfilePrefs" prefab from Resources,
	/// so only one page exists. The new instance is stored as _instance and returned for the caller
	/// to fill.
	/// </summary>
	public static GameObject CreatePrefs()
	{
		if( _instance != null )
		{
			_instance.EndProfile();
		}
		
		GameObject profile = Resources.Load("ProfilePrefs") as GameObject;

		GameObject instance = GameObject.Instantiate(profile) as GameObject;
		_instance = instance.GetComponent<ProfileController>();
		mIsOpen = true;
		return instance;
	}
	public static ProfileController GetInstance()
	{
		return _instance;
	}
	/// <summary>
	/// Looks up child objects by hierarchy path, so renaming or moving them in the prefab breaks
	/// these lookups. The portrait stays hidden until Update gets its texture.
	/// </summary>
	void Awake()
	{
		mNamePlate = this.transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/BaseBoard/NamePlate").gameObject;
		
		mRarityStars = new GameObject[10];
		for (int i = 0; i < 10; i++) {
			mRarityStars[i] = this.transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/BaseBoard/RarityPlate/Star" + i).gameObject;
			mRarityStars[i].SetActive (false);
		}
		mRarity = this.transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/BaseBoard/Rarity").gameObject;
		mMainImage = this.transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/MainImage");
		mMainImage.gameObject.SetActive( false );
		
		SetFaceButtonEnable (false);
		
		mButtonLabel0 = this.transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/ChangeButton/Label").gameObject.GetComponent<UILabel> ();

		//描画用のBoardを用意する
		Mesh mesh = new Mesh(); 
		// Corners of a 2x2 quad centered on the origin in local space.
		float w0 = -1.0f;		//左
		float w1 = 1.0f;		//右
		float h0 = -1.0f;		//下
		float h1 = 1.0f;		//上

		//メッシュの座標を設定
		mesh.vertices = new Vector3[]
		{
			new Vector3(w0, h0, 0),
			new Vector3(w1, h0, 0),
			new Vector3(w1, h1, 0),
			new Vector3(w0, h1, 0)
		};

		//テクスチャ上のが座標を設定
		mesh.uv = new Vector2[]
		{
			new Vector2(0,1),
			new Vector2(1,1),
			new Vector2(1,0),
			new Vector2(0,0)
		};
		
		//インデックスを設定
		mesh.triangles = new int[]{0,1,2, 0,2,3};
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		MeshFilter mf = mChart.gameObject.GetComponent<MeshFilter>();
		// The quad is assigned as sharedMesh of mChart's MeshFilter, so mChart must be set in the
		// inspector.
		mf.sharedMesh = mesh;
		mf.sharedMesh.name = "mesh";
	}
	/// <summary>
	/// Defaults to the status panel unless a setter such as SetCardDataForMaster has already picked
	/// a mode before the first frame.
	/// </summary>
	void Start()
	{
		if (mMode == Mode.M_INVALID) {
			mMode = Mode.M_STATUS;
		}

		// 画面にあわせてスケール変更.
		if (GameContext.Exists())
		{
			Camera cmr = GetComponentInChildren<Camera>();
			GameContext.instance.FitScreen(GetComponent<UIRoot>(),
			                               cmr, cmr.transform.GetChild(0));
		}
	}
	/// <summary>
	/// Greys out a button: the off sprite and a half-grey label. ActivateButton reverses this with
	/// the normal sprite and a white label.
	/// </summary>
	void InactivateButton (GameObject button)
	{
		if (button == null) {
			return;
		}
		Fusion.Util.InactivateButton (button);
		button.GetComponentInChildren<UISprite> ().spriteName = "common_button_s_off_01";
		button.GetComponentInChildren<UILabel> ().color = new Color (0.5f, 0.5f, 0.5f);
	}
	void ActivateButton (GameObject button)
	{
		if (button == null) {
			return;
		}
		Fusion.Util.ActivateButton (button);
		button.GetComponentInChildren<UISprite> ().spriteName = "common_button_s_01";
		button.GetComponentInChildren<UILabel> ().color = new Color (1.0f, 1.0f, 1.0f);
	}
	/// <summary>
	/// Polls each pending loader. When a texture appears it is applied and the loader is set to
	/// null, so each texture is applied once and polling stops.
	/// </summary>
	void Update()
	{
		// sharedMaterials changes the material asset itself, so every renderer that uses this
		// material sees the same textures and vector.
		Material mat = mRenderer.sharedMaterials [0];
		mCount += Time.deltaTime * 1000.0f / 16.667f;

		if (mCardPack != null) {
			mCardPack.Update();
			if (mCardPack.GetTexture() != null)
			{
				Debug.Log("SetTextrue");
				UITexture ut = mMainImage.GetComponent<UITexture>();
				Texture2D tex = mCardPack.GetTexture();
				// Width comes from half the texture width, using integer division, times 1.2. For
				// a 1024-wide texture: 512 * 1.2 = 614 wide, and the height is fixed at 614.
				float w = tex.width/2;
				ut.mainTexture = tex;

				ut.height = 614;
				ut.width = (int)(w * 1.2f);
				// Cleared before the fade-in, so the texture is set and the TweenAlpha enabled
				// only once per card.
				mCardPack = null;
				mMainImage.GetComponent<TweenAlpha> ().enabled = true;
				mMainImage.gameObject.SetActive( true );
			}
		}
		if (mBGLoader != null) {
			mBGLoader.Update();
			if (mBGLoader.GetTexture() != null)
			{
				mat.SetTexture("_MainTex", mBGLoader.GetTexture());
				mBGLoader = null;
			}
		}
		if (mAttrMaskLoader != null) {
			mAttrMaskLoader.Update();
			if (mAttrMaskLoader.GetTexture() != null)
			{
				mat.SetTexture("_MaskTex", mAttrMaskLoader.GetTexture());
				mAttrMaskLoader = null;
			}
		}

		if (mRefrectionLoader != null) {
			mRefrectionLoader.Update ();
			if (mRefrectionLoader.GetTexture () != null) {
				mat.SetTexture ("_ReflectionMap", mRefrectionLoader.GetTexture ());
				mRefrectionLoader = null;
			}
		}

		if (mGyroEnable) {
			// Tilt example: an acceleration of (0.5, -0.2) gives a _SurfaceVector of (0.175,
			// -0.07, 0, 0), which shifts the surface effect as the device tilts.
			Vector4 offset = new Vector4 (Input.acceleration.x, Input.acceleration.y, 0.0f, 0.0f);
			offset *= 0.35f;
			mat.SetVector ("_SurfaceVector", offset);
		}
	}
	// 終了処理.
	public void EndProfile()
	{
		// ユーザ指定の終了時処理を呼出
		if(mClosingFunc != null)
			mClosingFunc();
		
		// ページを削除
		if( this != null )
		{
			UnityEngine.Object.Destroy( this.gameObject );
		}
		mIsOpen = false;
		_instance = null;
	}

	// バックキーでの終了処理
	public static void BackKeyEndProfile()
	{
		if( _instance != null )
		{
			_instance.EndProfile();
		}
		_instance = null;
	}

	/// <summary>
	/// Any mode other than status, including M_INVALID, switches to status. The button label is set
	/// to the name of the panel the next press will show.
	/// </summary>
	public void ToggleMode()
	{
		if (mMode == Mode.M_STATUS) {
			mMode = Mode.M_FLAVOR;
			mFlavorTop.SetActive(true);
			mStatusTop.SetActive(false);
			mButtonLabel0.text = "スキル";
		}else{
			mMode = Mode.M_STATUS;
			mFlavorTop.SetActive(false);
			mStatusTop.SetActive(true);
			mButtonLabel0.text = "人物紹介";
		}
		Debug.Log ("ToggleMode");
	}
	public void ChangeFace()
	{
		if (mCallbackChangeFace != null) {
			mCallbackChangeFace ();
		} else {
			Debug.Log("No Action");
		}
		
	}
	/// <summary>
	/// Asks for the opposite of the confirmed state. The icon only changes once the server replies.
	/// </summary>
	public void ToggleLock()
	{
		Debug.Log ("ToggleLock");
		SetLock (!mIsLocked);
		
	}
	/// <summary>
	/// Finds the card in GameContext's card list by unique ID, updates its local mProtected flag (1
	/// or 0) and sends the request. If no card matches, nothing is sent.
	/// </summary>
	public void SetLock(bool val)
	{
		_Card.CardData[] cards = GameContext.instance.mCardData;
		foreach (_Card.CardData cd in cards) {
		
			if (cd.mUniqueID == mCardData.mUniqueID) {
				cd.mProtected = val ? 1:0;
				LockRequest(val);
				break;
			}
		}		
	}
	
	/// <summary>
	/// Reads mIsLocked, so call it after that field changes; it picks the on or off icon.
	/// </summary>
	public void SetLockView()
	{
		if (mIsLocked) {
			mLockImage.spriteName = "profile_button_lock_on";
		} else {
			mLockImage.spriteName = "profile_button_lock_off";
		}
	}
	/// <summary>
	/// Full view of an owned card. Labels are filled at once; the portrait and background only
	/// start loading here and appear through Update. Skill slots are hidden first, and SetSkillData
	/// shows each slot again.
	/// </summary>
	public void SetCardData(_Card.CardData cardData)
	{
		mCardData = cardData;

		mCardPack = null;

		mCardPack = new Fusion.CardPack ();
		mCardPack.SetCardData (cardData, true);

		SetNo   (cardData.mAlbumNo);
		SetName (cardData.mName);
		SetAttack(cardData.mOffence);
		SetDefense(cardData.mDefence);
		SetHP (cardData.mHitPoint);
		SetCost (cardData.mCost);
		SetAttribute(cardData.mAttr);
		SetRarity (cardData.mRarity);
		SetIllustrator (cardData.mIllustrator);
		SetBG (cardData.mAttr, cardData.mRarity);
		SetLevel (cardData.mLevel, cardData.mMaxLevel, cardData.mLevel == cardData.mMaxLevel);
		SetExp (cardData.mLevel, cardData.mExp, cardData.mToNextExp, cardData.mPrevLevelExp);
		SetKizunaPoint(cardData.mKizunaPoint, cardData.mMaxKizunaPoint);
		mSkillRoot0.SetActive (false);
		mSkillRoot1.SetActive (false);
		_Card.SkillData skillData = cardData.mSkillData;
		int skillDataCount = skillData.mSkill.Length;
		// Always fills exactly two skill slots. Slots past the card's skill count get
		// SetSkillData(null), which shows dash placeholders.
		for (int skillIndex = 0; skillIndex < 2; skillIndex++) {
			if (skillIndex >= skillDataCount) {
				SetSkillData (skillIndex, null);
			} else {
				SetSkillData (skillIndex, skillData.mSkill [skillIndex]);
			}
		}

		SetRole (cardData.mRole);
		SetFlavorTitle (cardData.mProfileTitle);
		SetFlavorText (cardData.mProfileTxt);


		mIsLocked = (cardData.mProtected != 0);
		SetLockView ();

		SetType (cardData.mType);

		// The face button is hidden and the character button moved to x = 0, so it takes the freed
		// space.
		mFaceButton.SetActive (false);

		Vector3 localPosition = mCharaButton.transform.localPosition;
		localPosition.x = 0;
		mCharaButton.transform.localPosition = localPosition;

		// For this exact role string, the button stays greyed while TextRequest fetches the real
		// role, title and text. RecvTextResult turns it back on.
		if (mRole.text == "住所不定無職") {
			InactivateButton (mCharaButton);
			TextRequest ();
		} else {
			ActivateButton (mCharaButton);
		}
	}

	
	void SetNo (int no)
	{
		string str = "NO: " + no.ToString();
		Transform trans = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot/Num");
		trans.GetComponent<UILabel> ().text = str;
	}
	void SetName(string name)
	{
		Transform trans = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/NameScale/Name");
		trans.GetComponent<UILabel> ().text = name;
	}
	void SetAttack(int attack)
	{
		string str = attack.ToString ();
		Transform trans = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot/Attack");
		trans.GetComponent<UILabel> ().text = str;  
	}
	void SetDefense(int defense)
	{
		string str = defense.ToString ();
		Transform trans = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot/Defense");
		trans.GetComponent<UILabel> ().text = str;
	}
	void SetHP(int hp)
	{
		string str = hp.ToString ();
		Transform trans = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot/HP");
		trans.GetComponent<UILabel> ().text = str;
	}
	void SetCost(int cost)
	{
		string str = cost.ToString ();
		Transform trans = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot/Cost");
		trans.GetComponent<UILabel> ().text = str;
	}
	
	/// <summary>
	/// toNext is a cumulative threshold, so both the numerator and the denominator are measured
	/// from prevLevelExp. Example: exp 150, prev 100, toNext 200 gives "50/100" and 50 percent. A
	/// toNext of 0 or less is treated as max level.
	/// </summary>
	void SetExp(int lv, int exp, int toNext, int prevLevelExp)
	{
		Transform next = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot/Exp/Next");
		Fusion.GaugeController gauge = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot/Exp/Exp").gameObject.GetComponent<Fusion.GaugeController>();

		if (toNext > 0) {
			int diff = exp - prevLevelExp;
			next.GetComponent<UILabel> ().text = diff.ToString () + "/" + (toNext - prevLevelExp).ToString ();
			// The inner toNext > 0 check is always true inside this branch. A toNext equal to
			// prevLevelExp would still divide by zero.
			int percent = toNext > 0 ? (diff * 100 / (toNext - prevLevelExp)) : 100;	// - 0 にするとき割り算をスキップする
			gauge.SetValue (percent);
		} else {
			// level max
			next.GetComponent<UILabel> ().text = "--";
			gauge.SetFull ();
		}

	}
	void SetKizunaPoint(int current, int max)
	{
		Transform kizuna = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot/Friendship");
		kizuna.GetComponent<UILabel> ().text = current.ToString () + "/" + max.ToString ();
	}
	/// <summary>
	/// Example: level 40 of max 40 with isMax set gives "Lv.40/40(MAX)".
	/// </summary>
	void SetLevel(int level, int maxLevel, bool isMax)
	{
		string str = level.ToString () + "/" + maxLevel.ToString ();
		Transform trans = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot/Exp/Lv");
		trans.GetComponent<UILabel> ().text = "Lv." + str;
		if (isMax) {
			trans.GetComponent<UILabel> ().text += "(MAX)";
		}
	}

	/// <summary>
	/// Only the three listed attributes change the name plate; any other value leaves the previous
	/// sprite.
	/// </summary>
	void SetAttribute(_Card.CardParam.ATTR attr)
	{
		Debug.Log ("SetAttr:" + (int)attr);
		switch (attr) {
		case _Card.CardParam.ATTR.ATTR_TIGER:
			mNamePlate.GetComponent<UISprite>().spriteName = "profile_frame_name_01";
			break;
		case _Card.CardParam.ATTR.ATTR_FALCON:
			mNamePlate.GetComponent<UISprite>().spriteName = "profile_frame_name_02";
			break;
		case _Card.CardParam.ATTR.ATTR_SCORPION:
			mNamePlate.GetComponent<UISprite>().spriteName = "profile_frame_name_03";
			break;
		}
	}

	void SetType(_Card.CardParam.TYPE type)
	{
		mType.text = _Card.CardParam.getTypeChara (type);
	}

	/// <summary>
	/// The credit is split on the literal two characters "$n", and each piece goes on its own line
	/// under the "illustrator" heading. Exactly two pieces give a full-height board; any other
	/// count shrinks the board to 0.66 height.
	/// </summary>
	void SetIllustrator(string illustrator)
	{
		if (illustrator == string.Empty) {
			mIllustrator.gameObject.SetActive(false);
		} else {
			mIllustrator.gameObject.SetActive(true);
			string[] arr = System.Text.RegularExpressions.Regex.Split (illustrator, "\\$n");
			mIllustrator.text = "illustrator";
			foreach (string sentence in arr) {
				mIllustrator.text += "\n" + sentence;
			}
		
			if (arr.Length == 2) {
				mIllustratorBoard.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			} else {
				mIllustratorBoard.localScale = new Vector3 (1.0f, 0.66f, 1.0f);
			}
		}
	}

	/// <summary>
	/// Maps the raw enum value to a star index by dividing by ten and subtracting one, then clamps
	/// it to 0 through 10. Example: a raw value of 30 gives index 2, and a raw value below 10 gives
	/// 0.
	/// </summary>
	int CalcSimpleRarity(_Card.CardParam.RARITY origRarity)
	{
		int index = (int)origRarity / 10 - 1;
		if (index < 0) {
			index = 0;
		}
		if (index > 10) {
			index = 10;
		}
		return index;
	}

	/// <summary>
	/// Activates stars 0 through the index. The top star switches to a starlight sprite only when
	/// its index is odd: 1 uses starlight_01, 3 uses _02, 5 and up use _03. It never hides stars,
	/// so ResetRarity is needed before showing a lower rarity.
	/// </summary>
	void SetRarity(_Card.CardParam.RARITY origRarity)
	{
		int rarity = CalcSimpleRarity (origRarity);

		for (int i = 0; i <= rarity; i++) {
			mRarityStars [i].SetActive(true);
			if (i == rarity) {
				if (i % 2 == 1) {
					UISprite uis = mRarityStars [i].GetComponent<UISprite> ();
					if (i > 3) {
						uis.spriteName = "profile_starlight_03";
					} else if (i > 1) {
						uis.spriteName = "profile_starlight_02";
					} else {
						uis.spriteName = "profile_starlight_01";
					}
				}
			}
		}

		UISprite sprite = mRarity.GetComponent<UISprite> ();
		// The tier is the star index halved: 0 to 1 gives the n logo, 2 to 3 r, 4 to 5 sr, 6 to 7
		// ur. Indexes 8 to 10 give tiers 4 to 5, which match no branch, so the logo and plate keep
		// their previous sprites.
		rarity /= 2;
		if (rarity == 0) {
			sprite.spriteName = "chara_rank_n_logo";
			sprite.width = 128;
			mRarityPlate.spriteName = "profile_frame_rarity_01";
		}
		if (rarity == 1) {
			sprite.spriteName = "chara_rank_r_logo";
			sprite.width = 128;
			mRarityPlate.spriteName = "profile_frame_rarity_02";
		}
		if (rarity == 2) {
			sprite.spriteName = "chara_rank_sr_logo";
			sprite.width = 256;
			mRarityPlate.spriteName = "profile_frame_rarity_03";
		}
		if (rarity == 3) {
			sprite.spriteName = "chara_rank_ur_logo";
			sprite.width = 256;
			mRarityPlate.spriteName = "profile_frame_rarity_03";

		}
	}
	/// <summary>
	/// Hides every star and restores the base sprite for its index (0 to 1 star_01, 2 to 3 star_02,
	/// 4 and up star_03). This undoes any starlight swap made by SetRarity.
	/// </summary>
	public void ResetRarity()
	{
		for (int i = 0; i < 10; i++) {
			string starName;
			if (i > 3) {
				starName = "profile_star_03";
			} else if (i > 1) {
				starName = "profile_star_02";
			} else {
				starName = "profile_star_01";
			}
			mRarityStars [i].SetActive (false);
			mRarityStars [i].GetComponent<UISprite> ().spriteName = starName;
		}
	}
	public void SetRole(string role)
	{
		mRole.text = role;
	}
	public void SetFlavorTitle(string title)
	{
		mTitle.text = title;
	}
	public void SetFlavorText(string txt)
	{
		mText.text = txt;
	}
	/// <summary>
	/// Uses the same tier as SetRarity. If the tier equals bkRarity the loads are skipped, so
	/// moving between cards of the same tier keeps the textures.
	/// </summary>
	void SetBG(_Card.CardParam.ATTR attr, _Card.CardParam.RARITY origRarity)
	{
		int rarity = CalcSimpleRarity (origRarity);
		rarity /= 2;
		if (bkRarity == rarity) {
			return ;
		}
		bkRarity = rarity;

		Material mat = mRenderer.sharedMaterials [0];
		// Blanks the main and reflection textures while the new ones load, so the previous card's
		// background does not show. The mask is left in place until its loader finishes.
		mat.SetTexture ("_ReflectionMap", mBlack);
		mat.SetTexture ("_MainTex", mBlack);

		mBGLoader = new TexLoader ();
		mRefrectionLoader = new TexLoader ();
		mAttrMaskLoader = new TexLoader ();

		if (rarity >= 2) {
			mGyroEnable = true;
			mRefrectionLoader.Start ("ProfileAttr/", "gyro_refrection_sr_ur");
			mBGLoader.Start ("ProfileAttr/", "gyro_background_sr_ur");
		} else if (rarity >= 1) { 
			mGyroEnable = true;
			mRefrectionLoader.Start ("ProfileAttr/", "gyro_refrection_r");
			mBGLoader.Start ("ProfileAttr/", "gyro_background_r");
		} else {
			//通常レアの時は反射がなくても背景だけで盛り上げるためGyroをON
			if (rarity >= 0) {
				mGyroEnable = true;
			} else {
				mGyroEnable = false;
			}
			mRefrectionLoader.Start ("ProfileAttr/", "gyro_refrection_n");
			mBGLoader.Start ("ProfileAttr/", "gyro_background_n");
		}
		mAttrMaskLoader.Start ("ProfileAttr/", "gyro_mask");
	}

	/// <summary>
	/// For a real skill, the exp text and percent are measured from mPrevLevelExp and truncated.
	/// Example: exp 30, prev 10, next 50 gives "20/40" and 50. A null skill gives dash placeholders
	/// and 0 percent.
	/// </summary>
	void SetSkillData(int index, _Card.Skill skill)
	{
		string name, text, lv, expStr;
		int percent;
		if (skill != null) {
			name = skill.mSkillName;
			text = skill.mText;
			lv = "Lv." + skill.mLevel.ToString () + "/" + skill.mMaxLv;
			expStr = (skill.mExp - skill.mPrevLevelExp).ToString () + "/" + (skill.mToNextExp - skill.mPrevLevelExp).ToString ();
			percent = (int)((float)(skill.mExp - skill.mPrevLevelExp) / (skill.mToNextExp - skill.mPrevLevelExp) * 100.0f);
		} else {
			name = "なし";
			text = "---";
			lv = "Lv.---";
			expStr = "---/---";
			percent = 0;
		}

		if (index == 0) {
			mSkillRoot0.SetActive(true);
			mSkillName0.text = "スキル1" + ":" + name;
			mSkillText0.text = text;
			mSkillLv0.text = lv;
			// A skill at max level shows "--" and a full gauge instead of its exp numbers.
			if (skill != null && skill.mLevel == skill.mMaxLv) {
				mSkillNext0.text = "--";
				mSkillGauge0.SetFull ();
			} else {
				mSkillNext0.text = expStr;
				mSkillGauge0.SetValue (percent);
			}
		} else {
			mSkillRoot1.SetActive(true);
			mSkillName1.text = "スキル2" + ":" + name;
			mSkillText1.text = text;
			mSkillLv1.text = lv;
			if (skill != null && skill.mLevel == skill.mMaxLv) {
				mSkillNext1.text = "--";
				mSkillGauge1.SetFull ();
			} else {
				mSkillNext1.text = expStr;
				mSkillGauge1.SetValue (percent);
			}
		}
	}

	public void SetChangeFaceCallback(VoidDelegate cb)
	{
		mCallbackChangeFace = cb;
	}

	/// <summary>
	/// Looks up the face button by path rather than using mFaceButton. It changes the sprite and
	/// label color, and enables or disables both the UIButton and the message component so clicks
	/// stop too.
	/// </summary>
	public void SetFaceButtonEnable(bool enable)
	{
		
		GameObject faceObj = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/FaceButton").gameObject;
		faceObj.GetComponentInChildren<UISprite> ().spriteName = enable ? "common_button_s_01" : "common_button_s_off_01";
		faceObj.GetComponentInChildren<UILabel> ().color = enable ? new Color (1.0f, 1.0f, 1.0f) : new Color (0.5f, 0.5f, 0.5f);
		faceObj.GetComponentInChildren<UIButton>().enabled = enable;
		faceObj.GetComponent<UIButtonMessage_bis>().enabled = enable;

	}
	/// <summary>
	/// First half of the two-step master view. It releases the previous pack's loader before
	/// replacing it, hides the lock, exp and status root, and switches to the flavor panel.
	/// SetCardDataForMasterStatus then fills and fades in the status root.
	/// </summary>
	public void SetCardDataForMaster(_Card.CardData cardData)
	{
		if (mCardPack != null) {
			//取得途中に破棄されないために存在をカウントする必要がある
			AssetBundleManager.Release(mCardPack.mLoader);
			mCardPack = null;
		}
		mCardPack = new Fusion.CardPack ();
		mCardPack.SetCardData (cardData, true);
		
		SetNo   (cardData.mAlbumNo);
		SetName (cardData.mName);
		SetAttribute(cardData.mAttr);
		SetRarity (cardData.mRarity);
		SetIllustrator (cardData.mIllustrator);
		SetBG (cardData.mAttr, cardData.mRarity);
		SetKizunaPoint(cardData.mKizunaPoint, cardData.mMaxKizunaPoint);

		mSkillRoot0.SetActive (false);
		mSkillRoot1.SetActive (false);
		
		SetType (cardData.mType);
		
		mLockImage.gameObject.SetActive (false);
				
		GameObject expObj = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot/Exp").gameObject;
		expObj.SetActive (false);
		
		Transform skillExp = mSkillRoot0.transform.FindChild("SkillExp");
		if (skillExp != null) {
			skillExp.gameObject.SetActive (false);
		}
		skillExp = mSkillRoot1.transform.FindChild("SkillExp");
		if (skillExp != null) {
			skillExp.gameObject.SetActive (false);
		}
		
		GameObject beforeGameObject = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot").gameObject;
		beforeGameObject.SetActive (false);
		
		mMode = Mode.M_FLAVOR;
		mFlavorTop.SetActive(true);
		mStatusTop.SetActive(false);
		mButtonLabel0.text = "スキル";
	}

	/// <summary>
	/// Fills the stats, skills and text that SetCardDataForMaster left out. Enabling the TweenAlpha
	/// before activating the status root makes it fade in.
	/// </summary>
	public void SetCardDataForMasterStatus(_Card.CardData cardData)
	{		
		SetAttack(cardData.mOffence);
		SetDefense(cardData.mDefence);
		SetHP (cardData.mHitPoint);
		SetCost (cardData.mCost);

		SetType (cardData.mType);
		SetIllustrator (cardData.mIllustrator);

		SetKizunaPoint(cardData.mKizunaPoint, cardData.mMaxKizunaPoint);

		_Card.SkillData skillData = cardData.mSkillData;
		int skillDataCount = skillData.mSkill.Length;
		for (int skillIndex = 0; skillIndex < 2; skillIndex++) {
			if (skillIndex >= skillDataCount) {
				SetSkillData (skillIndex, null);
			} else {
				SetSkillData (skillIndex, skillData.mSkill [skillIndex]);
			}
		}

		SetRole (cardData.mRole);
		SetFlavorTitle (cardData.mProfileTitle);
		SetFlavorText (cardData.mProfileTxt);

		GameObject afterGameObject = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot").gameObject;
		afterGameObject.GetComponent<TweenAlpha> ().enabled = true;
		afterGameObject.SetActive (true);
	}

	/// <summary>
	/// Master-card view that keeps the status panel visible but hides the lock, exp and friendship
	/// rows and each skill's exp row. The skill slots are hidden and then refilled through
	/// SetSkillData.
	/// </summary>
	public void SetCardMst(_Card.CardData cardData)
	{
		mCardData = cardData;

		if (mCardPack != null) {
			//取得途中に破棄されないために存在をカウントする必要がある
			AssetBundleManager.Release(mCardPack.mLoader);
			mCardPack = null;
		}
		mCardPack = new Fusion.CardPack ();
		mCardPack.SetCardData (cardData, true);

		SetNo   (cardData.mAlbumNo);
		SetName (cardData.mName);
		SetAttack(cardData.mOffence);
		SetDefense(cardData.mDefence);
		SetHP (cardData.mHitPoint);
		SetCost (cardData.mCost);
		SetAttribute(cardData.mAttr);
		SetRarity (cardData.mRarity);
		SetIllustrator (cardData.mIllustrator);
		SetBG (cardData.mAttr, cardData.mRarity);

		mSkillRoot0.SetActive (false);
		mSkillRoot1.SetActive (false);

		SetType (cardData.mType);
		
		mLockImage.gameObject.SetActive (false);
		
		GameObject expObj = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot/Exp").gameObject;
		expObj.SetActive (false);

		GameObject kizunaObj = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot/Friendship").gameObject;
		kizunaObj.SetActive (false);
		GameObject kizunaLabelobj = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot/FriendshipLabel").gameObject;
		kizunaLabelobj.SetActive (false);

		Transform skillExp = mSkillRoot0.transform.FindChild("SkillExp");
		if (skillExp != null) {
			skillExp.gameObject.SetActive (false);
		}
		skillExp = mSkillRoot1.transform.FindChild("SkillExp");
		if (skillExp != null) {
			skillExp.gameObject.SetActive (false);
		}



		GameObject beforeGameObject = transform.FindChild ("Camera/ProfilePageTop/ProfileTopRoot/StatusTopRoot").gameObject;
		beforeGameObject.SetActive (true);
		
		mSkillRoot0.SetActive (false);
		mSkillRoot1.SetActive (false);
		_Card.SkillData skillData = cardData.mSkillData;
		int skillDataCount = skillData.mSkill.Length;
		for (int skillIndex = 0; skillIndex < 2; skillIndex++) {
			if (skillIndex >= skillDataCount) {
				SetSkillData (skillIndex, null);
			} else {
				SetSkillData (skillIndex, skillData.mSkill [skillIndex]);
			}
		}
		
		SetRole (cardData.mRole);
		SetFlavorTitle (cardData.mProfileTitle);
		SetFlavorText (cardData.mProfileTxt);
		
		mFaceButton.SetActive (false);
		
		Vector3 localPosition = mCharaButton.transform.localPosition;
		localPosition.x = 0;
		mCharaButton.transform.localPosition = localPosition;
		
		if (mRole.text == "住所不定無職") {
			InactivateButton (mCharaButton);
			TextRequest ();
		} else {
			ActivateButton (mCharaButton);
		}
	}

	public void SetClosingFunc(VoidDelegate closingFunc)
	{
		mClosingFunc = closingFunc;
	}

	/// <summary>
	/// Reuses one Util.Request object for every lock change and sends is_protected as 1 or 0.
	/// RecvLockResult receives the reply.
	/// </summary>
	void LockRequest(bool isProtected)
	{
		Debug.Log ("isProtected:" + isProtected);
		Hashtable req = new Hashtable ();
		req.Add ("card_data_id", mCardData.mUniqueID);
		req.Add ("is_protected", isProtected == true ? 1 : 0);
		if (mLockRequest == null) {
			mLockRequest = new Util.Request();
		}
		mLockRequest.Start ("card/protectCard/", req, null, RecvLockResult);
	}

	public void RecvLockResult(Hashtable rjsonHash)
	{
		// bool.Parse accepts only "true" or "false" text (case is ignored), so the reply's
		// is_protected must turn into that text. Any other value throws.
		bool isProtected = bool.Parse(rjsonHash ["is_protected"].ToString ());
		mIsLocked = isProtected;
		SetLockView ();

		// Shows dialog 34 after protecting and 35 after unprotecting. The opening callback puts
		// the card's name into the {0} slot of the dialog's text.
		if (isProtected) {
			ShowCommonDialog (34, () => {
				CommonDialog.GetInstance ().SetOpeningCallBack (delegate (ref string title, ref string contents, ref string button0, ref string button1, ref string button2) {
					contents = string.Format (contents, mCardData.mName);
				});
				CommonDialog.GetInstance ().SetClosedCallBack (delegate() {});
			});
		} else {
			ShowCommonDialog (35, () => {
				CommonDialog.GetInstance ().SetOpeningCallBack (delegate (ref string title, ref string contents, ref string button0, ref string button1, ref string button2) {
					contents = string.Format (contents, mCardData.mName);
				});
				CommonDialog.GetInstance ().SetClosedCallBack (delegate() {});
			});
		}
	}

	/// <summary>
	/// The callback runs before ShowDialog, so its opening and closing hooks are registered before
	/// the dialog opens.
	/// </summary>
	private void ShowCommonDialog(int id, VoidDelegate preOpenCallback)
	{
		preOpenCallback ();
		CommonDialog.ShowDialog (id);
	}
	/// <summary>
	/// Sends the master ID (mCardID), not the unique ID. The reply goes to RecvTextResult.
	/// </summary>
	void TextRequest()
	{
		Hashtable req = new Hashtable ();
		req.Add ("card_mst_id", mCardData.mCardID);
		if (mTextRequest == null) {
			mTextRequest = new Util.Request();
		}
		mTextRequest.Start ("card/getCardText/", req, null, RecvTextResult);
	}

	/// <summary>
	/// Reads the "role", "title" and "text" keys; a missing key throws on ToString. The character
	/// button is turned back on once the text is in place.
	/// </summary>
	public void RecvTextResult(Hashtable rjsonHash)
	{
		string role = rjsonHash ["role"].ToString ();
		string title = rjsonHash ["title"].ToString ();
		string text = rjsonHash ["text"].ToString ();
		SetRole (role);
		SetFlavorTitle (title);
		SetFlavorText (text);

		ActivateButton (mCharaButton);
	}

	/// <summary>
	/// Shows or hides the lock icon without changing mIsLocked.
	/// </summary>
	public void LockButtonActive(bool isActive)
	{
		mLockImage.gameObject.SetActive (isActive);
	}
}
