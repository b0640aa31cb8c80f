/*
 * Runs the deck choice screen before a battle. It shows the opponent, a badge for a revenge, guild
 * help or normal battle, and the deck at mBattleSelectDeckIndex. Start sets INIT and launches
 * CreateDeck, which waits for AssetBundleManager and then switches to TOP. CreateDeck then builds
 * one BattleDeckControl from the hidden template, placed 640 units per deck index, and moves the
 * scroll view to match. Centering and drag updates set current_index, and the decide click makes
 * that deck the current one and has GameContext set up its members.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using _Card;

public class BattleDeckSelectControl : MonoBehaviour {

	public GameObject deckSelectTopRoot;
	public UIScrollView memberSelectRoot;

	public BattleDeckControl deckControlOriginal;

	public UICenterOnChild centerOnChild;

	private GameObject currentSelect;

	public BattleDeckSelectEnemyPlayer	opponent_player_list;

	public GameObject battle_type_normal;
	public GameObject battle_type_revenge;
	public GameObject battle_type_guildhelp;

	private GameObject					mainTab_backup;

	private int					 current_index;
	private Util.Mode<BattleDeckSelectControl, STATE> mMode;

	private void Awake()
	{
		mMode = new global::Util.Mode<BattleDeckSelectControl, STATE>( this );
		// The template stays hidden; only its clones are shown.
		deckControlOriginal.gameObject.SetActive(false);

		battle_type_normal.SetActive( false );
		battle_type_revenge.SetActive( false );
		battle_type_guildhelp.SetActive( false );
	}

	// Use this for initialization
	void Start () {
		// Without a ready AssetBundleManager, Start returns early, so no deck is built and all
		// badges stay hidden.
		if ( !MonoBehaviourSingleton<AssetBundleManager>.IsInstance() ||
				!AssetBundleManager.Ready() )
			return;
		ClickWaitScript script = GetComponentInChildren<ClickWaitScript>();
		if (script!=null)
			script.clickCallbackFunction = OnDecideClick;

		mMode.Set(STATE.INIT);
		StartCoroutine(CreateDeck());

		// The enclosing scroll view is turned off while this screen is open; OnDestroy turns it
		// back on.
		UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (scrollView!=null)
			scrollView.enabled = false;

		//	基本情報
		opponent_player_list.SetUserData( GameContext.instance.mBattleOpponentData.PlayerData );
		// Revenge takes priority over guild help, so only one badge is ever shown.
		if ( GameContext.instance.mBattleOpponentData.PlayerData.EnableRevenge )
		{	//	リベンジ
			battle_type_revenge.SetActive( true );
		}
		else if ( GameContext.instance.mBattleOpponentData.PlayerData.EnableGuildHelp )
		{	//	ギルドヘルプ
			battle_type_guildhelp.SetActive( true );
		}
		else
		{	//	ノーマル
			battle_type_normal.SetActive( true );
		}
	}
	IEnumerator CreateDeck()
	{
		// Checks once per frame until the bundles are ready.
		while (!AssetBundleManager.Ready())
			yield return new WaitForEndOfFrame();

		mMode.Set(STATE.TOP);
		centerOnChild.onFinished = OnChildDragFinished;

		if (GameContext.instance.mPlayerData == null)
			yield break;

		int		num = 1;
		int		i = GameContext.instance.mBattleSelectDeckIndex;
		{
			GameObject onjCloe = Instantiate(deckControlOriginal.gameObject) as GameObject;
			onjCloe.transform.parent = memberSelectRoot.gameObject.transform;
			onjCloe.transform.localPosition = new Vector3( 640.0f*i, 0,0 );
			onjCloe.transform.localEulerAngles = Vector3.zero;
			onjCloe.transform.localScale = Vector3.one;

			var	maindata = GameContext.instance.GetDeckMainCardData( i );
			BattleDeckControl ctrl = onjCloe.GetComponent<BattleDeckControl>();
			ctrl.Init( i, maindata, GameContext.instance.GetDeckSubCardNum(i), 0 );
			onjCloe.SetActive(true);

			current_index = GameContext.instance.mBattleSelectDeckIndex;
			currentSelect = onjCloe;
		}

		// Example: deck index 2 sits at x 1280, and moving the scroll to -1280 brings it to the
		// center.
		memberSelectRoot.MoveAbsolute(new Vector3( -640 * i, 0,0));
		centerOnChild.CenterOn(currentSelect.transform);

		// A detached template is no longer destroyed along with this object, so OnDestroy destroys
		// it explicitly when its parent is null.
		deckControlOriginal.transform.parent = null;
	}
   
    void Update()
    {
		mMode.Proc();
	}

	void OnDestroy()
	{
		UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if ( scrollView != null )
			scrollView.enabled = true;

		if ( deckControlOriginal != null && deckControlOriginal.transform.parent == null )
		{
			Destroy(deckControlOriginal.gameObject);
		}

		StopAllCoroutines();

		if (GameContext.Exists())
			GameContext.instance.getMainScreenScript().setActiveScrollBar( true );
	}

	void  OnChildDragFinished()
	{
		currentSelect = centerOnChild.centeredObject;

		// With only one deck, dragging never changes the selection.
		if(currentSelect!=null && GameContext.instance.mPlayerData.DeckMaxNum > 1 )
		{
			BattleDeckControl ctrl = currentSelect.GetComponent<BattleDeckControl>();
			int		new_index = GameContext.instance.mBattleSelectDeckIndex;
			if ( ctrl != null )
			{
				new_index = ctrl.DeckIndex;
			}
			current_index = new_index;
		}
	}

	void OnDecideClick()
	{
		// The preselected index is set to -1 once the choice is applied.
		GameContext.instance.mBattleSelectDeckIndex = -1;
		GameContext.instance.mPlayerData.SetCurrentDeckIndex(current_index);
		GameContext.instance.setMember(current_index);
	}

	private void	OnClickLeft()
	{
		MoveDragPanel( -1 );
	}
	private void  OnClickRight()
	{
		MoveDragPanel( 1 );
	}

	private void MoveDragPanel(int dir)
	{
		{
			int	currentIndex = centerOnChild.centeredObject.GetComponent<BattleDeckControl>().DeckIndex;
			// Picks the neighbour by its position in the array of BattleDeckControl children,
			// offset by dir from the centered deck's DeckIndex.
			centerOnChild.CenterOn(memberSelectRoot.GetComponentsInChildren<BattleDeckControl>()[currentIndex + dir].transform);
		}
	}

	public void UpdateDeck( int index )
	{
		// Passing true includes inactive controls, so hidden decks are refreshed too.
		BattleDeckControl[] ctrls = deckSelectTopRoot.GetComponentsInChildren<BattleDeckControl>(true);
		foreach( var ctrl in ctrls )
		{
			if ( ctrl.DeckIndex == index )
			{
				var matrix = GameContext.instance.GetDeckMainCardData(index);
				ctrl.UpdateCardData( matrix );

				// Writes the refreshed main cards, together with the current sub cards, back to
				// GameContext.
				GameContext.instance.updateDeckData(index, matrix, GameContext.instance.GetDeckSubCardData(index));
			}
		}
	}
	public void DeckSelectMoveEnd()
	{
		// Acts only after CreateDeck has reached TOP.
		if ( mMode.Get() == (int)STATE.TOP )
		{
			if ( mainTab_backup != null )
			{
				mainTab_backup.SetActive( true );
				GameContext.instance.getMainScreenScript().mPanelHolderScript.mCurrentTab = mainTab_backup;
			}
			BoxCollider windowColl = collider as BoxCollider;
			if ( windowColl != null )
			{
				// A center y of -350 with a height of 700 makes the collider span from y -700 up
				// to 0, and it is 640 wide.
				windowColl.center = new Vector3( 0.0f, -350, -0.5f );
				windowColl.size = new Vector3( 640.0f, 700, 0.0f );
			}
		}
	}

	private enum STATE
	{
		INIT,
		TOP,
	}
}
