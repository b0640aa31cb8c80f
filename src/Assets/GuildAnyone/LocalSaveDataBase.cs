/// <summary>
/// ローカルにセーブするデータのベースクラス
/// </summary>
public abstract class LocalSaveDataBase : ISaveData
{
	/// <summary>
	/// セーブ処理
	/// </summary>
	/// <param name="setting">セーブ設定データ</param>
	public abstract void Save(SaveSettingData setting);

	/// <summary>
	/// ロード処理
	/// </summary>
	/// <param name="setting">セーブ設定データ</param>
	public abstract void Load(SaveSettingData setting);
}
