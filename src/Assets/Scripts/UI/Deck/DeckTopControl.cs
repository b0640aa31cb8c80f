/*
 * Drives the deck edit top screen. It clones one deck panel per deck slot side by side in a scroll
 * view and centers the remembered or current deck. It routes panel clicks to profile display,
 * member change or sub-deck editing. A sub-deck edit is built locally and sent as an
 * editDeckCommit request. On success, the game context's deck data and every panel are refreshed,
 * and a before/after stats dialog follows. Card thumbnails are cached per image name and released
 * when the screen is destroyed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DeckEdit
{
	public class DeckTopControl : MonoBehaviour {
		
		/// <summary>
		/// Template panel. Awake hides it, and InitDeckInfo then reuses it as deck 0 while its
		/// clones fill the other slots.
		/// </summary>
		public DeckPanelComponent mDeckPanelOriginal;
		/// <summary>
		/// Inactive template that is cloned each time the sub-deck dialog opens. Its
		/// mCurrentDeckIndex tells the sub-deck buttons which deck to act on.
		/// </summary>
		public SubDeckEditDialog mSubDeckDialogContent;
		/// <summary>
		/// Its initial text is a format string, and Start fills in the player's maximum sub-deck
		/// count.
		/// </summary>
		public UILabel mLabelSubDeckDialogNum;

		public UICenterOnChild mCenterOnChild;
		/// <summary>
		/// One panel per deck slot, indexed by deck number.
		/// </summary>
		private DeckPanelComponent[] mDeckPanels;

		/// <summary>
		/// Asset loads keyed by card image name. Each image is requested once, and all loads are
		/// released in OnDestroy.
		/// </summary>
		Dictionary<String, AssetBundleManager.AssetBundleLoading> mAssetLoadList = new Dictionary<string, AssetBundleManager.AssetBundleLoading>();


		void Awake()
		{
			mDeckPanelOriginal.gameObject.SetActive(false);
		}

		// Use this for initialization
		void Start () {

			// When the asset bundle manager is missing or not ready, the screen stays
			// uninitialized and mDeckPanels stays null.
			if (!MonoBehaviourSingleton<AssetBundleManager>.IsInstance() || !AssetBundleManager.Ready())
			{
				return;
			}

			mCenterOnChild.onFinished =  new SpringPanel.OnFinished(OnChildDragFinished);

			mSubDeckDialogContent.gameObject.SetActive(false);
			mLabelSubDeckDialogNum.text = string.Format(mLabelSubDeckDialogNum.text, GameContext.instance.mPlayerData.MaxSubDeckNum);

			InitDeckInfo();

			// The main screen scroll bar stays hidden while this screen exists; OnDestroy turns it
			// back on.
			GameContext.instance.getMainScreenScript().setActiveScrollBar(false);
		}
		
		void OnDestroy()
		{

			// Pending thumbnail coroutines are stopped before the assets they wait on are
			// released.
			this.StopAllCoroutines();

			foreach (string key in mAssetLoadList.Keys)
			{
				AssetBundleManager.Release(mAssetLoadList[key]);
			}
			mAssetLoadList.Clear();

			// GameContext may already be gone here, so the scroll bar is restored only if it still
			// exists.
			if (GameContext.Exists())
			{
				GameContext.instance.getMainScreenScript().setActiveScrollBar(true);
			}
		}


		void InitDeckInfo()
		{

			int deckMax = GameContext.instance.mPlayerData.DeckMaxNum;
			//障害物となるパネルの補完
			mDeckPanels = new DeckPanelComponent[deckMax];
			mDeckPanels[0] = mDeckPanelOriginal;
			// Clone i sits 640 units to the right of the template, so deck 2 is at the template
			// position plus (1280, 0, 0).
			for (int i=1; i<deckMax; i++)
			{
				GameObject go = GameObject.Instantiate( mDeckPanelOriginal.gameObject ) as GameObject;
				go.transform.parent = mDeckPanelOriginal.gameObject.transform.parent;
				
				go.transform.localPosition= mDeckPanelOriginal.gameObject.transform.localPosition + new Vector3(i * 640, 0, 0);
				go.name = mDeckPanelOriginal.gameObject.name;
				
				mDeckPanels[i] = go.GetComponent<DeckPanelComponent>();
			}
				
			//データを埋める
			for (int i=0; i<deckMax; i++)
			{
				mDeckPanels[i].SetData(i, this);
				// The left button is off on the first panel and the right button on the last; with
				// one deck, both are off.
				mDeckPanels[i].mBtnL.SetEnable(i > 0);
				mDeckPanels[i].mBtnR.SetEnable(i < deckMax - 1);
				mDeckPanels[i].gameObject.SetActive(true);
			}

			int currentIndex = GameContext.instance.mPlayerData.CurrentDeck;
			// A deck index saved by OnClickMemberChange is used once instead of the current deck
			// and then deleted. This way, returning from member selection reopens the edited deck.
			if (PlayerPrefs.HasKey("DeckCurrentEditDeckIndex"))
			{
				currentIndex = PlayerPrefs.GetInt("DeckCurrentEditDeckIndex");
				PlayerPrefs.DeleteKey("DeckCurrentEditDeckIndex");
			}
			
			// This jumps the content straight to the chosen deck, e.g. index 2 to x = -1280.
			// currentIndex must lie in 0..deckMax-1 for the panel lookup below.
			mCenterOnChild.GetComponent<UIScrollView>().MoveAbsolute(new Vector3(-640 * currentIndex, 0, 0));
			
			mCenterOnChild.CenterOn(
				mDeckPanels[currentIndex].transform);
		}

		/// <summary>
		/// Opens the profile only when both the card and the user card are enabled; otherwise the
		/// click does nothing.
		/// </summary>
		public void OnClickProfile(int deckIndex, int memberIndex)
		{
			_Card.CardData[] cards = GameContext.instance.GetDeckMainCardData(deckIndex);
			if (!cards[memberIndex].EnableCard || !cards[memberIndex].EnableUserCard)
			{
				return;
			}

			GameContext.instance.playSE(AudioDB.Category.Common, 4);

			GameObject go = ProfileController.CreatePrefs();
			ProfileController pc = go.GetComponentInChildren<ProfileController>();
			pc.SetCardData(cards[memberIndex]);
		}
		/// <summary>
		/// Saves the deck and member indices in PlayerPrefs, and InitDeckInfo reads the deck index
		/// back. It then hides every panel except this deck's and jumps to member selection.
		/// </summary>
		public void OnClickMemberChange(int deckIndex, int memberIndex)
		{
			GameContext.instance.playSE(AudioDB.Category.Common, 3);

			PlayerPrefs.SetInt("DeckCurrentEditDeckIndex", deckIndex);
			PlayerPrefs.SetInt("DeckCurrentEditMemberIndex", memberIndex);
			
			onActive (deckIndex);
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel(PanelState._Stat._MemberSelectMain);
		}

		void OnClickLeft() 
		{
			MoveDragPanel(-1);
		}
		void OnClickRight() 
		{
			MoveDragPanel(1);
		}
		/// <summary>
		/// Moves one panel away from the centered one, clamped to the ends. For example, with 5
		/// decks, centered index 4 plus 1 stays at 4.
		/// </summary>
		void MoveDragPanel(int dir)
		{
			int cur = mCenterOnChild.centeredObject.GetComponent<DeckPanelComponent>().mDragPanelIndex;

			float num = (float)(mDeckPanels.Length-1);
			int pos = (int)Mathf.Clamp(cur + (float)dir, 0.0f, num);

			mCenterOnChild.CenterOn(
				mDeckPanels[pos].transform);
		}

		/// <summary>
		/// Shows only the panel at activeID and hides all others.
		/// </summary>
		void onActive(int activeID) 
		{
			for (int i=0, num=mDeckPanels.Length; num>i; i++)
			{
				var fl = i == activeID ? true : false;
				mDeckPanels[i].gameObject.SetActive(fl);
			}
		}

		/// <summary>
		/// Waits for the asset bundle manager, then starts a small card image load only if none
		/// exists for that name. When the load finishes, it assigns the texture. Callers asking for
		/// the same image share one load.
		/// </summary>
		public IEnumerator ShowThumbnail(UITexture targetTex, string cardImage)
		{
			while (!AssetBundleManager.Ready())
			{
				yield return new WaitForEndOfFrame();
			}

			if (!mAssetLoadList.ContainsKey(cardImage))
			{
				mAssetLoadList.Add(cardImage, _Card.CardData.GetSmallCardAssetLoader(cardImage));
				AssetBundleManager.LoadStart<GameObject>(mAssetLoadList[cardImage]);
			}

			while (!AssetBundleManager.IsLoaded(mAssetLoadList[cardImage]))
			{
				yield return new WaitForEndOfFrame();
			}

			Texture2D tex = AssetBundleManager.GetObject<Texture2D>(mAssetLoadList[cardImage]);
			targetTex.mainTexture = tex;

			yield break;
		}

		/// <summary>
		/// Only logs the centered panel index and scroll position; no state changes.
		/// </summary>
		void OnChildDragFinished()
		{
			Debug.Log("OnChildDragFinished");
			Debug.Log(mCenterOnChild.centeredObject.GetComponent<DeckPanelComponent>().mDragPanelIndex);
			Debug.Log(mCenterOnChild.GetComponent<UIScrollView>().transform.localPosition.x);

		}

		/// <summary>
		/// Shows dialog 181 when the player has no sub-deck slots and dialog 180 when there are no
		/// candidate cards. Otherwise it shows a 600x540 clone of the sub-deck dialog.
		/// </summary>
		public void ShowSubDeckEditDialog(int deckIndex)
		{
			int enableSubNum = GameContext.instance.mPlayerData.MaxSubDeckNum;
			if (enableSubNum == 0)
			{
				CommonDialog.ShowDialog (181);

			} 
			else 
			{
				List<_Card.CardData> cardList = GetSubDeckCandidateCards(deckIndex);
				if (cardList.Count == 0)
				{
					CommonDialog.ShowDialog (180);
					
				} 
				else 
				{
					// This is set on the template, not the clone, because the sub-deck handlers
					// read it from mSubDeckDialogContent.
					mSubDeckDialogContent.mCurrentDeckIndex = deckIndex;
					int currentSubCardNum = GameContext.instance.GetDeckSubCardEnableNum(deckIndex);
					
					GameObject go = GameObject.Instantiate( mSubDeckDialogContent.gameObject ) as GameObject;
					
					// Reset is enabled only when the deck already has at least one enabled sub
					// card.
					go.GetComponent<SubDeckEditDialog>().mBtnReset.SetEnable(currentSubCardNum > 0);
					
					CommonDialog.GetInstance().AttachChildren(go.transform, true);
					go.SetActive(true);
					
					go.transform.localScale = new Vector3(1, 1, 1);
					
					CommonDialog.GetInstance().Show(600, 540, true, false);
				}
			}
		}
		void OnClickSubDeckTotalPower()
		{
			Debug.Log ("OnClickSubDeckTotalPower");

			SubDeckAutoEdit(DeckSelectAutoSupportCompare.SortKey.TotalPower); 	//総合力で並び替え
		}
		void OnClickSubDeckOffence()
		{
			Debug.Log ("OnClickSubDeckOffence");
			
			SubDeckAutoEdit(DeckSelectAutoSupportCompare.SortKey.Offence); 	//攻撃力で並び替え
		}

		void OnClickSubDeckDefence()
		{
			Debug.Log ("OnClickSubDeckDefence");
			
			SubDeckAutoEdit(DeckSelectAutoSupportCompare.SortKey.Defence); 	//防御力で並び替え
		}
		 
		void OnClickSubDeckHP()
		{
			Debug.Log ("OnClickSubDeckHP");
			
			SubDeckAutoEdit(DeckSelectAutoSupportCompare.SortKey.Life); 	//体力で並び替え
		}

		/// <summary>
		/// Closes the dialog and sorts this deck's candidate cards by the chosen stat, using tab 1
		/// of DeckSelectAutoSupportCompare. It then fills the sub-deck slots in sorted order and
		/// sends the result.
		/// </summary>
		void SubDeckAutoEdit(DeckSelectAutoSupportCompare.SortKey sortKey)
		{
			CommonDialog.GetInstance().ForceClose();

			int currentIndex = mSubDeckDialogContent.mCurrentDeckIndex;

			//現在組み合わせ可能なサポートメンバーを取得する
			var cardList = GetSubDeckCandidateCards(currentIndex);

			//ソート
			var compare = new DeckSelectAutoSupportCompare();
			compare.tabIndex = 1;
			compare.sortIndex = sortKey;
			cardList.Sort(compare);

			// Each slot starts as an empty CardData, and slots past the candidate count or
			// MaxSubDeckNum stay empty. For example, with 4 slots, 3 candidates and a limit of 2,
			// slots 0 and 1 get the top two cards.
			_Card.CardData[] subDeckCards = new _Card.CardData[_Card.Deck._SubMember];
			for (int i=0; i<subDeckCards.Length; i++)
			{
				subDeckCards[i] = new _Card.CardData();
				if (i >= cardList.Count)
				{
					continue;
				}
				if (i >= GameContext.instance.mPlayerData.MaxSubDeckNum)
				{
					continue;
				}
				subDeckCards[i] = cardList[i];
			}

			SendDeckDeta(currentIndex, subDeckCards);
		}

		/// <summary>
		/// Sends a sub-deck in which every slot is an empty CardData, clearing the sub-deck of the
		/// deck stored on the template.
		/// </summary>
		void OnClickSubDeckReset()
		{
			Debug.Log ("OnClickSubDeckReset");

			_Card.CardData[] subDeckCards = new _Card.CardData[_Card.Deck._SubMember];
			for (int i=0; i<_Card.Deck._SubMember; i++)
			{
				subDeckCards[i] = new _Card.CardData();
			}

			int currentIndex = mSubDeckDialogContent.mCurrentDeckIndex;
			CommonDialog.GetInstance().ForceClose();

			SendDeckDeta(currentIndex, subDeckCards);
		}


		/// <summary>
		/// Collects deck-enabled cards that are not already main members of this deck, matched by
		/// mUniqueID; main entries with ID "0" are not collected. Cards keep the player's list
		/// order, and callers sort them.
		/// </summary>
		List<_Card.CardData> GetSubDeckCandidateCards(int deckIndex)
		{
			List<_Card.CardData> retCards = new List<_Card.CardData>();
			
			List<string> useCards = new List<string>();
			foreach (_Card.CardData card in GameContext.instance.GetDeckMainCardData(deckIndex))
			{
				if (card.mUniqueID != "0")
				{
					useCards.Add(card.mUniqueID);
				}
			}
			
			foreach (_Card.CardData card in GameContext.instance.mCardData)
			{
				if (!card.EnableInDeck)
				{
					continue;
				}
				
				if (useCards.Contains(card.mUniqueID))
				{
					continue;
				}

				retCards.Add(card);
			}

			return retCards;
		}

		/// <summary>
		/// Stats are captured before the request so the result dialog can compare them with the
		/// stats after the server update.
		/// </summary>
		private void SendDeckDeta(int deckIndex, _Card.CardData[] subDeck)
		{

			_Card.CardData[] victimCards = GameContext.instance.GetDeckMainCardData (deckIndex);

			var dsBefore = _Card.DeckStatus.Get(deckIndex);

			// The main members go back unchanged with the new sub-deck, encoded into the request
			// path.
			string sendJson = _Card.DeckData.DeckSelectToJsonConvert(deckIndex, victimCards, subDeck);

			ServerModule server = new ServerModule("editDeckCommit/" + sendJson);
			// The callback always returns true. If this component was destroyed meanwhile, it does
			// nothing. Request errors, failed status, undecodable replies and replies containing
			// "err" open the network error dialog.
			server.SetCallBackOnLoadEnd(delegate(IServerModule module) 
			                            {
				ServerModule httpModule = module as ServerModule; 
				if(httpModule != null)
				{
					if(this == null)
					{
						return true;
					}
					//通信・解析エラー
					if(httpModule.Request.exception != null || !ServerModule.isSuccess(httpModule))
					{
						ShowNetworkErrorDialog();
						return true;
					}
					
					string text = httpModule.Request.response.Text;
					string jsonString = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, text);
					
					AppDebug.Log(jsonString);
					Hashtable hash = Dorbetor.NewJSON.JsonDecode(jsonString) as Hashtable;
					
					if(hash == null || hash.ContainsKey("err"))
					{
						ShowNetworkErrorDialog();
						return true;
					}

					// Updates the game context from the reply, then reapplies data to every panel.
					GameContext.instance.UpdateDeckDataFromJson(hash);
					
					for (int i=0; i<GameContext.instance.mPlayerData.DeckMaxNum; i++)
					{
						mDeckPanels[i].SetData(i, this);
					}

					//変更量をダイアログに表示する
					var dsAfter = _Card.DeckStatus.Get(deckIndex);
					// Waits for any open dialog to close, then shows dialog 27. Its comment format
					// gets the before and after values of hit points, offence and defence as {0}
					// to {5}.
					StartCoroutine(
						ShowDialogWithWait(delegate() {

						//ダイアログをセットする
						CommonDialog.GetInstance().SetOpeningCallBack(
							delegate(ref string title, ref string comment, ref string button0, ref string button1, ref string button2) 
							{
								comment = string.Format(
								comment, 
								dsBefore.hitPoint, dsAfter.hitPoint,
								dsBefore.offence, dsAfter.offence,
								dsBefore.defence, dsAfter.defence);
							});
						//ダイアログを表示
						CommonDialog.GetInstance().Show(27);

					}));
				}
				return true;
			});
			MonoBehaviourSingleton<ServerManager>.GetInstance().Request(server);
		}

		delegate void VoidDelegate();

		/// <summary>
		/// Polls once per frame until CommonDialog stops executing, waits one more frame, then runs
		/// the callback.
		/// </summary>
		IEnumerator ShowDialogWithWait(VoidDelegate callback)
		{
			while (CommonDialog.GetInstance().IsExec())
			{
				yield return new WaitForEndOfFrame();
			}
			yield return new WaitForEndOfFrame();

			callback();
		}

		/// <summary>
		/// Refetches deck data using the session and master version, with the same reply handling
		/// as SendDeckDeta but no stats dialog.
		/// </summary>
		void RefreshDeckDeta()
		{
			Hashtable dataHash = new Hashtable();
			JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref dataHash);
			
			dataHash = SessionData.SetMasterVersion(dataHash);
			
			string jsonString = NetworkSecurity.JsonEncode(dataHash, Ralnezo.Security.Mode.X_OR);
			
			ServerModule server = new ServerModule("editDeckRefresh/" + jsonString);
			server.SetCallBackOnLoadEnd( delegate(IServerModule module) 
			           {
				ServerModule httpModule = module as ServerModule;
				if(httpModule != null)
				{
					if(this == null)
					{
						return true;
					}
					//通信・解析エラー
					if(httpModule.Request.exception != null || !ServerModule.isSuccess(httpModule))
					{
						ShowNetworkErrorDialog();
						return true;
					}
					
					string text = httpModule.Request.response.Text;
					string jsonString2 = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, text);
					
					AppDebug.Log(jsonString2);
					Hashtable hash = Dorbetor.NewJSON.JsonDecode(jsonString2) as Hashtable;
					
					if(hash == null || hash.ContainsKey("err"))
					{
						ShowNetworkErrorDialog();
						return true;
					}
					

					GameContext.instance.UpdateDeckDataFromJson(hash);
					
					for (int i=0; i<GameContext.instance.mPlayerData.DeckMaxNum; i++)
					{
						mDeckPanels[i].SetData(i, this);
					}

				}
				return true;
			});
			MonoBehaviourSingleton<ServerManager>.GetInstance().Request(server);
		}

		/// <summary>
		/// Shows dialog 157. Its first button schedules RefreshDeckDeta as the next callback, so a
		/// failed request leads to refetching deck data.
		/// </summary>
		void ShowNetworkErrorDialog()
		{
			//戻り先の設定
			CommonDialog.GetInstance().SetButton0_CallBack(
				delegate()
				{
					CommonDialog.GetInstance().SetNextCallBack(
						delegate() {
							RefreshDeckDeta(); 	
							return; 
						} );
					return -1;
				});
			
			CommonDialog.ShowDialog(157);
			
		}
	}
}
