/*
 * Base for skill watchers: init stores the skill, splits its proc parameter on '_' and calls
 * setup. updateSkill calls proc, and through it update, every frame.
 */
using UnityEngine;
using System;

[Serializable]
public class extraSkillSetUpBase {

	protected SkillManagerScript mSkillManagerScript;
	
	public _Card.Skill mSkill;							// キャッシュ保管
	public string[] mValStr;							// 扱いやすくしておく
		
	
	public extraSkillSetUpBase(){}
	
	public void init(_Card.Skill _skill){
		mSkill=_skill;
		mValStr=mSkill.mSkillProcParam.Split('_');
		setup();
	}
	
	public void proc(){
		update();
	}
	
	public virtual void setup(){	}
	public virtual void update(){	}
}
