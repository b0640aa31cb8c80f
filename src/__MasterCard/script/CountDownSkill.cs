/*
 * Tracks turn-limited skills in five fixed slots, one per skill kind; the remaining turns are
 * stored in an array in GameContext's member data. set picks the slot whose SkillType name equals
 * the skill's function name, adds the turns and applies the effect at once. TurnSkillDec runs once
 * per turn: it reinitialises the countdown state, then lets each slot decrement and re-apply.
 * Effects are reached by SendMessage on SkillManagerScript, as mSkillFunction plus "TurnEff" or
 * "TurnEffReset".
 */
using UnityEngine;
using System;

[Serializable]
public class CountDownSkill {

	[Serializable]
	public class _skill {
			public _Card.Skill mSkill;
			public int mID;
			public SkillManagerScript mSkillManagerScript;
			public _skill(){}

			/// <summary>
			/// With 3 turns left, the effect is re-applied on the next two calls; the call that
			/// reaches zero does not re-apply it.
			/// </summary>
			public void TurnSkillDec(){
			if(GameContext.instance.mMemberData._IsSkillCountDown[mID]>0){
					// ターン数引いて効果発動
					GameContext.instance.mMemberData._IsSkillCountDown[mID]--;
					if(GameContext.instance.mMemberData._IsSkillCountDown[mID]>0){
						EffectiveSkill();
					}
				}
			}
			public void close(){
				TurnSkillReset();
			}
			/// <summary>
			/// Slots that were never set keep mSkill null and are left alone.
			/// </summary>
			public void TurnSkillReset(){
				if(mSkill!=null){
					GameContext.instance.mMemberData._IsSkillCountDown[mID]=0;
					ResetEffectiveSkill();
				}
			}
			
			public void set(_Card.Skill skill,int id){
				mSkill=skill;
				mID=id;
				// Adds rather than overwrites, so a second activation extends the remaining turns.
				GameContext.instance.mMemberData._IsSkillCountDown[mID]+=skill.mEffectiveTurn;
				if(skill.mEffectiveTurn>0){
					EffectiveSkill();				
				}
			}
			
			private void EffectiveSkill(){
				string effName=mSkill.mSkillFunction+"TurnEff";
				mSkillManagerScript.SendMessage(effName,mSkill,SendMessageOptions.DontRequireReceiver);
			}
			
			private void ResetEffectiveSkill(){
				string effName=mSkill.mSkillFunction+"TurnEffReset";
				mSkillManagerScript.SendMessage(effName,SendMessageOptions.DontRequireReceiver);
			}
	}

	private _skill[] mSkill=new _skill[5];

	public CountDownSkill(){
	}
	
	/// <summary>
	/// Must run before set, which uses the slot object directly.
	/// </summary>
	public void init(SkillManagerScript scrpt){
		for(int i=0;i<mSkill.Length;++i){
			if(mSkill[i]==null){
				mSkill[i]=new _skill();
			}
			mSkill[i].mSkillManagerScript=scrpt;
		}
	}
	
	public void TurnSkillDec(){
		// Runs before any slot re-applies its effect this turn.
		GameContext.instance.mMemberData.initCountDownSkill();
		for(int i=0;i<mSkill.Length;++i){
			if(mSkill[i]!=null){
				mSkill[i].TurnSkillDec();
			}
		}
	}

	public void TurnSkillReset(){
		for(int i=0;i<mSkill.Length;++i){
			if(mSkill[i]!=null){
				mSkill[i].TurnSkillReset();
			}
		}
	}
	
	public void close(){
		for(int i=0;i<mSkill.Length;++i){
			if(mSkill[i]!=null){
				mSkill[i].close();
			}
		}
	}
	
	/// <summary>
	/// A function name that matches no slot is ignored.
	/// </summary>
	public void set(_Card.Skill skill){
		int id=-1;
		for(_Card.SkillData.SkillType i=_Card.SkillData.SkillType.sk008;(int)i<5;++i){
			if(skill.mSkillFunction==i.ToString()){
				id=(int)i;
				break;
			}
		}
		
		if(id!=-1){
			mSkill[id].set(skill,id);
		}
	}
}
