/*
 * Shows the player's profile. At Start it fills name, rank, region, grade, guild and PR text from
 * GameContext and starts loading the thumbnail of the current deck's first card, which Update
 * polls until it is ready. LoadData then requests the profile from the server. RecvResult fills
 * the battle record and builds a panel for the first greeting in the returned list, with its
 * thumbnail loaded by a coroutine. A static instance lets other code reach the live controller,
 * and the Go* methods jump from the Tab05 menu to other holders.
 */
using UnityEngine;
using SHO;
using System.Collections;
using System.Collections.Generic;
using Network;
using Network.Exception;
using MobileDataDef;
using Greeting;
using _Card;
using FusionData = CsvLoader<Fusion.FUSION_CARP_CSV>;
using Fusion;

namespace UserProfile{
	public class UserProfileController : MonoBehaviour {
		private static UserProfileController mInstance = null;
		public static UserProfileController GetInstance(){
			return mInstance;
		}

		[SerializeField]
		private GameObject mGreetedPanelPrefab;

		[SerializeField]
		private UILabel mName;

		[SerializeField]
		private UILabel mLevel;

		[SerializeField]
		private UILabel mInfo;

		[SerializeField]
		private UILabel mPR;

		[SerializeField]
		private UITexture mThumbnail;

		[SerializeField]
		private Transform mGreetingBox;

		[SerializeField]
		private UILabel mUserID;

		[SerializeField]
		private GameObject mNoGreeting;

		[SerializeField]
		private UILabel mRecord;

		[SerializeField]
		private GameObject mButton;

		private void Awake(){
			// A newer controller replaces the registered one, and the older component is
			// destroyed.
			if(mInstance != null){
				Destroy(mInstance);
				mInstance = null;
			}
			if(mInstance == null){
				mInstance = this;
			}
		}

		// Use this for initialization
		void Start () {
			UserAccountData userdata = GameContext.instance.mPlayerData;
			SetName (userdata.Name);
			SetLevel (userdata.Lv);
			SetInfo (userdata);
			SetPR (userdata.Comment);

			// 現在のデッキの1枚目のカードのサムネイル取得
			int craft_id = GameContext.instance.mPlayerData.CurrentDeck;
			CardData[] card_data = GameContext.instance.GetDeckMainCardData( craft_id );
			// An empty deck leaves mCardPack null, so Update never sets a thumbnail.
			if ( card_data.Length > 0 ) {
				var data = card_data[ 0 ];
				mCardPack = new CardPack();
				mCardPack.SetCardData( data, false );
			}
			LoadData();
		}

		CardPack mCardPack;
		// Update is called once per frame
		void Update () {
			if ( mCardPack != null ) {
				mCardPack.Update();
				if ( mCardPack.GetTexture() != null ) {
					mThumbnail.mainTexture = mCardPack.GetTexture();
					// Dropping the pack once a texture arrives stops the per-frame polling.
					mCardPack = null;
				}
			}
		}

		public void SetName(string name){
			mName.text = name;
		}

		public void SetLevel(int level){
			mLevel.text = "俺ランク:" + level.ToString();
		}

		public void SetInfo(UserAccountData data){
			mUserID.text = data.PublicId;
			LocalRegionMst localreg = GameContext.instance.GetLocalReagionData (data.LocalRegionId);
			// Region name, grade, guild name and guild post go on four lines; this needs a region
			// entry for data.LocalRegionId.
			mInfo.text = localreg.mName+"\n"+ data.BattleGradeName+"\n"+data.GuildName+"\n"+data.GuildPost;
		}

		public void SetRecord(int clearedQuest,int battleWinCount,int battleCount,int gangNum,int maxGangNum,int charaNum,int mabuNum){
			// For example, 10 battles, 7 wins, 30 of 100 box slots, 50 characters and 20 of
			// another count give "<stage text>\n10戦7勝\n30/100\n50\n20/50", with charaNum also as
			// the second denominator.
			mRecord.text = GameContext.instance.getClearStageProfile() + "\n" + battleCount + "戦" + battleWinCount + "勝\n" + gangNum + "/" + maxGangNum + "\n" + charaNum + "\n" + mabuNum + "/"+ charaNum;
		}

		public void SetPR(string PR){
			mPR.text = PR;
		}

		public void OpenCommentDialog(){
			UserAccountData userdata = GameContext.instance.mPlayerData;
			PRCommentDialog.GetInstance ().ShowDialog (userdata.Comment);
		}

		public void GoNameEntry(){
			Transform from = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("MenuHolder/Tab05");
			Transform to = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("SubHolder/NameEntryHolder");
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo(from,to);
		}

		public void GoRespect(){
			Transform from = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("MenuHolder/Tab05");
			Transform to = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("MenuHolder/Tab03");
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo(from,to);
		}

		public void GoGreetingList(){
			Transform from = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("MenuHolder/Tab05");
			Transform to = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("SubHolder/GreeHolder");
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo(from,to);
		}

		void LoadData(){
			Hashtable sendJson = new Hashtable();
			// The request object is created once and reused on later loads; the profile call sends
			// an empty table.
			if(mProfileRequest == null){
				mProfileRequest = new Util.Request ();
			}
			mProfileRequest.Start("getMyProfile/", sendJson, null, RecvResult);
		}

		public void RecvResult(Hashtable rjsonHash){
			// Drops a response that arrives after this component has been destroyed.
			if( this == null )
			{
				return;
			}
			//***********************ここから戦績データ************************
			
			var carpList = rjsonHash["list"] as ArrayList;
			// Without a "list" array, mGreetedData keeps its earlier value, which is null on the
			// first load.
			if ( carpList != null ) {
				int listCount = carpList.Count;
				mGreetedData = new GreetedData[ listCount ];
				for ( int i = 0; i < carpList.Count; i++ ) {
					mGreetedData[ i ] = new GreetedData();
					GreetedData.SetData( carpList[ i ] as Hashtable, ref mGreetedData[ i ] );
				}
			}
			Debug.Log(mGreetedData);

			CardData[] clearCardList = GameContext.instance.mCardData;

			int clearedQuest = 0;

			// Each count must arrive as a numeric string. A missing or non-string value becomes
			// null through the "as" cast, and int.Parse then throws.
			int battleCount = int.Parse (rjsonHash["battle_count"] as string);
			int battleWinCount =int.Parse (rjsonHash["battle_win_count"] as string);

			// The owned-card count comes from local card data, not from the server response.
			int gangNum = clearCardList.Length;
			int maxGangNum = int.Parse (rjsonHash["max_gangbox"] as string);

			int charaNum = int.Parse (rjsonHash["chara_num"] as string);
			int mabuNum = int.Parse (rjsonHash["mabu_num"] as string);

			SetRecord (clearedQuest,battleWinCount,battleCount,gangNum,maxGangNum,charaNum,mabuNum);
			CreateGreetingPanel ();
		}

		void CreateGreetingPanel(){
			// With no greetings, a placeholder is shown and the button is hidden.
			if(mGreetedData == null || mGreetedData.Length == 0){
				Debug.Log("リストが空です。");
				mNoGreeting.SetActive(true);
				mButton.SetActive(false);
				return;
			}
			mButton.SetActive (true);
			// Only the first greeting gets a panel, placed under mGreetingBox at y -290.
			GameObject o = Instantiate( mGreetedPanelPrefab ) as GameObject;
			GreetedPanelComponent gpc = o.GetComponent< GreetedPanelComponent >();
			gpc.SetData( mGreetedData[ 0 ] );

			StartCoroutine( ShowThumbnail( gpc, mGreetedData[ 0 ].mUserImage ) );

			o.transform.parent = mGreetingBox;
			o.transform.localPosition = new Vector3( 0, -290f, 0 );
		}

		private IEnumerator ShowThumbnail( GreetedPanelComponent gpc, string cardImage ) {
			while ( !AssetBundleManager.Ready() ) {
				yield return new WaitForEndOfFrame();
			}
			
			// Loaders are cached by image name, so a repeated image waits on the existing load
			// instead of starting another.
			if ( !mAssetLoadList.ContainsKey( cardImage ) ) {
				mAssetLoadList.Add( cardImage, CardData.GetSmallCardAssetLoader( cardImage ) );
				AssetBundleManager.LoadStart< GameObject >( mAssetLoadList[ cardImage ] );
			}
			while ( !AssetBundleManager.IsLoaded( mAssetLoadList[ cardImage ] ) ) {
				yield return new WaitForEndOfFrame();
			}
			Texture2D tex = AssetBundleManager.GetObject< Texture2D >( mAssetLoadList[ cardImage ] );
			gpc.mUserImage.mainTexture = tex;
		}
		
		private GreetedData[] mGreetedData;
		private Dictionary< string, AssetBundleManager.AssetBundleLoading > mAssetLoadList = new Dictionary< string, AssetBundleManager.AssetBundleLoading >();
		private Util.Request mProfileRequest;
		private ServerModule mModule;
		
		public void OnDestroy() {
			mProfileRequest = null;
			StopAllCoroutines();
			foreach ( var list in mAssetLoadList ) {
				AssetBundleManager.Release( list.Value );
			}
			mAssetLoadList.Clear();
			GreetingDialog.ForceDestroy();
			// The static reference is cleared only if it still points here, so a newer instance
			// registered in Awake stays reachable.
			if ( mInstance == this ) {
				mInstance = null;
			}
		}
	}
}
