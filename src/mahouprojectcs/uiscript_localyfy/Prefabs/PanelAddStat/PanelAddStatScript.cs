/*
 * MonoBehaviour that builds a column of panel buttons under a parent transform and handles the
 * back key for it. addPanels reads the PanelMakeList from a child's PanelMakerScript and filters
 * it through isOpenCheck. It then picks a prefab from the caller or from Resources under Panel/,
 * sets the tab name and button state, adds it to the shared UIGrid_bis and records the result in
 * mMakeObj. Update polls GameContext for the back key, and returnButon then acts according to
 * mBackKeyType. The getters look up created panels by index or read quest area data from them.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Ralnezo;

/// <summary>
//  プレファブ追加のスクリプト
/// </summary>
public class PanelAddStatScript : MonoBehaviour
{
	//　各パネル（例：ステージ選択画面ボタン）を表示させるトランスフォームの親
	public Transform mParent;
	/// <summary>
	/// Optional; getTabSize returns 0 when it is not set.
	/// </summary>
	public BoxCollider mTabSizeCollision;

	/// <summary>
	/// Latches a back request from the back key or OnClickSelect; returnButon, a dialog callback or
	/// init clears it.
	/// </summary>
	private bool mIsClick = false;
	private bool mIsClickOk = true;

	private int mIndex;
	private float mSpacePosition;

	public GameObject mHelpButton;

	/// <summary>
	/// Copied into GameContext.instance.mBackKeyStat by init, so the panel that ran init most
	/// recently decides the global back key type.
	/// </summary>
	public BackKeyStat.KeyType mBackKeyType = BackKeyStat.KeyType._NotUse;	// 戻りキーのイベント事項

	// 生成したオブジェクトたち
	public List<GameObject>			mMakeObj = new List<GameObject>();

	/// <summary>
	/// Awake関数.
	/// </summary>
	void Awake()
	{
	}

	void Start()
	{
		init();
	}

	public void init()
	{
		// Resets the click latch, shows the help button only when guide help is enabled for the
		// current screen state, and publishes this panel's back key type. For this reason
		// returnButon calls it again after navigating.
		mIsClickOk = true;
		mIsClick = false;
		if (mHelpButton != null) {
			PanelState._Stat status = GameContext.instance.getMainScreenScript().getStat();
			bool eHelp = GameContext.instance.getMainScreenScript().enableGuideHelp (status);
			mHelpButton.SetActive (eHelp);
		}
		GameContext.instance.mBackKeyStat.mBackKeyType = mBackKeyType;
	}

	/// <summary>
	/// Update関数.
	/// </summary>
	void Update()
	{
		// A back request detected in one frame is acted on in the following Update.
		if( mIsClick )
		{
			returnButon();
		}
		else
		{
			mIsClick = GameContext.instance.isBackKey();
		}
	}

	public void returnButon() 
	{
		switch (mBackKeyType) {
		case BackKeyStat.KeyType._NotUse:
			// With _NotUse, any screen other than My Page simply drops the request.
			if (GameContext.instance.getMainScreenScript ().mPanelHolderScript.mCurrentStat != PanelState._Stat._MyPage) {
				mIsClick = false;
			} else {
				// マイページならゲームを再起動させる
				CommonDialog.GetInstance().Open (196);
				// Closing the dialog or pressing button 0 clears the latch, and button 1 reboots
				// the game through sceneControllerScript.
				CommonDialog.GetInstance ().SetClosedCallBack (delegate() {
					mIsClick = false;
				});
				CommonDialog.GetInstance ().SetButton0_CallBack (delegate() {
					mIsClick = false;
					return -1;
				});
				CommonDialog.GetInstance ().SetButton1_CallBack (delegate() {
					// ゲームリスタート
					GameContext.instance.sceneControllerScript.rebootGame();
					return -1;
				});
			}

			break;
		case BackKeyStat.KeyType._Back:
			// ひとつ前に戻る
			GameContext.instance.getMainScreenScript().returnPanel(this.mParent);
			// init runs after returning, so the help button and back key type are refreshed for
			// the screen now shown.
			init();
			break;
		case BackKeyStat.KeyType._TopMenu:
			// 強制TOPタブを作る
			PanelButtonState stat = new PanelButtonState();
			// _TopMenu builds a fresh My Page tab instead of stepping back through the panel
			// history.
			stat.mStat = PanelState._Stat._MyPage;
			GameContext.instance.getMainScreenScript().makeTab( stat );
			init();
			break;
		}
	}

    /// <summary>
    /// パネルの初期化.
    /// </summary>
	public void initPanels( Transform trans )
	{
		// mParent becomes the parent of the given transform, not the transform itself, and the
		// list of created panels is emptied.
		this.mParent = trans.parent;
		mMakeObj.Clear();
	}

	/// <summary>
	/// ボタンイベント:選択
	/// </summary>
	public void OnClickSelect()
	{
		if( mIsClickOk )
		{
			// Sets the same latch as the back key, so a click runs returnButon on the next Update.
			mIsClick = true;
		}
	}

	/// <summary>
	/// ボタンイベント:ヘルプ
	/// </summary>
	public void OnClickHelp()
	{
		PanelState._Stat status = GameContext.instance.getMainScreenScript().getStat();
		if( GameContext.instance.getMainScreenScript().enableGuideHelp( status ) )
		{
			// The current state is stored in guide_back_status before jumping to the guide help
			// panel.
			GameContext.instance.guide_back_status = status;
			GameContext.instance.getMainScreenScript().jumpPanel( PanelState._Stat._GuideHelp );
		}
	}

	public bool isClick()
	{
		return mIsClick;
	}

	/// <summary>
    /// パネルの追加.
	/// <param name="childTrans">パネルにセットする子オブジェクト(主なパネルと連動させるオブジェクト)の参照</param>
	/// <param name="id">UIGrid_bisについたID↑</param>
	/// <param name="defaultPanel">mPanelObjectName に何も記載しなかったときに表示されるデフォルトのパネル</param>
	/// </summary>
	public bool addPanels(Transform childTrans, int id, GameObject defaultPanel)
	{
		// Returns true only when a panel was added. A child without PanelMakerScript, an entry
		// rejected by isOpenCheck or a failed prefab load returns false and adds nothing.
		bool flag = false;

		PanelMakerScript panelMakerScript = childTrans.GetComponent<PanelMakerScript>();
		if(panelMakerScript != null)
		{
			// 仕様分析
			PanelMakeList makeList = panelMakerScript.getPanelMakeList();

			// 生成するかどうか
			bool isOpenCheck = PanelAddStatScript.isOpenCheck(makeList);

			if(isOpenCheck == true)
			{
				// 表示プレハブ名決定
				GameObject panel = null;

				string panelName = makeList.mPanelObjectName;
				// An empty mPanelObjectName uses defaultPanel and tells the background controller
				// that the default panel is in use.
				if(panelName == string.Empty)
				{
					// 無記載なら持ってきたものにする
					panel = defaultPanel;

					// DEFAULTの表示判定を作る
					GameContext.instance.getMainScreenScript().mMainBackGroundCtrlScript.defaultPanel(true);
				}
				else
				{
					// バージョニング処理
					switch (makeList.mStat) {
					// For example, a _BattlePlayerSelect entry named X loads Panel/XVer103, while
					// _BattleStageSelect ignores the name and always loads
					// Panel/BattleMenuNormalPrefabVer103.
					case PanelState._Stat._BattlePlayerSelect:
					case PanelState._Stat._BattleHistoryStageSelect:
					case PanelState._Stat._BattlePlayerRevengeStageSelect:
					case PanelState._Stat._BattlePlayerGuildHelpStageSelect:
						panelName += "Ver103";
						break;
					case PanelState._Stat._BattleStageSelect:
						panelName = "BattleMenuNormalPrefabVer103";
						break;
					}

					string path = "Panel/" + panelName;
					// A null result from DirectResourcesLoad skips the rest, and the method
					// returns false.
					panel = AssetBundleManager.DirectResourcesLoad(path) as GameObject;
				}

				if( panel != null)
				{
					// パネル名書き替え
					TabNameSetScript tabNameSetScript = panel.GetComponent<TabNameSetScript>();
					Vector2 bias = Vector2.zero; // ずれ

					// The tab name and button state are written to panel before it is passed to
					// AddObject.
					if(tabNameSetScript)
					{
						tabNameSetScript.setTabName( makeList.mPanelName );
					}

					// ボタン長押し等イベントの生成コールバッククラスの登録
					PanelButtonScript panelButtonScript = panel.GetComponent<PanelButtonScript>();
					if(panelButtonScript)
					{
						panelButtonScript.setChildTrans( childTrans );
						panelButtonScript.mPanelButtonState.mStat		= makeList.mStat;
						panelButtonScript.mPanelButtonState.mIsOpen		= makeList.mIsOpen;
						panelButtonScript.mPanelButtonState.mIsNew		= makeList.mIsNew;
						int taidan= makeList.mValue.Length;
						panelButtonScript.mPanelButtonState.mValue = new string[taidan];
						panelButtonScript.mPanelButtonState.mValue		= makeList.mValue;
						// The caller's id becomes the button's mIndex.
						panelButtonScript.mPanelButtonState.mIndex		= id;

						// The bias from PanelButtonScript is passed to AddObject as an offset;
						// without that component it stays zero.
						bias = panelButtonScript.getBias();
					}

					// パネル生成
					UIGrid_bis grid_bis = GameContext.instance.getMainScreenScript().mUIGrid_bis;
					GameObject _panel = grid_bis.AddObject(panel, bias );

					// 生成したパネルのリストに登録
					mMakeObj.Add( _panel );

					flag = true;
				}
			}
		}

		return flag;
	}
	
	/// <summary>
	/// 「表示するかどうか」
	/// <param name="makeList">パネルの情報</param>
	/// </summary>
	static public bool isOpenCheck(PanelMakeList makeList)
	{
		// Decides visibility. Quest stages follow isPanelOpen and tutorial progress, and quest
		// areas are shown unless their master ID is 9000, 9001, 9003 or 9004. Every other state
		// follows mIsOpen. For quest areas and the default states, InvisiblePanel in the system
		// data can still hide the entry.
		bool flag = false;
		switch (makeList.mStat) {
		case PanelState._Stat._QuestStageSelect:
			// クエストステージは開放しつつ、チュートリアルの状態でボタンの表示非表示をコントロールする
			flag = makeList.isPanelOpen();
			// Reads the quest id from mValue[2], so quest stage entries need at least three values
			// with a number in that slot.
			int questid = int.Parse( makeList.mValue[ 2 ] );
			// Before the tutorial ends, only quest ids 2 and 9000 keep their isPanelOpen result.
			// After it ends, every id except 9000 keeps it.
			if (GameContext.instance.mPlayerData.TutorialEnd == true) {
				// チュートリアル終わったら、チュートリアルクエストを出さない
				if (questid == 9000) {
					flag = false;
				}
			} else {
				// チュートリアルクエスト前
				switch( questid )
				{
				case 2:
				case 9000:
					break;
				default: 
					// その他は表示しない
					flag = false;
					break;
				}
			}
			break;
		case PanelState._Stat._QuestAreaSelect: //常に有効であるバージョン
		{
			// Quest areas ignore mIsOpen and start out visible.
			flag = true;

			int MstID = makeList.questMstID;
			switch (MstID) {
				case 9000:case 9001:
				case 9003:case 9004:
						flag = false;
					break;
			}

			//InvisiblePanel
			if(GameContext.instance.mSystemData!=null){
				if(GameContext.instance.mSystemData.InvisiblePanel(makeList.mStat)==true){
					flag=false;
				}
			}

			break;
		}
		default:
			// 通常進
			flag = makeList.mIsOpen;

			//InvisiblePanel
			if(GameContext.instance.mSystemData!=null){
				if(GameContext.instance.mSystemData.InvisiblePanel(makeList.mStat)==true){
					flag=false;
				}
			}
			
			break;
		}

		return flag;
	}

    /// <summary>
    /// 位置を調整するスペースの追加.
    /// </summary>
	public void AddSpace()
	{
		UIGrid_bis grid_bis = GameContext.instance.getMainScreenScript().mUIGrid_bis;
		grid_bis.AddSpace();
	}

	/// <summary>
	/// ♂ TABのコライダーのYサイズを取得 ♂
	/// </summary>
	public float getTabSize()
	{
		float size = 0.0f;

		if(mTabSizeCollision != null)
		{
			size = mTabSizeCollision.size.y;
		}
		return size;
	}
	/// <summary>
	/// ♂ TABのオブジェクト ♂
	/// </summary>
	public GameObject getPanelObj(int id)
	{
		GameObject obj = null;
		// An id within the list returns the created object; an id at or past Count returns null.
		if( mMakeObj.Count > id )
		{
			obj = mMakeObj[id];
		}
		return obj;
	}
	/// <summary>
	/// ♂ TABのオブジェクト数 ♂
	/// </summary>
	public int getTotalPanelObj()
	{
		return mMakeObj.Count;
	}

	/// <summary>
	/// ♂ クエストエリアタブの時、クエストデータ参照 ♂
	/// </summary>
	public QuestAreaData questData()
	{
		// Reads from the most recently created panel, so mMakeObj must not be empty. Returns null
		// if that object lacks PanelButtonQuestAreaScript.
		QuestAreaData data = null;
		int cnt = this.mMakeObj.Count;
		GameObject obj = this.mMakeObj[ cnt - 1 ];
		if( obj )
		{
			PanelButtonQuestAreaScript script = obj.GetComponent<PanelButtonQuestAreaScript>();
			if( script )
			{
				data = script.questData();
			}
		}
		return data;
	}

	/// <summary>
	/// ♂ クエストエリアタブの時、最初のクエストデータ参照 ♂
	/// </summary>
	public QuestAreaData lastQuestData()
	{
		// Starts from the first created panel and collects every PanelMakerScript under the parent
		// of its child transform. The category depends on whether this.mParent is the holder's
		// quest maker 1 (special), 2 (side story) or neither (normal).
		QuestAreaData data = null;
		int cnt = this.mMakeObj.Count;
		GameObject obj = this.mMakeObj[ 0 ];
		if( obj )
		{
			PanelButtonScript pbScript = obj.transform.GetComponent<PanelButtonScript>();
			PanelMakerScript[] script = pbScript.mChildTrans.parent.GetComponentsInChildren<PanelMakerScript>();
			QuestDataList.Category cat = QuestDataList.Category.Normal_Stage;
			PanelHolderScript ph = GameContext.instance.getMainScreenScript().mPanelHolderScript;
			if( this.mParent == ph.mQuestPanelMakerScript[1].transform ){
				cat = QuestDataList.Category.Special_Stage;
			}
			if( this.mParent == ph.mQuestPanelMakerScript[2].transform ){
				cat = QuestDataList.Category.Side_Stroy;
			}
			int idx = -1;
			int max = script.Length;
			// idx is overwritten on each match, so the last _QuestAreaSelect maker wins. With no
			// match, data stays null.
			for( int i=0; i<max; i++ ){
				if( script[ i ].mPanelMakeList.mStat == PanelState._Stat._QuestAreaSelect ){
					idx = i;
				}
			}
			if( idx >= 0 ){
				int mst_id = script[ idx ].getPanelMakeList().questMstID;
				data = GameContext.instance.GetQuestAreaData( cat, mst_id );
			}
		}
		return data;
	}
}
