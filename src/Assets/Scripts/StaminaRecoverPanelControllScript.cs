using UnityEngine;

// The "not enough stamina" panel of a quest: it ends when the player closes it or the stamina has come back
public class StaminaRecoverPanelControllScript : MonoBehaviour
{
	public int mNeedStamina;

	bool mIsEnd;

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
