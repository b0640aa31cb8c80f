/*
 * Start asks "albumBonus/" for the list, turns each entry into a BonusTypeData and rebuilds one
 * prefab panel per entry. StartReceiveBonus posts "albumBonusReceive/" with a bonus master id,
 * shows a dialog and queues a reload of the list behind it. Both calls go through request, which
 * packs the session and master version into the table, encodes it onto the page path and hands the
 * reply table to a receiver. A failed or undecodable reply opens a dialog whose button re-sends
 * the same request. mIsRequesting is set when a request goes out and cleared when its answer
 * arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Album {
// The album bonus screen: lists the bonus kinds (how many cards found, the next goal and its reward)
// and receives a bonus that is ready ("albumBonus/", "albumBonusReceive/").
public class AlbumBonusController : MonoBehaviour
{
	public GameObject mBonusTypePrefab;
	public Transform mGrid;

	private BonusTypeData[] mBonusList;
	private List<GameObject> mPanels = new List<GameObject>();
	private bool mIsRequesting;

	void Start()
	{
		LoadBonusData();
	}

	public void StartReceiveBonus( int albumBonusMstID )
	{
		// Only StartReceiveBonus checks the flag, so a second tap while a receive is pending is
		// dropped; loads of the list are not held back by it.
		if ( mIsRequesting )
		{
			return;
		}
		Hashtable parameter = new Hashtable();
		parameter["album_bonus_mst_id"] = albumBonusMstID;
		request( "albumBonusReceive/", parameter, delegate( Hashtable rjsonHash ) {
			// The reply's content is not read: the reload is queued as the dialog's next callback
			// before the dialog is shown.
			CommonDialog.GetInstance().SetNextCallBack( delegate() {
				LoadBonusData();
			} );
			CommonDialog.ShowDialog( 24 );
		} );
	}

	// 戻るボタン
	public void OnClickBtnBack()
	{
		PanelButtonState state = new PanelButtonState();
		state.mStat = PanelState._Stat._Menu;
		GameContext.instance.getMainScreenScript().makeTab( state );
	}

	private void LoadBonusData()
	{
		request( "albumBonus/", new Hashtable(), SetBonusList );
	}

	private void SetBonusList( Hashtable rjsonHash )
	{
		// A reply with no ArrayList under "list" is treated as a failure and offers to reload.
		ArrayList list = rjsonHash["list"] as ArrayList;
		if ( list == null )
		{
			ShowNetworkErrorDialog( LoadBonusData );
			return;
		}
		// The array is replaced as a whole on each load, with entries in the reply's order.
		mBonusList = new BonusTypeData[list.Count];
		for ( int i = 0; i < list.Count; i++ )
		{
			mBonusList[i] = new BonusTypeData();
			BonusTypeData.SetData( list[i] as Hashtable, ref mBonusList[i] );
		}
		MakePanels();
	}

	private void MakePanels()
	{
		// The old panels go first, so a reload does not stack a second set.
		foreach ( GameObject obj in mPanels )
		{
			Destroy( obj );
		}
		mPanels.Clear();
		// Without a prefab the screen stays empty, with the old panels already removed.
		if ( mBonusTypePrefab == null )
		{
			return;
		}
		Transform parent = ( mGrid != null ) ? mGrid : transform;
		foreach ( BonusTypeData data in mBonusList )
		{
			GameObject obj = Instantiate( mBonusTypePrefab ) as GameObject;
			obj.transform.parent = parent;
			// Parenting keeps the world transform, so the local scale is reset to keep the
			// prefab's size under the grid.
			obj.transform.localScale = Vector3.one;
			obj.SetActive( true );
			mPanels.Add( obj );
			BonusTypeComponent panel = obj.GetComponent<BonusTypeComponent>();
			if ( panel == null )
			{
				// An object without BonusTypeComponent still stays in the grid and in mPanels, but
				// it is left unfilled.
				continue;
			}
			panel.mParent = this;
			panel.mAlbumBonusMstID = data.mAlbumBonusMstID;
			panel.mReceivableBonus = data.mReceivableBonus;
			if ( panel.mName != null ) panel.mName.text = data.mName;
			// For example, 12 cards found toward a goal of 20 shows "12 / 20".
			if ( panel.mCount != null ) panel.mCount.text = data.mCurrentNum + " / " + data.mNextNum;
			if ( panel.mPresentName != null ) panel.mPresentName.text = data.mAssetName;
			if ( panel.mPresentNum != null ) panel.mPresentNum.text = data.mAssetCount;
			if ( panel.mButton != null ) panel.mButton.SetEnable( data.mReceivableBonus );
		}
		if ( mGrid != null )
		{
			UIGrid grid = mGrid.GetComponent<UIGrid>();
			if ( grid != null )
			{
				// The layout is run once, after all panels are added.
				grid.Reposition();
			}
		}
	}

	private delegate void RecvFunction( Hashtable rjsonHash );
	private delegate void RetryFunction();

	private void request( string page, Hashtable parameter, RecvFunction recv )
	{
		// With no context or session, nothing is sent, no flag is set and no dialog shows.
		if ( GameContext.instance == null || GameContext.instance.mSession == null )
		{
			return;
		}
		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref parameter );
		parameter = SessionData.SetMasterVersion( parameter );
		string data = NetworkSecurity.JsonEncode( parameter, Ralnezo.Security.Mode.X_OR );
		// The encoded table is appended straight to the page path, so the whole request is one
		// address.
		ServerModule module = new ServerModule( page + data );
		mIsRequesting = true;
		module.SetCallBackOnLoadEnd( delegate( IServerModule im ) {
			ServerModule module2 = im as ServerModule;
			mIsRequesting = false;
			// this == null is Unity's check for a destroyed object, so an answer arriving after
			// the screen is gone is dropped.
			if ( module2 == null || this == null )
			{
				return true;
			}
			if ( ( module2.Request.exception != null ) || ( !ServerModule.isSuccess( module2 ) ) )
			{
				// The retry captures the same page, table and receiver, so it repeats this exact
				// request.
				ShowNetworkErrorDialog( delegate() { request( page, parameter, recv ); } );
				return true;
			}
			string json = Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, module2.Request.response.Text );
			AppDebug.Log( json );
			Hashtable rjsonHash = Dorbetor.NewJSON.JsonDecode( json ) as Hashtable;
			if ( rjsonHash == null )
			{
				ShowNetworkErrorDialog( delegate() { request( page, parameter, recv ); } );
				return true;
			}
			recv( rjsonHash );
			return true;
		} );
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request( module );
	}

	private void ShowNetworkErrorDialog( RetryFunction retry )
	{
		// The retry is hooked to the dialog's first button, which queues it as the next callback
		// and returns -1.
		CommonDialog.GetInstance().SetButton0_CallBack( delegate() {
			CommonDialog.GetInstance().SetNextCallBack( delegate() {
				retry();
			} );
			return -1;
		} );
		CommonDialog.ShowDialog( 157 );
	}
}
}
