/*
 * Holds the attribute affinity table and the damage tuning values, and picks an attack multiplier
 * from a member's and an enemy's attribute bit masks. The divisor fields are set as divisors and
 * become their reciprocals in Awake, so after Awake they hold multipliers.
 */
using UnityEngine;
using System;

namespace _Card{
	/// <summary>
	/// One row of the affinity table: for cards carrying attr, the enemy attributes that get
	/// _advantageRate and those that get _disadvantageRate.
	/// </summary>
	[Serializable]
	public class attrList{
		public CardParam.ATTR	attr;

		public CardParam.ATTR[]	_advantage;
		public CardParam.ATTR[]	_disadvantage;

		public float _advantageRate = 2f;
		public float _disadvantageRate = 0.5f;

		/// <summary>
		/// ORs every listed attribute into one mask, e.g. falcon (2) and lion (8) give 10; an empty
		/// array gives 0, which matches no enemy.
		/// </summary>
		public int advantageAttr{
			get{
				int attr = 0;
				for( int i=0; _advantage.Length>i; ++i ){
					attr |= (int)_advantage[i];
				}
				return attr;
			}
		}

		public int disadvantageAttr{
			get{
				int attr = 0;
				for( int i=0; _disadvantage.Length>i; ++i ){
					attr |= (int)_disadvantage[i];
				}
				return attr;
			}
		}
	}

	//ダメージ計算：攻撃力÷10－(防御力+回避力)÷20
	public class BattleCalc : MonoBehaviour 
	{
		public attrList[] mAttrList;

		public float mDefaultAtkRate = 1f;
		//ダメージ計算
		public float mDefaultDamDivA = 10f;
		public float mDefaultDamDivB = 20f;
		//フルコンボ時ダメージ計算
		public float mDefaultFullComboCorrect = 4;
		public float mDefaultFullComboDivA  = 10f;
		public float mDefaultFullComboDivB  = 5f;

		//フィーバー時ダメージ計算
		//追加ダメージ＝（倍加値/10）＋１×フィーバー倍率
		public float mDefaultFeverDivA =10f;
		public float mDefaultFeverDivB = 1.3f;

		//密度による計算式にもダメージ
		public float mDefaultDmgRatioDivA = 2f;
		public float mDefaultDmgRatioDivB = 300f;

		//スキルダメージ計算
		public float mDefaultSubSkillCorrect = 0.09f;

		/// <summary>
		/// Each divisor becomes its reciprocal, e.g. 10 becomes 0.1; a zero set here would give
		/// infinity.
		/// </summary>
		void Awake(){
			mDefaultDamDivA = 1f/mDefaultDamDivA;
			mDefaultDamDivB = 1f/mDefaultDamDivB;

			mDefaultFullComboDivA = 1f/mDefaultFullComboDivA;
			mDefaultFullComboDivB = 1f/mDefaultFullComboDivB;

			mDefaultDmgRatioDivA = 1f /mDefaultDmgRatioDivA;
			mDefaultDmgRatioDivB = 1f /mDefaultDmgRatioDivB;

			mDefaultFeverDivA = 1f/mDefaultFeverDivA;
			mDefaultFeverDivB = 1f/mDefaultFeverDivB;
		}

		/// <summary>
		/// Returns the highest rate over the rows whose attr shares a bit with memberAttr, or 0 if
		/// none do. Within a row, advantage is checked first, then disadvantage, else
		/// mDefaultAtkRate; e.g. a tiger member against a falcon enemy, with falcon in the tiger
		/// row's advantage list, yields 2.
		/// </summary>
		public float getAtkRate(int memberAttr, int enemyAttr){
			float atkRateRtn = 0f;
			for (int i=0; mAttrList.Length>i; ++i) {
				//このメンバーの属性が該当しているなら
				if( ((int)mAttrList[i].attr & memberAttr) != 0){
					if( (mAttrList[i].advantageAttr & enemyAttr) != 0){
						if (mAttrList [i]._advantageRate > atkRateRtn) {
							atkRateRtn = mAttrList [i]._advantageRate;
						}
					} else if ((mAttrList [i].disadvantageAttr & enemyAttr) != 0) {
						if (mAttrList [i]._disadvantageRate > atkRateRtn) {
							atkRateRtn = mAttrList [i]._disadvantageRate;
						}
					} else {
						if(mDefaultAtkRate > atkRateRtn){
							atkRateRtn = mDefaultAtkRate;
						}
					}
				}
			}
			return atkRateRtn;
		}
	}
}
