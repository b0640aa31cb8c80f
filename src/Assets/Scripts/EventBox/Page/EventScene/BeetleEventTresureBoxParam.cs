/*
 * Turns the "bakusou_data" entry of a decoded JSON table into a list of treasure boxes, one per
 * treasure_bonus element.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace EventParam {
	public class BakusouEventTresureBoxParam 
	{

		public List<BakusouEventTresureBoxData> mParam;
		
		public BakusouEventTresureBoxParam() 
		{
		}
		
		/// <summary>
		/// Returns null when bakusou_data is absent. Otherwise the list always exists and is empty
		/// when treasure_bonus is missing or empty. Null or non-integer elements are skipped, so a
		/// list index can differ from its JSON array index.
		/// </summary>
		public static BakusouEventTresureBoxParam ConvertFromJson(Hashtable rjsonHash)
		{
			if (rjsonHash.ContainsKey("bakusou_data"))
			{
				Hashtable hash = rjsonHash["bakusou_data"] as Hashtable;
				BakusouEventTresureBoxParam ret = new BakusouEventTresureBoxParam();
				
				ret.mParam = new List<BakusouEventTresureBoxData>();
				if (hash.ContainsKey("treasure_bonus"))
				{
					ArrayList array = hash["treasure_bonus"] as ArrayList;
					
					if (array != null && array.Count > 0)
					{
						foreach(var json in array)
						{
							int value = 0;
							if (json == null || ! int.TryParse(json.ToString(),out value))
							{
								continue;
							}
							BakusouEventTresureBoxData data = new BakusouEventTresureBoxData(value);
							ret.mParam.Add(data);
						}
					}
				}
				return ret;
			}
			return null;
		}
	}
}
