/*
 * Lets the player pick which owned character fills one slot of a deck, or clear that slot, and
 * then saves the deck to the server. Start reads the deck and slot index left in PlayerPrefs and
 * deletes those keys. It then runs every owned card through an ordered set of checks and passes
 * the rejected ones to the shared selector so they can't be picked. A tap on a character or the
 * remove button rewrites the main-deck array and sends it through SendDeckDeta. Any network or
 * server error opens a dialog that retries with RefreshDeckDeta.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace DeckEdit
{
	/// <summary>
	/// Sets up the selector in Awake, fills it in Start and destroys it in OnDestroy.
	/// </summary>
	public class DeckMemberSelectController : MonoBehaviour {

		public UILabel mLabelCardNum;
		public UILabel mLabelCost;
		/// <summary>
		/// Created in Awake and parented under this object; it calls OnClickCharacter and
		/// ShowProfile on this object.
		/// </summary>
		private Fusion.CharaSelector mCharaSelector;
		/// <summary>
		/// Both indexes come from PlayerPrefs in Start; if a key is missing, GetInt returns 0.
		/// </summary>
		int mDeckIndex = 0;
		int mMemberIndex = 0;

		public GameObject mRemoveButtonObject;

		#region stat starting.
		private void Awake() {
			mCharaSelector = Fusion.CharaSelector.CreateSelector();
			mCharaSelector.gameObject.transform.parent = this.transform;
			// The selector reaches these handlers by method name, so renaming either method breaks
			// the link without a compile error.
			mCharaSelector.SetCharaPanelFunction(gameObject, "OnClickCharacter", gameObject, "ShowProfile");
			mCharaSelector.HideCharaNumber();
		}
				
		// Use this for initialization
		void Start () {
			HookBackButton();

			// Both values are read before their keys are deleted, so a later visit to this screen
			// starts from 0 unless the keys are written again.
			mDeckIndex = PlayerPrefs.GetInt( "DeckCurrentEditDeckIndex" );
			mMemberIndex = PlayerPrefs.GetInt("DeckCurrentEditMemberIndex");
			if( PlayerPrefs.HasKey( "DeckCurrentEditDeckIndex" ) ){
				PlayerPrefs.DeleteKey( "DeckCurrentEditDeckIndex" );
			}
			if( PlayerPrefs.HasKey( "DeckCurrentEditMemberIndex" ) ){
				PlayerPrefs.DeleteKey( "DeckCurrentEditMemberIndex" );
			}

			_Card.CardData[] total = GameContext.instance.mCardData;
			_Card.CardData[] current = GameContext.instance.GetDeckMainCardData( mDeckIndex );
			_Card.CardData[] subCards = GameContext.instance.GetDeckSubCardData( mDeckIndex );
			//~ デッキ初期異常ならこの画面に来れないはずだけれどここまで来たらとりあえず落ちないように防御
			if( mMemberIndex > 0 && current[mMemberIndex].mUniqueID != "0"){
				mCharaSelector.SetAnotherBoxObject( mRemoveButtonObject );
			}

			// カードデータをセットする前にセレクターの状態を確定しておく
			mCharaSelector.mIsShowInCurrentDeck = false ;
			mCharaSelector.ResetCard();

			// 総コスト作成
			int allCost = 0;
			int changeCost = 0;
			List<int > charaIDs = new List<int>(); 
			// Only filled slots count: the total cost, the cost of the slot being replaced and the
			// characters already in the main deck.
			for( int ii = 0,imax = current.Length ; ii < imax ; ii++ ){
				if( current[ii].mUniqueID == "0"){
					continue;
				}				
				allCost += current[ii].mCost;
				if( ii == mMemberIndex ){
					changeCost = current[ii].mCost;
				}
				if(!charaIDs.Contains(current[ii].mCharacterID)){
					charaIDs.Add(current[ii].mCharacterID);
				}
			}
			// 残りコスト
			int remindCost = GameContext.instance.mPlayerData.MaxDeckCost - allCost;
			List<_Card.CardData > issueList = new List<_Card.CardData>();
			List<_Card.CardData > sameList = new List<_Card.CardData>();
			// Each card stops at the first check it fails, so it gets only one mark. The order is:
			// not a user card (skipped without being listed), not allowed in decks, already in the
			// main deck, in the support deck, a character already in the main deck, then over
			// cost.
			for( int ii = 0,imax = total.Length ; ii < imax ; ii++ ){	
				// リーダーは編成不可
				if( !total[ii].EnableUserCard ){
					continue;
				}
				
				if( !total[ii].EnableInDeck ){  //とうろくできないもの　
					issueList.Add(total[ii]);
					continue;
				}
				
				bool isInDeckLeader = false;
				for( int jj = 0,jmax = current.Length ; jj < jmax ; jj++ ){
					if( current[jj].mUniqueID == "0"){
						continue;
					}
					if( total[ii].mUniqueID == current[jj].mUniqueID ){
						isInDeckLeader = true;
						break;
					}			
				}
				// 編成中カードのリーダー
				if( isInDeckLeader ){
					issueList.Add(total[ii]);
					mCharaSelector.SetInDeck(total[ii].mUniqueID);
					continue;
				}
								
				bool isInSubDeckLeader = false;
				for( int jj = 0,jmax = subCards.Length ; jj < jmax ; jj++ ){
					if( subCards[jj].mUniqueID == "0"){
						continue;
					}
					if( total[ii].mUniqueID == subCards[jj].mUniqueID ){
						isInSubDeckLeader = true;
						break;
					}
				}
				//サポート編成中カードのリーダー
				if( isInSubDeckLeader ){
					issueList.Add(total[ii]);
					mCharaSelector.SetInSubDeck(total[ii].mUniqueID);
					continue;
				}				
			
				// 重複キャラ
				if( charaIDs.Contains(total[ii].mCharacterID) ){
					issueList.Add(total[ii]);	
					sameList.Add(total[ii]);
					continue;
				}
				
		
				// コスト超過
				if( total[ii].mCost > remindCost + changeCost){
					issueList.Add(total[ii]);
					mCharaSelector.SetCostOver(total[ii].mUniqueID);
					continue;
				}
			
			}
					
			// いらないものを消す。
			mCharaSelector.SetExclusiveList(issueList.ToArray());
			mCharaSelector.SetSameChara(sameList.ToArray());
			mCharaSelector.ResetPage();
		
			// センター位置
			mCharaSelector.transform.localPosition = new Vector3( 0f, 0f, 0f);
				
			// The card count shows how many cards are owned out of MaxGangBox, and the cost shows
			// the current deck total out of MaxDeckCost.
			mLabelCardNum.text = string.Format("所持キャラ数　{0}/{1}", total.Length, GameContext.instance.mPlayerData.MaxGangBox );
			mLabelCost.text = string.Format("総コスト　{0}/{1}", allCost , GameContext.instance.mPlayerData.MaxDeckCost );
			
			
			// フッターを殺す
			GameContext.instance.getMainScreenScript().setActiveScrollBar(false);
		}
		
		private void Update () {
			
		}

		private void OnDestroy(){
			Debug.Log("DeckMemberSelect::OnDestroy");
			Object.Destroy( mCharaSelector.gameObject );
			// The scroll bar is turned back on only if GameContext still exists, since it can be
			// gone during teardown.
			if( GameContext.Exists() ){
				GameContext.instance.getMainScreenScript().setActiveScrollBar(true);
			}

		}
		#endregion
	
	

		// 変更するキャラ選択
		private void OnClickCharacter( GameObject selectObject ){
			Debug.Log("OnClickCharacter");

			_Card.CardData[] current = GameContext.instance.GetDeckMainCardData( mDeckIndex );
			
			Fusion.CharaPanelController  panel = selectObject.transform.parent.GetComponent<Fusion.CharaPanelController>();
			_Card.CardData c = panel.GetCardData();
			Debug.Log( c.mName );
			
			// The chosen card goes into slot mMemberIndex of the fetched main-deck array, and the
			// whole array is sent.
			current[mMemberIndex] = c;
			
			// リクエスト投げる
			SendDeckDeta( mDeckIndex, current );
		}
	
		//プロフィールを表示する
		public void ShowProfile( GameObject selectObject ){
			Debug.Log("ShowProfile!");
			Fusion.CharaPanelController  panel = selectObject.transform.parent.GetComponent<Fusion.CharaPanelController>();
			_Card.CardData c = panel.GetCardData();
			
			GameObject prefab = ProfileController.CreatePrefs();
			(prefab.GetComponentInChildren<ProfileController>() as ProfileController).SetCardData(c);
			(prefab.GetComponentInChildren<ProfileController>() as ProfileController).SetClosingFunc(CloseProfile);
			
		}
		public void CloseProfile(){
			Debug.Log("CloseProfile");
			mCharaSelector.Refresh();
		}




	
		// はずすを実行
		private void OnClickRemove(){
			Debug.Log("OnClickRemove");
			
			_Card.CardData[] current = GameContext.instance.GetDeckMainCardData( mDeckIndex );
			// Setting the unique ID to "0" marks the slot empty, which is the same marker Start
			// checks for.
			current[ mMemberIndex].mUniqueID = "0";
			
			// リクエスト投げる
			SendDeckDeta( mDeckIndex, current );
		}

		
		/// <summary>
		/// Sends the given main deck together with the stored support deck for deckIndex. On
		/// success it loads the returned deck data, writes the deck index under the key Start
		/// reads, and jumps to the member-select panel.
		/// </summary>
		private void SendDeckDeta( int deckIndex, _Card.CardData[] mainDeck  ){

			// メインデッキ組み込み
			_Card.CardData[] subDeck = GameContext.instance.GetDeckSubCardData( deckIndex );			   
			string s = _Card.DeckData.DeckSelectToJsonConvert( deckIndex, mainDeck, subDeck );
			
			// リクエストのURLを作成して
			ServerModule serverModule = new ServerModule("editDeckCommit/" + s);
			serverModule.SetCallBackOnLoadEnd((module) =>
			{
				var mod = module as ServerModule;
				if (mod != null)
				{
					// This object may be destroyed before the reply arrives; Unity then compares
					// it as null, so the callback does nothing.
					if( this == null )
					{
						return true;
					}
					if (mod.Request.exception != null || !ServerModule.isSuccess(mod))
					{
						ShowNetworkErrorDialog();
						return true;
					}
					
					string response = mod.Request.response.Text;
					// The reply is decrypted and parsed as JSON, and a missing table or an "err"
					// key is handled as a failure.
					string result = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, response);
					AppDebug.Log(result);
					Hashtable table = Dorbetor.NewJSON.JsonDecode(result) as Hashtable;						
					if( table == null || table.ContainsKey("err"))
					{
						ShowNetworkErrorDialog();
						return true;
					}
					GameContext.instance.UpdateDeckDataFromJson( table );
					PlayerPrefs.SetInt( "DeckCurrentEditDeckIndex", mDeckIndex );
					GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._MemberSelect );		
				}
				// Every path returns true, whether or not the module cast succeeds.
				return true;
			});
			MonoBehaviourSingleton<ServerManager>.GetInstance().Request(serverModule);	
		}


		/// <summary>
		/// Asks the server for fresh deck data using the encoded session, and handles the reply the
		/// same way as SendDeckDeta. ShowNetworkErrorDialog calls this as its retry, so repeated
		/// failures show the dialog again.
		/// </summary>
		private void RefreshDeckDeta(){
			
			// use encode.
			Hashtable ht = new Hashtable();
			JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref ht);
			ht = SessionData.SetMasterVersion( ht );
			string q = NetworkSecurity.JsonEncode(ht, Ralnezo.Security.Mode.X_OR);
			
			// リクエストのURLを作成して
			ServerModule serverModule = new ServerModule("editDeckRefresh/" + q);
			serverModule.SetCallBackOnLoadEnd((module) =>
			{
				var mod = module as ServerModule;
				if (mod != null)
				{
					if( this == null )
					{
						return true;
					}
					if (mod.Request.exception != null || !ServerModule.isSuccess(mod))
					{
						ShowNetworkErrorDialog();
						return true;
					}
					
					string response = mod.Request.response.Text;
					string result = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, response);
					AppDebug.Log(result);
					Hashtable table = Dorbetor.NewJSON.JsonDecode(result) as Hashtable;						
					if( table == null || table.ContainsKey("err"))
					{
						ShowNetworkErrorDialog();
						return true;
					}
					GameContext.instance.UpdateDeckDataFromJson( table );
					PlayerPrefs.SetInt( "DeckCurrentEditDeckIndex", mDeckIndex );
					GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._MemberSelect );		
				}
				return true;
			});
			MonoBehaviourSingleton<ServerManager>.GetInstance().Request(serverModule);	

			
		}
		
		private void ShowNetworkErrorDialog()
		{
			// The retry runs as the dialog's next callback after button 0 is pressed, not from
			// inside the button callback.
			CommonDialog.GetInstance().SetButton0_CallBack( ()=>{
				CommonDialog.GetInstance().SetNextCallBack(
					()=>{
						RefreshDeckDeta();
					}
				);
				return -1;
			});
			CommonDialog.ShowDialog( 157 );
		}
		
		
		
		
		
		// requirements.
		private void HookBackButton(){
			
			//戻るボタンのfunctionをバックボタンの性質にあわせる			
			GameObject gobj = GameContext.instance.mTabHolder.GetComponentInChildren<PanelAddStatScript>().gameObject as GameObject;			
			// Points the shared back button at OnClickBackButton on this object by name; the path
			// "holder/buttonRev" must exist under the tab holder.
			UIButtonMessage_bis button = gobj.transform.Find( "holder/buttonRev" ).GetComponent<UIButtonMessage_bis>() as UIButtonMessage_bis;
			button.target = this.gameObject;
			button.functionName = "OnClickBackButton";
		}
		
		void OnClickBackButton(){
			Debug.Log( "OnClickBackButton" );
			// Stores the deck index before leaving so the member-select panel can return to the
			// same deck.
			PlayerPrefs.SetInt( "DeckCurrentEditDeckIndex", mDeckIndex );
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._MemberSelect );			
		}	
		


	}//protocol.
}//namespace.
