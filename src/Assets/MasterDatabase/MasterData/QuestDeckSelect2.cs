/*
 * Runs the quest deck picker. It waits for asset bundles, lays out one QuestDeckControl page per
 * deck side by side in a scroll view, and centers the player's current deck. Centering a page, by
 * dragging or with the arrow buttons, records its deck index. The decide click stores that index
 * as the current deck and sets the members. While the picker is alive the parent scroll view and
 * the main screen scroll bar are switched off, and OnDestroy turns them back on.
 */
using UnityEngine;
using System;
using System.Collections;

public class QuestDeckSelectControl : MonoBehaviour {
	public GameObject deckSelectTopRoot;
	public UIScrollView memberSelectRoot;
	public QuestDeckControl deckControlOriginal;
	public UICenterOnChild centerOnChild;
	private GameObject currentSelect;

	public UILabel questTitleLabel;
	
	enum STATE{
		INIT,
		TOP,
	};


	private GameObject mainTab_backup;
	private Util.Mode<QuestDeckSelectControl,QuestDeckSelectControl.STATE> mMode;
	void Awake()
	{
		mMode = new Util.Mode<QuestDeckSelectControl,QuestDeckSelectControl.STATE>(this);

		deckControlOriginal.gameObject.SetActive( false );
		
		// A saved display index is restored and handed to every deck page.
		if( PlayerPrefs.HasKey( "DeckSelectDispIndex" ) )
		{
			disp_index = PlayerPrefs.GetInt( "DeckSelectDispIndex" );
		}
	}
	
	int disp_index = 0;
	int current_index;
	// Use this for initialization
	void Start ()
	{
		// If the asset bundle manager is not ready, nothing is set up: the decks stay unbuilt and
		// the scroll views are left untouched.
		if( !MonoBehaviourSingleton<AssetBundleManager>.IsInstance() || !AssetBundleManager.Ready() ){
			return;
		}

		ClickWaitScript cws = GetComponentInChildren<ClickWaitScript>();
		if( cws != null ){
			cws.clickCallbackFunction = OnDecideClick;
		}

		GameContext.instance.getMainScreenScript().setActiveScrollBar(false);

		mMode.Set(STATE.INIT);
		// The pages are built in a coroutine so it can wait frame by frame for the asset bundles.
		StartCoroutine(CreateDeck());

		UIScrollView panel = NGUITools.FindInParents<UIScrollView>(gameObject);
		if( panel != null ){
			panel.enabled = false;
		}
		
		QuestAreaData questAreaData = GameContext.instance.GetQuestAreaData( GameContext.instance.mQuestCategory, GameContext.instance.QuestMstID );
		questTitleLabel.text = questAreaData.mPanelName;
		
	}

	IEnumerator CreateDeck()
	{
		while( !AssetBundleManager.Ready() ){
			yield return new WaitForEndOfFrame();
		}
		
		mMode.Set(STATE.TOP);

		centerOnChild.onFinished = OnChildDragFinished;
		
		if( GameContext.instance.mPlayerData == null ){
			yield break;
		}

		int numDeck = GameContext.instance.mPlayerData.DeckMaxNum;

		for( int i=0;i<numDeck;i++)
		{
			GameObject deck;
			// Every page except the last is a clone of the template, and the last deck reuses the
			// template itself, so no spare template page is left behind. Pages sit 640 units
			// apart; with three decks they land at x 0, 640 and 1280.
			if (i == numDeck-1) {
				deck = deckControlOriginal.gameObject;
			} else {
				deck = Instantiate(deckControlOriginal.gameObject) as GameObject;
			}
			deck.transform.parent = memberSelectRoot.gameObject.transform;
			deck.transform.localPosition = new Vector3(640*i,-120,0);
			deck.transform.localEulerAngles = Vector3.zero;
			deck.transform.localScale = Vector3.one;

			_Card.CardData[] maindata=GameContext.instance.GetDeckMainCardData(i);
			_Card.CardData[] subdata=GameContext.instance.GetDeckSubCardData(i);
			QuestDeckControl ctrl = deck.GetComponent<QuestDeckControl>();
			ctrl.setMemberData( maindata,subdata );
			ctrl.Init( i , maindata , GameContext.instance.GetDeckSubCardNum(i), disp_index );
			deck.SetActive( true );
			// For the current deck the view moves by -640 times its index, for example -1280 for
			// deck 2, and is then centered on that page.
			if( i == GameContext.instance.mPlayerData.CurrentDeck ){
				current_index = GameContext.instance.mPlayerData.CurrentDeck;
				currentSelect = deck;
				memberSelectRoot.MoveAbsolute( new Vector3(-640*i,0,0) );
				centerOnChild.CenterOn( currentSelect.transform );
			}
		}
	}

	void Update()
	{
		mMode.Proc();
	}

	void OnDestroy()
	{
		UIScrollView panel = NGUITools.FindInParents<UIScrollView>(gameObject);
		if( panel != null ){
			panel.enabled = true;
		}
		base.StopAllCoroutines();
		if (GameContext.Exists()) {
			GameContext.instance.getMainScreenScript().setActiveScrollBar(true);
		}
	}
	
	void OnChildDragFinished( )
	{
		currentSelect = centerOnChild.centeredObject;
		// With a single deck, dragging does not update the selection. A centered page without a
		// QuestDeckControl falls back to the stored current deck.
		if( currentSelect != null && GameContext.instance.mPlayerData.DeckMaxNum > 1  )
		{
			QuestDeckControl qdc = currentSelect.GetComponent<QuestDeckControl>();
			int currentIndex = GameContext.instance.mPlayerData.CurrentDeck;
			if( qdc != null )
			{
				currentIndex = qdc.DeckIndex;
			}
			current_index = currentIndex;
		}
	}

	void OnDecideClick()
	{
		GameContext.instance.mPlayerData.SetCurrentDeckIndex( current_index );
		GameContext.instance.setMember( current_index );
	}
	
	void OnClickLeft()
	{
		MoveDragPanel(-1);
	}
	
	void OnClickRight()
	{
		MoveDragPanel(1);
	}
	
	void MoveDragPanel(int dir)
	{
		// Indexes the QuestDeckControl children by the centered deck's index plus dir, so it
		// depends on them coming back in deck-index order. QuestDeckControl.Init disables the page
		// arrows at the ends.
		int currentIndex = centerOnChild.centeredObject.GetComponent<QuestDeckControl>().DeckIndex;
		centerOnChild.CenterOn( memberSelectRoot.GetComponentsInChildren<QuestDeckControl>()[currentIndex+dir].transform ); 
	}
	
	public void UpdateDeck( int index )
	{
		// Inactive pages are searched too. The matching page gets fresh member data and card
		// images, and the deck is written back to GameContext.
		QuestDeckControl[] questDeckControles = deckSelectTopRoot.GetComponentsInChildren<QuestDeckControl>( true );
		
		foreach( QuestDeckControl questDeckControl in questDeckControles )
		{
			if( questDeckControl.DeckIndex == index ){
				_Card.CardData[] maindeck = GameContext.instance.GetDeckMainCardData(index);
				_Card.CardData[] subdeck = GameContext.instance.GetDeckSubCardData(index);
				questDeckControl.setMemberData( maindeck, subdeck );
				questDeckControl.UpdateCardData( maindeck );
				GameContext.instance.updateDeckData( index, maindeck, GameContext.instance.GetDeckSubCardData(index) );
			}
		}
	}
	public void DeckSelectMoveEnd()
	{
		// Acts only once deck creation has reached TOP. It restores the backed-up main tab if one
		// is set, resizes the box collider to 640 by 700 centered 350 below, and resets the
		// position of the top root.
		if( mMode.Get() == (int)STATE.TOP ) {
			if( mainTab_backup != null ){
				mainTab_backup.SetActive( true );
				GameContext.instance.getMainScreenScript().mPanelHolderScript.mCurrentTab = mainTab_backup;
			}
			BoxCollider collider = this.collider as BoxCollider;
			if( collider != null ){
				collider.center = new Vector3( 0f, -350f, -0.5f );
				collider.size = new Vector3( 640f, 700f, 0f );
			}
			deckSelectTopRoot.transform.localPosition = Vector3.zero;
		}
	}


	/// <summary>
	/// Cached so that the same delegate object is handed to the dialog on every opening.
	/// </summary>
	private static CommonDialog.OpningFunction ss = null;
	public void questDetailButtonClick()
	{
		CommonDialog commonDialog = CommonDialog.GetInstance();
		if( ss == null ){
			ss = st;
		}
		commonDialog.SetOpeningCallBack(ss);
		CommonDialog.GetInstance().Show(152);
	}
	/// <summary>
	/// Runs as the dialog's opening callback. It instantiates the qualify panel, fills it from the
	/// quest drop data and attaches it to the dialog. It then formats the comment with the area's
	/// score and ball qualify values as {0} and {1}.
	/// </summary>
	static void st(ref string title,ref string comment,ref string button0,ref string button1,ref string button2)
	{//スコア　と　スコアコンボ

		QuestAreaData questAreaData = GameContext.instance.GetQuestAreaData( GameContext.instance.mQuestCategory, GameContext.instance.QuestMstID );

		UnityEngine.Object prefab = AssetBundleManager.DirectResourcesLoad("Panel/QuestQualifyDialogPanel");
		GameObject popup = Instantiate(prefab) as GameObject;
		var playerInfo = popup.GetComponent<QuestQualifyDialogControl>();
		playerInfo.Init();
		
		CommonDialog.GetInstance().AttachChildren(popup.transform, true);
		popup.transform.localScale = Vector3.one;
		CommonDialog.GetInstance().contensLabel.gameObject.SetActive(true);

		comment = string.Format(comment,questAreaData.mScoreQualify.ToString(),questAreaData.mBallQualify.ToString());

	}
}
