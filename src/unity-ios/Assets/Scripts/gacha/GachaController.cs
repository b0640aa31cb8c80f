/*
 * Coordinates the gacha screens. It loads the animation prefab from an asset bundle, holds the
 * drawn cards, items and their textures for the other views to read, and switches between the web,
 * animation, result and second result views. GachaWebView fills the card list, items and
 * thumbnails and then calls GoToAnim, and the animation calls GoToResult when its cuts finish;
 * GoToResult2 and GoToWeb switch to the later views. While the animation or result view is shown
 * it sits under the main screen's front panel, and its original parent is kept so it can be
 * restored.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Gacha;
using MiniJSON;
using Ralnezo;
using static Ralnezo.Security;

namespace Gacha
{
public class GachaController : MonoBehaviour
{
	private GameObject		mAnimScene;
	private GameObject		mResultScene;
	private GameObject		mWaitScene;
	private GameObject		mResult2Scene;
	private GachaWebView	mWebView;
	private	ArrayList		mCardList;
	private ArrayList		mItems;
	private Texture2D[]		mTextures;
	private	Texture2D[]		mThumbnails;
	private Texture2D[]     mItemThumbnails;
	private	Transform		mBackParentResult;
	private	Transform		mBackParentAnim;
    /// <summary>
    /// Non-null while the animation bundle is still loading; set to null once the prefab has been
    /// instantiated and the bundle released.
    /// </summary>
    public AssetBundleManager.AssetBundleLoading mLoader;
    private GameObject mAnimObj = null;

	void Start ()
	{
		mAnimScene = null;
		mLoader = new AssetBundleManager.AssetBundleLoading ("Gacha/GachaAnimPrefab.unity3d", "GachaAnimPrefab.prefab");
        // When this returns a prefab, the animation is set up at once. When it returns null,
        // mLoader stays set and Update finishes the setup once the loader reports it is loaded.
        GameObject tPrefab = AssetBundleManager.LoadStart<GameObject>(mLoader) as GameObject;
		if (tPrefab)
		{
			Debug.Log ("GachaCotroller start");
			GameObject tGameObject = GameObject.Instantiate (tPrefab) as GameObject;
			GachaAnimController tGachaAnimController = tGameObject.GetComponent<GachaAnimController> ();

			tGachaAnimController.SetGachaController (this);
			mAnimScene = tGachaAnimController.gameObject;

            AssetBundleManager.Release(mLoader);
            mLoader = null;
		}

		mResultScene = transform.FindChild ("GachaResult").gameObject;
		mWebView = transform.FindChild ("GachaWeb").gameObject.GetComponent<GachaWebView> ();
		mWaitScene = transform.FindChild ("Wait").gameObject;
		mResult2Scene = transform.FindChild ("GachaResult2").gameObject;
	}
	

	void Update ()
	{
        if (mLoader != null)
        {
            if (AssetBundleManager.IsLoaded(mLoader))
            {
                Debug.Log("GachaCotroller start");
                GameObject tPrefab = AssetBundleManager.GetObject<GameObject>(mLoader) as GameObject;
                GameObject tGameObject = GameObject.Instantiate(tPrefab) as GameObject;
                mAnimScene = tGameObject;

                GameObject.Destroy(tPrefab);
                GachaAnimController tGachaAnimController = tGameObject.GetComponent<GachaAnimController>();
                tGachaAnimController.SetGachaController(this);

                mAnimScene = tGachaAnimController.gameObject;

                AssetBundleManager.Release(mLoader);
                mLoader = null;
            }
            else
            {
                // 何らかのエラーが起こっているかチェック
                GameContext.instance.AssetErrCheck<UnityEngine.Object>(mLoader);
            }
        }

        if (this.mAnimScene != null)
        {
            this.mAnimScene.transform.localPosition = new Vector3(0, -640, 0);
        }
	}

	void OnDestroy ()
	{
		// Saved parents are restored first, so any view moved under the front panel goes back to
		// its original parent before it is destroyed.
		restoreConnectionResult ();
		restoreConnectionAnim ();
		mCardList = null;
		mTextures = null;
		mItems = null;
        if( mLoader != null )
        {
            AssetBundleManager.Release(mLoader);
            mLoader = null;
        }
        if( mAnimScene != null )
        {
            GameObject.Destroy(mAnimScene);
            mAnimScene = null;
        }
        if (mAnimObj != null) {
            GameObject.Destroy(mAnimObj);
            mAnimObj = null;
        }
        if ( mResultScene != null)
        {
            GameObject.Destroy(mResultScene);
            mResultScene = null;
        }
    }

	public void SetCardList (ArrayList cardList)
	{
		mCardList = cardList;
	}

	public bool IsNew (int index)
	{
		Hashtable tCard = mCardList[index] as Hashtable;
		// int.Parse throws if is_new is missing or not numeric; only a value that parses to 1
		// counts as new.
		return (int.Parse(tCard["is_new"] as string) == 1);
	}

	public void SetItems (ArrayList items)
	{
		mItems = items;
	}

	public int GetItemNum ()
	{
		return mItems == null ? 0 : mItems.Count;
	}

	public int GetItemNum2 (int index)
	{
		// Indices past the end give 0, which lets Result2Controller loop over three fixed slots
		// whatever the item count. mItems is non-null there, because that loop only runs when
		// GetItemNum is above zero.
		if (index >= mItems.Count)
		{
			return 0;
		}
		Hashtable tCard = mItems[index] as Hashtable;
		return int.Parse(tCard["num"] as string);
	}

	public void SetTextures (Texture2D[] textures)
	{
		mTextures = textures;
	}

	public void SetThumbnails (Texture2D[] thumbnails)
	{
		mThumbnails = thumbnails;
	}

	public void SetItemThumbnails (Texture2D[] thumbnails)
	{
		mItemThumbnails = thumbnails;
	}

	public ArrayList GetCardList ()
	{
		return mCardList;
	}

	public Texture2D[] GetTextures ()
	{
		return mTextures;
	}

	public Texture2D[] GetThumbnails ()
	{
		return mThumbnails;
	}

	public Texture2D[] GetItemThumbnails ()
	{
		return mItemThumbnails;
	}

	public void GoToWait ()
	{
	}

	public void GoToAnim ()
	{
		Debug.Log("Go to animation scene.");
		GameContext.instance.EnableBackKey = false;
		mAnimScene.SetActive(true);
		// Restart runs right after activation, so the animation's scenario is built before its
		// first Update.
		mAnimScene.GetComponent<GachaAnimController> ().Restart ();

		// The original parent is saved before reparenting so that restoreConnectionAnim can put
		// the view back.
		mBackParentAnim = mAnimScene.transform.parent;
		Transform tFrontPanel = GameContext.instance.getMainScreenScript ().getFrontPanel ();
		mAnimScene.transform.parent = tFrontPanel;
	}

	public void GoToResult ()
	{
		GameContext.instance.EnableBackKey = true;
		// Repeated calls do nothing after the first, so only the first one restores the
		// animation's parent and initialises the result view.
		if (mResultScene.activeSelf)
		{
			return;//repeat
		}

		restoreConnectionAnim ();

		Debug.Log("Go to result scene.");
		mResultScene.SetActive(true);
		mBackParentResult = mResultScene.transform.parent;
		Transform tFrontPanel = GameContext.instance.getMainScreenScript ().getFrontPanel ();
		mResultScene.transform.parent = tFrontPanel;

		mResultScene.transform.FindChild ("GachaResultPrefs").gameObject.GetComponent<ResultController> ().MyInit ();
	}

	public void EndAnim ()
	{
		mAnimScene.SetActive(false);
	}

	public void GoToWeb ()
	{
		// The switch happens only when gachaEndGangOverCheck returns false; otherwise this call
		// changes nothing.
		bool mIsWaitGangOver = GameContext.instance.getMainScreenScript().mPanelHolderScript.gachaEndGangOverCheck();
		if( !mIsWaitGangOver ){
		//ガチャ待ちパネルで自分の子どもの待機パネルが残っていなければガチャパネルへ戻る
			System.GC.Collect();
			GameContext.instance.EnableBackKey = true;
			Debug.Log("Go to web scene.");
			mResult2Scene.SetActive(false);
			mAnimScene.SetActive(false);
			mWebView.gameObject.SetActive(true);
			mWebView.startWeb();
		}
	}



	private void restoreConnectionResult ()
	{
		// Clearing the saved parent makes a second call a no-op, so OnDestroy can call this after
		// the view has already been restored.
		if (mBackParentResult != null)
		{
			mResultScene.transform.parent = mBackParentResult;
			mBackParentResult = null;
		}
	}

	private void restoreConnectionAnim ()
	{
		if (mBackParentAnim != null)
		{
			mAnimScene.transform.parent = mBackParentAnim;
			mBackParentAnim = null;
		}
	}

	public void GoToResult2 ()
	{
		// The result view is put back under its original parent before it is hidden.
		restoreConnectionResult ();
		Debug.Log("Go to result2 scene.");
		mResultScene.SetActive(false);
		mResult2Scene.SetActive(true);
		mResult2Scene.GetComponent<Result2Controller>().MyInit();
	}
}
}
