/*
 * Writes each treasure box's open state into a JSON table as bakusou_data.treasure_bonus, 1 for
 * open and 0 for closed, in list order.
 */
using UnityEngine;
using System.Collections;

namespace EventParam 
{
	public static class BakusouFinishData 
	{
		public static void ToJsonFiled(ref Hashtable jsonHash, BakusouEventTresureBoxParam bakusou_data) 
		{
			if (bakusou_data == null) { return; }
			if (bakusou_data.mParam == null) { return; }
			if (bakusou_data.mParam.Count == 0) { return; }

			ArrayList array = new ArrayList();
			foreach( BakusouEventTresureBoxData data in bakusou_data.mParam )
			{
				if (data.isOpen)
				{
					array.Add(1);
				} else {
					array.Add(0);
				}
			}
			
			Hashtable hash = new Hashtable();
			hash.Add("treasure_bonus", array);
			// Hashtable.Add throws if bakusou_data is already in the table.
			jsonHash.Add("bakusou_data", hash);
		}
	}
}
