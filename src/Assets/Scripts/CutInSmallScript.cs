/*
 * Coordinates the skill cut-ins: up to six small comment bubbles in fixed slots, a large cut-in
 * through mSkillEffectCutinScript, the ball pause cut-in and the fever cut-in. Small bubbles are
 * created on first use, reused afterwards and hidden by Update once they report mIsEnd. The pause
 * cut-in calls back cutInEnd, which starts a 1.25 s timer ending in the controller's
 * allDestroyedTargetEnd. textureLoad loads the leading member's large card image for the pause
 * cut-in, and enabling or disabling the object destroys the bubbles and clears that texture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _Card;
using UnityEngine;

[Serializable]
public class CutInColor
{
	public Color mBackColor;

	public Color mFukidashiColor;
}

public class CutInSmallScript : MonoBehaviour
{
	private enum CutInPoint
	{
		L_TOP,
		L_CENTER,
		L_BOTTOM,
		R_TOP,
		R_CENTER,
		R_BOTTOM
	}

	public GameObject mCutInOBject;

	public GameObject mCutInFeverOBject;

	public GameObject CutInLObj;

	public GameObject CutInRObj;

	public Vector3[] mPosition;

	public string[] mSpriteSkill;

	public Transform mHolder;

	public Texture mTextureData;

	private bool mIsTextureLoadEnd;

	public SkillEffectCutinScript mSkillEffectCutinScript;

	/// <summary>
	/// One bubble per slot id 0 to 5, matching mTexture2D, mMaterial and mPosition; each stays null
	/// until its slot is first used.
	/// </summary>
	private CutInSmallCommentScript[] mCutInSmallCommentScript = new CutInSmallCommentScript[6];

	public Texture2D[] mTexture2D = new Texture2D[6];

	public Material[] mMaterial = new Material[6];

	private bool mIsSex = true;

	/// <summary>
	/// Delay before allDestroyedTargetEnd; a negative value means no cut-in has ended.
	/// </summary>
	private float mCutInEnd = -1f;

	public Texture2D[] texture2D
	{
		get
		{
			return mTexture2D;
		}
		set
		{
			mTexture2D = value;
		}
	}

	private void Awake()
	{
	}

	private void Start()
	{
		mCutInEnd = -1f;
		mSkillEffectCutinScript.cutInSkill(false, 0, null);
	}

	public void init()
	{
		mSkillEffectCutinScript.init();
		mSkillEffectCutinScript.cutInSkill(false, 0, null);
	}

	private void OnDisable()
	{
		cleanObj();
	}

	private void OnEnable()
	{
		cleanObj();
	}

	/// <summary>
	/// Destroys every bubble and resets the texture and timer, so each enable starts with empty
	/// slots and must reload the texture.
	/// </summary>
	private void cleanObj()
	{
		int i = 0;
		for (int num = mCutInSmallCommentScript.Length; i < num; i++)
		{
			if (!(mCutInSmallCommentScript[i] == null))
			{
				UnityEngine.Object.Destroy(mCutInSmallCommentScript[i].gameObject);
				mCutInSmallCommentScript[i] = null;
			}
		}
		mTextureData = null;
		mIsTextureLoadEnd = false;
		mCutInEnd = -1f;
	}

	private void Update()
	{
		int i = 0;
		for (int num = mCutInSmallCommentScript.Length; i < num; i++)
		{
			if (mCutInSmallCommentScript[i] != null && mCutInSmallCommentScript[i].mIsEnd)
			{
				mCutInSmallCommentScript[i].gameObject.SetActive(false);
			}
		}
		// Counts down only after cutInEnd, and the controller call happens once, on the frame the
		// value reaches 0 or below.
		if (mCutInEnd > 0f)
		{
			mCutInEnd -= Time.deltaTime;
			if (mCutInEnd <= 0f)
			{
				GameControllerScript gameControllerScript = GameContext.instance.getGameControllerScript();
				gameControllerScript.allDestroyedTargetEnd();
			}
		}
	}

	/// <summary>
	/// id must be 0 to 5: slots 0-2 use the left prefab and 3-5 the right. setTexture runs before
	/// setSkillProc because the latter applies the stored texture.
	/// </summary>
	public void setSmallComment(Skill skill, int id)
	{
		if (mCutInSmallCommentScript[id] == null)
		{
			GameObject gameObject;
			if (id < 3)
			{
				gameObject = UnityEngine.Object.Instantiate(CutInLObj) as GameObject;
			}
			else
			{
				gameObject = UnityEngine.Object.Instantiate(CutInRObj) as GameObject;
			}
			gameObject.transform.parent = mHolder;
			gameObject.transform.localPosition = mPosition[id];
			mCutInSmallCommentScript[id] = gameObject.GetComponent<CutInSmallCommentScript>();
		}
		mCutInSmallCommentScript[id].gameObject.SetActive(true);
		mCutInSmallCommentScript[id].setTexture(mTexture2D[id], mMaterial[id]);
		mCutInSmallCommentScript[id].setSkillProc(skill);
	}

	public void PauseBall(int id)
	{
		// The spawned cut-in gets this script, the message name and id so it can call cutInEnd. It
		// also gets the card texture, which stays null until TextureLoadCoroutine has finished.
		GameObject gameObject = UnityEngine.Object.Instantiate(mCutInOBject) as GameObject;
		gameObject.transform.parent = base.transform;
		CutInScript componentInChildren = gameObject.GetComponentInChildren<CutInScript>();
		if ((bool)componentInChildren)
		{
			componentInChildren.mCallScript = this;
			componentInChildren.mMessage = "cutInEnd";
			componentInChildren.mValue = id;
			componentInChildren.setTexture(mTextureData);
			componentInChildren.isSex(mIsSex);
		}
	}

	public void cutInEnd(int value)
	{
		mCutInEnd = 1.25f;
	}

	public void feverPause(PlayerScript plScr)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(mCutInFeverOBject) as GameObject;
		gameObject.transform.parent = base.transform;
		CutInFeverScript componentInChildren = gameObject.GetComponentInChildren<CutInFeverScript>();
		if ((bool)componentInChildren)
		{
			componentInChildren.mCallScript = plScr;
			componentInChildren.mMessage = "setFeverAction";
		}
	}

	public void textureLoad()
	{
		StartCoroutine("TextureLoadCoroutine");
	}

	private IEnumerator TextureLoadCoroutine()
	{
		// Card image of the first main member; an empty name falls back to a fixed default image
		// name.
		string fileName = GameContext.instance.mMemberData.mMainMember[0].mCardData.mImage;
		if (fileName == string.Empty)
		{
			fileName = "_000000";
		}
		CardData card = GameContext.instance.mMemberData.mMainMember[0].mCardData;
		// An mSex of 0 gives true, which reaches the pause cut-in through isSex.
		mIsSex = ((card.mSex == 0) ? true : false);
		AssetBundleManager.AssetBundleLoading mAbls = new AssetBundleManager.AssetBundleLoading();
		mAbls = CardData.GetLargeCardAssetLoader(fileName);
		AssetBundleManager.LoadStart<Texture2D>(mAbls);
		bool loading = true;
		// Polls once per frame until the bundle is loaded, letting AssetErrCheck handle failures
		// meanwhile. The request is released right after the texture is taken.
		while (loading)
		{
			if (AssetBundleManager.IsLoaded(mAbls))
			{
				mTextureData = AssetBundleManager.GetObject<Texture2D>(mAbls);
				AssetBundleManager.Release(mAbls);
				loading = false;
			}
			else
			{
				GameContext.instance.AssetErrCheck<Texture2D>(mAbls);
				yield return 0;
			}
		}
		mIsTextureLoadEnd = true;
		yield return 1;
	}

	public void setBigComment(Skill skill, int id)
	{
		mSkillEffectCutinScript.cutInSkill(true, id, skill);
	}

	public void closeBigComment()
	{
		mSkillEffectCutinScript.cutInSkill(false, 0, null);
	}
}
