/*
 * Shows the card album as pages of 15 cells, and only two cell holders are filled and reused as
 * the user swipes. Start waits for the asset bundle manager. The INIT state then builds the cells
 * and asks the server for the card list, and the TOP state sorts that list, fills both holders and
 * reveals them once the thumbnail bundles have loaded. Dragging and the arrow buttons move the
 * off-screen holder to the side being approached and refill it with the neighbouring page. Tapping
 * a discovered card fetches its profile once per card ID and caches the JSON. SortController keeps
 * the sort key and order in PlayerPrefs and triggers a full redisplay when either changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Album {
public class AlbumController : MonoBehaviour
{
	/// <summary>
	/// The INIT_ and TOP_ methods below carry these state names and are not called directly
	/// anywhere in this class.
	/// </summary>
	private enum STATE
	{
		INIT,
		TOP,
	}

	// 1グループのセル数
	private const int CELLS_PER_GROUP = 15;

	// ================================================================
	// Prefab
	// ================================================================
	public GameObject listCellPref;

	// ================================================================
	// 自ノード
	// ================================================================
	public Transform[] cellHolders;
	/// <summary>
	/// All 30 cells in one flat array: the cell at position j of holder i sits at index i * 15 + j.
	/// INIT_Proc waits until this array has been rebuilt.
	/// </summary>
	public ListCellComponent[] listCellComponents;

	public UILabel sortLabel;
	public UILabel gamgNumLabel;

	public UILabel currentPageDisp;

	public GameObject leftArrowRoot;
	public GameObject rightArrowRoot;

	// ================================================================
	// ローカル変数
	// ================================================================
	private AlbumCardData[] mCardList;

	/// <summary>
	/// Keyed by card image name, so cells that show the same image share one loader. Every entry is
	/// released in OnDestroy.
	/// </summary>
	private Dictionary<string, AssetBundleManager.AssetBundleLoading> mAssetLoadList = new Dictionary<string, AssetBundleManager.AssetBundleLoading>();

	/// <summary>
	/// Maps a card master ID to its cached profile response JSON. An empty string means the entry
	/// is not ready yet, and ShowProfileUpdate keeps waiting while it is empty.
	/// </summary>
	private Dictionary<int, string> mProfileLoadList = new Dictionary<int, string>();

	private ProfileController mProfileController;

	private SortController mSortController;

	private GameObject currentCenterObject;

	/// <summary>
	/// Zero-based index of the page shown in the centred holder; the page label adds 1 to it.
	/// </summary>
	private int currentHolderIndex;
	/// <summary>
	/// Page count, set once the list arrives. For example, 31 cards give Ceil(31 / 15) = 3 pages.
	/// </summary>
	private int maxHolderIndexNum;

	/// <summary>
	/// Horizontal drag summed since the last centering finished. Its sign tells OnDrag which
	/// neighbour to prepare, and OnChildDragFinishedEnd resets it to 0.
	/// </summary>
	private float mDeltaFromDragStart;

	// ================================================================
	// Instance
	// ================================================================
	private Util.Mode<AlbumController,AlbumController.STATE>	mMode;

	/// <summary>
	/// Unity calls Start only once, so if the manager is not ready here, mMode stays null and
	/// Update never advances the screen.
	/// </summary>
	public void Start() {
		// ロード完了時に画面を開始する
		if (!MonoBehaviourSingleton<AssetBundleManager>.IsInstance() || !AssetBundleManager.Ready())
		{
			return;
		}

		// ラベル系のクリアをしておきます
		gamgNumLabel.text = string.Empty;
		currentPageDisp.text = string.Empty;

		// 矢印を非表示にしておきます
		LeftArrowEnable(false);
		RightArrowEnable(false);
		leftArrowRoot.SetActive(false);
		rightArrowRoot.SetActive(false);

		mSortController = new SortController(this);

		// スクロールバー無効
		GameContext.instance.getMainScreenScript().setActiveScrollBar(false);

		// The mode is created last, so the states run only after the labels, arrows and sort
		// controller are set up.
		this.mMode = new Util.Mode<AlbumController,AlbumController.STATE>(this);
		this.mMode.Set( AlbumController.STATE.INIT );
	}

	private void Update()
	{
		if (mMode != null)
		{
			mMode.Proc();
		}
	}

	public void OnDestroy()
	{
		// Coroutines are stopped first so that no ShowList or ShowThumbnail keeps reading loaders
		// after they are released below.
		this.StopAllCoroutines();

		// 使用したロード情報を削除
		foreach (var key in mAssetLoadList.Keys)
		{
			AssetBundleManager.Release(mAssetLoadList[key]);
		}

		mAssetLoadList.Clear();
		mProfileLoadList.Clear();

		if (mSortController != null)
		{
			mSortController.Destroy();
			mSortController = null;
		}

		// The static IsOpen flag is checked here, not whether the field is set.
		if (ProfileController.IsOpen)
		{
			mProfileController.EndProfile();
			mProfileController = null;
		}

		// GameContext may already be gone when the scene is torn down.
		if (GameContext.Exists())
		{
			// スクロールバー有効
			GameContext.instance.getMainScreenScript().setActiveScrollBar(true);
		}
	}

	/// <summary>
	/// The card request is asynchronous, so the cells are built right away while the response is
	/// still pending.
	/// </summary>
	private void INIT_Init()
	{
		// カードデータをリストアップする
		LoadCardData();

		InitCellHolders();
	}

	/// <summary>
	/// mCardList is only assigned inside the server callback, so this check repeats every frame
	/// until the response has been parsed.
	/// </summary>
	private void INIT_Proc()
	{
		// セルの情報が入っているかどうか
		if (mCardList != null && listCellComponents.Length > 0)
		{
			this.mMode.Set(AlbumController.STATE.TOP);
		}
	}

	private void TOP_Init()
	{
		// TOP画面を表示する
	    StartCoroutine(ShowList());
	}

	// ================================================================
	// リスト表示/非表示
	// ================================================================

	private void InitCellHolders()
	{
		// 30 cells is two holders of CELLS_PER_GROUP each.
		this.listCellComponents = new ListCellComponent[30];
		for (int i = 0; i < 2; ++i)
		{
			this.cellHolders[i].GetComponent<CellHolderComponent>().listCellComponents = new ListCellComponent[CELLS_PER_GROUP];
			for (int j = 0; j < CELLS_PER_GROUP; ++j)
			{
				GameObject o = Instantiate(this.listCellPref) as GameObject;
				ListCellComponent cmp = o.GetComponent<ListCellComponent>() as ListCellComponent;
				cmp.parentController = this.GetComponent<AlbumController>();
				cmp.subInfoBody.text = string.Empty;
				this.listCellComponents[j + i * CELLS_PER_GROUP] = o.GetComponent<ListCellComponent>() as ListCellComponent;
				this.cellHolders[i].GetComponent<CellHolderComponent>().listCellComponents[j] = o.GetComponent<ListCellComponent>() as ListCellComponent;
				o.transform.parent = this.cellHolders[i];
				// Five columns 116 apart, centred from x = -232 to 232, with rows 140 apart going
				// down. For example, j = 7 is column 2 and row 1, which gives (0, -140).
				cmp.transform.localPosition = new Vector3(.0f + 116 * (j % 5) - 232, .0f - 140 * (j / 5), .0f);
			}
			this.cellHolders[i].GetComponent<BoxCollider>().enabled = false;
			this.cellHolders[i].GetComponent<BoxCollider>().enabled = true;
			// Holders stay hidden until ShowList has filled them and the thumbnails are loaded.
			this.cellHolders[i].gameObject.SetActive(false);
		}
		this.currentHolderIndex = 0;
		this.currentCenterObject = this.cellHolders[0].gameObject;
	}

    /*
		リストを表示する
	*/
	private IEnumerator ShowList()
	{
		// リスト確定でなければ待つ
		if (mCardList == null)
		{
			yield return new WaitForEndOfFrame();
		}

		this.sortLabel.text = mSortController.GetCurrentSortLabel();
		// The list is sorted before the cells are filled, because a cell's page and slot map
		// directly to a position in the sorted array.
		this.SortCardList();

		this.UpdateCurrentPageDisp();

		// リストデータをセルにセットする
		for (int i = 0; i < 2; ++i)
		{
			this.cellHolders[i].gameObject.SetActive(false);
			// Holder i receives page i, so pages 0 and 1 are filled first.
			this.UpdateCellList(this.cellHolders[i].GetComponent<CellHolderComponent>(), i);
		}
	
		// データのセットが終わるまで待つ
		bool isReady = false;

		// Polls once per frame. The loop ends when every loader is either loaded or flagged as an
		// error; AssetErrCheck runs on the first one that is still pending.
		while (isReady == false)
		{
			isReady = true;

			// カードの画像を管理している assetbundle の一覧をチェックし、
			// 準備できていなければ isReady を false とする

			foreach (var key in mAssetLoadList.Keys)
			{	
				if (AssetBundleManager.IsLoaded(mAssetLoadList[key]) == false && !mAssetLoadList[key].isError)
				{
					GameContext.instance.AssetErrCheck<Texture2D>(mAssetLoadList[key]);
					isReady = false;
					break;
				}
			}

			// ロードされているかどうかをチェックし、
			// ロードされているならループを抜ける
			if (isReady)
			{
				break;
			}

			yield return new WaitForEndOfFrame();
		}

		// 表示されるまで待機したらデータを表示する
		for (int i = 0; i < 2; ++i)
		{
			this.cellHolders[i].gameObject.SetActive(true);
		}
	}

	// ================================================================
	// カードのデータをサーバから取得する
	private void LoadCardData()
	{
		if(GameContext.instance == null || GameContext.instance.mSession == null)
		{
			Debug.Log("error!");
			return;
		}

		// Once the list has been parsed, later calls do nothing, so a retry only fetches again
		// after a failure.
		if (mCardList != null)
		{
			return;
		}

		Hashtable      parameter = new Hashtable();

		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref parameter );
		parameter = SessionData.SetMasterVersion( parameter );
		// Session fields and the master version are encoded into the request path.
		string data = NetworkSecurity.JsonEncode( parameter, Ralnezo.Security.Mode.X_OR );
		ServerModule module = new ServerModule("albumList/" + data);

		module.SetCallBackOnLoadEnd( delegate(IServerModule im ) {
			ServerModule module2 = im as ServerModule;
			if (module2 != null)
			{
				// A destroyed Unity object compares equal to null, so this stops a response that
				// arrives after the screen has closed.
				if (this == null)
				{
					return true;
				}

				if ((module2.Request.exception != null) || (!ServerModule.isSuccess(module2)))
				{
					// The dialog's retry calls LoadCardData again, because the overload passes
					// card ID 0.
					ShowNetworkErrorDialog();
					return true;
				}

				string json = module2.Request.response.Text;
				json = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, json);
				AppDebug.Log(json);

				Hashtable rjsonHash = Dorbetor.NewJSON.JsonDecode( json ) as Hashtable;
				if (rjsonHash == null)
				{
					ShowNetworkErrorDialog();
					return true;
				}

				// "list" must be an array of arrays, and each inner array holds its values by
				// position.
				ArrayList rjsonList = rjsonHash["list"] as ArrayList;
				if (rjsonList == null)
				{
					ShowNetworkErrorDialog();
					return true;
				}

				int discoverdCardNum = 0;

				int cardNum = rjsonList.Count;
				mCardList = new AlbumCardData[cardNum];

				// Inner element j is stored under key j. For example, [id, discovered, point,
				// degree] becomes four named entries.
				const string KEY_LIST = "card_mst_id,discovered,kizuna_point,dachi_degree";

				string[] keyItems = KEY_LIST.Split(',');
				int itemNum = keyItems.Length;

				for (int i = 0; i < cardNum; ++i)
				{
					mCardList[i] = new AlbumCardData();

					ArrayList bonusTypeJsonList = rjsonList[i] as ArrayList;
					Hashtable itemHash = new Hashtable();

					for(int j = 0; j < itemNum; ++j)
					{
						string key = keyItems[j];
						itemHash[key] = bonusTypeJsonList[j];
					}

					string cardMstID = itemHash["card_mst_id"] as string;
					Hashtable cardMstData = GameContext.instance.GetCardMst(cardMstID);

					// The per-user values are merged into the card's master Hashtable, so SetData
					// reads master and user fields together.
					cardMstData["card_mst_id"] = cardMstID;
					cardMstData["discovered"] = itemHash["discovered"];
					cardMstData["kizuna_point"] = itemHash["kizuna_point"];
					cardMstData["dachi_degree"] = itemHash["dachi_degree"];

					mCardList[i].SetData(cardMstData);

					if (mCardList[i].discovered)
					{
						++discoverdCardNum;
					}
				}

				Debug.Log(mCardList);

				this.maxHolderIndexNum = Mathf.CeilToInt(mCardList.Length / (float)CELLS_PER_GROUP);
				this.gamgNumLabel.text = discoverdCardNum + " / " + mCardList.Length;

				// Paging always starts at page 0, so only the right arrow becomes usable.
				leftArrowRoot.SetActive(true);
				rightArrowRoot.SetActive(true);
				LeftArrowEnable(false);
				RightArrowEnable(true);
			}
			return true;
		} );

		MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
	}

	/// <summary>
	/// Sorts a list copy with AlbumCardDataCompare, using the key and order from SortController,
	/// and then replaces the array.
	/// </summary>
	private void SortCardList()
	{
		List<AlbumCardData> cardList = new List<AlbumCardData>(this.mCardList);
		AlbumCardDataCompare cardDataCmp = new AlbumCardDataCompare();
		cardDataCmp.sortKey = this.mSortController.GetSortKey();
		cardDataCmp.sortOrder = this.mSortController.GetSortOrder();
		cardList.Sort(cardDataCmp);

		this.mCardList = cardList.ToArray();

		cardList.Clear();
	}

	/// <summary>
	/// Fills a holder with page holderIndex. Slots past the end of the list are hidden and get
	/// cardMstID 0. For example, with 31 cards page 2 covers indices 30 to 44, so only its first
	/// cell is shown.
	/// </summary>
	private void UpdateCellList(CellHolderComponent targetHolderCmp, int holderIndex)
	{
		for (int i = 0, num = targetHolderCmp.listCellComponents.Length; i < num; ++i)
		{
			ListCellComponent cellCmp = targetHolderCmp.listCellComponents[i];
			int index = holderIndex * CELLS_PER_GROUP + i;
			if (index < this.mCardList.Length && mCardList[index] != null)
			{
				var cardData = mCardList[index];

				cellCmp.cardMstID = cardData.cardData.mCardID;

				cellCmp.gameObject.SetActive(true);
				// "{0,3}" right-aligns the number in three characters, so 7 becomes "No.  7".
				cellCmp.subInfoBody.text = "No." + string.Format("{0,3}", cardData.albumNo);
				// The placeholder stays visible until ShowThumbnail swaps in the texture.
				cellCmp.imageNone.gameObject.SetActive(true);
				if (cardData.discovered)
				{
					// Only discovered cards load a thumbnail and respond to taps and touch sound.
					StartCoroutine(ShowThumbnail(cellCmp, cardData.cardData.mImage));
					cellCmp.GetComponent<UIButtonMessage_PressHoldOrClick>().enabled = true;
					cellCmp.GetComponent<TouchSE>().enabled = true;
				}
				else
				{
					// Clearing loadingImage makes any thumbnail load still pending for this cell
					// skip its assignment, because the name no longer matches.
					cellCmp.loadingImage = null;
					cellCmp.image.gameObject.SetActive(false);
					cellCmp.GetComponent<UIButtonMessage_PressHoldOrClick>().enabled = false;
					cellCmp.GetComponent<TouchSE>().enabled = false;
				}
			}
			else
			{
				cellCmp.cardMstID = 0;
				cellCmp.gameObject.SetActive(false);
			}
		}
	}

	// ローカル画像を set する
	IEnumerator ShowThumbnail(ListCellComponent cell, string cardImage)
	{
		// Records which image this cell last asked for. A cell can be refilled with another page
		// while a load is running, and the check after the wait compares against this value.
		cell.loadingImage = cardImage;

		while (AssetBundleManager.Ready() == false)
		{
			yield return new WaitForEndOfFrame();
		}

		// The first request for an image creates and starts its loader. Later requests for the
		// same image just wait on it.
		if (!mAssetLoadList.ContainsKey(cardImage))
		{
			mAssetLoadList.Add(cardImage, _Card.CardData.GetSmallCardAssetLoader(cardImage));
			AssetBundleManager.LoadStart<GameObject>(mAssetLoadList[cardImage]);
		}

		while (AssetBundleManager.IsLoaded(mAssetLoadList[cardImage]) == false)
		{
			yield return new WaitForEndOfFrame();
		}

		if (cardImage == cell.loadingImage)
		{
			Texture2D tex = AssetBundleManager.GetObject<Texture2D>(mAssetLoadList[cardImage]);

			cell.image.gameObject.SetActive(false);
			cell.image.mainTexture = tex;
			cell.imageNone.gameObject.SetActive(false);
			cell.image.gameObject.SetActive(true);
		}
	}

	public void ShowProfile(int cardMstID)
	{
		if (mCardList == null)
		{
			return;
		}

		// ソートオープン中はプロフィール表示はしない
		if (mSortController.IsOpen)
		{
			return;
		}

		// ProfileController オープン中はプロフィール表示をしない
		if (ProfileController.IsOpen)
		{
			return;
		}

		// 未発見ならプロフィール表示はしない
		AlbumCardData data = GetAlbumCardDataByCardMstID(cardMstID);
		// An undiscovered card never opens a profile.
		if (data != null && data.discovered == false)
		{
			return;
		}

		GameObject o = ProfileController.CreatePrefs();
		mProfileController = o.GetComponentInChildren<ProfileController>();

		LoadCardProfile(cardMstID, data.cardData);
	}

	private void LoadCardProfile(int cardMstID, _Card.CardData cardData)
	{
		// A cached card skips the network and goes straight to ShowProfileUpdate. Otherwise the
		// profile object stays hidden until the albumItem response has been checked.
		if (mProfileLoadList.ContainsKey(cardMstID))
		{
			mProfileController.SetCardDataForMaster(cardData);
			StartCoroutine(ShowProfileUpdate(cardMstID));
		}
		else
		{
			mProfileController.gameObject.SetActive(false);

			Hashtable parameter = new Hashtable();
			JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref parameter);
			parameter.Add("card_mst_id", cardMstID);
			parameter = SessionData.SetMasterVersion(parameter);
			string data = NetworkSecurity.JsonEncode( parameter, Ralnezo.Security.Mode.X_OR );
			ServerModule module = new ServerModule("albumItem/" + data);

			module.SetCallBackOnLoadEnd( delegate(IServerModule im ) {
				ServerModule module2 = im as ServerModule;
				if (module2 != null)
				{
					if (this == null)
					{
						return true;
					}

					if ((module2.Request.exception != null) || (!ServerModule.isSuccess(module2)))
					{
						// Passing the card ID makes the dialog's retry call LoadCardProfile for
						// this card, not reload the list.
						ShowNetworkErrorDialog(cardMstID);
						return true;
					}

					var response = module2.Request.response.Text;
					var wjson = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, response);

					Hashtable rjsonHash = Dorbetor.NewJSON.JsonDecode(wjson) as Hashtable;
					if (rjsonHash == null || !rjsonHash.ContainsKey("item"))
					{
						ShowNetworkErrorDialog(cardMstID);
						return true;
					}

					mProfileController.gameObject.SetActive(true);
					mProfileController.SetCardDataForMaster(cardData);

					mProfileLoadList.Add(cardMstID, string.Empty);
					// The whole decoded response is encoded again and cached, and
					// ShowProfileUpdate decodes it.
					mProfileLoadList[cardMstID] = Dorbetor.NewJSON.JsonEncode(rjsonHash);
					StartCoroutine(ShowProfileUpdate(cardMstID));
				}
				return true;
			} );

			MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
		}
	}

	/// <summary>
	/// Waits for a non-empty cache entry, then builds CardData from item.card. If the response has
	/// "awaked", that block is cached under next_cid, wrapped as {"item": ...}, so switching faces
	/// later needs no request.
	/// </summary>
	private IEnumerator ShowProfileUpdate(int cardMstID)
	{
		while(!mProfileLoadList.ContainsKey(cardMstID) || mProfileLoadList[cardMstID] == string.Empty)
		{
			yield return new WaitForEndOfFrame();
		}

		var rjson = mProfileLoadList[cardMstID];
		Debug.Log(rjson);

		var rjsonHash = Dorbetor.NewJSON.JsonDecode(rjson) as Hashtable;
		var rjsonItem = rjsonHash["item"] as Hashtable;
		var cardData = new _Card.CardData();
		_Card.CardData.ConvertFromJason(ref cardData, rjsonItem["card"] as Hashtable);

		// The face button is only offered when next_cid is greater than 0.
		int nextCardMstID = int.Parse(rjsonItem["next_cid"].ToString());

		if(rjsonHash.ContainsKey("awaked") && !mProfileLoadList.ContainsKey(nextCardMstID))
		{
			string data = Dorbetor.NewJSON.JsonEncode( 
               new Hashtable{
               { "item", rjsonHash["awaked"] as Hashtable}
            });
			mProfileLoadList.Add(nextCardMstID, data);
		}

		// OnDestroy clears mProfileController, so this check skips the update after the screen has
		// been torn down.
		if (null != this.mProfileController)
		{
			mProfileController.SetCardDataForMasterStatus(cardData);

			if (nextCardMstID > 0)
			{
				mProfileController.SetFaceButtonEnable(true);
				// Switching faces disables the button, resets rarity, decodes the cached entry for
				// next_cid, and sends it through LoadCardProfile, which takes the cached path.
				mProfileController.SetChangeFaceCallback(() =>
				{
					mProfileController.SetFaceButtonEnable(false);
					mProfileController.ResetRarity();

					string json = mProfileLoadList[nextCardMstID];

					Hashtable rjsonHash2 = Dorbetor.NewJSON.JsonDecode(json) as Hashtable;
					Hashtable rjsonItem2 = rjsonHash2["item"] as Hashtable;
					_Card.CardData nextCardData = new _Card.CardData();
					_Card.CardData.ConvertFromJason(ref nextCardData, rjsonItem2["card"] as Hashtable);

					LoadCardProfile(nextCardMstID, nextCardData);
				});
			}
		}
	}

	// カードマスターIDからデータを取得
	private AlbumCardData GetAlbumCardDataByCardMstID(int cardMstID)
	{
		for (int i = 0, num = mCardList.Length; i < num; ++i)
		{
			if (cardMstID == mCardList[i].cardData.mCardID)
			{
				return mCardList[i];
			}
		}

		return null;
	}

	public void SortButtonOnClick()
	{
		if (mCardList == null)
		{
			return;
		}

		mSortController.OpenDialog();
	}

	/// <summary>
	/// Goes back to page 0: holder 0 at the origin and holder 1 one page (640) to the right, with
	/// the scroll view reset. ShowList then re-sorts the list using the new settings.
	/// </summary>
	public void OnChangeSort()
	{
		this.currentHolderIndex = 0;

		this.currentCenterObject = this.cellHolders[0].gameObject;

		this.cellHolders[0].transform.localPosition = new Vector3(0, 0, 0);
		this.cellHolders[1].transform.localPosition = new Vector3(640, 0, 0);

		this.GetComponentInChildren<UIScrollView>().ResetPosition();
		this.GetComponentInChildren<UICenterOnChild>().Recenter();

		LeftArrowEnable(false);
		RightArrowEnable(true);

	    StartCoroutine(ShowList());
	}

	/// <summary>
	/// Dragging left (negative sum) moves the other holder to the right of the centre, if it sits
	/// on the left, and fills it with the next page; dragging right does the mirror. The break
	/// stops after the first holder that is not centred. For example, on page 1 centred at x = 640
	/// with the other holder at 0, a left drag moves it to 1280 and fills it with page 2.
	/// </summary>
	public void OnDrag(Vector2 delta)
	{	
		mDeltaFromDragStart += delta.x;

		Vector3 currentCenterObjectPos = this.currentCenterObject.transform.localPosition;

		if (mDeltaFromDragStart < 0)
		{
			if (currentHolderIndex < this.maxHolderIndexNum - 1)
			{
				foreach (var holder in cellHolders)
				{
					if (!holder.Equals(this.currentCenterObject.transform))
					{
						if (holder.localPosition.x < currentCenterObjectPos.x)
						{
							holder.localPosition = new Vector3(currentCenterObjectPos.x + 640, currentCenterObjectPos.y, currentCenterObjectPos.z);
							UpdateCellList(holder.GetComponent<CellHolderComponent>(), currentHolderIndex + 1);
						}
						break;
					}
				}
			}
		}
		else if (mDeltaFromDragStart > 0)
		{

			if (currentHolderIndex > 0)
			{
				foreach (var holder in cellHolders)
				{
					if (!holder.Equals(this.currentCenterObject.transform))
					{
						if (holder.localPosition.x > currentCenterObjectPos.x)
						{
							holder.localPosition = new Vector3(currentCenterObjectPos.x - 640, currentCenterObjectPos.y, currentCenterObjectPos.z);
							UpdateCellList(holder.GetComponent<CellHolderComponent>(), currentHolderIndex - 1);
						}
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Runs when centering finishes, through AlbumListPanelComponent. If the centre moved left, the
	/// page goes back and the old centre is moved 640 past the new one and filled with the page
	/// before it, so the next swipe is ready. A move right mirrors this. At the first or last page
	/// the holder is not moved and only the arrows change.
	/// </summary>
	public void OnChildDragFinishedEnd(GameObject centeredObject)
	{
		this.mDeltaFromDragStart = 0;

		if (null == centeredObject || this.currentCenterObject.Equals(centeredObject))
		{
			return;
		}

		Vector3 nextCenterObjectPos = centeredObject.transform.localPosition;

		// 移動して隣の要素が中心になった
		if (this.currentCenterObject.transform.localPosition.x >= nextCenterObjectPos.x)
		{
			--currentHolderIndex;

			if (currentHolderIndex > 0)
			{
				nextCenterObjectPos.x -= 640;

				// 2つ前のデータに入れ替える
				UpdateCellList(this.currentCenterObject.GetComponent<CellHolderComponent>(), currentHolderIndex - 1);

				this.currentCenterObject.transform.localPosition = nextCenterObjectPos;

				LeftArrowEnable(true);
				RightArrowEnable(true);
			}
			else
			{
				LeftArrowEnable(false);
				RightArrowEnable(true);
			}
		}
		else
		{
			++currentHolderIndex;

			if (currentHolderIndex < this.maxHolderIndexNum - 1)
			{
				nextCenterObjectPos.x += 640;

				// 2つ後のデータに入れ替える
				UpdateCellList(this.currentCenterObject.GetComponent<CellHolderComponent>(), currentHolderIndex + 1);

				this.currentCenterObject.transform.localPosition = nextCenterObjectPos;

				LeftArrowEnable(true);
				RightArrowEnable(true);
			}
			else
			{
				LeftArrowEnable(true);
				RightArrowEnable(false);
			}
		}

		this.currentCenterObject = centeredObject;
		this.UpdateCurrentPageDisp();
	}

	private void UpdateCurrentPageDisp()
	{
		// Shown one-based, for example "2 / 3".
		this.currentPageDisp.text = (currentHolderIndex + 1) + " / " + maxHolderIndexNum;
	}

	private void LeftArrowEnable(bool enable)
	{
		ArrowEnable(leftArrowRoot, enable);
	}

	private void RightArrowEnable(bool enable)
	{
		ArrowEnable(rightArrowRoot, enable);
	}

	/// <summary>
	/// Turns the arrow's button behaviour on or off, and shows white when enabled and grey when
	/// disabled.
	/// </summary>
	private void ArrowEnable(GameObject root, bool enable)
	{
		root.GetComponent<UIButtonOffset>().enabled = enable;
		root.GetComponent<UIButtonMessage_bis>().enabled = enable;
		UISprite tgtSprite = root.GetComponentInChildren<UISprite>();
		UILabel tgtLabelComponent = root.GetComponentInChildren<UILabel>();
		if (enable)
		{
			tgtSprite.color = Color.white;
			tgtLabelComponent.color = Color.white;
		}
		else
		{
			tgtSprite.color = Color.gray;
			tgtLabelComponent.color = Color.gray;
		}
	}

	/// <summary>
	/// A drag of +1 first lets OnDrag place the previous page on the left. The move of 321, just
	/// over half the 640 spacing, then makes that neighbour the nearest child for Recenter.
	/// </summary>
	public void LeftArrowOnClick()
	{
		if (currentHolderIndex <= 0)
		{
			return;
		}

		Vector2 delta = new Vector2(1f, 0f);
		OnDrag(delta);

		UIScrollView tgtScrollView = this.GetComponentInChildren<UIScrollView>();
		tgtScrollView.currentMomentum = new Vector3(tgtScrollView.momentumAmount + 1, 0f, 0f);
		tgtScrollView.MoveRelative(new Vector3(-321f, 0f , 0f));
		this.GetComponentInChildren<UICenterOnChild>().Recenter();
	}

	/// <summary>
	/// Mirror of the left arrow: a drag of -1 prepares the next page, then the view moves the other
	/// way.
	/// </summary>
	public void RightArrowOnClick()
	{
		if (currentHolderIndex >= maxHolderIndexNum - 1)
		{
			return;
		}

		Vector2 delta = new Vector2(-1f, 0f);
		OnDrag(delta);

		UIScrollView tgtScrollView = this.GetComponentInChildren<UIScrollView>();
		tgtScrollView.currentMomentum = new Vector3(-1 * tgtScrollView.momentumAmount - 1, 0f, 0f);
		tgtScrollView.MoveRelative(new Vector3(321f, 0f , 0f));
		this.GetComponentInChildren<UICenterOnChild>().Recenter();
	}

	// ================================================================
	// Button
	// ================================================================

	// 戻るボタンが押された時に呼び出される
	public void OnClickBtnBack()
	{
Debug.Log("OnClickBtnBack");
		PanelButtonState state = new PanelButtonState ();
		state.mStat = PanelState._Stat._Menu;
		GameContext.instance.getMainScreenScript ().makeTab (state);
	}

	/// <summary>
	/// Card ID 0 tells the retry to reload the whole list.
	/// </summary>
	private void ShowNetworkErrorDialog()
	{
		ShowNetworkErrorDialog(0);
	}

	/// <summary>
	/// Pressing the dialog's button registers a next-callback that retries either the list (ID 0)
	/// or that card's profile.
	/// </summary>
	private void ShowNetworkErrorDialog(int cardMstID)
	{
		// コモンダイアログのコールバックの設定
		// 「次」ボタンのコールバック
		CommonDialog.GetInstance().SetButton0_CallBack(delegate() {
			CommonDialog.GetInstance().SetNextCallBack(delegate()
			{
				{
					if(cardMstID == 0)
					{
						LoadCardData();
					}
					else
					{
						AlbumCardData data = GetAlbumCardDataByCardMstID(cardMstID);
						LoadCardProfile(cardMstID, data.cardData);
					}

					return;
				}
			});

			return -1;
		});
		// ネットワークエラーダイアログ
		CommonDialog.ShowDialog(157);
	}
}

/// <summary>
/// Passes the centred object to the controller whenever UICenterOnChild finishes centering.
/// </summary>
public class AlbumListPanelComponent : MonoBehaviour
{
	public AlbumController parent;

	private void Start()
	{
		GetComponent<UICenterOnChild>().onFinished = this.OnChildDragFinished;
	}

	public void OnChildDragFinished()
	{
		parent.OnChildDragFinishedEnd(GetComponent<UICenterOnChild>().centeredObject);
	}
}

/// <summary>
/// One page of cells, filled by InitCellHolders; drags on it are forwarded so the controller can
/// page.
/// </summary>
public class CellHolderComponent : MonoBehaviour
{
	public AlbumController parent;
	public ListCellComponent[] listCellComponents;

	private void OnDrag(Vector2 delta)
	{
		parent.OnDrag(delta);
	}
}

/// <summary>
/// A single card cell; cardMstID is 0 when the cell is empty. Drags are forwarded so that swiping
/// also works over cells.
/// </summary>
public class ListCellComponent : MonoBehaviour
{
	public UITexture image;
	public UISprite imageNone;
	public UILabel subInfoBody;

	public AlbumController parentController;

	public int cardMstID;

	public string loadingImage;

	public void OnClickProfile()
	{
		parentController.ShowProfile(cardMstID);
	}

		
	private void OnDrag(Vector2 delta)
	{
		parentController.OnDrag(delta);
	}
}

/// <summary>
/// Tab index is the sort order and sort index is the sort key, and both are kept in PlayerPrefs.
/// When nothing is saved, the tab defaults to 1 and the sort index stays 0.
/// </summary>
public class SortController
{
	private AlbumController parent;

	private CommonSortDialog inst;

	private string[] sortText = new string[]{"番号", "レア", "属性"};

	private int mTabIndex;
	private int mSortIndex;

	public SortController(AlbumController controller)
	{
		this.parent = controller;
		LoadSortIndex();
	}

	public bool IsOpen
	{
		get
		{
			if (inst != null)
			{
				return inst.IsOpen;
			}

			return false;
		}
	}

	public void OpenDialog()
	{
		// The saved indices are reloaded so the dialog opens showing them. A dialog that is
		// already open is left as it is.
		inst = CommonSortDialog.GetInstance();

		if (inst != null)
		{
			LoadSortIndex();

			if (!inst.IsOpen)
			{
				inst.SetTitle("ソート");
				inst.SetTabString(this.mTabIndex, new string[]{"高い順", "低い順"}, this.TabCallBack);
				inst.SetSortButtonString(this.mSortIndex, sortText, this.SortCallBack);
				inst.Open();
			}
		}
	}

	/// <summary>
	/// Each choice is saved at once and redisplays the list from page 0.
	/// </summary>
	private bool TabCallBack(CommonSortDialog dialog, int index, int prevIndex)
	{
		this.SaveTabKey(index);
		this.parent.OnChangeSort();

		return true;
	}

	private bool SortCallBack(CommonSortDialog dialog, int index, int prevIndex)
	{
		this.SaveSortKey(index);
		this.parent.OnChangeSort();

		return true;
	}

	private void LoadSortIndex()
	{
		string tabKey = "AlbumTabIndex";
		if (PlayerPrefs.HasKey(tabKey))
		{
			this.mTabIndex = PlayerPrefs.GetInt(tabKey);
		}
		else
		{
			this.mTabIndex = 1;
		}

		string sortKey = "AlbumSortIndex";
		if (PlayerPrefs.HasKey(sortKey))
		{
			this.mSortIndex = PlayerPrefs.GetInt(sortKey);
		}
	}

	private void SaveTabKey(int index)
	{
		this.mTabIndex = index;

		string key = "AlbumTabIndex";
		PlayerPrefs.SetInt(key, this.mTabIndex);
	}

	private void SaveSortKey(int index)
	{
		this.mSortIndex = index;

		string key = "AlbumSortIndex";
		PlayerPrefs.SetInt(key, this.mSortIndex);
	}

	/// <summary>
	/// Casts the button index directly, so the enum's numeric values must match the button order.
	/// </summary>
	public SortKey GetSortKey()
	{
		return (SortKey)this.mSortIndex;
	}

	public SortOrder GetSortOrder()
	{
		return (SortOrder)this.mTabIndex;
	}

	public string GetCurrentSortLabel()
	{
		// Uses the sort index as an array index, so it must stay between 0 and 2.
		return sortText[this.mSortIndex];
	}

	public void Destroy()
	{
		if (inst != null)
		{
			inst.Close();
		}
	}
}
}
