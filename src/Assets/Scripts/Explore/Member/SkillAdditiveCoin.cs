/*
 * Keeps the largest coin value reported since init, not a sum: add(3) then add(2) leaves 3.
 */
using UnityEngine;
using _Member;

namespace _Member
{
[System.Serializable]
public class SkillAdditiveCoin
{
	public int mSkillAdditiveCoin;
	
	public SkillAdditiveCoin()
	{
	}

	public void init()
	{
		mSkillAdditiveCoin = 0;
	}

	public void add(int _add)
	{
		if (_add > mSkillAdditiveCoin)
		{
			mSkillAdditiveCoin = _add;
		}
	}

	public int getCoin()
	{
		return mSkillAdditiveCoin;
	}
}
}
