using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The enemies of the quest being played ("enemy_list" of the quest start answer), grouped by wave.
/// Wave numbers start at 1; mWaveList[0] stays empty.
/// </summary>
public class QuestEnemyParam
{
	public class Wave
	{
		public QuestEnemyData[] enemydata = new QuestEnemyData[0];
	}

	public Wave[] mWaveList;

	/// <summary>
	/// The target data file of each enemy of the wave (empty where the enemy keeps the stage's own).
	/// </summary>
	public string[] GetTargetData(int wave)
	{
		if (mWaveList == null || wave < 0 || wave >= mWaveList.Length) return null;
		QuestEnemyData[] enemies = mWaveList[wave].enemydata;
		if (enemies.Length == 0) return null;
		string[] result = new string[enemies.Length];
		for (int i = 0; i < enemies.Length; i++)
		{
			result[i] = enemies[i].EnablePrefabName ? enemies[i].PrefabName : string.Empty;
		}
		return result;
	}

	/// <summary>
	/// The boss's last-shot target data file of the wave, or null.
	/// </summary>
	public string GetLastShotData(int wave)
	{
		if (mWaveList == null || wave < 0 || wave >= mWaveList.Length) return null;
		foreach (QuestEnemyData enemy in mWaveList[wave].enemydata)
		{
			if (enemy.EnableLastShotPrefabName) return enemy.LastShotPrefabName;
		}
		return null;
	}

	public static bool ConvertFromJson(ref QuestEnemyParam data, Hashtable rjson)
	{
		if (rjson == null) return false;
		ArrayList list = rjson["enemy_list"] as ArrayList;
		if (list == null) return false;
		if (data == null) data = new QuestEnemyParam();
		SortedDictionary<int, List<QuestEnemyData>> waves = new SortedDictionary<int, List<QuestEnemyData>>();
		int maxWave = 0;
		foreach (object item in list)
		{
			Hashtable h = item as Hashtable;
			if (h == null) continue;
			int wave = QuestJson.Int(h, "wave", 1);
			if (wave < 1) wave = 1;
			QuestEnemyData enemy = new QuestEnemyData();
			JsonConverter.FromJson<QuestEnemyData>(h, ref enemy);
			if (!waves.ContainsKey(wave)) waves[wave] = new List<QuestEnemyData>();
			waves[wave].Add(enemy);
			if (wave > maxWave) maxWave = wave;
		}
		data.mWaveList = new Wave[maxWave + 1];
		for (int i = 0; i <= maxWave; i++)
		{
			data.mWaveList[i] = new Wave();
			List<QuestEnemyData> enemies;
			if (waves.TryGetValue(i, out enemies)) data.mWaveList[i].enemydata = enemies.ToArray();
		}
		return true;
	}
}
