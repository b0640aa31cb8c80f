/*
 * Fires card skills that trigger when the ball hits pegs during a battle. SkillManagerScript
 * registers each battle skill through setUp, which wraps it in a BtlSkl_BreakPegCount counter, and
 * passes every peg hit to update_BreakPeg. Each counter checks the hit's type against its own.
 * When a counter returns its skill, the skill gets a probability roll, and on success its small
 * cut-in and its effect method run through SkillManagerScript. init and close both empty the
 * counter list, so counters pile up between those calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class SkillBattleProc {
	//依存
	public SkillManagerScript mSkillManagerScript;

	public List<BtlSkl_BreakPegCount> mBreakPegCount=new List<BtlSkl_BreakPegCount>();
	public class BtlSkl_BreakPegCount {
		public int mCount=0;
		public int mCountBase=0;
		public TargetControllerScript._Type mCountType;
		public _Card.Skill mSkill=null;
		public void setUp(_Card.Skill skill){
			mSkill=skill;
			initCount=skill.mValBreakPegCount;
			mCountType=skill.mValBreakPegType;
		}
		public int initCount {set{mCount=0;mCountBase=value;}}
		/// <summary>
		/// Returns the skill when this hit completes the condition, else null. For pin and life
		/// types, each matching hit counts one and the skill fires on the mCountBase-th hit, then
		/// the count restarts; with base 3 it fires on hits 3, 6 and 9.
		/// </summary>
		public _Card.Skill update(TargetControllerScript._PIN _Pin){
			_Card.Skill r=null;
			if(TargetControllerScript.getType(_Pin)==mCountType)
			{
				switch(mCountType){
				case TargetControllerScript._Type._tPIN:
				case TargetControllerScript._Type._tLIFE:
					++mCount;
					if(mCount>=mCountBase){
						r=mSkill;
						initCount=mCountBase;
					}
					break;
				case TargetControllerScript._Type._tCHACKER:{
					// The checker type counts nothing. The fever gauge times 100 is tested on
					// every matching hit. A positive base fires at or above it: base 50 with fever
					// 0.6 gives 60 and fires. A negative base fires at or below its magnitude:
					// base -30 with fever 0.2 gives 20 and fires.
					float mCountPlay=GameContext.instance.mPlayerStat._feverCount*100;
					float mCountBaseABS=(float)mCountBase;
					
					// プラス側
					if(mCountBaseABS>0){
						if(mCountPlay >= mCountBase){
							r=mSkill;
						}
					}
					// マイナス側
					else{
						mCountBaseABS=-mCountBaseABS;
						if(mCountBaseABS>=mCountPlay){
							r=mSkill;
						}
					}
					}break;
				}
			}
			return r;
		}
		
		/// <summary>
		/// True whenever the hit's type matches, without counting or firing.
		/// </summary>
		public bool countCheck(TargetControllerScript._PIN _Pin){
			bool r=false;
			
			if(TargetControllerScript.getType(_Pin)==mCountType)
			{
				r=true;
			}
			
			return r;
		}		
	}
	
		public void init() {
		close();
	}

	public void update() {
	}

	public void close() {
		mBreakPegCount.Clear();
	}

	public void setUp(_Card.Skill skill){
		set_BreakPeg(skill);
	}

	public void set_BreakPeg(_Card.Skill skill){
		BtlSkl_BreakPegCount tmp=new BtlSkl_BreakPegCount();
		tmp.setUp(skill);
		mBreakPegCount.Add(tmp);
	}

	public void update_BreakPeg(TargetControllerScript._PIN _Pin){
		// Every counter sees every hit, so several skills can fire on one hit, each rolled on its
		// own.
		int count=mBreakPegCount.Count;
		for(int i=0;i<count;++i){
			_Card.Skill r=mBreakPegCount[i].update(_Pin);
			if(r!=null)
			{
				//------------------------------------//
				int probability=r.mProbability;
				// The roll is out of 10000. A failed roll fires nothing, even though pin and life
				// counters have already restarted.
				bool bResult=mSkillManagerScript.calcProbability(probability,r);
				
				if(bResult){
					mSkillManagerScript.setBattleSkillList(r);					
					mSkillManagerScript.callFunction(r);
				}
				//------------------------------------//
			}
		}
		
		// メンバーデータの攻防更新
		GameContext.instance.mMemberData.atkPunchDamCalc();
	}
}
