//-------------------------------------
// ログイン時に1回だけ取得する情報
//-------------------------------------

using UnityEngine;
using System.Collections;

/// <summary>
/// Holds data read once at login. At present it carries only the quest helped reward, which
/// ConvertFromJson fills from the login response Hashtable.
/// </summary>
public class ReportLoginOnceData
{
    public class QuestHelpedData
    {
        /// <summary>
        /// Both counters are read from the nested quest_helped_reward object, not from the top
        /// level of the response.
        /// </summary>
        [JsonFieldAttribute("quest_helped_num", typeof(int))]	private	int quest_helped_num	= new int();
        [JsonFieldAttribute("quest_helped_zeni", typeof(int))]	private	int quest_helped_zeni	= new int();

        public int HelpedNum { get { return quest_helped_num; } }
        public int HelpdZeni { get { return quest_helped_zeni; } }

        /// <summary>
        ///  json->classへ変換
        /// </summary>
	    public static void ConvertFromJson(ref QuestHelpedData c,Hashtable rjson)
		{
            // If the key is missing or its value is not a Hashtable, c is left as it was, so both
            // counters keep their earlier values (zero on a new instance).
            if (rjson.ContainsKey("quest_helped_reward"))
            {
                Hashtable json = rjson["quest_helped_reward"] as Hashtable;
                if (json != null)
                {
                    JsonConverter.FromJson<QuestHelpedData>(json, ref c);
                }
            }
		}
    }

    // クエスト組長報酬情報
    private QuestHelpedData questHelpedData = new QuestHelpedData();
    // クエスト組長報酬情報
    public QuestHelpedData QuestHelped { get { return questHelpedData; } }

    /// <summary>
    ///  json->classへ変換
    /// </summary>
	public static void ConvertFromJson(ref ReportLoginOnceData c, Hashtable rjson)
	{
        // クエスト組長報酬
        QuestHelpedData.ConvertFromJson(ref c.questHelpedData, rjson);
	}
}
