/*
 * Proc object whose activeSkill splits mSkillProcParam on '_' and sends the first piece as a
 * message to its own GameObject. That message selects one of its private methods, and the later
 * pieces are its arguments. Those methods decide whether callFunction runs the effect.
 */
using UnityEngine;
using System;

/// <summary>
/// ex skill setup.
/// </summary>
 [Serializable]
public	class	exSkillSetup : SkillProcScript {
	
	//変数を追加するのは自由
	private	string[]		mValStr;
	public	override void init(){
		overRide=true;	
	}
	public	override	void	activeSkill(){
		
		if(!isPlayed){
			mValStr=mSkill.mSkillProcParam.Split('_');
			SendMessage(mValStr[0],null,SendMessageOptions.DontRequireReceiver);
		}
		isPlayed=true;
	}
	
	/// <summary>
	/// メイン・ヘルパーの時のみ、スキルを実行させる.
	/// </summary>
	private	void	reqLeaderOrHelper(){
		// Only members at index 0 or 5 of mMainMember run the effect.
		if(mSkill.mMemberID== 0 || mSkill.mMemberID== 5){
			GameContext.instance.getGameControllerScript().mSkillManagerScript.callFunction(mSkill);
		}
	}
	
	/// <summary>
	/// MTOサポートの数指定でスキルの再生.
	/// </summary>
	private	void	reqSupportMTO(){
		int supCount=GameContext.instance.mMemberData.getSupportCount();
		// The second piece is parsed as a number and truncated. With "reqSupportMTO_3", the effect
		// runs when the support count is at least 3.
		int	val=(int)Convert.ToSingle(mValStr[1]);
		if(val>0){
			if(supCount>=val){
				GameContext.instance.getGameControllerScript().mSkillManagerScript.callFunction(mSkill);
			}
		}
		
	}
	
	private	void skTest(){
		skillFeverCount tmp=new skillFeverCount();
		tmp.init(mSkill);
		mSkillManagerScript.mExtraSkillSetUpBase.Add(tmp);
	}
	
	
}
