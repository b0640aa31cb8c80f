using UnityEngine;

/// <summary>
/// チップス(吹き出し)ステータス用 バイナリの "endian" が施された構造体
/// </summary>
[System.Serializable]
public class TipsStat
{
	/// <summary>
	/// Unity serialization replaces these defaults with the saved values.
	/// </summary>
	public	string	mFileName = "_023700";			// チップスのファイル名
	public	string	mName = "我地　魂";				// 発言したキャラの名前
	public	string	mClass = "“魂の男”";				// 発言したキャラのクラス名
}
