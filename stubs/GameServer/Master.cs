// Stand-in for the game server: its master data, read from master.json beside the program.
using System;
using System.Collections;
using System.Globalization;
using System.IO;

namespace GameServer
{
	public class Master
	{
		private Hashtable mRoot;

		public Master(Hashtable root)
		{
			mRoot = root;
		}

		public static Master Load(string path)
		{
			string text = File.ReadAllText(path);
			Hashtable root = Dorbetor.NewJSON.JsonDecode(text) as Hashtable;
			if (root == null)
			{
				throw new InvalidDataException("master data is not a JSON object: " + path);
			}
			// each area's tables stand in a file of their own beside it (master_<area>.json)
			foreach (string more in Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(path)), "master_*.json"))
			{
				Hashtable part = Dorbetor.NewJSON.JsonDecode(File.ReadAllText(more)) as Hashtable;
				if (part == null)
				{
					throw new InvalidDataException("master data is not a JSON object: " + more);
				}
				foreach (DictionaryEntry e in part)
				{
					root[e.Key] = e.Value;
				}
			}
			return new Master(root);
		}

		public static string FindFile()
		{
			string path = Path.Combine(AppContext.BaseDirectory, "master.json");
			if (File.Exists(path))
			{
				return path;
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "master.json");
		}

		public Hashtable Table(string key)
		{
			return mRoot[key] as Hashtable;
		}

		public ArrayList List(string key)
		{
			return mRoot[key] as ArrayList;
		}

		public Hashtable Game { get { return Table("game"); } }
		public Hashtable Start { get { return Table("start"); } }

		public int GameInt(string key)
		{
			return ToInt(Game[key]);
		}

		public string GameText(string key)
		{
			return Game[key] == null ? string.Empty : Game[key].ToString();
		}

		// A deep copy, so that an answer can be changed without touching the master.
		public static object Copy(object value)
		{
			Hashtable table = value as Hashtable;
			if (table != null)
			{
				Hashtable copy = new Hashtable();
				foreach (DictionaryEntry e in table)
				{
					copy[e.Key] = Copy(e.Value);
				}
				return copy;
			}
			ArrayList list = value as ArrayList;
			if (list != null)
			{
				ArrayList copy = new ArrayList();
				foreach (object item in list)
				{
					copy.Add(Copy(item));
				}
				return copy;
			}
			return value;
		}

		public static int ToInt(object value)
		{
			if (value == null)
			{
				return 0;
			}
			double d;
			if (double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out d))
			{
				return (int)d;
			}
			return 0;
		}

		// A card master row by id as key → value.
		public Hashtable Card(string cardMstId)
		{
			return Row(List("card_keys"), Table("cards")[cardMstId] as ArrayList);
		}

		public Hashtable Quest(string questMstId)
		{
			return Row(List("quest_keys"), Table("quests")[questMstId] as ArrayList);
		}

		public static Hashtable Row(ArrayList keys, ArrayList values)
		{
			if (keys == null || values == null)
			{
				return null;
			}
			Hashtable row = new Hashtable();
			for (int i = 0; i < keys.Count && i < values.Count; i++)
			{
				row[keys[i].ToString()] = values[i];
			}
			return row;
		}

		// a level row's exp is where that level ends (the client's reading): the level is the one after the last row reached, up to the top row
		public int LevelForExp(int exp)
		{
			int lv = 1;
			int top = 1;
			foreach (Hashtable row in List("user_lv_mst"))
			{
				top = Math.Max(top, ToInt(row["lv"]));
				if (exp >= ToInt(row["exp"]))
				{
					lv = Math.Max(lv, ToInt(row["lv"]) + 1);
				}
			}
			return Math.Min(lv, top);
		}

		public Hashtable AssetMst(int type, int group)
		{
			foreach (Hashtable row in List("asset_mst_data"))
			{
				if (ToInt(row["asset_type_id"]) == type && ToInt(row["count_group"]) == group)
				{
					return row;
				}
			}
			return null;
		}

		public string RegionName(int id)
		{
			foreach (Hashtable row in List("local_region_mst"))
			{
				if (ToInt(row["local_region_id"]) == id)
				{
					return row["name"].ToString();
				}
			}
			return null;
		}

		public string GradeName(int grade)
		{
			foreach (Hashtable row in List("battle_grade_mst"))
			{
				if (ToInt(row["battle_grade"]) == grade)
				{
					return row["battle_grade_name"].ToString();
				}
			}
			return string.Empty;
		}
	}
}
