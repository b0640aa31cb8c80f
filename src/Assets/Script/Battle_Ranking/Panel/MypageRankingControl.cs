/*
 * Builds the my-page ranking panel from the current top battle-ranking entries once the my-page
 * and, if present, its banner report ready. Start looks up both controls and starts the
 * CreateRanking coroutine only when a MypageControl exists. CreateRanking stacks one row per
 * entry, starts a ShowThumbnail coroutine for each row's leader card, and places the panel under
 * whichever component sits above it. If there are no entries, it hides itself and moves the grid's
 * spacer instead. Thumbnail loaders are shared per image name in mAssetLoadList and released in
 * OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MypageRankingControl : MonoBehaviour
{
	/// <summary>
	/// One loader per card image name, so rows showing the same image share a single load; every
	/// entry is released and cleared in OnDestroy.
	/// </summary>
	private Dictionary<String, AssetBundleManager.AssetBundleLoading> mAssetLoadList = new Dictionary<string, AssetBundleManager.AssetBundleLoading>();
	
	private MypageControl mypage_control;
	private MypageBannerControl mypage_banner_control;
	public GameObject mBtnRanking;
	public GameObject mRankingPrefab;
	public GameObject mListHolder;
	public GameObject mTitleArea;
	/// <summary>
	/// Parallel to GameContext.instance.mBattleRankingCurrentTopData: element i is the row built
	/// from entry i.
	/// </summary>
	private BattleRankingUserListComponent[] mUserListComponents;
	
	// Use this for initialization
	void Start () {
		mypage_control= FindObjectOfType(typeof(MypageControl)) as MypageControl;
		mypage_banner_control= FindObjectOfType(typeof(MypageBannerControl)) as MypageBannerControl;
		if(mypage_control!=null) {
			mTitleArea.SetActive (false);
			StartCoroutine(CreateRanking());
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnDestroy()
	{
		// Stops pending ShowThumbnail loops before their loaders are released below.
		StopAllCoroutines();
		if(mAssetLoadList != null)
		{
			foreach(string key in mAssetLoadList.Keys)
			{
				AssetBundleManager.Release(mAssetLoadList[key]);
			}
			mAssetLoadList.Clear();
		}
	}
	
	IEnumerator CreateRanking()
	{
		while(!mypage_control.IsReady)
		{
			yield return new WaitForEndOfFrame();
		}
		// The banner wait is skipped when no banner exists in the scene.
		while(mypage_banner_control!=null && !mypage_banner_control.IsReady)
		{
			yield return new WaitForEndOfFrame();
		}

		// The component laid out directly above this panel: the banner if there is one, otherwise
		// the my-page control.
		MonoBehaviour prevComponent = mypage_banner_control;
		if(mypage_banner_control==null) {
			prevComponent = mypage_control;
		}
		
		int board_len = GameContext.instance.mBattleRankingCurrentTopData.Length;
		if (board_len > 0) {
			mTitleArea.SetActive (true);
			mUserListComponents = new BattleRankingUserListComponent[board_len];
			for (int i=0; i<board_len; i++) {
				GameObject itemObj = Instantiate (mRankingPrefab) as GameObject;
				mUserListComponents [i] = itemObj.GetComponent<BattleRankingUserListComponent> ();
				itemObj.transform.parent = mListHolder.transform;
				// Rows are spaced 195 units apart going down, so row 2 sits at y = -390.
				itemObj.transform.localPosition = new Vector3 (0, -195 * i, 0);
				mUserListComponents [i].SetData (GameContext.instance.mBattleRankingCurrentTopData [i]);
				
				StartCoroutine(ShowThumbnail(mUserListComponents[i].mTexLeaderCard,GameContext.instance.mBattleRankingCurrentTopData[i].mUserImage));
			}
			BoxCollider bcBanner = prevComponent.GetComponent<BoxCollider> ();
			// Places the panel 50 units below the bottom of the previous component's collider,
			// e.g. previous y -100 with collider height 300 gives -450.
			float pos_y = prevComponent.transform.localPosition.y - 50 - bcBanner.size.y;
			transform.localPosition = new Vector3 (0, pos_y, 0);
			Vector3 pos = mBtnRanking.transform.localPosition;
			// Puts the ranking button 150 units below the last row's slot, e.g. 3 rows give
			// -195*3-150 = -735.
			mBtnRanking.transform.localPosition = new Vector3 (pos.x, -195 * board_len - 150, pos.z);
			mBtnRanking.GetComponent<UIButtonOffset>().enabled=true;
		} else {
			this.gameObject.SetActive(false);
			BoxCollider bcBanner = prevComponent.GetComponent<BoxCollider> ();
			if (bcBanner!=null) {
				// No 50-unit gap here; the spacer is then set 100 units above the previous
				// component's bottom edge.
				float pos_y = prevComponent.transform.localPosition.y - bcBanner.size.y;
				UIGrid_bis grid = GameContext.instance.getMainScreenScript().mUIGrid_bis;
				Transform space = grid.transform.FindChild ("PanelSpacePrefab");
				if (space != null) {
					space.localPosition = new Vector3 (0, pos_y+100, 0);
				}
			}
		}
		
		// Lets NGUI refit the collider to the new widgets but restores the original width, so only
		// height and depth follow the content.
		BoxCollider col = collider as BoxCollider;
		float pos_x = col.size.x;
		NGUITools.UpdateWidgetCollider (col);
		col.size = new Vector3 (pos_x, col.size.y, col.size.z);
		
		InitializedEnd();
	}
	
	/// <summary>
	/// Asks the grid in the enclosing scroll view to re-lay out its children now that this panel's
	/// size has changed; does nothing without a drag-scroll view or grid.
	/// </summary>
	private void InitializedEnd()
	{
		UIDragScrollView uidsv = GetComponent<UIDragScrollView>();
		if(uidsv != null && uidsv.scrollView != null)
		{
			UIGrid_bis grid = uidsv.scrollView.GetComponentInChildren<UIGrid_bis>();
			if(grid != null)
			{
				grid.Resize();
			}
		}
	}
	
	public void EnableGUI(bool enable)
	{
		// Covers colliders on this object and all children, including the ranking button.
		Collider[] cols = GetComponentsInChildren<Collider>();
		foreach(Collider col in cols)
		{
			col.enabled = enable;
		}
	}
	
	public void DetailOnClick(){
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel (PanelState._Stat._BattleRanking);
	}
	
	private IEnumerator ShowThumbnail(UITexture uitex,string cardImage)
	{
		while(!AssetBundleManager.Ready())
		{
			yield return new WaitForEndOfFrame();
		}
		
		// Only the first request for an image creates and starts the loader; later ones wait on
		// the same entry.
		if(!mAssetLoadList.ContainsKey(cardImage))
		{
			mAssetLoadList.Add(cardImage, _Card.CardData.GetSmallCardAssetLoader(cardImage));
			AssetBundleManager.LoadStart<GameObject>(mAssetLoadList[cardImage]);
		}
		
		// Polls once per frame until the shared loader finishes, then hands its texture to the
		// row.
		while(!AssetBundleManager.IsLoaded(mAssetLoadList[cardImage]))
		{
			yield return new WaitForEndOfFrame();
		}
		
		Texture2D tex = AssetBundleManager.GetObject<Texture2D>(mAssetLoadList[cardImage]);
		
		uitex.mainTexture = tex;
	}
}
