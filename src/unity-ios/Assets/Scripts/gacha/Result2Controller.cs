/*
 * Fills the second result view from the thumbnails, card list and items held by GachaController.
 * MyInit lays out the character thumbnails first, using a single-card layout when exactly one card
 * was drawn and a ten-slot grid otherwise, then fills an item row of up to three slots with
 * counts. Thumbnail slot i shows card i of the card list, because GachaWebView builds the
 * thumbnails in card-list order; the ShowProfile methods rely on the same order to open the
 * profile for a given slot.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Gacha
{
public class Result2Controller : MonoBehaviour {

	public GachaController mController;

	[SerializeField] private GameObject mItemHolder;

	// Use this for initialization
	public void Start () {
	
	}

	public void MyInit(){
		SetThumbnail ();
		SetItem ();
	}

	public void SetItem()
	{
		if (mController.GetItemNum () == 0){
			mItemHolder.SetActive(false);
		}else{
			mItemHolder.SetActive(true);
			//表示モノをセットする
			Texture2D[] mItemThumbnails = mController.GetItemThumbnails();
			Debug.Log("Length:" + mItemThumbnails.Length);
			// The Multi row shifts 60 to the left for each item after the first: 1 item at 0, 2 at
			// -60, 3 at -120. Four or more items match none of these checks, so the row keeps
			// whatever position it had.
			if (mItemThumbnails.Length == 1) {
				Transform tParent = this.transform.FindChild ("GetItem/Multi");
				tParent.localPosition = new Vector3(0, -106, 0);
			}
			if (mItemThumbnails.Length == 2) {
				Transform tParent = this.transform.FindChild ("GetItem/Multi");
				tParent.localPosition = new Vector3(-60, -106, 0);
			}
			if (mItemThumbnails.Length == 3) {
				Transform tParent = this.transform.FindChild ("GetItem/Multi");
				tParent.localPosition = new Vector3(-120, -106, 0);
			}

			for (int i = 0; i < 3; i++)
			{
				Transform tTextureHolder = this.transform.FindChild ("GetItem/Multi/Texture" + i);
				Transform tTextHolder = this.transform.FindChild ("GetItem/Multi/Texture" + i + "/Label");
				// Slots beyond the thumbnail count are hidden, and only the first three items can
				// be shown.
				if (i < mItemThumbnails.Length)
				{
					UITexture tTexture = tTextureHolder.GetComponent<UITexture>();
					tTexture.mainTexture = mItemThumbnails[i];
				}else{
					tTextureHolder.gameObject.SetActive(false);
				}
				
				// The count label appears only for counts above 1, and GetItemNum2 returns 0 for
				// slots past the item list. Example: counts 1 and 5 give no label on slot 0, "x5"
				// on slot 1 and none on slot 2.
				if (mController.GetItemNum2(i) > 1) {
					tTextHolder.gameObject.SetActive(true);
					UILabel tText = tTextHolder.gameObject.GetComponent<UILabel> ();
					tText.text = "x" + mController.GetItemNum2 (i).ToString ();
				} else {
					tTextHolder.gameObject.SetActive (false);//めんどいので消す
				}
			}
		}
	}

	// シングルの場合はThumbnail[0]が呼び出されてマルチの場合はMulti.
	public void SetThumbnail()
	{
		Texture2D[] mThumbnails = mController.GetThumbnails();
		// Zero thumbnails also take the multi layout, where every slot is then hidden.
		bool tFlagSingle = (mThumbnails.Length == 1);
		if (tFlagSingle)
		{
			transform.FindChild("GetChara/Multi").gameObject.SetActive(false);
			transform.FindChild("GetChara/Single").gameObject.SetActive(true);
			SetThumbnailSingle();
		}else{
			transform.FindChild("GetChara/Multi").gameObject.SetActive(true);
			transform.FindChild("GetChara/Single").gameObject.SetActive(false);
			SetThumbnailMulti();
		}
	}
	
	
	// 演出終了後に一枚の場合に呼ばれる。
	public void SetThumbnailSingle()
	{
		Transform tTextureHolder = this.transform.FindChild ("GetChara/Single/Texture");
		Transform tNewHolder = this.transform.FindChild ("GetChara/Single/Texture/New");
		// Card 0 supplies both the texture and the New badge.
		Texture2D tTexture = mController.GetThumbnails()[0];
		UITexture tTextureUI = tTextureHolder.GetComponent<UITexture>();
		tTextureUI.mainTexture = tTexture;
		tNewHolder.gameObject.SetActive(mController.IsNew(0));

	}
	
	
	// 演出終了後に複数枚の場合に呼ばれる。
	public void SetThumbnailMulti()
	{
		Texture2D[] mThumbnails = mController.GetThumbnails();
		// The prefab has ten fixed slots, so any card past the tenth gets no slot, and slots past
		// the last card are hidden.
		for (int i = 0; i < 10; i++)
		{
			Transform tTextureHolder = this.transform.FindChild ("GetChara/Multi/Texture" + i);
			Transform tNewHolder = this.transform.FindChild ("GetChara/Multi/Texture" + i + "/New");
			if (i < mThumbnails.Length)
			{
				UITexture tTexture = tTextureHolder.GetComponent<UITexture>();
				tTexture.mainTexture = mThumbnails[i];
				tNewHolder.gameObject.SetActive(mController.IsNew(i));
			}else{
				tTextureHolder.gameObject.SetActive(false);
			}
		}
		
	}
	
	
	/// <summary>
	/// Opens a profile panel for the card in slot 0. It looks up the drawn card's card_data_id
	/// among GameContext's card data and passes the first entry whose mUniqueID matches. The panel
	/// is created before the search, so with no match it still opens, but without card data.
	/// </summary>
	public void ShowProfile0(){
		ArrayList tCardList = mController.GetCardList ();
		Hashtable tCard = tCardList[0] as Hashtable;
		
		_Card.CardData[] tCardData = GameContext.instance.mCardData;
		GameObject go = ProfileController.CreatePrefs();
		
		string tCardDataId = tCard ["card_data_id"] as string;
		foreach( _Card.CardData tData in tCardData ) {
			if( tData.mUniqueID == tCardDataId ) {
				go.GetComponentInChildren<ProfileController> ().SetCardData (tData);
				break;
			}
		}
	}
	/// <summary>
	/// Same lookup as ShowProfile0 for the card in slot 1, so the list must hold at least two
	/// cards.
	/// </summary>
	public void ShowProfile1(){
		ArrayList tCardList = mController.GetCardList ();
		Hashtable tCard = tCardList[1] as Hashtable;
		
		_Card.CardData[] tCardData = GameContext.instance.mCardData;
		GameObject go = ProfileController.CreatePrefs();
		
		string tCardDataId = tCard ["card_data_id"] as string;
		foreach( _Card.CardData tData in tCardData ) {
			if( tData.mUniqueID == tCardDataId ) {
				go.GetComponentInChildren<ProfileController> ().SetCardData (tData);
				break;
			}
		}
	}
	/// <summary>
	/// Slot 2; ArrayList indexing throws ArgumentOutOfRangeException when fewer than three cards
	/// were drawn.
	/// </summary>
	public void ShowProfile2(){
		ArrayList tCardList = mController.GetCardList ();
		Hashtable tCard = tCardList[2] as Hashtable;
		
		_Card.CardData[] tCardData = GameContext.instance.mCardData;
		GameObject go = ProfileController.CreatePrefs();
		
		string tCardDataId = tCard ["card_data_id"] as string;
		foreach( _Card.CardData tData in tCardData ) {
			if( tData.mUniqueID == tCardDataId ) {
				go.GetComponentInChildren<ProfileController> ().SetCardData (tData);
				break;
			}
		}
	}
	/// <summary>
	/// Slot 3 version of the same lookup.
	/// </summary>
	public void ShowProfile3(){
		ArrayList tCardList = mController.GetCardList ();
		Hashtable tCard = tCardList[3] as Hashtable;
		
		_Card.CardData[] tCardData = GameContext.instance.mCardData;
		GameObject go = ProfileController.CreatePrefs();
		
		string tCardDataId = tCard ["card_data_id"] as string;
		foreach( _Card.CardData tData in tCardData ) {
			if( tData.mUniqueID == tCardDataId ) {
				go.GetComponentInChildren<ProfileController> ().SetCardData (tData);
				break;
			}
		}
	}
	/// <summary>
	/// Card index 4, shown in thumbnail slot Texture4.
	/// </summary>
	public void ShowProfile4(){
		ArrayList tCardList = mController.GetCardList ();
		Hashtable tCard = tCardList[4] as Hashtable;
		
		_Card.CardData[] tCardData = GameContext.instance.mCardData;
		GameObject go = ProfileController.CreatePrefs();
		
		string tCardDataId = tCard ["card_data_id"] as string;
		foreach( _Card.CardData tData in tCardData ) {
			if( tData.mUniqueID == tCardDataId ) {
				go.GetComponentInChildren<ProfileController> ().SetCardData (tData);
				break;
			}
		}
	}
	/// <summary>
	/// Slot 5, the sixth card drawn.
	/// </summary>
	public void ShowProfile5(){
		ArrayList tCardList = mController.GetCardList ();
		Hashtable tCard = tCardList[5] as Hashtable;
		
		_Card.CardData[] tCardData = GameContext.instance.mCardData;
		GameObject go = ProfileController.CreatePrefs();
		
		string tCardDataId = tCard ["card_data_id"] as string;
		foreach( _Card.CardData tData in tCardData ) {
			if( tData.mUniqueID == tCardDataId ) {
				go.GetComponentInChildren<ProfileController> ().SetCardData (tData);
				break;
			}
		}
	}
	/// <summary>
	/// Slot 6, the seventh card drawn.
	/// </summary>
	public void ShowProfile6(){
		ArrayList tCardList = mController.GetCardList ();
		Hashtable tCard = tCardList[6] as Hashtable;
		
		_Card.CardData[] tCardData = GameContext.instance.mCardData;
		GameObject go = ProfileController.CreatePrefs();
		
		string tCardDataId = tCard ["card_data_id"] as string;
		foreach( _Card.CardData tData in tCardData ) {
			if( tData.mUniqueID == tCardDataId ) {
				go.GetComponentInChildren<ProfileController> ().SetCardData (tData);
				break;
			}
		}
	}
	/// <summary>
	/// Slot 7, the eighth card drawn.
	/// </summary>
	public void ShowProfile7(){
		ArrayList tCardList = mController.GetCardList ();
		Hashtable tCard = tCardList[7] as Hashtable;
		
		_Card.CardData[] tCardData = GameContext.instance.mCardData;
		GameObject go = ProfileController.CreatePrefs();
		
		string tCardDataId = tCard ["card_data_id"] as string;
		foreach( _Card.CardData tData in tCardData ) {
			if( tData.mUniqueID == tCardDataId ) {
				go.GetComponentInChildren<ProfileController> ().SetCardData (tData);
				break;
			}
		}
	}
	/// <summary>
	/// Slot 8, the ninth card drawn.
	/// </summary>
	public void ShowProfile8(){
		ArrayList tCardList = mController.GetCardList ();
		Hashtable tCard = tCardList[8] as Hashtable;
		
		_Card.CardData[] tCardData = GameContext.instance.mCardData;
		GameObject go = ProfileController.CreatePrefs();
		
		string tCardDataId = tCard ["card_data_id"] as string;
		foreach( _Card.CardData tData in tCardData ) {
			if( tData.mUniqueID == tCardDataId ) {
				go.GetComponentInChildren<ProfileController> ().SetCardData (tData);
				break;
			}
		}
	}
	/// <summary>
	/// Slot 9, the last of the ten thumbnail slots filled by SetThumbnailMulti.
	/// </summary>
	public void ShowProfile9(){
		ArrayList tCardList = mController.GetCardList ();
		Hashtable tCard = tCardList[9] as Hashtable;
		
		_Card.CardData[] tCardData = GameContext.instance.mCardData;
		GameObject go = ProfileController.CreatePrefs();
		
		string tCardDataId = tCard ["card_data_id"] as string;
		foreach( _Card.CardData tData in tCardData ) {
			if( tData.mUniqueID == tCardDataId ) {
				go.GetComponentInChildren<ProfileController> ().SetCardData (tData);
				break;
			}
		}
	}
}
}
