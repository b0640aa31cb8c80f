/*
 * MonoBehaviour for the panel shown when the player holds more cards than MaxGangBox allows. It
 * shows the excess count through a format label, refreshes when the limit changes while no common
 * dialog is open, and jumps back to My Page once there is no excess. Its buttons route to
 * extending the limit, fusion and selling.
 */
using UnityEngine;

/// <summary>
//  「上限を越えたギャング」カード調整メニュー
/// </summary>
public class OverGangboxPanelScript : MonoBehaviour 
{
	public UILabel mLabelGangNum;

	private string mLabelGangNumDefault;
	private int mCurrentMaxNum;

    /// <summary>
    //  Start関数
    /// </summary>
    void Start() 
	{
		// The label's design-time text is kept as the format string that receives the excess
		// count.
		mLabelGangNumDefault = mLabelGangNum.text;
		UpdateNum();
	}

    /// <summary>
    //  Update関数
    /// </summary>
    void Update()
	{
		if( mCurrentMaxNum != GameContext.instance.mPlayerData.MaxGangBox ) // カード最大数変わったらリフレッシュ(有効カード数が変わるので)
		{
			if( CommonDialog.IsExecDialog() == false) // メッセージ出してるときはリフレッシュしない
			{
				UpdateNum();
			}
		}
	}

    /// <summary>
    //  更新処理
    /// </summary>
    void UpdateNum()
	{
		int num = GameContext.instance.mPlayerData.MaxGangBox; // 現在の所持可能カード数
		int card_num  = GameContext.instance.mCardData.Length; // 現在の所持カード数

		// For example, 105 cards with a limit of 100 shows 5. At 100 or fewer it returns to My
		// Page without recording the limit, so Update keeps calling this until the panel changes.
		int over_num = card_num - num;
		if(  over_num <= 0 ) // ギャングじゃなくなってたら飛ばす
		{
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._MyPage ); // 一つ上に戻す
			return;	
		}

		mLabelGangNum.text = string.Format ( mLabelGangNumDefault , over_num );
		mCurrentMaxNum = GameContext.instance.mPlayerData.MaxGangBox;
	}

	/// <summary>
	//  ボタンイベント:カード欄を増やす
	/// </summary>
	void OnClickExtendGangMax()
	{
	    Item.ItemUseDialog.StartExtendGangMax();
	}

	/// <summary>
	//  ボタンイベント:カード合成
	/// </summary>
	void OnClickFusion()
	{
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._PowerUp );
	}

	/// <summary>
	//  ボタンイベント:カード売却
	/// </summary>
	void OnClickSell()
	{
		GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanel( PanelState._Stat._SellMember );
	}
}
