/*
 * Shows one battle opponent as a selectable entry. After SetUserData hands in the data, a state
 * machine driven from Update does the work in order. It fills the name, total power and win/lose
 * point labels, loads the leader card image, then loads the reward card image, and finally turns
 * the labels on. Each loading state starts its asset bundle load when it begins, polls it every
 * frame and releases it when it ends. Clicking the entry either records this opponent and fires
 * the jump button, or offers a dialog that leads to the shop.
 */
using UnityEngine;
using System;
using System.Collections;

public class BattleDeckSelectEnemyPlayer : MonoBehaviour
{
	public PanelButtonScript jump_button;
	public UILabel nameLabel;
	public UILabel total_power;
	public UILabel win_pointLabel;
	public UILabel lose_pointLabel;
	public UITexture leaderImage;
	public UITexture rewardImage;
	BattleUserData user_data;
	AssetBundleManager.AssetBundleLoading abls;
	AssetBundleManager.AssetBundleLoading abls_reward;
	
	enum STATE
	{
		STATE_NONE,
		STATE_LOAD_DATA,
		STATE_LOAD_IMAGE,
		STATE_WAIT,
	};
	/// <summary>
	/// Runs the STATE_&lt;name&gt;_Init, _Proc and _Term handlers below; Update calls Proc every
	/// frame.
	/// </summary>
	Util.Mode<BattleDeckSelectEnemyPlayer, STATE> mMode;
	// Use this for initialization
	void Start ()
	{
		mMode = new Util.Mode<BattleDeckSelectEnemyPlayer, STATE>( this );
		mMode.Set( (System.Enum)STATE.STATE_NONE );
	}
	
	// Update is called once per frame
	void Update ()
	{
		mMode.Proc();
	}
	
	void OnDestroy()
	{
		// The Term handlers also release and null both handles, so these checks only catch loads
		// still running when the object is destroyed, and nothing is released twice.
		if( abls != null ){
			AssetBundleManager.Release( abls );
			abls = null;
		}
		if( abls_reward != null ){
			AssetBundleManager.Release( abls_reward );
			abls_reward = null;
		}
	}
	
	void EnableLable( bool enable)
	{
		nameLabel.enabled = enable;
		total_power.enabled = enable;

		win_pointLabel.enabled = enable;
		lose_pointLabel.enabled = enable;

		UIButtonMessage_bis msg = GetComponent<UIButtonMessage_bis>();
		UIButtonOffset offset = GetComponent<UIButtonOffset>();
		msg.enabled = false;
		offset.enabled = false;
	}
	
	void EnableCollision(bool enable)
	{
		Collider[] colliders = GetComponentsInChildren<Collider>( true );
		foreach( Collider collider in colliders )
		{
			collider.enabled = enable;
		}
	}
	
	void STATE_NONE_Init()
	{
		leaderImage.enabled = false;
		rewardImage.enabled = false;
		mMode.Set( (System.Enum)STATE.STATE_LOAD_DATA );
	}
	void STATE_LOAD_DATA_Init()
	{
		// SetUserData must be called before this state starts; without data the entry hides itself
		// and goes no further. The labels are filled only when a leader image name exists, so with
		// an empty name abls stays null and Proc moves straight on to the reward image.
		if( user_data == null ){
			gameObject.SetActive( false );
			return;
		}
		if( !string.IsNullOrEmpty( user_data.LeaderImage ) )
		{
			nameLabel.text = user_data.Name;
			string fmt = "総合力:{0}";
			total_power.text = string.Format( fmt, user_data.TotalPower.ToString() );
			win_pointLabel.text = "勝：" + user_data.WinPoint.ToString()+"pt";
			lose_pointLabel.text = "負：" + user_data.LosePoint.ToString()+"pt";

			abls = _Card.CardData.GetSmallCardAssetLoader( user_data.LeaderImage );
			AssetBundleManager.LoadStart<Texture2D>( abls );
		}
	}
	void STATE_LOAD_DATA_Proc()
	{
		if( abls == null ){
			mMode.Set( (System.Enum)STATE.STATE_LOAD_IMAGE );
			return;
		}
		if( AssetBundleManager.IsLoaded( abls ) )
		{//読み込み完了
			Texture2D tex2D = AssetBundleManager.GetObject<Texture2D>( abls );
			if( tex2D != null )
			{
				leaderImage.mainTexture = tex2D;
				leaderImage.enabled = true;

				mMode.Set( (System.Enum)STATE.STATE_LOAD_IMAGE );
			}
		}else if( abls.isError ){
			// A failed leader load leaves the image hidden but still moves on to the reward image.
			leaderImage.enabled = false;
			mMode.Set( (System.Enum)STATE.STATE_LOAD_IMAGE );
		}
	}
	void STATE_LOAD_DATA_Term()
	{
		if( abls != null ) AssetBundleManager.Release( abls );
		abls = null;
	}
	void STATE_LOAD_IMAGE_Init()
	{
		// An id of "0" is treated like an empty id, so no reward image is loaded and Proc goes
		// straight to WAIT.
		if( !string.IsNullOrEmpty( user_data.RewardCardMstId ) && user_data.RewardCardMstId != "0" )
		{
			Hashtable card_mst = GameContext.instance.GetCardMst( user_data.RewardCardMstId );
			abls_reward = _Card.CardData.GetSmallCardAssetLoader( card_mst["image"].ToString() );
			AssetBundleManager.LoadStart<Texture2D>( abls_reward );
		}
	}
	void STATE_LOAD_IMAGE_Proc()
	{
		if( abls_reward == null ){
			mMode.Set( (System.Enum)STATE.STATE_WAIT );
			return;
		}
		if( AssetBundleManager.IsLoaded( abls_reward ) )
		{//読み込み完了
			Texture2D tex2D = AssetBundleManager.GetObject<Texture2D>( abls_reward );
			if( tex2D != null )
			{
				rewardImage.mainTexture = tex2D;
				rewardImage.enabled = true;
				
				mMode.Set( (System.Enum)STATE.STATE_WAIT );
			}
		}else if( abls_reward.isError ){
			rewardImage.enabled = false;
			mMode.Set( (System.Enum)STATE.STATE_WAIT );
		}
	}
	void STATE_LOAD_IMAGE_Term()
	{
		if( abls_reward != null ) AssetBundleManager.Release( abls_reward );
		abls_reward = null;
	}
	
	void STATE_WAIT_Init()
	{
		EnableLable( true );
	}
	
	public void OnClickPlayerList()
	{
		// The first button of dialog 137 jumps the main panel to the shop, and the battle is not
		// started.
		if( !GameContext.instance.canStartBattleByTicket() )
		{
			CommonDialog.GetInstance().SetButton1_CallBack(
				delegate(){
					GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel(PanelState._Stat._Shop);
					return -1;
				});
			CommonDialog.GetInstance().Show(137);
			return;
		}

		GameContext.instance.setBattleUserId( user_data );
		jump_button.OnClickSelect00();
	}
	
	public void SetUserData( BattleUserData data )
	{
		user_data = data;
	}
	
}
