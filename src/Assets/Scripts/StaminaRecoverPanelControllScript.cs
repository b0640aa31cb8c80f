using UnityEngine;

// The "not enough stamina" panel of a quest: the stamina left, the next point's time; its buttons recover stamina
// with the stamina drink or gold skulls (as the item menu and the shop do) or close it. It ends when closed or recovered
public class StaminaRecoverPanelControllScript : MonoBehaviour
{
	public int mNeedStamina;
	public UILabel mLabelStamina;
	public UILabel mLabelNextTime;

	bool mIsEnd;
	string mStaminaFormat;
	string mNextTimeFormat;

	void Start()
	{
		mStaminaFormat = mLabelStamina.text;
		mNextTimeFormat = mLabelNextTime.text;
		UserAccountData player = GameContext.instance.mPlayerData;
		int recovery = GameContext.instance.mSystemData.StaminaRecoveryTime;
		mLabelStamina.text = string.Format(mStaminaFormat, player.GetCurrentStamina(recovery), player.MaxStamina);
		mLabelNextTime.text = string.Format(mNextTimeFormat, player.GetNextStaminaTimeString(recovery));
	}

	public void OnClickItem()
	{
		Item.ItemUseDialog.SetCompleteCallback(OnClickClose);
		Item.ItemUseDialog.StartStaminaCureByItem();
	}

	public void OnClickCoin()
	{
		Item.ItemUseDialog.SetCompleteCallback(OnClickClose);
		Item.ItemUseDialog.StartStaminaCureByCoin();
	}

	public void OnClickClose()
	{
		mIsEnd = true;
	}

	public bool isEnd()
	{
		if (mIsEnd)
		{
			return true;
		}
		GameContext context = GameContext.instance;
		if (context != null && context.mPlayerData != null && context.mSystemData != null && mNeedStamina > 0)
		{
			return context.mPlayerData.GetCurrentStamina(context.mSystemData.StaminaRecoveryTime) >= mNeedStamina;
		}
		return false;
	}
}
