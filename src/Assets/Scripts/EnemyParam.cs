/// <summary>
/// One enemy of a wave as the battle uses it (filled from QuestEnemyData).
/// </summary>
[System.Serializable]
public class EnemyParam
{
	public int mScore;
	public string mTexture = string.Empty;
	public _Card.CardParam.ATTR mAttr;
	public int mAttackPower;
	public int mDeffencePower;
	public int mEnemyLife;
	public int mDropRate;
	public int mAssetTypeId;
	public float mBaseAttackCount;
	public int mBaseAttackSpeed = 1;
	public string mPartingShot = string.Empty;
}
