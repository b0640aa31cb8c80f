/*
 * Checks BattleCalc on a calculator built by Make: a new GameObject with the component added and a
 * one-row attribute table in which tiger beats falcon and loses to lion and phoenix. The first
 * test reads the damage factors as soon as the component is added. The second passes attribute
 * pairs, one of them a combined flag value, to getAtkRate and expects 2, 0.5, 1 or 0.
 */
using UnityEngine;
using Xunit;
using _Card;

namespace Game.Tests
{
	[Collection("Game")]
	public class BattleCalcTests
	{
		static BattleCalc Make()
		{
			PlayerLoop.Reset();
			var go = new GameObject("BattleCalc");
			var calc = go.AddComponent<BattleCalc>();
			calc.mAttrList = new attrList[] {
				new attrList {
					attr = CardParam.ATTR.ATTR_TIGER,
					_advantage = new[] { CardParam.ATTR.ATTR_FALCON },
					_disadvantage = new[] { CardParam.ATTR.ATTR_LION, CardParam.ATTR.ATTR_PHOENIX },
				},
			};
			return calc;
		}

		[Fact]
		public void AwakeTurnsTheDivisorsIntoFactors()
		{
			var calc = Make();
			// 攻撃力÷10－(防御力+回避力)÷20
			Assert.Equal(0.1f, calc.mDefaultDamDivA, 5);
			Assert.Equal(0.05f, calc.mDefaultDamDivB, 5);
			// 1/1.3 is about 0.76923; precision 5 rounds both sides to five decimals before
			// comparing.
			Assert.Equal(1f / 1.3f, calc.mDefaultFeverDivB, 5);
		}

		[Fact]
		public void AttributeAdvantageDisadvantageAndDefault()
		{
			var calc = Make();
			int tiger = (int)CardParam.ATTR.ATTR_TIGER;
			// Falcon is in tiger's advantage list, so 2; phoenix is in its disadvantage list, 0.5;
			// qilin is in neither, 1.
			Assert.Equal(2f, calc.getAtkRate(tiger, (int)CardParam.ATTR.ATTR_FALCON));
			Assert.Equal(0.5f, calc.getAtkRate(tiger, (int)CardParam.ATTR.ATTR_PHOENIX));
			Assert.Equal(1f, calc.getAtkRate(tiger, (int)CardParam.ATTR.ATTR_QILIN));
			// the best rate wins when the enemy carries both
			Assert.Equal(2f, calc.getAtkRate(tiger, (int)(CardParam.ATTR.ATTR_FALCON | CardParam.ATTR.ATTR_LION)));
			// a member whose attribute has no row gets nothing
			Assert.Equal(0f, calc.getAtkRate((int)CardParam.ATTR.ATTR_SCORPION, (int)CardParam.ATTR.ATTR_FALCON));
		}
	}
}
