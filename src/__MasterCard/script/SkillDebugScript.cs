/*
 * Debug overlay that lists member data values from GameContext as label rows. OnClickDisp cycles
 * mPage through 0, 1 and 2: page 0 hides mHolder, the others show it. Each Update resets mIndex
 * and writes one row per setText call. It reuses labels already in mObjList and clones mBasePrefab
 * only when more rows are needed. textClean then hides rows left over from a longer page. Page 1
 * shows the six main members' corrections and the attack and defence totals; page 2 shows
 * skill-derived corrections and countdown turns.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillDebugScript : MonoBehaviour {

	public GameObject mBasePrefab;
	public List<GameObject> mObjList;
	public int mIndex;

	public GameObject mHolder;
	public int mPage;

	// Use this for initialization
	void Start () {

		// The template itself becomes row 0, so clones start at row 1.
		mObjList.Add(mBasePrefab);

		// Visibility follows the starting page set in the inspector, but the page itself always
		// restarts at 0.
		if(mPage==0){
			mHolder.SetActive(false);
		}else{
			mHolder.SetActive(true);
		}
		mPage=0;

	}

	/// <summary>
	/// A row is cloned only when mObjList is too short. The clone shares the template's parent and
	/// sits 34 units lower per row, so row 3 is at y -102.
	/// </summary>
	void setText(string txt){
		if(mIndex>=mObjList.Count){
			GameObject obj = Instantiate(mBasePrefab) as GameObject;
			obj.transform.parent=mBasePrefab.transform.parent;
			obj.transform.localPosition=new Vector3(0,-34*mIndex,0);
			mObjList.Add(obj);
		}else{
			mObjList[mIndex].SetActive(true);
		}
		mObjList[mIndex].GetComponent<UILabel>().text=txt;
		mIndex++;
	}

	void textClean(){
		// Rows from mIndex upward are the ones this frame did not write.
		for(int i=mIndex;i<mObjList.Count;++i){
			mObjList[i].SetActive(false);
		}
	}


	// Update is called once per frame
	void Update () {
		_Member.MemberData nData=GameContext.instance.mMemberData;
		// 表示指定
		mIndex=0;
		switch(mPage){
		case 0:
			break;
		case 1:{
			// メインメンバーのパラメーター
			for(int i=0;i<6;++i){
				int num=i+1;
				string txt=string.Format("{0}:補正 攻{1} 防{2} g攻{3} g防{4} g体{5}",num,
				                         nData.mMainMember[i]._atkCorrection,
				                         nData.mMainMember[i]._defCorrection,
				                         nData.mMainMember[i]._atkGuildbounus,
				                         nData.mMainMember[i]._defGuildbounus,
				                         nData.mMainMember[i]._hitPointGuildbounus);
				setText(txt);
			}
			
			for(int i=0;i<6;++i){
				int num=i+1;
				string txt=string.Format("{0}:スキル補 攻{1} 防{2} 体{3}",num,
				                         nData._skillCorrectionAtk[i],
				                         nData._skillCorrectionDef[i],
				                         nData._skillCorrectionPlayerLife[i]);
				setText(txt);
			}
			setText(string.Format("メイン攻撃力 {0}",nData._atkPointMain));
			setText(string.Format("サブ＿攻撃力 {0}",nData._atkPointSub));
			setText(string.Format("＿＿総攻撃力 {0}",nData._atkPoint));
			setText(string.Format("＿＿＿防御力 {0}",nData._defAll));
			
			textClean();
			}break;
			
		case 2:{
			// スキルによる補正値
			setText(string.Format("ダメージ補正 {0}",nData._skillCorrectionDefB));
			setText(string.Format("サブ攻撃力補正 {0}",nData._subSkillCorrectionAtk));
			setText(string.Format("サブ防御力補正 {0}",nData._subSkillCorrectionDef));
			setText(string.Format("体力補正 {0}",nData._subSkillCorrectionPlayerLife));
			setText(string.Format("釘破壊与ダメターン {0}",nData._skillCorrectionValueTurn));
			setText(string.Format("釘破壊与ダメ単発 {0}",nData._skillCorrectionValueOneShot));
			setText(string.Format("釘破壊与ダメFV {0}",nData._skillCorrectionValueFever));

			setText(string.Format("射出口倍率 {0}",nData._SkillSwingPowerRate));
			setText(string.Format("射出数増加 {0}",nData._SkillCanShotPlus));
			setText(string.Format("釘倍率 {0}",nData._SkillTargetScale));
			setText(string.Format("コンボ時間延長残ターン {0}",nData._IsSkillCountDown_sk008));
			
			setText(string.Format("ターゲット拡大残ターン {0}",nData._IsSkillCountDown_sk014));
			setText(string.Format("往復速度UP残ターン {0}",nData._IsSkillCountDown_sk015));
			setText(string.Format("発射弾数UP残ターン {0}",nData._IsSkillCountDown_sk016));
			
			textClean();
			}break;
		}
	}

	public void OnClickDisp(){
		mPage++;
		// Wraps page 2 back to 0.
		mPage=mPage%3;

		if(mPage==0){
			mHolder.SetActive(false);
		}else{
			mHolder.SetActive(true);
		}

	}
}
