/// <summary>
/// Names of the quest categories as the scene flow checks them.
/// </summary>
public static class QuestCategory
{
	public const QuestDataList.Category MAIN = QuestDataList.Category.Normal_Stage;
}
