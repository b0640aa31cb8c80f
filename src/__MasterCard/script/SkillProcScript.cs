/*
 * Base proc object for one queued skill. After 1.5 seconds it calls activeSkill, which runs the
 * skill's effect once through callFunction. A separate 2.5 second timer, also started in Start,
 * sets mIsEnd, which SkillManagerScript polls before destroying the object. So by default a skill
 * plays for 2.5 seconds.
 */
using UnityEngine;

public class SkillProcScript : MonoBehaviour {
	public	bool	overRide;
	protected SkillManagerScript mSkillManagerScript;
	public _Card.Skill mSkill;
	protected bool mIsEnd;
	protected bool isPlayed;
	private bool mIsSkip;
	// スキル読み込み時間
	private float mSkillCount;
	// スキルの表示時間計測
	private float  mCount=-1;

	void Start () {
		init();
		mCount=2.5f;		// デフォルトリザルト表示時間をデフォルトに
		mSkillCount=1.5f;
	}

	void Update () {
		proc();
	}
	public virtual void init(){}
	public virtual void proc(){

		// Holding the mouse button once textures have loaded cuts the end timer to a tenth of a
		// frame when the skill fires.
		if(!mIsSkip){
			if(Input.GetMouseButton(0)&&mSkillManagerScript.canSkip()){
				mIsSkip=true;
			}
		}

		// スキル読み込み時間
		if(mSkillCount>0&&!isPlayed){
			mSkillCount-=Time.deltaTime;
			if(0>mSkillCount){
				// スキル演出を動かす
				activeSkill();

				// フラグスキップ
				if(mIsSkip){
					mCount=Time.deltaTime*0.1f;
				}
			}
		}
		// リザルトの演出
		if(mCount>0&&!mIsEnd){
			mCount-=Time.deltaTime;
			if(0>=mCount){
				actionEnd();
			}
		}
	}
	
	public virtual void setSkill(_Card.Skill skill,SkillManagerScript scrpt){
		mSkill=skill;
		mSkillManagerScript=scrpt;
	}
	
	public virtual bool isEnd(){
		return mIsEnd;
	}
	
	public virtual void actionEnd(){
		mIsEnd=true;
	}
	
	public virtual void activeSkill(){
		if(!isPlayed){
			mSkillManagerScript.callFunction(mSkill);
		}
		isPlayed=true;
	}
	
}
