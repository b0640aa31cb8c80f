/*
 * Drives one quest area button. On start it fills labels, needed stamina and level, boss attribute
 * and clear marks from quest data looked up by the current quest category and the button state's
 * quest ID. A click checks level, maximum stamina and current stamina in that order and shows a
 * dialog or recovery panel on the first shortfall. Otherwise it stores area, step, mode and quest
 * IDs in GameContext and forwards to the button's first select. mIgnoreClick blocks repeat clicks
 * meanwhile. The detail button requests drop info and shows it in a dialog.
 */
using System;
using System.Collections;
using UnityEngine;

public class PanelButtonQuestAreaScript : MonoBehaviour
{
    [Serializable]
	public enum _Stat{
		_CLEAR ,
		_BREAKOUT ,
	};
	public UILabel		mAreaNum;
	public UISprite		mSpriteNew;
	public UILabel		mLabelStamina;
	public UILabel		mLabelAttr;
	public UILabel		mLabelComment;
    public string[]     mClearSprName;
    public UISprite     mClearSprite;
    public GameObject[] mStarSprite;
	public int			mNeedStamina;
	public int			mNeedLevel;
	
	private bool		mIgnoreClick = false;
	
	public PanelButtonScript	mPanelButtonScript;
	public GameObject			mGrayMaskObj;
	public GameObject			mDetailButtonObj;
	
	private Util.Request 		mQuestItemRequest;
	public GameObject			recoverPanelPrefab;
	private GameObject			mStaminaObj = null;

	void Start()
	{
		// mValue[0] is the area number shown, and questData parses mValue[1] as the quest master
		// ID.
		if( mPanelButtonScript.mPanelButtonState.mValue.Length >= 1 ){
			mAreaNum.text = mPanelButtonScript.mPanelButtonState.mValue[0];
			
			var data = questData();
			mLabelComment.text = data.mText;
			mLabelStamina.text = data.mStamina.ToString();
			mNeedStamina = data.mStamina;
			mNeedLevel = data.mLevelLimit;
			
			var attr = data.mBossAttribute;
			mLabelAttr.text = _Card.CardParam.getAttrChara( attr );
			mLabelAttr.color = _Card.CardParam.getAttrColor( attr );
			
			// Meeting all three flags uses the first clear sprite and a plain clear uses the
			// second. An uncleared area hides the clear sprite and star 0, while stars 1 and 2 are
			// hidden separately for the ball and score goals.
			if( data.mIsClear && data.isBallClear && data.isScoreClear )
			{
				mClearSprite.spriteName = mClearSprName[0];
			}
			else if( data.mIsClear )
			{
				mClearSprite.spriteName = mClearSprName[1];
			}
			else
			{
				mClearSprite.gameObject.SetActive( false );
				mStarSprite[ 0 ].gameObject.SetActive( false );
			}
			
			if( data.isBallClear == false )
			{
				mStarSprite[ 1 ].gameObject.SetActive( false );
			}
			if( data.isScoreClear == false )
			{
				mStarSprite[ 2 ].gameObject.SetActive( false );
			}
		}
		
		if( mSpriteNew ){
			bool dispflag = mPanelButtonScript.mPanelButtonState.mIsNew;
			mSpriteNew.gameObject.SetActive( dispflag );
		}
		// Open areas lose the gray mask, and closed ones keep it but hide the detail button.
		if( mPanelButtonScript.mPanelButtonState.mIsOpen ){
			mGrayMaskObj.SetActive(false);
		}else{
			mDetailButtonObj.SetActive(false);
		}
	}
	
	void Update(){
		// Polled each frame so the recovery panel is destroyed once it reports that it has ended.
		updateStaminaWin();
	}

	void OnDestroy(){
		// Removes any recovery panel still open and clears the click lock.
		closeShortOfStamina();
	}
	
	public QuestAreaData questData(){
		// The result depends on GameContext's quest category at the moment of the call, not at
		// Start.
		int id = mPanelButtonScript.mPanelButtonState.questMstID;
		QuestAreaData data = GameContext.instance.GetQuestAreaData( GameContext.instance.mQuestCategory , id );
		return data;
	}
	
	public void OnClickSelectAreaSet()
	{
		PanelButtonScript button = gameObject.GetComponent<PanelButtonScript>();
		// Only open areas react. mIgnoreClick stays true until a dialog callback, the recovery
		// panel closing, or OnDestroy resets it, and on the success path it is not reset here.
		if( button != null && button.mPanelButtonState.mIsOpen && mIgnoreClick == false ){
			mIgnoreClick = true;
			
			// Level 不足
			if( mNeedLevel > GameContext.instance.mPlayerData.Lv ){
				makeShortOfLevel();
				return;
			}
			// スタミナ不足( MAX )
			if( mNeedStamina > GameContext.instance.mPlayerData.MaxStamina ){
				makeShortOfMaxStamina();
				return;
			}
			// スタミナ不足
			if( mNeedStamina > GameContext.instance.mPlayerData.GetCurrentStamina( GameContext.instance.mSystemData.StaminaRecoveryTime ) ){
				makeShortOfStamina();
				return;
			}
			
			string param = string.Empty;
			if( button.mChildTrans != null )
			{
				param = button.mChildTrans.name;
			}

			PanelMakerScript panelMakerScript = button.mChildTrans.GetComponent<PanelMakerScript>();
			PanelMakeList panelMakeList = panelMakerScript.getPanelMakeList();
			// In the child's make list, [1] becomes the quest master ID and [2] the next quest ID.
			// Both go through int.Parse, which throws on non-numeric text.
			if (panelMakeList != null && panelMakeList.mValue != null && 3 <= panelMakeList.mValue.Length)
			{
				int questMasterId = int.Parse(panelMakeList.mValue[1]);
				GameContext.instance.setQuestMastId(questMasterId);
				int questNextId = int.Parse(panelMakeList.mValue[2]);
				GameContext.instance.setQuestNextId(questNextId);
			}
			// The child transform's name serves as the area ID and the step starts at "00".
			// OnClickSelect00 then sets mIsClick, so the base exUpdate builds the next panel on a
			// later frame.
			GameContext.instance.setAreaID( param );
			GameContext.instance.setStepID( "00" );
			GameContext.instance.setGameMode(StageID.MODE.MODE_QUEST);
			GameContext.instance.mOpeningPrefab = "Demo/QuestOpeningPrefab";
			button.OnClickSelect00();
		}
	}

	private void makeShortOfLevel(){
		//　Lv不足
		CommonDialog.GetInstance().Open( 155 );
		// Both the close callback and button 0 clear mIgnoreClick so the area can be clicked
		// again.
		CommonDialog.GetInstance().SetClosedCallBack( delegate(){ mIgnoreClick = false; } );
		CommonDialog.GetInstance().SetButton0_CallBack( delegate(){ mIgnoreClick = false; return -1; } );
	}

	private void makeShortOfMaxStamina(){
		// スタミナが回復できない (  max )
		CommonDialog.GetInstance().Open( 170 );
		CommonDialog.GetInstance().SetClosedCallBack( delegate(){ mIgnoreClick = false; } );
		CommonDialog.GetInstance().SetButton0_CallBack( delegate(){ mIgnoreClick = false; return -1; } );
	}

	private void makeShortOfStamina(){
		// スタミナ足りない
		if( !mStaminaObj ){
			mStaminaObj = (GameObject)Instantiate( recoverPanelPrefab );
			mStaminaObj.transform.parent = NGUITools.FindInParents<UIPanel>( transform ).transform;
		}
	}

	private void updateStaminaWin(){
		if( mStaminaObj ){
			StaminaRecoverPanelControllScript scr = mStaminaObj.GetComponent<StaminaRecoverPanelControllScript>();
			if( scr.isEnd() ){
				closeShortOfStamina();
			}
		}
	}

	private void closeShortOfStamina(){
		if( mStaminaObj ){
			Destroy( mStaminaObj );
			mStaminaObj = null;
		}
		mIgnoreClick = false;
	}


	public void RecvQuestItemInfo(Hashtable rjsonHash)
	{
		// Runs when dialog 152 opens. It stores the received drop data, attaches a qualify panel,
		// and fills the comment's two format slots with the score and ball qualify values, so
		// "{0}" takes the score and "{1}" the ball value.
		CommonDialog.GetInstance().SetOpeningCallBack( delegate( ref string title, ref string comment, ref string button0, ref string button1, ref string button2 ){
				var data = questData();
				GameContext.instance.UpdateQuestDropItemData(rjsonHash);
				
				UnityEngine.Object obj        = AssetBundleManager.DirectResourcesLoad( "Panel/QuestQualifyDialogPanel" );
				GameObject         uiPrefab   = (GameObject)GameObject.Instantiate( obj );
				QuestQualifyDialogControl control    = uiPrefab.GetComponent<QuestQualifyDialogControl>();
				control.Init();
    		
	    		CommonDialog.GetInstance().AttachChildren( uiPrefab.transform , true );
	    		uiPrefab.transform.localScale = Vector3.one;
				
				CommonDialog.GetInstance().contensLabel.gameObject.SetActive( true );
    			comment = string.Format( comment , data.mScoreQualify.ToString() ,  data.mBallQualify.ToString() );
			}
		);
		CommonDialog.GetInstance().Show( 152 );
	}
	public void questDetailButtonClick(){
		// 詳細ボタン.
		int id = mPanelButtonScript.mPanelButtonState.questMstID;
		QuestAreaData data = GameContext.instance.GetQuestAreaData( GameContext.instance.mQuestCategory , id );
		
		// ドロップカードの情報を取得.
		if (mQuestItemRequest == null) {
			mQuestItemRequest = new Util.Request();
		}
		Hashtable postData = new Hashtable();
		postData.Add("quest_mst_id", id);
		// Posts quest_mst_id, and RecvQuestItemInfo handles the response.
		mQuestItemRequest.Start( "quest/questItemInfo/", postData,null,RecvQuestItemInfo);
	}
}
