/*
 * Holds the six main and forty-five sub member parameters together with skill and guild
 * multipliers. From them it derives attack points, hit damage, full-combo damage, total defense,
 * damage taken and life, which stay in public fields. The formulas need mBattleCalc set through
 * setBattleScript; until then calc and battlePointCalc return at once. battlePointCalc runs its
 * steps in a fixed order, because each step reads fields written by the one before. Skill
 * multipliers and countdown state are saved to and restored from PlayerPrefs.
 */
using UnityEngine;
using _Card;

namespace _Member
{
	[System.Serializable]
	public class MemberData
	{
		/// <summary>
		/// Members per sub group. Five groups of nine span all forty-five sub slots, so sub index =
		/// i + group * 9; for example, group 2, member 3 is slot 21.
		/// </summary>
		public readonly static int _SubGroup = 9;
		
		public MemberParam[] mMainMember = new MemberParam[Deck._MainMember];
		public MemberParam[] mSubMember = new MemberParam[Deck._SubMember];
		/// <summary>
		/// Supplies the tuning constants and attribute rates used by the formulas; it is set
		/// through setBattleScript.
		/// </summary>
		public BattleCalc mBattleCalc;
		
		/// <summary>
		/// Only the countdown rates are reset here. The per-slot correction arrays stay at 0 until
		/// init or resetParamAll sets them to 1, so any calculation before that multiplies every
		/// main stat by 0.
		/// </summary>
		public MemberData()
		{
			for (int i = 0; i < mMainMember.Length; ++i)
			{
				mMainMember[i] = new MemberParam();
			}
			for (int i = 0; i < mSubMember.Length; ++i)
			{
				mSubMember[i] = new MemberParam();
			}
			resetCountDownSkill();
		}
		
		//スキル補正
		public float[] _skillCorrectionAtk = new float[Deck._MainMember];
		public float[] _skillCorrectionDef = new float[Deck._MainMember];
		/// <summary>
		/// Damage-taken multiplier. defPointCalc clamps it to 0..1, and a value of 0 or less
		/// removes damage taken entirely.
		/// </summary>
		public float _skillCorrectionDefB = 1f;
		public float[] _skillCorrectionPlayerLife = new float[Deck._MainMember];
		public float _subSkillCorrectionAtk = 1f;
		public float _subSkillCorrectionDef = 1f;
		public float _subSkillCorrectionPlayerLife = 1f;
		/// <summary>
		/// Additive hit-damage bonuses on top of a base of 1, each cleared by its own reset method.
		/// </summary>
		public float _skillCorrectionValueTurn;
		public float _skillCorrectionValueOneShot;
		public float _skillCorrectionValueFever;
		
		//ダメージ算出に使う
		public float _defMain;
		public float _defSub;
		public float _defAll;
		public float _dmgHit;
		public float _dmgFC;
		public float _dmgRatio;
		public float _dmgSuf;
		/// <summary>
		/// Enemy attack used for damage taken. It starts at 100 and is zeroed by calcPlayerDamage
		/// and resetParamDamageEnd.
		/// </summary>
		public float mAtkEnm = 100f;
		public CardParam.ATTR mEnemyAttr;
		/// <summary>
		/// Enemy defense subtracted from attack; setEnemyAttr overwrites it in quest and versus
		/// modes.
		/// </summary>
		public float mDefEnm = 100f;
		
		//カウントダウン関連
		public int[] _IsSkillCountDown = new int[5];// 1:効果発動中　2:効果発動ずみ 0:非対象
		/// <summary>
		/// Countdown skill values. Their neutral values are 1, or 0 for the extra shot count, as
		/// set by the reset methods.
		/// </summary>
		public float _SkillSwingPowerRate = 1f;
		public int _SkillCanShotPlus = 0;
		public float _SkillTargetScale = 1f;
		public float _SkillCountDownRate = 1f;
		
		
		// GUILD CORRECTION
		public float _atkTotalMainGuildbounus = 1f;
		public float _defTotalMainGuildbounus = 1f;
		public float _hitTotalMainPointGuildbounus = 1f;
		public float _atkTotalSubGuildbounus = 1f;
		public float _defTotalSubGuildbounus = 1f;
		public float _hitTotalSubPointGuildbounus = 1f;


		//debug コンソール表示用
		public float[] _atk = new float[Deck._MainMember];
		public float[] _atkDebug = new float[Deck._MainMember];
		public float _atkPointMain;
		public float[] _def = new float[Deck._MainMember];
		public float[] _atkSub = new float[Deck._SubMemberGroup];
		public float[] _atkDebugSub = new float[Deck._SubMemberGroup];
		public float _atkPointSub;
		public float _atkPoint;
		public float _fullComboPoint;
		public float _life;
		public float _lifeSub;
		public float _lifeAll;
		
		/// <summary>
		/// Quest mode takes the attribute and defense from the front enemy, and versus mode takes
		/// them from the opponent's first main card. Other modes leave the attribute invalid and
		/// mDefEnm unchanged. Battle points are then recomputed with the new values.
		/// </summary>
		public void setEnemyAttr()
		{
			StageID.MODE enmode = GameContext.instance.getGameMode();
			mEnemyAttr = CardParam.ATTR.ATTR_INVALID;
			switch(enmode)
			{
			case StageID.MODE.MODE_QUEST:
				EnemyControllerScript enemy = GameContext.instance.getGameControllerScript().getEnemyControllerScript();
				int enemyID = enemy.mFrontEnemyID;
				mEnemyAttr = enemy.getScript(enemyID).mEnemyParam.mAttr;
				mDefEnm = enemy.getScript(enemyID).mEnemyParam.mDeffencePower;
				break;
			case StageID.MODE.MODE_VS_BATTLE :
				mEnemyAttr = GameContext.instance.mBattleOpponentData.MainDeckData[0].mAttr;
				mDefEnm    = GameContext.instance.mBattleOpponentData.MainDeckData[0].mDefence;
				break;
			}
			battlePointCalc();
		}

		public void setBattleScript(BattleCalc scrpt)
		{
			mBattleCalc = scrpt;
		}

		/// <summary>
		/// Named views over _IsSkillCountDown: sk008, sk014, sk015, sk016 and sk019 map to indices
		/// 0 to 4 in that order.
		/// </summary>
		public int _IsSkillCountDown_sk008
		{
			get
			{
				return _IsSkillCountDown[0];
			}
			set
			{
				_IsSkillCountDown[0] = value;
			}
		}
		
		public int _IsSkillCountDown_sk014
		{
			get
			{
				return _IsSkillCountDown[1];
			}
			set
			{
				_IsSkillCountDown[1] = value;
			}
		}
		
		public int _IsSkillCountDown_sk015
		{
			get
			{
				return _IsSkillCountDown[2];
			}
			set
			{
				_IsSkillCountDown[2] = value;
			}
		}
		
		public int _IsSkillCountDown_sk016
		{
			get
			{
				return _IsSkillCountDown[3];
			}
			set
			{
				_IsSkillCountDown[3] = value;
			}
		}
		
		public int _IsSkillCountDown_sk019
		{
			get
			{
				return _IsSkillCountDown[4];
			}
			set
			{
				_IsSkillCountDown[4] = value;
			}
		}
		
		public void resetSwingPowerRate()
		{
			_SkillSwingPowerRate = 1f;
		}

		public void resetCanShotPlus()
		{
			_SkillCanShotPlus = 0;
		}

		public void resetTargetScale()
		{
			_SkillTargetScale = 1f;
		}

		public void resetCountDownRate()
		{
			_SkillCountDownRate = 1f;
		}

		/// <summary>
		/// Resets the four countdown values but not the _IsSkillCountDown states;
		/// initCountDownSkill resets both.
		/// </summary>
		private void resetCountDownSkill()
		{
			resetSwingPowerRate();
			resetCanShotPlus();
			resetTargetScale();
			resetCountDownRate();
		}

		public void init()
		{
			resetParamAll();
		}

		/// <summary>
		/// Life is recomputed after the battle points, and both are skipped while mBattleCalc is
		/// null.
		/// </summary>
		public void calc()
		{
			if (mBattleCalc == null)
			{
				return;
			}

			battlePointCalc();
			lifeClc();
		}
		public void battlePointCalc()
		{
			if (mBattleCalc == null)
			{
				return;
			}
			//最終攻撃力算出
			atkCalc();
			// atkPointCalc reads the _atk and _atkSub values from atkCalc and sets each
			// _atkCorrection, which fullComboDamCalc then uses for member 0. defCalc must run
			// before defPointCalc because it produces _defAll.
			atkPointCalc();
			atkPunchDamCalc();
			fullComboDamCalc();

			//敵への最終ダメージ算出
			defCalc();
			defPointCalc();
		}

		/// <summary>
		/// Each main member's attack is scaled by its skill slot multiplier and its own guild
		/// bonus. Sub members are summed in groups of nine, using one shared sub skill multiplier
		/// and mBattleCalc.mDefaultSubSkillCorrect, which gives five group attacks.
		/// </summary>
		private void atkCalc()
		{
			for (int i = 0; i < mMainMember.Length; ++i)
			{
				float correction = _skillCorrectionAtk[i] * mMainMember[i]._atkGuildbounus;
				_atk[i] = Util.math.toRoundUp(mMainMember[i].mAtk * correction);
			}
			for (int group = 0; group < Deck._SubMemberGroup; ++group)
			{
				_atkSub[group] = 0;
				for (int i = 0; i < _SubGroup; ++i)
				{
					int offset = i + (group * _SubGroup);
					float correction = _subSkillCorrectionAtk * mSubMember[offset]._atkGuildbounus * mBattleCalc.mDefaultSubSkillCorrect;
					_atkSub[group] += Util.math.toRoundUp(mSubMember[offset].mAtk * correction);
				}
			}
		}

		/// <summary>
		/// Each positive attack contributes max(1, toRoundUp((attack - mDefEnm * divA) *
		/// attributeRate * divB)). With attack 300, mDefEnm 100, divA 0.5, rate 1 and divB 1 that
		/// is 250. During fever only the fever slot counts and sub groups add nothing; otherwise
		/// all six main slots and five sub groups count.
		/// </summary>
		private void atkPointCalc()
		{
			_atkPointMain = 0;
			_atkPointSub = 0;

			if (GameContext.instance.mPlayerStat._IsFever)
			{
				int feverSlotID = GameContext.instance.mPlayerStat._FeverSlotDecideID;
				for (int i = 0; i < mMainMember.Length; ++i)
				{
					float addparam = 0f;
					// Reset to 0 for every slot on each pass, so a slot that does not score keeps
					// 0. For slot 0 this multiplies full-combo damage by 0 before its floor of 1
					// applies.
					mMainMember[i]._atkCorrection = 0f;

					if (i == feverSlotID)
					{
						if (_atk[i] > 0)
						{
							float totalAtk = _atk[i] - (mDefEnm * mBattleCalc.mDefaultFeverDivA);
							float correction = 1.0f;
							// Normal mode compares against the enemy attribute. Otherwise the
							// opponent card in the same slot is used when it exists and is
							// enabled, and the rate stays 1 when it does not.
							if (GameContext.instance.isNormalGameMode())
							{
								correction = mBattleCalc.getAtkRate((int)mMainMember[i].mAttr, (int)mEnemyAttr);
							}
							else if (GameContext.instance.mBattleOpponentData != null && GameContext.instance.mBattleOpponentData.MainDeckData != null)
							{
								CardData cardData = GameContext.instance.mBattleOpponentData.MainDeckData[i];
								if (cardData != null && cardData.EnableCard)
								{
									correction = mBattleCalc.getAtkRate((int)mMainMember[i].mAttr, (int)(cardData.mAttr));
								}
							}
							mMainMember[i]._atkCorrection = correction;
							addparam = Util.math.toRoundUp(totalAtk * mMainMember[i]._atkCorrection * mBattleCalc.mDefaultFeverDivB);
							
							if ( addparam < 1f )
							{
								addparam = 1f;
							}
							_atkPointMain += addparam;
						}
						// In fever only the fever slot's debug value is rewritten; the other slots
						// keep their earlier values.
						_atkDebug[i] = addparam;
					}
				}
			}
			else
			{
				for (int i = 0; i < mMainMember.Length; ++i)
				{
					float addparam = 0f;
					mMainMember[i]._atkCorrection = 0f;
					
					if (_atk[i] > 0)
					{
						float totalAtk = _atk[i] - (mDefEnm * mBattleCalc.mDefaultDamDivA);
						float correction = 1.0f;
						if (GameContext.instance.isNormalGameMode())
						{
							correction = mBattleCalc.getAtkRate((int)mMainMember[i].mAttr, (int)mEnemyAttr);
						}
						else if (GameContext.instance.mBattleOpponentData != null && GameContext.instance.mBattleOpponentData.MainDeckData != null)
						{
							CardData cardData = GameContext.instance.mBattleOpponentData.MainDeckData[i];
							if (cardData != null && cardData.EnableCard)
							{
								correction = mBattleCalc.getAtkRate((int)mMainMember[i].mAttr, (int)(cardData.mAttr));
							}
						}
						mMainMember[i]._atkCorrection = correction;
						addparam = Util.math.toRoundUp(totalAtk * mMainMember[i]._atkCorrection * mBattleCalc.mDefaultDamDivB);
						
						if ( addparam < 1f )
						{
							addparam = 1f;
						}
						_atkPointMain += addparam;
					}
					_atkDebug[i] = addparam;
				}
				// Sub groups get no attribute rate, only the defense subtraction and divB, with
				// the same floor of 1.
				for (int i = 0; i < _atkSub.Length; ++i)
				{
					float addparam = 0f;
					
					if (_atkSub[i] > 0)
					{
						float totalAtk = _atkSub[i] - (mDefEnm * mBattleCalc.mDefaultDamDivA);
						addparam = Util.math.toRoundUp(totalAtk * mBattleCalc.mDefaultDamDivB);
						// ATTRはサブメンバーにセッティングされているから気にしなくて良し

						if (1f > addparam)
						{
							addparam = 1f;
						}
						_atkPointSub += addparam;
					}
					_atkDebugSub[i] = addparam;
				}
			}
			// Guild totals scale the summed points after the per-slot floors of 1 have been
			// applied.
			_atkPointMain *= _atkTotalMainGuildbounus;
			_atkPointSub *= _atkTotalSubGuildbounus;
			_atkPoint = _atkPointMain + _atkPointSub;
		}

		/// <summary>
		/// Example: _atkPoint 200 with a turn bonus of 0.2 and a one-shot bonus of 0.3 gives 200 *
		/// 1.5 = 300 before toRoundUp.
		/// </summary>
		public void atkPunchDamCalc()
		{
			//スキルの補正値を加算してダメージ値を求める
			float total = 1.0f + _skillCorrectionValueTurn + _skillCorrectionValueOneShot + _skillCorrectionValueFever;
			//最終的なダメージ値算出
			_dmgHit = Util.math.toRoundUp(_atkPoint * total);
		}

		/// <summary>
		/// Uses the first main member's raw mAtk, not its skill-corrected _atk. That value is
		/// scaled by mDefaultFullComboCorrect, reduced by the scaled enemy defense, then multiplied
		/// by the member's _atkCorrection; any result below 1 becomes 1.
		/// </summary>
		private void fullComboDamCalc()
		{
			// メインメンバー1枚目の固定値
			float atk = mMainMember[0].mAtk * mBattleCalc.mDefaultFullComboCorrect - (mDefEnm * mBattleCalc.mDefaultFullComboDivA);
			_fullComboPoint = Util.math.toRoundUp(atk * mMainMember[0]._atkCorrection * mBattleCalc.mDefaultFullComboDivB);

			if ( 1f > _fullComboPoint )
			{
				_fullComboPoint = 1f;
			}
		}

		/// <summary>
		/// Main defense is corrected per slot in the same way as attack. All forty-five sub members
		/// are summed one by one rather than in groups, then each sum gets its guild total before
		/// _defAll is formed.
		/// </summary>
		private void defCalc()
		{
			_defMain = 0f;
			_defSub = 0f;

			for (int i = 0; i < mMainMember.Length; ++i)
			{
				float correction = _skillCorrectionDef[i] * mMainMember[i]._defGuildbounus;
				_def[i] = Util.math.toRoundUp(mMainMember[i].mDef * correction);
				_defMain += _def[i];
			}
			for (int group = 0; group < Deck._SubMemberGroup * _SubGroup; ++group)
			{
				float correction = _subSkillCorrectionDef * mSubMember[group]._defGuildbounus * mBattleCalc.mDefaultSubSkillCorrect;
				float def = Util.math.toRoundUp(mSubMember[group].mDef * correction);
				_defSub += def;
			}
			_defMain *= _defTotalMainGuildbounus;
			_defSub *= _defTotalSubGuildbounus;
			_defAll = _defMain + _defSub;
		}

		/// <summary>
		/// ratio = sqrt(_defAll - mAtkEnm * divA) * divB when that difference is positive, else 0,
		/// and is clamped to 0..1. Damage taken is mAtkEnm * (1 - ratio) * the clamped
		/// _skillCorrectionDefB, with a minimum of 1. Example: _defAll 500, mAtkEnm 100, divA 1 and
		/// divB 0.025 give sqrt(400) = 20, ratio 0.5 and damage 50. Even a zero mAtkEnm yields 1
		/// while _skillCorrectionDefB is positive.
		/// </summary>
		private void defPointCalc()
		{
			float defAtkSubRate = _defAll - (mAtkEnm * mBattleCalc.mDefaultDmgRatioDivA);
			if (defAtkSubRate > 0f)
			{
				_dmgRatio = Mathf.Sqrt(defAtkSubRate) * mBattleCalc.mDefaultDmgRatioDivB;
			}
			else
			{
				_dmgRatio = 0.0f;
			}
			
			float ratio = Mathf.Clamp(_dmgRatio, 0.0f, 1.0f);
			float skillDefCorrection = _skillCorrectionDefB;
			if (skillDefCorrection > 0f)
			{
				float sufCorrection = Mathf.Clamp(skillDefCorrection, 0f, 1f);
				// 被ダメージ計算確定
				_dmgSuf = Util.math.toRoundUp(mAtkEnm * (1.0f - ratio) * sufCorrection);

				if ( 1f > _dmgSuf )
				{
					_dmgSuf = 1f;
				}
			}
			else
			{
				_dmgSuf = 0f;
			}
		}
		
		/// <summary>
		/// Main and sub hit points are summed with their skill and guild multipliers in the same
		/// way as defense. mPlayerStat.setLife is called only after _lifeAll is final.
		/// </summary>
		private void lifeClc()
		{
			_life = 0f;
			_lifeSub = 0f;

			for (int i = 0; i < mMainMember.Length; ++i)
			{
				float correction = _skillCorrectionPlayerLife[i] * mMainMember[i]._hitPointGuildbounus;
				_life += Util.math.toRoundUp(mMainMember[i].mHitPoint * correction);
			}
			for (int group = 0; group < Deck._SubMemberGroup * _SubGroup; ++group)
			{
				float correction = _subSkillCorrectionPlayerLife * mSubMember[group]._hitPointGuildbounus * mBattleCalc.mDefaultSubSkillCorrect;
				_lifeSub += Util.math.toRoundUp(mSubMember[group].mHitPoint * correction);
			}
			_life *= _hitTotalMainPointGuildbounus;
			_lifeSub *= _hitTotalSubPointGuildbounus;

			_lifeAll = _life + _lifeSub;
			GameContext.instance.mPlayerStat.setLife();
		}

		//スキル補正
		public void addHitpointCorrection(CardParam.ATTR attr, float correction)
		{
			// attr is tested as a bit mask, so a mask with several bits matches any member that
			// shares one of them. The correction is added to a base of 1; for example, 0.2 makes
			// life 1.2 times.
			for (int i = 0; i < mMainMember.Length; ++i)
			{
				if ((mMainMember[i].mAttr & attr) != 0)
				{
					_skillCorrectionPlayerLife[i] += correction;
				}
			}
		}
		
		public void addAtkCorrection(CardParam.ATTR attr, float correction)
		{
			// Matching is the same as in the life version, but each matched slot also triggers
			// setEffectPowUp on the game controller.
			GameControllerScript gcont = GameContext.instance.getGameControllerScript();
			for (int i = 0; i < mMainMember.Length; ++i)
			{
				if ((mMainMember[i].mAttr & attr) != 0)
				{
					_skillCorrectionAtk[i] += correction;
					gcont.setEffectPowUp(i);;
				}
			}
		}

		public void addDefCorrection(CardParam.ATTR attr, float correction)
		{
			GameControllerScript gcont = GameContext.instance.getGameControllerScript();
			for (int i = 0; i < mMainMember.Length; ++i)
			{
				if ((mMainMember[i].mAttr & attr) != 0)
				{
					_skillCorrectionDef[i] += correction;
					gcont.setEffectPowUp(i);;
				}
			}
		}

		//スキル補正
		public void addHitpointCorrection(CardParam.TYPE _type, float correction)
		{
			// The type-based variants test mType with the same bit mask check as the attribute
			// versions.
			for (int i = 0; i < mMainMember.Length; ++i)
			{
				if ((mMainMember[i].mType & _type) != 0)
				{
					_skillCorrectionPlayerLife[i] += correction;
				}
			}
		}
		
		public void addAtkCorrection(CardParam.TYPE _type, float correction)
		{
			GameControllerScript gcont = GameContext.instance.getGameControllerScript();
			for (int i = 0; i < mMainMember.Length; ++i)
			{
				if ((mMainMember[i].mType & _type) != 0)
				{
					_skillCorrectionAtk[i] += correction;
					gcont.setEffectPowUp(i);;
				}
			}
		}
		
		public void addDefCorrection(CardParam.TYPE _type, float correction)
		{
			GameControllerScript gcont = GameContext.instance.getGameControllerScript();
			for (int i = 0; i < mMainMember.Length; ++i)
			{
				if ((mMainMember[i].mType & _type) != 0)
				{
					_skillCorrectionDef[i] += correction;
					gcont.setEffectPowUp(i);;
				}
			}
		}

		//シールドにダメージが入った時点での計算
		public float calcPlayerDamage()
		{
			// The returned value uses the mAtkEnm in effect before it is zeroed. A later call
			// without a new enemy attack returns 1 or 0, depending on _skillCorrectionDefB.
			defPointCalc();
			// Eatk をリセットしている
			mAtkEnm = 0f;
			return _dmgSuf;
		}
		
		//シールドにダメージが入った時点での計算
		public void calcPlayerLife()
		{
			lifeClc();
		}
		
		//ターン中のみ有効のスキル値をリセット
		public void resetParamTurn()
		{
			_skillCorrectionValueTurn = 0f;
		}
		
		//一発のみ有効のスキル値をリセット
		public void resetParamOneShot()
		{
			_skillCorrectionValueOneShot = 0f;
		}
		
		public void resetParamFever()
		{
			_skillCorrectionValueFever = 0f;
		}
		
		public void resetParamDamageEnd()
		{
			// Restores the damage-taken multiplier to 1 and clears the enemy attack.
			_skillCorrectionDefB = 1.0f;
			mAtkEnm = 0f;
		}

		public void resetParamAll()
		{
			// Everything returns to neutral (multipliers 1, additive bonuses 0, countdowns
			// cleared) and is then saved, so a following loadSkillData reads the reset values. The
			// total guild multipliers are not reset here and are saved as they stand.
			for (int i = 0; i < _skillCorrectionAtk.Length; ++i)
			{
				_skillCorrectionAtk[i] = 1f;
				_skillCorrectionDef[i] = 1f;
				_skillCorrectionPlayerLife[i] = 1f;
			}
			_skillCorrectionDefB = 1f;
			_subSkillCorrectionAtk = 1f;
			_subSkillCorrectionDef = 1f;
			_subSkillCorrectionPlayerLife = 1f;
			_skillCorrectionValueTurn = 0f;
			_skillCorrectionValueOneShot = 0f;
			_skillCorrectionValueFever = 0f;

			for (int i = 0; i < mMainMember.Length; ++i)
			{
				mMainMember[i]._atkCorrection = 1f;
				mMainMember[i]._defCorrection = 1f;

				mMainMember[i]._atkGuildbounus = 1f;
				mMainMember[i]._defGuildbounus = 1f;
				mMainMember[i]._hitPointGuildbounus = 1f;
			}
			initCountDownSkill();
			saveSkillData();
		}

		public void initCountDownSkill()
		{
			for (int i = 0; i < _IsSkillCountDown.Length; ++i)
			{
				_IsSkillCountDown[i] = 0;
			}
			_SkillSwingPowerRate = 1f;
			_SkillCanShotPlus = 0;
			_SkillTargetScale = 1f;
			_SkillCountDownRate = 1f;
		}

		public void saveSkillData()
		{
			// カウントダウンスキルの時のみ強制解除、保存は問題ナシ
			PlayerPrefs.SetFloat("SK_sk008", _SkillCountDownRate);
			PlayerPrefs.SetInt("Par_sk008", _IsSkillCountDown_sk008);
			PlayerPrefs.SetFloat("SK_sk014", _SkillTargetScale);
			PlayerPrefs.SetInt("Par_sk014", _IsSkillCountDown_sk014);
			PlayerPrefs.SetFloat("SK_sk015", _SkillSwingPowerRate);
			PlayerPrefs.SetInt("Par_sk015", _IsSkillCountDown_sk015);
			PlayerPrefs.SetInt("SK_sk016", _SkillCanShotPlus);
			PlayerPrefs.SetInt("Par_sk016", _IsSkillCountDown_sk016);
			PlayerPrefs.SetInt("Par_sk019", _IsSkillCountDown_sk019);

			for (int i = 0; i < mMainMember.Length; ++i)
			{
				string sc = i.ToString("00");
				PlayerPrefs.SetFloat("SK_skAtk_" + sc, _skillCorrectionAtk[i]);
				PlayerPrefs.SetFloat("SK_skDef_" + sc, _skillCorrectionDef[i]);
				PlayerPrefs.SetFloat("SK_skPlLife_" + sc, _skillCorrectionPlayerLife[i]);
			}
			PlayerPrefs.SetFloat("SK_skDefB", _skillCorrectionDefB);
			PlayerPrefs.SetFloat("SK_sSkAtk", _subSkillCorrectionAtk);
			PlayerPrefs.SetFloat("SK_sSkDef", _subSkillCorrectionDef);
			PlayerPrefs.SetFloat("SK_sSkPlLife", _subSkillCorrectionPlayerLife);
			PlayerPrefs.SetFloat("SK_skValTurn", _skillCorrectionValueTurn);
			PlayerPrefs.SetFloat("SK_skValOneShot", _skillCorrectionValueOneShot);
			PlayerPrefs.SetFloat("SK_skValFever", _skillCorrectionValueFever);
			PlayerPrefs.SetFloat("SK_DefB", _skillCorrectionDefB);
		// GUILD CORRECTION
			PlayerPrefs.SetFloat("MP_atkMain", _atkTotalMainGuildbounus);
			PlayerPrefs.SetFloat("MP_defMain", _defTotalMainGuildbounus);
			PlayerPrefs.SetFloat("MP_hitMain", _hitTotalMainPointGuildbounus);
			PlayerPrefs.SetFloat("MP_atkSub", _atkTotalSubGuildbounus);
			PlayerPrefs.SetFloat("MP_defSub", _defTotalSubGuildbounus);
			PlayerPrefs.SetFloat("MP_hitSub", _hitTotalSubPointGuildbounus);
		}

		public void loadSkillData()
		{
			// PlayerPrefs.GetFloat and GetInt return 0 for keys that were never saved, which would
			// zero every multiplier, so saveSkillData or resetParamAll must have run first. The
			// per-member guild values in MemberParam are not restored.
			for (int i = 0; i < mMainMember.Length; ++i)
			{
				string sc = i.ToString("00");
				_skillCorrectionAtk[i] = PlayerPrefs.GetFloat("SK_skAtk_" + sc);
				_skillCorrectionDef[i] = PlayerPrefs.GetFloat("SK_skDef_" + sc);
				_skillCorrectionPlayerLife[i] = PlayerPrefs.GetFloat("SK_skPlLife_" + sc);
			}
			_skillCorrectionDefB = PlayerPrefs.GetFloat("SK_skDefB");
			_subSkillCorrectionAtk = PlayerPrefs.GetFloat("SK_sSkAtk");
			_subSkillCorrectionDef = PlayerPrefs.GetFloat("SK_sSkDef");
			_subSkillCorrectionPlayerLife = PlayerPrefs.GetFloat("SK_sSkPlLife");
			_skillCorrectionValueTurn = PlayerPrefs.GetFloat("SK_skValTurn");
			_skillCorrectionValueOneShot = PlayerPrefs.GetFloat("SK_skValOneShot");
			_skillCorrectionValueFever = PlayerPrefs.GetFloat("SK_skValFever");
			// This read comes after SK_skDefB, so this key decides the final value.
			_skillCorrectionDefB = PlayerPrefs.GetFloat("SK_DefB");
			
			// カウントダウンスキル
			_SkillCountDownRate = PlayerPrefs.GetFloat("SK_sk008");
			_IsSkillCountDown_sk008 = PlayerPrefs.GetInt("Par_sk008");
			_SkillTargetScale = PlayerPrefs.GetFloat("SK_sk014");
			_IsSkillCountDown_sk014 = PlayerPrefs.GetInt("Par_sk014");
			_SkillSwingPowerRate = PlayerPrefs.GetFloat("SK_sk015");
			_IsSkillCountDown_sk015 = PlayerPrefs.GetInt("Par_sk015");
			_SkillCanShotPlus = PlayerPrefs.GetInt("SK_sk016");
			_IsSkillCountDown_sk016 = PlayerPrefs.GetInt("Par_sk016");
			_IsSkillCountDown_sk019 = PlayerPrefs.GetInt("Par_sk019");
			
			// GUILD CORRECTION
			_atkTotalMainGuildbounus = PlayerPrefs.GetFloat("MP_atkMain");
			_defTotalMainGuildbounus = PlayerPrefs.GetFloat("MP_defMain");
			_hitTotalMainPointGuildbounus = PlayerPrefs.GetFloat("MP_hitMain");
			_atkTotalSubGuildbounus = PlayerPrefs.GetFloat("MP_atkSub");
			_defTotalSubGuildbounus = PlayerPrefs.GetFloat("MP_defSub");
			_hitTotalSubPointGuildbounus = PlayerPrefs.GetFloat("MP_hitSub");
		}

		public int getSupportCount()
		{
			int count = 0;
			for (int i = 0; i < mSubMember.Length; ++i)
			{
				// Counts only sub slots whose card ID is above 0.
				if (mSubMember[i].mCardData.mCardID > 0)
				{
					count++;
				}
			}
			return count;
		}
	}
}
