/*
 * Hosts the gacha web page and turns a draw on that page into the animation. startWeb opens the
 * embedded page for the session and registers four callbacks. doGacha sends the draw request;
 * RecvResult stores the cards and items on the controller and creates one thumbnail loader per
 * entry. Update pumps those loaders until every texture is ready, then hands the textures over,
 * closes the page, hides itself and calls GoToAnim. The other callbacks close the page to show
 * another panel, and mIsBrowsing and mIsRequesting stop the page or a draw from being started
 * twice.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using static Ralnezo.Security;

namespace Gacha
{
public class GachaWebView : MonoBehaviour {

	public GachaController mController;

	private bool mIsBrowsing;
	private ArrayList mCardList;
	private TextureLoader[] mThumbnailLoader;
	private TextureLoader[] mItemThumbnailLoader;

	private Util.Request mGachaRequest = null;
	private bool mIsRequesting = false;

	// Use this for initialization
	void Start () {

		startWeb ();
	}
	
	// Update is called once per frame
	void Update () {
		// Non-null loader arrays mean a draw result is waiting for its thumbnails; RecvResult
		// always sets both arrays together.
		bool tSwitch = false;
		if (mThumbnailLoader != null)
		{
			tSwitch = true;
		}

		if (mItemThumbnailLoader != null)
		{
			tSwitch = true;
		}

		if (tSwitch)
		{
			ConnectingScreen.ShowIndicator ();
		}

		if (mThumbnailLoader != null)
		{
			for (int i = 0; i < mThumbnailLoader.Length; i++)
			{
				if (mThumbnailLoader[i] != null)
				{
					mThumbnailLoader[i].Update();
					if (mThumbnailLoader[i].GetTexture() == null)
					{
						// A texture that is still null holds the transition back until a later
						// frame.
						tSwitch = false;
					}
				}
			}
		}

		if (mItemThumbnailLoader != null)
		{
			for (int i = 0; i < mItemThumbnailLoader.Length; i++)
			{
				if (mItemThumbnailLoader[i] != null)
				{
					mItemThumbnailLoader[i].Update();
					if (mItemThumbnailLoader[i].GetTexture() == null)
					{
						tSwitch = false;
					}
				}
			}
		}

		// With zero cards and zero items both arrays are empty, so the switch happens on the first
		// frame after RecvResult and passes empty texture arrays.
		if (tSwitch)
		{
			Texture2D[] tTextures = new Texture2D[mThumbnailLoader.Length];
			for (int i = 0; i < mThumbnailLoader.Length; i++)
			{
				tTextures[i] = mThumbnailLoader[i].GetTexture();
				mThumbnailLoader[i] = null;
			}
			mController.SetThumbnails(tTextures);

			tTextures = new Texture2D[mItemThumbnailLoader.Length];
			for (int i = 0; i < mItemThumbnailLoader.Length; i++)
			{
				tTextures[i] = mItemThumbnailLoader[i].GetTexture();
				mItemThumbnailLoader[i] = null;
			}
			mController.SetItemThumbnails(tTextures);

			endWeb ();
			
			// Clearing the flag here lets doGacha accept the next draw once this one has reached
			// the animation.
			mIsRequesting = false;
			gameObject.SetActive (false);
			mController.GoToAnim();

			mThumbnailLoader = null;
			mItemThumbnailLoader = null;
		}
	}

	public void startWeb ()
	{
		if (mIsBrowsing)
		{
			return;
		}

		float tMenuHeight = GameContext.instance.mMainPanel.screenSize;
		Hashtable tHash = new Hashtable ();
		string tSid = GameContext.instance.mSession.sId;
		tHash.Add ("sid", tSid);
		tHash = SessionData.SetMasterVersion (tHash);
		// The session id and master version are encoded into the URL path, not sent as separate
		// parameters.
		string tJsonHash = NetworkSecurity.JsonEncode (tHash, Mode.X_OR);
		
		string url = ServerManager.GetInstance().BaseUrl + "gacha/top/" + tJsonHash;
		if (GameContext.instance.mIsTutorialGacha) {
			url = ServerManager.GetInstance().BaseUrl + "gacha/tutorial/" + tJsonHash;
		}
		Debug.Log (url);
		// Example: a screenSize of 1136 gives an area 640 wide, starting 210 down, with height
		// 1136 - 130 = 1006, before convertRect maps it to the screen.
		WebGUI.Init (url, GameContext.instance.convertRect(new Rect (0, 210, 640, tMenuHeight-50-80)));
		WebGUI.addFunction ("doGacha", doGacha);
		WebGUI.addFunction ("showProfile", showProfile);
		WebGUI.addFunction ("goCoinShop", goCoinShop);
		WebGUI.addFunction ("clickNoah", clickNoah);
		mIsBrowsing = true;
	}


	private void endWeb ()
	{
		if (!mIsBrowsing)
		{
			return;
		}
		WebGUI.delFunction ("doGacha");
		WebGUI.delFunction ("showProfile");
		WebGUI.delFunction ("goCoinShop");
		WebGUI.delFunction ("clickNoah");
		WebGUI.Destroy ();
		mIsBrowsing = false;
	}

	void OnDestroy ()
	{
		this.endWeb ();
	}


	private Hashtable doGacha (ArrayList args)
	{
		// Either guard stops a second draw: the first covers a request still in flight, the second
		// the wait for thumbnails after the reply.
		if (mGachaRequest != null && mGachaRequest.IsRequesting ()) {
			return null;
		}
		if (mIsRequesting) {
			return null;
		}
		mIsRequesting = true;
		Debug.Log ("doGacha");
		Debug.Log (args.Count);
		Debug.Log (args [0]);
		// args[0] is the gacha type passed by the page; a value that is not a string leaves it
		// null.
		string gacha_type = args [0] as string;
        Hashtable tHash = new Hashtable ();
        tHash.Add ("gacha_type", gacha_type );
		if (mGachaRequest == null) {
			mGachaRequest = new Util.Request ();
		}
		mGachaRequest.Start ("gacha/proc/", tHash, new Util.Request.ErrorDelegate (ErrorProc), new Util.Request.RecvDelegate (RecvResult));
        return null;
	}


	public void RecvResult (Hashtable rjsonHash) {
		// Unity's overloaded comparison makes this true once the component is destroyed, so a late
		// reply changes nothing.
		if (this == null) return;
		GameContext.instance.ExecuteCardCommandFromJson (rjsonHash);
		GameContext.instance.UpdateAssetDataFromJson (rjsonHash);
        mCardList = rjsonHash["card_msts"] as ArrayList;
        // A missing list gives a zero-length array rather than null, so Update still sees a
        // pending result.
        mThumbnailLoader = new TextureLoader[mCardList != null ? mCardList.Count : 0];
        mController.SetCardList(mCardList);

        ArrayList tItems = rjsonHash["items"] as ArrayList;
		mController.SetItems(tItems);
		mItemThumbnailLoader = new TextureLoader[tItems != null ? tItems.Count : 0];

		if (mCardList != null)
		{
			int tCardMax = mCardList.Count;
			for (int i = 0; i < tCardMax; i++)
			{
				mThumbnailLoader [i] = new TextureLoader ();
				Hashtable tCard = mCardList [i] as Hashtable;
				Debug.Log (i + ":" + "card_name:" + tCard ["name"]);
				Debug.Log (i + ":" + "is_new:" + tCard ["is_new"]);
				mThumbnailLoader [i].SetABL (_Card.CardData.GetSmallCardAssetLoader (tCard ["image"] as string));
			}
		}

		if ( tItems != null ) {
			int tItemMax = tItems.Count;
			for( int i = 0; i < tItemMax; i++ ) {
				mItemThumbnailLoader[i] = new TextureLoader ();
				Hashtable tItem = tItems [i] as Hashtable;
				mItemThumbnailLoader[i].SetABL (Item.ItemAssetMstData.GetItemThumbnailLoader (tItem["image"] as string));
			}
		}

		//プレイヤーデータの一部の為、続けてプレイヤーデータからJson更新
		GameContext.instance.UpdatePlayerDataFromJson (rjsonHash);
	}

	public bool ErrorProc (Hashtable rjsonHash)
	{
		string err = rjsonHash["err"] as string;
		// Only error "19" is handled here: the request flag is cleared, the page closes while
		// dialog 199 is shown and reopens when the dialog closes, and true is returned. Any other
		// code returns false.
		if (err == "19") {
			mIsRequesting = false;
			CommonDialog.GetInstance().SetClosedCallBack(()=>{
				startWeb();
				return;});
			CommonDialog.GetInstance ().Show (199);
			endWeb ();
			return true;
		}
		return false;
	}

	private Hashtable showProfile (ArrayList args)
	{
		Debug.Log ("showProfile");
		Debug.Log (args.Count);
		Debug.Log (args [0]);
		string pid = args [0] as string;
		AnyoneProfileFloatPanel.GetInstance().SetPublicId(pid);
		// The page is closed while the profile panel is open, and the panel's close callback
		// reopens it.
		AnyoneProfileFloatPanel.GetInstance().SetClosedCallBack( () => {
			startWeb();
		});
		AnyoneProfileFloatPanel.GetInstance().Show();
		endWeb ();
		return null;
	}

	private Hashtable goCoinShop (ArrayList args){
		Debug.Log ("jump");
		Debug.Log (args.Count);
		Debug.Log (args [0]);

		Transform tmpGatchaHolder = GameContext.instance.getMainScreenScript ().mPanelHolderScript.gameObject.transform.FindChild ("GachaHolder");
		Transform tmpCoinShopHolder = GameContext.instance.getMainScreenScript ().mPanelHolderScript.gameObject.transform.FindChild ("CoinShopHolder");
		GameContext.instance.getMainScreenScript ().mPanelHolderScript.jumpPanelFromTo (tmpGatchaHolder,tmpCoinShopHolder);
		// Unlike showProfile, nothing here reopens the page.
		endWeb ();
		return null;
	}

	private Hashtable clickNoah (ArrayList args){
		Debug.Log ("Noah bunner");
		// The offer is only made when GetOfferFlag is true, but the page closes either way.
		if( NoahUnity.Noah.Instance.GetOfferFlag() ){
			NoahUnity.Noah.Instance.Offer( GameContext.instance.mPlayerData.PublicId, NoahUnity.Noah.Orientation.VERTICAL );
		}
		endWeb ();
		return null;
	}
}
}
