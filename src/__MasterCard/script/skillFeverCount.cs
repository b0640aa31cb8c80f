using UnityEngine;

/// <summary>
/// skill fever count.
/// フィーバーに達した時にフィーバースキルを動かすサンプルです参考にしてください
/// </summary>
  [System.Serializable]
public	class	skillFeverCount : extraSkillSetUpBase {

	public skillFeverCount():base(){}
	
	/// <summary>
	/// setup runs once from init; update runs every frame while registered. Both are empty in this
	/// class.
	/// </summary>
	public	override void setup(){
	}
	public	override void update(){
	}
}
