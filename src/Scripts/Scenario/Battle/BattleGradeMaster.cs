/*
 * Loads the battle grade table from the battle_grade_mst array of a parsed JSON Hashtable into a
 * dictionary keyed by grade. GetData then looks rows up by grade, clamping any request above the
 * highest loaded grade down to it. ConvertFromJson fills an existing instance and must run before
 * GetData, and each row is read into a BattleGrade through its JsonField attributes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*===================================================================================*\
 * BattleGradeMaster
\*===================================================================================*/
public class BattleGradeMaster
{
	/// <summary>
	/// One row of the table: JsonConverter fills the private fields through their JsonField keys,
	/// and the properties expose them read-only.
	/// </summary>
	public class BattleGrade
	{
		//-------------- 変更注意ここから ---------------
		[JsonField("battle_grade", typeof(int))]
			private int battle_grade = 0;
		[JsonField("grade_point", typeof(int))]
			private int grade_point = 0;
		[JsonField("total_battle_num_cap", typeof(int))]
			private int total_battle_num_cap = 0;
		[JsonField("battle_grade_name", typeof(string))]
			private string battle_grade_name = string.Empty;
		//-------------- 変更注意ここまで ---------------

		/* Public Method =============================================================== */
		public BattleGrade(){}
		public int Grade { get{ return battle_grade; } }
		public int NextPoint { get { return grade_point; } }
		public int NextWin { get { return total_battle_num_cap; } }
		public string GradeName { get { return battle_grade_name; } }
	}
	/* Private Member ============================================================== */
	private int maxLv = 0;
	private Dictionary<int, BattleGrade> grade_mst = new Dictionary<int, BattleGrade>();

	/* Public Method =============================================================== */
	public BattleGradeMaster()
	{

	}
	/// <summary>
	/// Only the upper end is clamped: with maxLv 10, GetData(12) returns row 10, but a grade below
	/// the lowest key or in a gap throws KeyNotFoundException from the dictionary indexer.
	/// </summary>
	public BattleGrade GetData(int grade)
	{
		if (maxLv < grade)
		{
			grade = maxLv;
		}
		return grade_mst[grade];
	}
	/* SessionData =============================================================== */
	public static bool ConvertFromJson(
		ref BattleGradeMaster mstData,
		Hashtable rjson)
	{
		if (rjson.ContainsKey("battle_grade_mst"))
		{
			ArrayList list = rjson["battle_grade_mst"] as ArrayList;
			if (list != null)
			{
				// Reset so that the first row sets the maximum; if the list is empty it stays
				// int.MinValue, and every later GetData call clamps to a key that is not there.
				mstData.maxLv = int.MinValue;
				foreach (Hashtable hash in list)
				{
					BattleGrade data = new BattleGrade();
					JsonConverter.FromJson<BattleGrade>(hash, ref data);
					// For a repeated grade the first row is kept and the duplicate grade number is
					// logged. Rows are also added to any rows held from an earlier call.
					if (mstData.grade_mst.ContainsKey(data.Grade) == false)
					{
						mstData.maxLv=Mathf.Max(mstData.maxLv, data.Grade);
						mstData.grade_mst.Add(data.Grade, data);
					}
					else
					{
						AppDebug.LogError(data.Grade.ToString());
					}
				}
				return true;
			}
		}
		return false;
	}
}
