/*
 * Proc object that writes the skill's name to mLabelObj in init.
 */
using UnityEngine;

public class Skill_dummy_Script : SkillProcScript {
	
	public UILabel mLabelObj;
	public override void init(){
		mLabelObj.text=mSkill.mSkillName;
	}
}
