/// <summary>
//  戻りキーの状態
/// </summary>
[System.Serializable]
public class BackKeyStat
{
	public KeyType		mBackKeyType = KeyType._NotUse;

	/// <summary>
	//  戻りキーのタイプ
	/// </summary>
	public enum KeyType
	{
		/// <summary>
		/// -1 means no back action. PanelAddStatScript then ignores the key outside MyPage and asks
		/// for a restart on MyPage.
		/// </summary>
		_NotUse = -1,	// 戻るの使用しない
		_Back = 0,		// 戻る充てとくタブ動作を行う
		_TopMenu,	// TOP題目充てとくタブ動作を行う
	}
}
