/*
 * Shows the player's character cards as selectable panels on pages of 15, using two page
 * containers that swap places as the user scrolls sideways. ResetCard builds one panel per card,
 * after an optional filter, and works out the page count. It then calls ResetPage, which updates
 * each panel's active state and sorts. Sort restores the saved sort key and order, reorders the
 * panels and calls ShowPage to fill the visible container. Update runs each frame: it re-checks
 * which panels are active, tracks the scroll position to switch pages, and enables or disables the
 * next and previous buttons.
 */
using UnityEngine;
using _Card;

namespace Fusion{
public class CharaSelector : MonoBehaviour {
		/// <summary>
		/// Panels per page. When the extra box is shown, the first page holds only 14 cards.
		/// </summary>
		const int mPerPageNum = 15;

		/// <summary>
		/// Receives the full card array and returns the subset that ResetCard turns into panels.
		/// </summary>
		public delegate CardData[] CardFilterFunction (CardData[] src);
		/// <summary>
		/// A panel for which this returns false is made inactive.
		/// </summary>
		public delegate bool CheckFunction (CharaPanelController cpc);
		public delegate void VoidDelegate ();

		private int mPageNum = 1;
		private int mCardNum;

		/// <summary>
		/// A negative value means no limit (see canSelect).
		/// </summary>
		private int mSelectLimit=10;
		[SerializeField]
		private Transform mInfo0;    // カード枚数表示
		private CharaPanelController[] mCharPanels;

		/// <summary>
		/// Zero-based current page. ResetCard and Sort clamp it to the range 0 to mPageNum-1.
		/// </summary>
		private int mPage=0;

		[SerializeField]
		private Transform[] mCharBox;
		[SerializeField]
		private Transform[] mCharPage;

		private GameObject mClickTarget;
		private string mClickFunction;
		private GameObject mPressHoldTarget;
		private string mPressHoldFunction;
		
		private UILabel mSortLabel;
		private int mSortIndex =0;
		private int mTabIndex =0;

		[SerializeField]
		private UILabel mPageLabel;
		[SerializeField]
		private GameObject mNextButton;
		[SerializeField]
		private GameObject mPrevButton;

		[SerializeField]
		private Transform	mScrollView;

		/// <summary>
		/// Kept in the same order as the InfoType array in Sort, so mSortIndex selects both the
		/// label and the sort key.
		/// </summary>
		private string[] sortText = new string[]{"レベル","ダチ度","レア","体力","攻撃力","防御力","コスト","入手","属性","タイプ","ロック"};

		private int mCurrentIndex = 0;  // char pageのカレント

		/// <summary>
		/// Scroll distance the view must move past the current page before the spare container is
		/// filled with the adjacent page.
		/// </summary>
		float mThreshold = 10;

		[HideInInspector]
		public bool mIsInDeckInActive = true;

		[HideInInspector]
		public bool mIsShowInCurrentDeck = true;

		CardData[] mExclusiveList=null;

		private bool mIsShowAnotherBox=false;
		private GameObject mAunotherBox;

		CheckFunction mCheckFunc=null;

		ProfileController.VoidDelegate mProfileClosingFunc=null;

		CardFilterFunction mCardFilterFunc;

		/// <summary>
		/// Loads the selector prefab from Resources, instantiates it and returns its CharaSelector
		/// component.
		/// </summary>
		public static CharaSelector CreateSelector()
		{
			Debug.Log("CreateCharaSelector");
			GameObject selectorPrefs = Resources.Load("CharaSelectorPrefs") as GameObject;
			GameObject obj = GameObject.Instantiate(selectorPrefs) as GameObject;

			CharaSelector script = obj.GetComponent<CharaSelector>();
			return script;

		}

		void Awake () {			
			// Points the current tab's sort button at SortButtonClick on this object, so pressing
			// it opens the sort dialog.
			GameObject curTab = GameContext.instance.getMainScreenScript().mPanelHolderScript.getCurrentTab();
			if (curTab != null) {
				Transform trns = curTab.transform.FindChild("holder/SortButton/SortLabel");
				mSortLabel = (UILabel)((Component)trns).GetComponent("UILabel");

				Transform trns2 = curTab.transform.FindChild("holder/SortButton/");
				GameObject sortObj = (GameObject)((Component)trns2).gameObject;
				UIButtonMessage submsg = (UIButtonMessage)sortObj.gameObject.GetComponent("UIButtonMessage");
				submsg.target = gameObject;
				submsg.functionName = "SortButtonClick";

			} else {
				mSortLabel = null;
			}
		}

		void Start () {
			// Hides the main screen's scroll bar. OnDestroy shows it again.
			GameContext.instance.getMainScreenScript().setActiveScrollBar(false);	
		}
		
		public void SetCardNum(int cardNum)
		{
			mCardNum = cardNum;
		}

		public void SetSelectLimit(int limit)
		{
			mSelectLimit = limit;
		}

		public void UpdateInfo0Label()
		{
			// D3 pads to three digits, so 7 cards of a box of 50 read "007/050".
			string infoStr    = "キャラ数 " + mCardNum.ToString("D3") + "/" + GameContext.instance.mPlayerData.MaxGangBox.ToString("D3");
		
			GameObject label   =  (GameObject)((Component)mInfo0.FindChild("Label")).gameObject;
			UILabel    labelText = (UILabel)label.GetComponent("UILabel");
			labelText.text    = infoStr;

			// Shown 1-based, so the first of three pages reads "1/3".
			mPageLabel.text = (mPage+1).ToString() + "/" + mPageNum.ToString();
		}

		public void HideCharaNumber()
		{
			mInfo0.gameObject.SetActive(false);	
		}
		
		/// <summary>
		/// Rebuilds every panel from the current card data. It must run after any
		/// SetCardFilterFunc, SetCharaPanelFunction or SetAnotherBoxObject call, because those
		/// settings are read here.
		/// </summary>
		public void ResetCard()
		{			

			// 偶数、奇数のページのボックスを初期化
			ClearCharBox(0);
			ClearCharBox(1);

			//古いカードを削除
			if( mCharPanels != null )
			{
				DeleteCharaPanel();
			}

			CardData[] cardData = GameContext.instance.mCardData;
			CardData[] pickCardData = cardData;
			if(mCardFilterFunc != null){
				pickCardData = mCardFilterFunc(cardData);
			}

			mCardNum = pickCardData.Length;

			//ページ数を再計算
			mPageNum = Mathf.Max(mCardNum + (mIsShowAnotherBox?1:0) - 1,0)/mPerPageNum+1 ;

			// Keeps the current page valid after the card count has shrunk.
			if( mPage > mPageNum-1 )
			{
				mPage = mPageNum-1;
			}
			
			if( mPage < 0 )
			{
				mPage = 0;
			}		

			// 1ページの場合は二枚目のCharBoxを隠す
			if( mPageNum == 1 )
			{
				mCharPage[1].gameObject.SetActive(false);				
			}
			else
			{
				// Starts the second container one page width to the right of the first.
				Vector3 pos = mCharPage[1].localPosition;
				pos.x = 640;
				mCharPage[1].localPosition = pos;
			}
			
			// 1ページの場合はスクロールビューを無効に
			if( mPageNum == 1 )
			{
				UIScrollView scrollView = (UIScrollView)mScrollView.GetComponent(typeof(UIScrollView));
				scrollView.enabled = false;
			}

			//新しいパネル作成
			mCharPanels = new CharaPanelController[mCardNum];
			int i = 0;
			foreach( CardData data in pickCardData )
			{
				CharaPanelController cpc = CharaPanelController.CreateCharaPanel();
				mCharPanels[i] = cpc;

				// Only settings given to SetCharaPanelFunction override the panel's defaults.
				UIButtonMessage_PressHoldOrClick cult = (UIButtonMessage_PressHoldOrClick)cpc.gameObject.GetComponentInChildren(typeof(UIButtonMessage_PressHoldOrClick));
				if( mClickTarget != null )
				{
					cult.targetClick = mClickTarget;
				}
				if( mClickFunction != null )
				{
					cult.functionNameClick = mClickFunction;					
				}

				if( mPressHoldTarget != null )
				{
					cult.targetPressHold = mPressHoldTarget;
				}
				if( mPressHoldFunction != null )
				{
					cult.functionNamePressHold = mPressHoldFunction;									
				}
				cpc.SetCardData(data);
				cpc.SetCanSelect(new CanSelect(canSelect));
				cpc.SetScrollView(mScrollView.gameObject);
				// Panels stay hidden until FillCharBox activates the ones belonging to a page.
				cpc.gameObject.SetActive(false);
				i++;
			}

			SetCardNum(mCardNum);

			ResetPage();
			
			// After Sort has set mCurrentIndex, this centers the view on the container holding the
			// current page.
			int index = GetCurrentIndex()%2; 
			mScrollView.GetComponent<UICenterOnChild>().CenterOn(mCharPage[index].transform);

		}

		int GetCurrentIndex()
		{
			return mCurrentIndex;
		}

		void SetAlpha( Transform trns , float alpha){
			GameObject obj = (GameObject)trns.gameObject;
			UIWidget taget =obj.GetComponent<UIWidget>();
			taget.alpha = alpha;
		}

		void UpdateEtc()
		{
			// Positions are rounded to whole units so that small float drift still matches. For
			// example, a page at x=640 and the view at -640.3 give s1=640 and spos=-640, which
			// counts as settled.
			int s1 = (int)(mCharPage[mCurrentIndex].localPosition.x + 0.5f);
			int s2 = (int)(mCharPage[(mCurrentIndex+1)%2].localPosition.x + 0.5f);
			int spos = (int)(mScrollView.localPosition.x - 0.5f);
			// The view rests on the current page, so there is nothing to do.
			if( -s1 == spos )
			{
				return;
			}
			else if( -s2 == spos  )
			{
				// The view has come to rest on the spare container. If that container lies to the
				// right, the page advances by one; otherwise it goes back by one. The spare then
				// becomes the current container.
				Debug.Log("Switch!");
				int index = (mCurrentIndex+1)%2;
				if( s1 < s2 ){
					if( isLastPage())
					{
					}
					else
					{
						mPage = mPage+1;
					}
				}
				else
				{
			if( isFirstPage())
			{
				}
				else
				{
					mPage = mPage-1;
				}
				}

				UpdateInfo0Label();
				mCurrentIndex = index;
				
			}
			else 
			{	
				// While the view is between positions: if it has moved left past the threshold and
				// the spare sits to the left, the spare is moved right and filled with the next
				// page. The test below moves the spare left for the previous page when the spare
				// sits to the right.
				if( spos < -s1-mThreshold && s1>s2)
				{
					PrepareNext();
				}

				if( -s1- mThreshold< spos && s2>s1)
				{
					PreparePrev();
				}				
			}
		}

		public void SetExclusiveList(CardData[] exclusiveList)
		{
			mExclusiveList = exclusiveList;
		}

		bool IsInExeclusiveList(CardData card)
		{
			return IsInList(card,mExclusiveList);
		}

		public void SetCardFilterFunc(CardFilterFunction func)
		{
			mCardFilterFunc = func;
		}

		/// <summary>
		/// Matches cards by mUniqueID with a linear scan. A null list contains nothing.
		/// </summary>
		bool IsInList(CardData card,CardData[] list)
		{
			if( list == null )
			{
				return false;			
			}
			foreach( CardData cardData in list)
			{
				if( cardData.mUniqueID == card.mUniqueID )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Active state is updated before sorting, and Sort ends by calling ShowPage.
		/// </summary>
		public void ResetPage()
		{
			UpdateActiveState();
			Sort();
		}

		/// <summary>
		/// Fills the current container, readies the following page in the spare container, and
		/// refreshes the labels.
		/// </summary>
		public void ShowPage()
		{
			FillCharBox(GetCurrentIndex(),mPage);
			PrepareNext();
			
			UpdateInfo0Label();
		}

		void FillCharBox(int index , int page)
		{
			// ボックスの初期化
			ClearCharBox(index);	

			// Without the extra box, page 2 covers cards 30 to 44, and the last page takes only
			// what remains.
			int startIndex = page*mPerPageNum;
			int num        = Mathf.Min(mCardNum-startIndex,mPerPageNum);

			if( mIsShowAnotherBox )
			{
                // The extra box takes the first slot of page 0, so every later page starts one
                // card earlier. For example, page 1 starts at index 14 and shows indexes 14 to 28.
                if (page == 0)
                {
                    startIndex = 0;
                    num = Mathf.Min(mCardNum - startIndex, mPerPageNum - 1);
                    }
				else
				{
					startIndex = page*mPerPageNum - 1;
					num        = Mathf.Min(mCardNum-startIndex,mPerPageNum);
				}
			}

			if( mIsShowAnotherBox && page == 0)
			{
				 // Moves the extra box into this container so the grid lays it out first.
				 mAunotherBox.transform.parent =mCharBox[index];
                mAunotherBox.gameObject.SetActive(true);
			}

			// ページ用のパネルのみを有効化
			for( int i = 0 ; i < num ; ++i )
			{
				// Reparenting into the container's grid places the panel on that page.
				mCharPanels[i+startIndex].gameObject.SetActive(true);
				mCharPanels[i+startIndex].gameObject.transform.parent = mCharBox[index];
			}


			// Re-lays out the grid now that its children have changed.
			mCharBox[index].GetComponent<UIGrid>().Reposition();
			return;
		}

		void PrepareNext(){
			
			if( isLastPage())
			{
				return;
			}

			// Places the spare container 640 units to the right of the current one and fills it
			// with the next page. It does nothing on the last page.
			int index = (GetCurrentIndex()+1)%2;
			Vector3 pos = mCharPage[GetCurrentIndex()].localPosition;
			pos.x += 640;
						
			mCharPage[index].gameObject.SetActive(true);
			mCharPage[index].localPosition = pos;
			FillCharBox(index,mPage+1);
			return;	
		}

		void PreparePrev(){
			if( isFirstPage())
			{
				return;
			}
			// Mirror of PrepareNext: places the spare 640 units to the left and fills it with the
			// previous page.
			int index = (GetCurrentIndex()+1)%2;
			Vector3 pos = mCharPage[GetCurrentIndex()].localPosition;
			pos.x -= 640;
						
			mCharPage[index].gameObject.SetActive(true);
			mCharPage[index].localPosition = pos;
			FillCharBox(index,mPage-1);
			return;	
		}


		public bool isFirstPage(){
			return mPage == 0;
		}

		public bool isLastPage(){
			return mPage == mPageNum-1;
		}

		/// <summary>
		/// Destroys every panel and nulls its slot. The array keeps its length.
		/// </summary>
		void DeleteCharaPanel()
		{
			if( mCharPanels != null )
			{
				int i = 0;
				foreach( CharaPanelController panel in mCharPanels )
				{
					if( panel != null )
					{
						GameObject.Destroy(panel.gameObject);
						mCharPanels[i] = null;
					}
					++i;
				}			
			}
		}

		/// <summary>
		/// Closes any open profile after clearing its closing callback, so Refresh is not called on
		/// a selector that is being destroyed. Then removes the panels and shows the main scroll
		/// bar again.
		/// </summary>
		void OnDestroy()
		{
			if( mAunotherBox != null )
				Destroy(mAunotherBox);
			ProfileController profile = null;
			if( ( profile = ProfileController.GetInstance()) != null)
			{
				profile.SetClosingFunc(null);
				profile.EndProfile();
			}

			ClearCharBox(0);
			ClearCharBox(1);

			DeleteCharaPanel();
				
			if( GameContext.Exists() )
			{	
				GameContext.instance.getMainScreenScript().setActiveScrollBar(true);
			}
		}

		public void Next(){
			PrepareNext();
			// Nudges the view just past the threshold so UpdateEtc sees a move, then centers on
			// the spare container to animate the page change.
			mScrollView.GetComponent<UIScrollView>().MoveRelative(new Vector3(-(mThreshold+1),0,0));		
			UpdateEtc();

			int index = (GetCurrentIndex()+1)%2; 
			mScrollView.GetComponent<UICenterOnChild>().CenterOn(mCharPage[index].transform);
		}

		public void Prev(){
			PreparePrev();
			mScrollView.GetComponent<UIScrollView>().MoveRelative(new Vector3(mThreshold+1,0,0));		
			UpdateEtc();

			int index = (GetCurrentIndex()+1)%2; 
			mScrollView.GetComponent<UICenterOnChild>().CenterOn(mCharPage[index].transform);
		}

		public void ClearCharBox(int index)
		{
			// Only deactivates the children. They stay parented until FillCharBox moves them.
			foreach( Transform trns in mCharBox[index].transform )
			{
				trns.gameObject.SetActive(false);
			}
		}


		public void SortButtonClick()
		{
			CommonSortDialog sDialog = CommonSortDialog.GetInstance();

			// Opens the dialog only when one exists and is not already open. It is preset with the
			// current order tab and sort key.
			if( sDialog != null && !sDialog.IsOpen )
			{
			sDialog.SetTitle("ソート");
		
			sDialog.SetTabString(mTabIndex, new string[]{"高い順","低い順"},TabCallBack);
			sDialog.SetSortButtonString(mSortIndex,this.sortText , SrortCallBack);
			sDialog.Open();
			}
		}

		/// <summary>
		/// Saves the chosen order, returns to the first page and re-sorts.
		/// </summary>
		bool TabCallBack(CommonSortDialog dialog, int index , int prevIndex)
		{
			mTabIndex = index;
			PlayerPrefs.SetInt("SelectTabIndex",index);

			PlayerPrefs.Save();

			mPage=0;
			Sort();
			return true;
		}

		bool SrortCallBack(CommonSortDialog dialog, int index , int prevIndex)
		{
			mSortIndex = index;
			PlayerPrefs.SetInt("SelectSortIndex",index);

			PlayerPrefs.Save();

			mPage=0;
			Sort();
			return true;
		}

		public void SetInfoType( CharaPanelController.InfoType type )
		{
			foreach( CharaPanelController panel in mCharPanels )
			{
				panel.SetInfoType(type);
			}		
		}

		public void SetAscendingOrder( bool val )
		{
			foreach( CharaPanelController panel in mCharPanels )
			{
				panel.SetAscendingOrder(val);
			}		
		}


		/// <summary>
		/// The saved sort key and order from PlayerPrefs take priority over the current fields, so
		/// the choice carries over between selectors.
		/// </summary>
		public void Sort(){

			CharaPanelController.InfoType[] type = new CharaPanelController.InfoType[]{
					CharaPanelController.InfoType.IT_LEVEL,	
					CharaPanelController.InfoType.IT_FELLOWSHIP,
					CharaPanelController.InfoType.IT_RARITY,
					CharaPanelController.InfoType.IT_HP,
					CharaPanelController.InfoType.IT_ATTACK,
					CharaPanelController.InfoType.IT_DEFENCE,
					CharaPanelController.InfoType.IT_COST,
					CharaPanelController.InfoType.IT_GET,
					CharaPanelController.InfoType.IT_ATTR,				
					CharaPanelController.InfoType.IT_TYPE,
					CharaPanelController.InfoType.IT_PROTECT,
			};
			

			if(PlayerPrefs.HasKey("SelectSortIndex") )
			{
				mSortIndex = PlayerPrefs.GetInt("SelectSortIndex");
			}

			if( PlayerPrefs.HasKey("SelectTabIndex") )
			{
				mTabIndex = PlayerPrefs.GetInt("SelectTabIndex");
			}
			
			SetInfoType(type[mSortIndex]);

			Debug.Log("sort:" + mSortIndex);
			Debug.Log("order:" + mTabIndex);

			// Tab 0 is high-to-low, so it sets descending order. Any other tab sets ascending
			// order.
			SetAscendingOrder((mTabIndex==0)?false:true);

			// Relies on the panels' own ordering, which reads the info type and order set just
			// above.
			System.Array.Sort(mCharPanels);


			if( mPage > mPageNum-1 )
			{
				mPage = mPageNum-1;
			}
			
			if( mPage < 0 )
			{
				mPage = 0;
			}
	
			// Even pages use container 0 and odd pages container 1.
			mCurrentIndex = mPage% 2;
			mScrollView.GetComponent<UICenterOnChild>().CenterOn(mCharPage[mCurrentIndex].transform);

			ShowPage();
			
			UpdateSortLabel();
		}

		public void UpdateSortLabel()
		{
			string str = sortText[mSortIndex];

			 if( mSortLabel != null )
			 {
				 mSortLabel.text = str;
			 }

		}

		public void SetCharaPanelFunction( GameObject clickTarget , string clickFunction , GameObject pressHoldTarget , string pressHoldFunction)
		{	
			mClickTarget = clickTarget;			
			mClickFunction = clickFunction;
			mPressHoldTarget = pressHoldTarget;
			mPressHoldFunction = pressHoldFunction;			
		}

		public void UnselectAll()
		{
			foreach(CharaPanelController cpc in mCharPanels)
			{
				cpc.Unselect();
			}
		}


		/// <summary>
		/// Counts the selected panels first so the result array is sized exactly, then fills it in
		/// panel order.
		/// </summary>
		public CardData[] GetSelected()
		{
			int num = 0;
			foreach( CharaPanelController cpc in mCharPanels)
			{
			  if( cpc.IsSelected())
				{
					num++;
				}
			}
			
			CardData[] cardDataArray = new CardData[num];

			num = 0;
			foreach( CharaPanelController cpc in mCharPanels)
			{
				if( cpc.IsSelected())
				{
					cardDataArray[num] = cpc.GetCardData();
					num++;
				}
			}
			return cardDataArray;
		}

		/// <summary>
		/// With a limit of 10, the tenth selected card makes this false, which blocks further
		/// selection.
		/// </summary>
		public bool canSelect()
		{
			if( mSelectLimit < 0 )
			{
				return true;
			}

			if( GetSelected().Length >= mSelectLimit)
			{
				return false;
			}
			
			return true;
		}

		void UpdateNextPrevButton()
		{	
			if( isLastPage() )
			{
				InactivateButton(mNextButton);
			}
			else
			{
				ActivateButton(mNextButton);
			}
			
			if( isFirstPage() )
			{				
				InactivateButton(mPrevButton);
			}
			else
			{
				ActivateButton(mPrevButton);
			}
		}
		
		/// <summary>
		/// Rebuilds the combined list of main cards from every deck on each call. Update calls this
		/// every frame.
		/// </summary>
		public void UpdateActiveState()
		{
			System.Collections.Generic.List<CardData> cardList = new System.Collections.Generic.List<CardData>();
			
			for (int idx = 0; idx < GameContext.instance.mPlayerData.DeckMaxNum; idx++) {
				cardList.AddRange(GameContext.instance.GetDeckMainCardData (idx));
			}
			
			CardData[] deckMain = cardList.ToArray ();
			
			if( mCharPanels != null )
			{
				foreach( CharaPanelController cpc in mCharPanels)
				{
					CardData data = cpc.GetCardData();
					bool isActive = true;
					
					//合成から呼ばれた時
					if( IsInExeclusiveList(data ))
					{
						isActive = false;
					}
					
					//合成メイン画面から呼ばれたか ギャング倉庫から呼ばれたか
					if( mIsShowInCurrentDeck && IsInList(data,deckMain))
					{
						// Only ever sets the in-deck flag; this method does not clear it.
						cpc.SetInDeck(true);	
						if( mIsInDeckInActive)
						{
							isActive = false;
						}
					}
					
					//それ以外の条件
					if( mCheckFunc != null && !mCheckFunc(cpc) )
					{
						isActive = false;
					}
					
					if( isActive)
					{
						cpc.Activate();
					}
					else
					{
						cpc.Inactivate();
					}
				}
			}
		}
		
		/// <summary>
		/// Same checks as UpdateActiveState, but it also refreshes each panel's display. The check
		/// function is skipped for panels already made inactive.
		/// </summary>
		public void Refresh()
		{
			System.Collections.Generic.List<CardData> cardList = new System.Collections.Generic.List<CardData>();
			
			for (int idx = 0; idx < GameContext.instance.mPlayerData.DeckMaxNum; idx++) {
				cardList.AddRange(GameContext.instance.GetDeckMainCardData (idx));
			}
			
			CardData[] deckMain = cardList.ToArray ();
			
			if( mCharPanels != null )
			{
				foreach( CharaPanelController cpc in mCharPanels)
				{
					cpc.Refresh();
					
					CardData data = cpc.GetCardData();
					bool isActive = true;
					
					//合成から呼ばれた時
					if( IsInExeclusiveList(data ))
					{
						isActive = false;
					}
					
					//合成メイン画面から呼ばれたか ギャング倉庫から呼ばれたか
					if( mIsShowInCurrentDeck && IsInList(data,deckMain))
					{
						cpc.SetInDeck(true);	
						if( mIsInDeckInActive)
						{
							isActive = false;
						}
					}
					
					//それ以外の条件
					if( isActive && mCheckFunc != null && !mCheckFunc(cpc) )
					{
						isActive = false;
					}
					
					if( isActive)
					{
						cpc.Activate();
					}
					else
					{
						cpc.Inactivate();
					}
				}
			}
		}

		/// <summary>
		/// Active state is updated first, then page switching, then the buttons, so they reflect
		/// any page change made this frame.
		/// </summary>
		void Update () {
			
			UpdateActiveState();

			UpdateEtc();

			UpdateNextPrevButton();
		}

		void LateUpdate()
		{
		}

		public void ShowProfile(GameObject senderObject)
		{			
			// Only one profile may be open at a time.
			if( ProfileController.GetInstance() != null )
			{
				return;
			}

			// The sender is a child of the panel, so the controller is read from its parent.
			CharaPanelController cpc = (CharaPanelController)senderObject.transform.parent.gameObject.GetComponent(typeof(CharaPanelController));
			CardData card = cpc.GetCardData();
				
			GameObject obj = ProfileController.CreatePrefs();
			// Unless a custom callback was set, closing the profile calls Refresh so the panels
			// show any changes made there.
			if( mProfileClosingFunc == null )
			{
				((ProfileController)obj.GetComponentInChildren(typeof(ProfileController))).SetClosingFunc(Refresh);
			}
			else
			{
				((ProfileController)obj.GetComponentInChildren(typeof(ProfileController))).SetClosingFunc(mProfileClosingFunc);
			}
			((ProfileController)obj.GetComponentInChildren(typeof(ProfileController))).SetCardData(card);
		}
		
		void InactivateButton(GameObject btn)
		{
			// Greys the button, swaps its sprite and disables its message component so it sends no
			// clicks.
			btn.GetComponentInChildren<UISprite>().spriteName="common_button_s_off_01";
			btn.transform.FindChild("Background/Sprite").gameObject.GetComponent<UISprite>().color = new Color(0.5f,0.5f,0.5f);
			
			Util.InactivateButton(btn);
			((UIButtonMessage)btn.GetComponent<UIButtonMessage>()).enabled = false;
		}
		
		void ActivateButton(GameObject btn)
		{
			btn.GetComponentInChildren<UISprite>().spriteName="common_button_s_01";
			btn.transform.FindChild("Background/Sprite").gameObject.GetComponent<UISprite>().color = new Color(1.0f,1.0f,1.0f);
			
			Util.ActivateButton(btn);
			((UIButtonMessage)btn.GetComponent<UIButtonMessage>()).enabled = true;
		}

		/// <summary>
		/// Must be called before ResetCard, which counts the extra box when working out pages.
		/// </summary>
		public void SetAnotherBoxObject(GameObject obj)
		{
			mAunotherBox = obj;
			mAunotherBox.SetActive(true);
			mIsShowAnotherBox=true;
		}

		public void Select(CardData[] list)
		{
			if( list == null )
			{
				return;			
			}
			
			// Selects each panel whose card appears in the list, matched by mUniqueID.
			foreach(CharaPanelController cpc in mCharPanels)
			{
				foreach( CardData card in list)
				{				
					if( card.mUniqueID == cpc.GetCardData().mUniqueID)
					{
						cpc.Select();
						break;
					}
				}
			}				
		}

		public void SetInDeck(string uniqueID)
		{
			// Marks only the first panel with a matching id.
			foreach(CharaPanelController cpc in mCharPanels)
			{
				if( uniqueID == cpc.GetCardData().mUniqueID)
				{
					cpc.SetInDeck(true);
					break;
				}
			}

		}
		public void SetInSubDeck(string uniqueID)
		{
			foreach(CharaPanelController cpc in mCharPanels)
			{
				if( uniqueID == cpc.GetCardData().mUniqueID)
				{
					cpc.SetInSubDeck(true);
					break;
				}
			}
			
		}
		public void SetCostOver(string uniqueID)
		{
			foreach(CharaPanelController cpc in mCharPanels)
			{
				if( uniqueID == cpc.GetCardData().mUniqueID)
				{
					cpc.SetCostOver(true);
					break;
				}
			}
			
		}

		public void SetSameChara(CardData[] list)
		{
			if( list == null )
			{
				return;			
			}
			
			// Flags each panel whose card appears in the list, matched by mUniqueID.
			foreach(CharaPanelController cpc in mCharPanels)
			{
				foreach( CardData card in list)
				{				
					if( card.mUniqueID == cpc.GetCardData().mUniqueID)
					{
						cpc.SetSameChara(true);
						break;
					}
				}
			}				
		}
		
		public void SetCheckFunc( CheckFunction cf)
		{
			// Takes effect on the next UpdateActiveState, which runs every frame.
			mCheckFunc = cf;
		}

		public void SetProfileClosingFunc( ProfileController.VoidDelegate cf)
		{
			mProfileClosingFunc = cf;
		}
}

}
