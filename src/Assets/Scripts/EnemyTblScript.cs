/*
 * Serializable wave data: each EnemyDataList is one wave's enemy parameters plus its front count,
 * EnemyTblScript holds a list of them on a component, and EnemyExSkill pairs a skill name with
 * values.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EnemyExSkill
{
	public string mExSkill;
	public int[] mValue;
}


public class EnemyTblScript : MonoBehaviour
{
	public List<EnemyDataList> mEnemyDataTbl = new List<EnemyDataList>();
}

[System.Serializable]
public class EnemyDataList
{
	public List<EnemyParam> mEnemyParam = new List<EnemyParam>();
	public int mFront = 1;

	public int getFront()
	{
		// Caps the front count at the wave size, so mFront 3 with 2 enemies returns 2.
		int ret = mFront;
		int totalNum = mEnemyParam.Count;
		if ( mFront > totalNum )
		{
			ret = totalNum;
		}
		return ret;
	}

}
