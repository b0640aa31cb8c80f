using UnityEngine;

// The quest deck select's start button: the chosen deck is set, then the quest starts when the stamina is there
public class QuestDecideScript : ClickWaitScript
{
	public override void clickProc()
	{
		if (GameContext.instance.canStartCurrentQuestByStamina() == false)
		{
			// the area's button shows the stamina panel; nothing starts here
			AppDebug.Log("Quest: not enough stamina");
			return;
		}
		base.clickProc();
		GameContext.instance.SetUserDeck(true);
		GameContext.instance.playSE(AudioDB.Category.Common, 3);
		GameContext.instance.setGameMode(StageID.MODE.MODE_QUEST);
		GameContext.instance.GameStart(true);
	}
}
