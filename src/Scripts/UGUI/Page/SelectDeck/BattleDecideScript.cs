/*
 * Handles the battle-decide click. When GameContext refuses a ticket-based start, it only shows a
 * common dialog. Otherwise it sets the user deck, plays a sound, selects versus mode and starts
 * the game.
 */
using UnityEngine;


public class BattleDecideScript : ClickWaitScript
{	
	public override void clickProc()
	{
		if(!GameContext.instance.canStartBattleByTicket())
		{
			CommonDialog instan = CommonDialog.GetInstance();
			instan.Show(1);
		}
		else 
		{
			base.clickProc();
			GameContext.instance.SetUserDeck(true);

		
			
			GameContext.instance.playSE(AudioDB.Category.Common,3);
			GameContext.instance.setGameMode(StageID.MODE.MODE_VS_BATTLE);
			
			GameContext.instance.mOpeningPrefab = string.Empty;	//	オープニング演出登録を無効化
			
			
			GameContext.instance.GameStart(true);
			
		}
	}
}
