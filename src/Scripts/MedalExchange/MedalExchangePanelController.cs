/*
 * Runs a medal exchange screen as a state machine held in mMode and stepped each frame by Update,
 * with handlers such as LOADING_HTTP_Init named for its states. The list request is parsed by
 * ListRecvResult into mItemData per display group, and LOADING_HTTP_Term builds one reusable row
 * per item of the largest group. SCROLL_IN_START fills rows for mDispGroup and waits for
 * thumbnails, then the list tweens in and rests in WAITING. There, group buttons scroll out and
 * back in, and an exchange moves to EXCHANGING until its result dialog closes. Thumbnail loads are
 * shared through mAssetLoadList and released in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MedalExchange
{
	public class MedalExchangePanelController : MonoBehaviour
	{
		/// <summary>
		/// Numbers start at 1 because setJsonList casts the parsed list key straight to this type;
		/// a key "_2" becomes 2, FUSION, and the cast does not check that the number is a named
		/// member.
		/// </summary>
		public enum DispGroup
		{
			ATTENTION = 1,
			FUSION,
			ITEM
		}

		/// <summary>
		/// Pairs the cache key used in mAssetLoadList with which loader builds the thumbnail.
		/// </summary>
		private class ImageKey
		{
			public enum Type
			{
				CARD,
				ASSET
			}

			public string key;

			public ImageKey.Type type;
		}

		private enum Mode
		{
			LOADING_HTTP,
			SCROLL_IN_START,
			SCROLL_IN,
			SCROLL_OUT,
			WAITING,
			EXCHANGING
		}

		private delegate void VoidDelegate();

		[HideInInspector]
		public MedalExchangePanelController.DispGroup mDispGroup;

		/// <summary>
		/// Rebuilt from scratch on every list response, including the one that follows an exchange.
		/// </summary>
		private Dictionary<MedalExchangePanelController.DispGroup, MedalExchangeItemData[]> mItemData;

		public GameObject mMedalExchangeItemPrefab;

		/// <summary>
		/// Row pool sized to the largest group; CreatePanel hides rows past the current group's
		/// item count.
		/// </summary>
		private MedalExchangeItemComponent[] mItemComponents;

		/// <summary>
		/// Loads keyed by ImageKey.key, shared by every row and group that uses the same image;
		/// entries are only added here and all are released in OnDestroy.
		/// </summary>
		private Dictionary<string, AssetBundleManager.AssetBundleLoading> mAssetLoadList = new Dictionary<string, AssetBundleManager.AssetBundleLoading>();

		public GameObject mContainerAll;

		public GameObject mContainerAnchor;

		public ButtonToggleComponent mBtnShowGroup1;

		public ButtonToggleComponent mBtnShowGroup2;

		public ButtonToggleComponent mBtnShowGroup3;

		public UILabel mLabelTitle;

		public UILabel mLabelMedalNum1;

		public UILabel mLabelMedalNum2;

		public GameObject mListArea;

		public UISprite mSpriteBG;

		public GameObject mBannerArea;

		public UITexture mTexBanner;

		public UILabel mLabelBannerComment;

		public UILabel mLabelBannerDate;

		/// <summary>
		/// Panel state name taken from the banner data, parsed only when the banner is clicked.
		/// </summary>
		private string mBannerJumpMenu = string.Empty;

		private ProfileController mProfileController;

		/// <summary>
		/// Set by the scroll methods and cleared only by OnFinishAnimation; SCROLL_IN and
		/// SCROLL_OUT wait on it.
		/// </summary>
		private bool mIsTweenAnimation;

		private bool mShowBanner;

		private Util.Request mExchageRequest;

		private Util.Request mListRequest;

		/// <summary>
		/// Remembered so the result dialog in RecvResult can look up the exchanged item's name.
		/// </summary>
		private int mMedalExchangeID;

		private Util.Mode<MedalExchangePanelController, MedalExchangePanelController.Mode> mMode;

		public int debugID;

		private void Start()
		{
			// On this early return mMode stays null, so Update does nothing and the panel stays
			// idle.
			if (!MonoBehaviourSingleton<AssetBundleManager>.IsInstance() || !AssetBundleManager.Ready())
			{
				return;
			}
			this.mDispGroup = MedalExchangePanelController.DispGroup.ATTENTION;
			this.mItemComponents = new MedalExchangeItemComponent[0];
			this.mListArea.gameObject.SetActive(false);
			this.mBtnShowGroup1.gameObject.SetActive(false);
			this.mBtnShowGroup2.gameObject.SetActive(false);
			this.mBtnShowGroup3.gameObject.SetActive(false);
			this.SetMedalNum();
			this.mMode = new Util.Mode<MedalExchangePanelController, MedalExchangePanelController.Mode>(this);
			this.mMode.Set(MedalExchangePanelController.Mode.LOADING_HTTP);
		}

		private void Update()
		{
			if (this.mMode != null)
			{
				this.mMode.Proc();
			}
		}

		public void OnDestroy()
		{
			// Coroutines stop first so no ShowThumbnail loop keeps reading mAssetLoadList entries
			// after they are released below.
			base.StopAllCoroutines();
			if (this.mItemComponents != null)
			{
				MedalExchangeItemComponent[] array = this.mItemComponents;
				for (int i = 0; i < array.Length; i++)
				{
					MedalExchangeItemComponent medalExchangeItemComponent = array[i];
					UnityEngine.Object.Destroy(medalExchangeItemComponent.gameObject);
				}
			}
			this.mItemComponents = null;
			if (this.mAssetLoadList != null)
			{
				using (Dictionary<string, AssetBundleManager.AssetBundleLoading>.KeyCollection.Enumerator enumerator = this.mAssetLoadList.Keys.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						string current = enumerator.Current;
						AssetBundleManager.Release(this.mAssetLoadList[current]);
					}
				}
				this.mAssetLoadList.Clear();
			}
			// Ends a profile view only while one is open, such as one opened by ShowCardDetail.
			if (ProfileController.IsOpen)
			{
				this.mProfileController.EndProfile();
				this.mProfileController = null;
			}
		}

		private void LOADING_HTTP_Init()
		{
			this.LoadList();
		}

		private void LOADING_HTTP_Term()
		{
			// Runs after ListRecvResult has filled mItemData, because that method parses the list
			// before it changes the mode.
			this.PlacePrefabs();
		}

		private void SCROLL_IN_START_Init()
		{
			this.CreatePanel();
		}

		/// <summary>
		/// Checks the loads each frame and stops at the first unfinished one, running AssetErrCheck
		/// on it; once all are loaded, or none exist, the mode moves on.
		/// </summary>
		private void SCROLL_IN_START_Proc()
		{
			if (!AssetBundleManager.Ready())
			{
				return;
			}
			bool flag = true;
			using (Dictionary<string, AssetBundleManager.AssetBundleLoading>.KeyCollection.Enumerator enumerator = this.mAssetLoadList.Keys.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					string current = enumerator.Current;
					if (!AssetBundleManager.IsLoaded(this.mAssetLoadList[current]))
					{
						GameContext.instance.AssetErrCheck<Texture2D>(this.mAssetLoadList[current]);
						flag = false;
						break;
					}
				}
			}
			if (flag)
			{
				this.mMode.Set(MedalExchangePanelController.Mode.SCROLL_IN);
			}
		}

		private void SCROLL_IN_START_Exit()
		{
		}

		private void SCROLL_IN_Init()
		{
			this.mListArea.gameObject.SetActive(true);
			this.mBtnShowGroup1.gameObject.SetActive(true);
			this.mBtnShowGroup2.gameObject.SetActive(true);
			this.mBtnShowGroup3.gameObject.SetActive(true);
			this.ScrollInFromRight();
		}

		private void SCROLL_IN_Proc()
		{
			// Stays here until OnFinishAnimation clears the flag at the end of the tween.
			if (!this.mIsTweenAnimation)
			{
				this.mMode.Set(MedalExchangePanelController.Mode.WAITING);
			}
		}

		private void SCROLL_OUT_Init()
		{
			this.ScrollOutToLeft();
		}

		private void SCROLL_OUT_Proc()
		{
			if (!this.mIsTweenAnimation)
			{
				// Going back to SCROLL_IN_START makes CreatePanel refill the rows for the group
				// chosen by the button.
				this.mMode.Set(MedalExchangePanelController.Mode.SCROLL_IN_START);
			}
		}

		/// <summary>
		/// Sends an empty parameter table and reuses one Request object for every reload, including
		/// the retries from the error dialogs.
		/// </summary>
		private void LoadList()
		{
			Hashtable hashtable = new Hashtable();
			if (this.mListRequest == null)
			{
				this.mListRequest = new Util.Request();
			}
			this.mListRequest.Start("medalExchange/list/", hashtable, new Util.Request.ErrorDelegate(this.ListErrorProc), new Util.Request.RecvDelegate(this.ListRecvResult));
		}

		public bool ListErrorProc(Hashtable rjsonHash)
		{
			// A null response or one with an "err" key shows the retry dialog and returns true;
			// any other response returns false.
			if (rjsonHash == null || rjsonHash.ContainsKey("err"))
			{
				this.ShowNetworkErrorDialog();
				return true;
			}
			return false;
		}

		public void ListRecvResult(Hashtable rjsonHash)
		{
			// Unity makes a destroyed component compare equal to null, so this skips responses
			// that arrive after the panel is gone.
			if (this == null)
			{
				return;
			}
			this.mContainerAll.SetActive(true);
			Hashtable rjsonLists = rjsonHash["list"] as Hashtable;
			this.setJsonList(rjsonLists);
			// The banner block is optional; its url is joined to the contents base URL, and its
			// jump_menu is kept for OnClickBanner.
			if (rjsonHash.Contains("banner"))
			{
				this.mShowBanner = true;
				Hashtable hashtable = rjsonHash["banner"] as Hashtable;
				this.mLabelBannerComment.text = hashtable["comment"].ToString();
				this.mLabelBannerDate.text = hashtable["date"].ToString();
				this.mBannerJumpMenu = hashtable["jump_menu"].ToString();
				string url = GameContext.instance.mSystemData.ContentsUrl + hashtable["url"].ToString();
				this.LoadBannerTexture(url);
			}
			this.mMode.Set(MedalExchangePanelController.Mode.SCROLL_IN_START);
		}

		/// <summary>
		/// Each list key has its underscores removed and is parsed as a group number; for example
		/// "_1" with three entries becomes ATTENTION with an array of three. A key that int.Parse
		/// rejects throws.
		/// </summary>
		private void setJsonList(Hashtable rjsonLists)
		{
			this.mItemData = new Dictionary<MedalExchangePanelController.DispGroup, MedalExchangeItemData[]>();
			foreach (string current in rjsonLists.Keys)
			{
				ArrayList arrayList = rjsonLists[current] as ArrayList;
				int count = arrayList.Count;
				int num = int.Parse(current.Replace("_", string.Empty));
				MedalExchangePanelController.DispGroup dispGroup = (MedalExchangePanelController.DispGroup)num;
				if (!this.mItemData.ContainsKey(dispGroup))
				{
					// A group already present keeps its first array, and later entries for it are
					// written into that array by index.
					this.mItemData.Add(dispGroup, new MedalExchangeItemData[count]);
				}
				for (int i = 0; i < count; i++)
				{
					this.mItemData[dispGroup][i] = new MedalExchangeItemData();
					MedalExchangeItemData.SetData(arrayList[i] as Hashtable, ref this.mItemData[dispGroup][i]);
				}
			}
		}

		/// <summary>
		/// Destroys the old rows, then makes as many rows as the longest group. With group lengths
		/// 4, 7 and 2 it builds 7 rows at y 0, -266, and on down to -1596.
		/// </summary>
		private void PlacePrefabs()
		{
			if (this.mItemComponents != null)
			{
				MedalExchangeItemComponent[] array = this.mItemComponents;
				for (int i = 0; i < array.Length; i++)
				{
					MedalExchangeItemComponent medalExchangeItemComponent = array[i];
					UnityEngine.Object.Destroy(medalExchangeItemComponent.gameObject);
				}
			}
			this.mItemComponents = null;
			int num = 0;
			Dictionary<MedalExchangePanelController.DispGroup, MedalExchangeItemData[]>.KeyCollection.Enumerator enumerator = this.mItemData.Keys.GetEnumerator();
			while (enumerator.MoveNext())
			{
				MedalExchangePanelController.DispGroup current = enumerator.Current;
				if (this.mItemData[current].Length > num)
				{
					num = this.mItemData[current].Length;
				}
			}
			this.mItemComponents = new MedalExchangeItemComponent[num];
			for (int j = 0; j < num; j++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(this.mMedalExchangeItemPrefab) as GameObject;
				this.mItemComponents[j] = gameObject.GetComponent<MedalExchangeItemComponent>();
				this.mItemComponents[j].parent = this;
				gameObject.transform.parent = this.mListArea.transform;
				gameObject.transform.localPosition = new Vector3(0f, (float)(-266 * j), -10f);
			}
		}

		/// <summary>
		/// Silver medal count goes to the first label and gold to the second, each with a fixed
		/// suffix.
		/// </summary>
		private void SetMedalNum()
		{
			int assetCount = GameContext.instance.GetAssetCount(Item.CountGroup.BATTLE_MEDAL_SILVER);
			int assetCount2 = GameContext.instance.GetAssetCount(Item.CountGroup.BATTLE_MEDAL_GOLD);
			this.mLabelMedalNum1.text = assetCount + "枚";
			this.mLabelMedalNum2.text = assetCount2 + "枚";
		}

		private void CreatePanel()
		{
			// Stopping coroutines keeps thumbnail loads started for the previous group from
			// writing into rows that are being reused.
			base.StopAllCoroutines();
			int num = this.mItemComponents.Length;
			for (int i = 0; i < num; i++)
			{
				this.mItemComponents[i].gameObject.SetActive(false);
				if (this.mItemData.ContainsKey(this.mDispGroup) && i < this.mItemData[this.mDispGroup].Length)
				{
					int assetCount = GameContext.instance.GetAssetCount(this.mItemData[this.mDispGroup][i].mTargetMedal);
					bool enable = true;
					// A row is disabled when the held medals are fewer than its cost or when mRest
					// is 0.
					if (assetCount < this.mItemData[this.mDispGroup][i].mMedalNum)
					{
						enable = false;
					}
					if (this.mItemData[this.mDispGroup][i].mRest == 0)
					{
						enable = false;
					}
					this.mItemComponents[i].SetData(this.mItemData[this.mDispGroup][i], enable);
					base.StartCoroutine(this.ShowThumbnail(this.mItemComponents[i], this.mItemData[this.mDispGroup][i].mAssetTypeID, this.mItemData[this.mDispGroup][i].mImage));
					this.mItemComponents[i].gameObject.SetActive(true);
				}
			}
			// The button for the group now on screen is disabled, and the other two stay enabled.
			this.mBtnShowGroup1.SetEnable(this.mDispGroup != MedalExchangePanelController.DispGroup.ATTENTION);
			this.mBtnShowGroup2.SetEnable(this.mDispGroup != MedalExchangePanelController.DispGroup.FUSION);
			this.mBtnShowGroup3.SetEnable(this.mDispGroup != MedalExchangePanelController.DispGroup.ITEM);
			this.mBannerArea.SetActive(this.mShowBanner);
			float num2 = 0f;
			// Sizes follow row count and banner. With 5 items and a banner, the list spans 1330,
			// the background is 1480 high, the anchor drops 200 and the panel is resized to 1980.
			int num3 = this.mShowBanner ? 200 : 0;
			this.mContainerAnchor.transform.localPosition = new Vector3(0f, (float)(-(float)num3), 0f);
			if (this.mItemData.ContainsKey(this.mDispGroup))
			{
				num2 = (float)(266 * this.mItemData[this.mDispGroup].Length);
			}
			this.mSpriteBG.height = (int)num2 + 150;
			GameContext.instance.getMainScreenScript().mPanelHolderScript.resizePanel(num2 + 450f + (float)num3);
		}

		/// <summary>
		/// Waits until the bundle manager is ready. The first caller for a key creates and starts
		/// its load, and later callers reuse it. Each caller then waits until it is loaded and puts
		/// the texture on its row's image.
		/// </summary>
		private IEnumerator ShowThumbnail(MedalExchangeItemComponent itemComponent, Item.AssetTypeID assetTypeID, string itemImage)
		{
			while (!AssetBundleManager.Ready())
			{
				yield return new WaitForEndOfFrame();
			}
			MedalExchangePanelController.ImageKey imageKey = this.getImagekey(assetTypeID, itemImage);
			if (!this.mAssetLoadList.ContainsKey(imageKey.key))
			{
				MedalExchangePanelController.ImageKey.Type type = imageKey.type;
				if (type != MedalExchangePanelController.ImageKey.Type.CARD)
				{
					if (type == MedalExchangePanelController.ImageKey.Type.ASSET)
					{
						this.mAssetLoadList.Add(imageKey.key, Item.ItemAssetMstData.GetItemThumbnailLoader(itemImage));
					}
				}
				else
				{
					this.mAssetLoadList.Add(imageKey.key, _Card.CardData.GetSmallCardAssetLoader(itemImage));
				}
				AssetBundleManager.LoadStart<GameObject>(this.mAssetLoadList[imageKey.key]);
			}
			if (this.mAssetLoadList.ContainsKey(imageKey.key))
			{
				while (!AssetBundleManager.IsLoaded(this.mAssetLoadList[imageKey.key]))
				{
					yield return new WaitForEndOfFrame();
				}
				Texture2D tex = AssetBundleManager.GetObject<Texture2D>(this.mAssetLoadList[imageKey.key]);
				// The image object is switched off while its texture is replaced and on again
				// afterwards.
				itemComponent.mImage.gameObject.SetActive(false);
				itemComponent.mImage.mainTexture = tex;
				itemComponent.mImage.gameObject.SetActive(true);
			}
			imageKey = null;
			yield break;
		}

		/// <summary>
		/// CARD_MASTER and CARD_DATA use the card loader and a "c:" prefix, and any other type uses
		/// the item loader and "a:". The same name "x" gives two cache entries, "c:x" and "a:x".
		/// </summary>
		private MedalExchangePanelController.ImageKey getImagekey(Item.AssetTypeID assetTypeId, string itemImage)
		{
			MedalExchangePanelController.ImageKey imageKey = new MedalExchangePanelController.ImageKey();
			if (assetTypeId != Item.AssetTypeID.CARD_MASTER && assetTypeId != Item.AssetTypeID.CARD_DATA)
			{
				imageKey.type = MedalExchangePanelController.ImageKey.Type.ASSET;
				imageKey.key = "a:" + itemImage;
			}
			else
			{
				imageKey.type = MedalExchangePanelController.ImageKey.Type.CARD;
				imageKey.key = "c:" + itemImage;
			}
			return imageKey;
		}

		/// <summary>
		/// Resets the tween before setting its ends, so it always runs from x 640 to 0 and keeps
		/// the current y and z.
		/// </summary>
		private void ScrollInFromRight()
		{
			this.mIsTweenAnimation = true;
			TweenPosition component = this.mListArea.GetComponent<TweenPosition>();
			component.ResetToBeginning();
			component.from = new Vector3(640f, component.transform.localPosition.y, component.transform.localPosition.z);
			component.to = new Vector3(0f, component.transform.localPosition.y, component.transform.localPosition.z);
			component.PlayForward();
		}

		/// <summary>
		/// Same as ScrollInFromRight but from x 0 to -640, moving the list off to the left.
		/// </summary>
		private void ScrollOutToLeft()
		{
			this.mIsTweenAnimation = true;
			TweenPosition component = this.mListArea.GetComponent<TweenPosition>();
			component.ResetToBeginning();
			component.from = new Vector3(0f, component.transform.localPosition.y, component.transform.localPosition.z);
			component.to = new Vector3(-640f, component.transform.localPosition.y, component.transform.localPosition.z);
			component.PlayForward();
		}

		/// <summary>
		/// Public so the tween's finish can clear the flag that SCROLL_IN and SCROLL_OUT wait on.
		/// </summary>
		public void OnFinishAnimation()
		{
			this.mIsTweenAnimation = false;
		}

		private void OnClickShowGroup1()
		{
			// Clicks are ignored in any mode but WAITING, so a scroll or an exchange in progress
			// is not restarted.
			if (this.mMode.Get() != MedalExchangePanelController.Mode.WAITING)
			{
				return;
			}
			this.mDispGroup = MedalExchangePanelController.DispGroup.ATTENTION;
			this.mMode.Set(MedalExchangePanelController.Mode.SCROLL_OUT);
		}

		private void OnClickShowGroup2()
		{
			if (this.mMode.Get() != MedalExchangePanelController.Mode.WAITING)
			{
				return;
			}
			this.mDispGroup = MedalExchangePanelController.DispGroup.FUSION;
			this.mMode.Set(MedalExchangePanelController.Mode.SCROLL_OUT);
		}

		private void OnClickShowGroup3()
		{
			if (this.mMode.Get() != MedalExchangePanelController.Mode.WAITING)
			{
				return;
			}
			this.mDispGroup = MedalExchangePanelController.DispGroup.ITEM;
			this.mMode.Set(MedalExchangePanelController.Mode.SCROLL_OUT);
		}

		/// <summary>
		/// Scans every group; the break leaves only the inner loop, so if several groups hold the
		/// ID the last one in dictionary order wins. Returns null when no group has it.
		/// </summary>
		private MedalExchangeItemData getItemData(int medalExchangeID)
		{
			MedalExchangeItemData result = null;
			foreach (MedalExchangePanelController.DispGroup current in this.mItemData.Keys)
			{
				int i = 0;
				int num = this.mItemData[current].Length;
				while (i < num)
				{
					if (this.mItemData[current][i].mMedalExchangeID == medalExchangeID)
					{
						result = this.mItemData[current][i];
						break;
					}
					i++;
				}
			}
			return result;
		}

		public void ShowExchangeDialog(int medalExchangeID)
		{
			MedalExchangeItemData itemData = this.getItemData(medalExchangeID);
			if (itemData == null)
			{
				return;
			}
			// A card reward is refused with dialog 138 when the number of held cards has reached
			// the player's box limit.
			if (itemData.mAssetTypeID == Item.AssetTypeID.CARD_MASTER)
			{
				int maxGangBox = GameContext.instance.mPlayerData.MaxGangBox;
				int num = GameContext.instance.mCardData.Length;
				if (num >= maxGangBox)
				{
					CommonDialog.ShowDialog(138);
					return;
				}
			}
			int medalNum = GameContext.instance.GetAssetCount(itemData.mTargetMedal);
			// Fills the dialog text with the item name, the held count and the count left after
			// paying. Holding 50 with a cost of 30 gives 50 and 20; the held count is read once,
			// before the dialog opens.
			CommonDialog.GetInstance().SetOpeningCallBack(delegate(ref string title, ref string contents, ref string button0, ref string button1, ref string button2)
			{
				contents = string.Format(contents, itemData.mName, medalNum, medalNum - itemData.mMedalNum);
			});
			// The confirm button does not exchange at once; it queues StartExchange to run after
			// the dialog moves on.
			CommonDialog.GetInstance().SetButton1_CallBack(delegate
			{
				CommonDialog.GetInstance().SetNextCallBack(delegate
				{
					this.StartExchange(medalExchangeID);
				});
				return -1;
			});
			CommonDialog.ShowDialog(25);
		}

		public void ShowCardDetail(int medalExchangeID)
		{
			MedalExchangeItemData itemData = this.getItemData(medalExchangeID);
			if (itemData == null)
			{
				return;
			}
			GameObject gameObject = ProfileController.CreatePrefs();
			// Kept so OnDestroy can end this profile view if it is still open.
			this.mProfileController = gameObject.GetComponentInChildren<ProfileController>();
			this.mProfileController.SetCardMst(itemData.mCardMst);
		}

		private void StartExchange(int medalExchangeID)
		{
			Debug.Log("me0");
			// Only runs from WAITING. Switching to EXCHANGING below then blocks group buttons and
			// further exchanges until the result flow sets a new mode.
			if (this.mMode.Get() != MedalExchangePanelController.Mode.WAITING)
			{
				return;
			}
			Debug.Log("me1");
			if (this.mExchageRequest == null)
			{
				this.mExchageRequest = new Util.Request();
			}
			this.mMedalExchangeID = medalExchangeID;
			Hashtable hashtable = new Hashtable();
			hashtable.Add("exid", medalExchangeID);
			Debug.Log("me2");
			this.mExchageRequest.Start("medalExchange/exec/", hashtable, new Util.Request.ErrorDelegate(this.ErrorProc), new Util.Request.RecvDelegate(this.RecvResult));
			this.mMode.Set(MedalExchangePanelController.Mode.EXCHANGING);
		}

		public void RecvResult(Hashtable rjsonHash)
		{
			if (this == null)
			{
				return;
			}
			// Refreshes items, assets, cards and player data from the response before anything is
			// shown, so the dialog and the rebuilt rows use the new values.
			Hashtable rjsonLists = rjsonHash["list"] as Hashtable;
			this.setJsonList(rjsonLists);
			GameContext.instance.UpdateAssetDataFromJson(rjsonHash);
			GameContext.instance.ExecuteCardCommandFromJson(rjsonHash);
			JsonConverter.FromJson<UserAccountData>(rjsonHash["user"] as Hashtable, ref GameContext.instance.mPlayerData);
			// Shows result dialog 26 once the current dialog has closed. Its button rebuilds the
			// rows, since group lengths may have changed, refreshes the medal counts and returns
			// to SCROLL_IN_START.
			base.StartCoroutine(this.ShowDialogWithWait(delegate
			{
				CommonDialog.GetInstance().SetOpeningCallBack(delegate(ref string title, ref string contents, ref string button0, ref string button1, ref string button2)
				{
					MedalExchangeItemData itemData = this.getItemData(this.mMedalExchangeID);
					contents = string.Format(contents, itemData.mName);
				});
				CommonDialog.GetInstance().SetButton0_CallBack(delegate
				{
					CommonDialog.GetInstance().SetNextCallBack(delegate
					{
						if (this != null)
						{
							this.PlacePrefabs();
							this.SetMedalNum();
							this.mMode.Set(MedalExchangePanelController.Mode.SCROLL_IN_START);
						}
					});
					return -1;
				});
				CommonDialog.ShowDialog(26);
			}));
		}

		public bool ErrorProc(Hashtable rjsonHash)
		{
			// Only error code "24" is handled here, with dialog 203 whose button reloads the list;
			// any other code returns false.
			string text = rjsonHash["err"] as string;
			if (text == "24")
			{
				CommonDialog.GetInstance().SetButton0_CallBack(delegate
				{
					this.LoadList();
					return -1;
				});
				CommonDialog.GetInstance().Show(203);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Polls until CommonDialog is no longer running, waits one more end of frame, then runs
		/// the callback.
		/// </summary>
		private IEnumerator ShowDialogWithWait(MedalExchangePanelController.VoidDelegate callback)
		{
			while (CommonDialog.GetInstance().IsExec())
			{
				yield return new WaitForEndOfFrame();
			}
			yield return new WaitForEndOfFrame();
			callback();
			yield break;
		}

		/// <summary>
		/// The banner texture stays hidden until the download returns one. A failed load logs the
		/// exception and leaves it hidden.
		/// </summary>
		private void LoadBannerTexture(string url)
		{
			ContentsModule contentsModule = new ContentsModule(url);
			contentsModule.SetCallBackOnLoadEnd(delegate(IServerModule mm)
			{
				ContentsModule contentsModule2 = mm as ContentsModule;
				if (contentsModule2 != null)
				{
					if (contentsModule2.Request.texture != null)
					{
						this.mTexBanner.mainTexture = contentsModule2.Request.texture;
						this.mTexBanner.gameObject.SetActive(true);
					}
					else if (contentsModule2.Exception != null)
					{
						contentsModule2.LogError("not find banner:" + contentsModule2.Exception.ToString());
					}
				}
				return true;
			});
			this.mTexBanner.gameObject.SetActive(false);
			MonoBehaviourSingleton<ServerManager>.GetInstance().Request(contentsModule);
		}

		private void OnClickBanner()
		{
			Debug.Log("OnClickBanner: " + this.mBannerJumpMenu);
			// Parsing ignores case. A name that is not a member of PanelState._Stat makes
			// Enum.Parse throw, and _null does nothing.
			PanelState._Stat stat = (PanelState._Stat)Enum.Parse(typeof(PanelState._Stat), this.mBannerJumpMenu, true);
			if (stat != PanelState._Stat._null)
			{
				GameContext.instance.getMainScreenScript().jumpPanel(stat);
			}
		}

		private void ShowNetworkErrorDialog()
		{
			// The dialog's button retries the list request through LoadList.
			CommonDialog.GetInstance().SetButton0_CallBack(delegate
			{
				this.LoadList();
				return -1;
			});
			CommonDialog.ShowDialog(157);
		}
	}
}
