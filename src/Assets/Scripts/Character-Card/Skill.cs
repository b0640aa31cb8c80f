/*
 * Holds one card skill read from JSON. JsonConverter fills the fields through their JsonField
 * keys, and ConvertFromJason then adds the four raw values and the trigger flags by hand. The
 * properties parse those raw strings again on every read, giving numbers, rates, peg counts and
 * attribute or type letters. They also derive display names from the first character of
 * mSkillText. SkillData holds an array of skills and copies it element by element through
 * Skill.Copy.
 */
using UnityEngine;
using System.Collections;
using System;

namespace _Card{
	[Serializable]
	[JsonRoot ("skill")]
	public class Skill
	{
		public int mMemberID;
		[JsonField( "method", typeof(string) )]
		public string mSkillFunction;
		[JsonField( "effect", typeof(string) )]
		public string mSkillText;
		[JsonField( "name", typeof(string) )]
		public string mSkillName    = "なまえ";
		public PROC mProc;
		[JsonField( "lv", typeof(int) )]
		public int mLevel;
		[JsonField( "exp", typeof(int) )]
		public int mExp;
		[JsonField( "max_lv", typeof(int) )]
		public int mMaxLv;
		[JsonField( "to_next_exp", typeof(int) )]
		public int mToNextExp;
		[JsonField( "probability", typeof(int) )]
		public int mProbability	= 100;
		[JsonField( "prev_level_exp", typeof(int) )]
		public int mPrevLevelExp;

		[JsonField( "text", typeof(string) )]
		public string mText = string.Empty;
		public string mSkillProc = string.Empty;
		public string mSkillProcParam = string.Empty;
		bool mIsBattleProc;
		/// <summary>
		/// Raw value0–value3 strings by index; ConvertFromJason writes slots 0–3, so the array must
		/// keep at least four entries, and the properties below read slots 0, 1 and 2.
		/// </summary>
		public string[] mValue = new string[4];

		//発動するタイミング
		public enum PROC{
			/// <summary>
			/// Each value is its own bit, so triggers can be combined as flags.
			/// </summary>
			PROC_START		= 1,
			PROC_BATTLE		= 2,
			PROC_DEFEAT		= 4,
			PROC_LASTCHANCE	= 8,
			PROC_LASTFAILED	= 16,
			PROC_DEFENCE	= 32,
			PROC_DAMAGED	= 64,
			PROC_FEVER		= 128,
			PROC_FULLCOMBO	= 256,
			PROC_BOSSENCOUNT= 512,
			PROC_CRITICAL	= 1024,

			PROC_INVALID	= 0,
		}
			
		public Skill ()	//デフォルトコンストラクタ
		{
		}

		/// <summary>
		/// Builds "Skill_" + mSkillText + "_Prefab", or an empty string when mSkillText is empty;
		/// the setter stores mSkillText as given.
		/// </summary>
		public string mSkillTextName {
			get {
				string rtName = string.Empty;
				if (mSkillText != string.Empty) {
					rtName = "Skill_" + mSkillText + "_Prefab";
				}

				return rtName;
			}
			set {
				mSkillText = value;
			}
		}

		/// <summary>
		/// Drops the first character when it is one of the volume prefixes, e.g. "大X" gives "X";
		/// otherwise returns mSkillText unchanged.
		/// </summary>
		public string mSkillPlayText {
			get{
				if (mSkillVolumeName == string.Empty) {
					return mSkillText;
				}

				return mSkillText.Substring (1);
			}
		}

		/// <summary>
		/// Maps the first character of mSkillText to a volume sprite: "通" and "中" share volume01,
		/// and "大", "超", "激" give 02–04; any other character or empty text gives an empty string.
		/// </summary>
		public string mSkillVolumeName {
			get {
				string volumeName = string.Empty;
				if( mSkillText.Length >= 1){
					string volume = mSkillText.Substring(0,1);
					switch(volume){
					case "通":
					case "中":
						volumeName = "activeskill_volume01";
						break;
					case "大":
						volumeName = "activeskill_volume02";
						break;
					case "超":
						volumeName = "activeskill_volume03";
						break;
					case "激":
						volumeName = "activeskill_volume04";
						break;
					default:
						break;
					}
				}
				return volumeName;
			}
		}

		/// <summary>
		/// Gives the whole-battle note only when mSkillText starts with "通", else an empty string.
		/// </summary>
		public string mPassiveSkillTiming {
			get{
				string wRtn = string.Empty;
				if( mSkillText.Length >= 1){
					string	str = mSkillText.Substring(0, 1);	//等級：通、中、大、超
					if( str == "通"  ){
						wRtn = "（戦いの間ずっと有効）";
					}
				}
				return wRtn;
			}
		}

		/// <summary>
		/// Tests for equality, so a combined value such as PROC_BATTLE|PROC_DEFEAT returns false;
		/// the result is also stored in mIsBattleProc, which Copy carries over.
		/// </summary>
		public bool isBattleProc {
			get {
				mIsBattleProc = (mProc == PROC.PROC_BATTLE) ? true : false;
				return mIsBattleProc;
			}
		}

		/// <summary>
		/// Convert.ToSingle turns a null slot into 0 and throws on non-numeric text.
		/// </summary>
		public float mValParam {
			get {
				float mfParam = 0;
				if (mValue.Length > 0) {										//valueにセット
					mfParam = Convert.ToSingle( mValue[0] );
				}

				return mfParam;
			}
		}

		/// <summary>
		/// Scales mValue[0] by 0.0001, so "1500" gives 0.15.
		/// </summary>
		public float mVal_Rate_Param {
			get {
				float outVal = 0;

				if (mValue.Length > 0) {										//valueにセット

					outVal = Convert.ToSingle (mValue [0]) * 0.0001f;//パーセントに変換
				}

				return outVal;
			}
		}

		/// <summary>
		/// Strips the L and C markers from mValue[1] before parsing, e.g. "3L" gives 3; a null slot
		/// gives 0.
		/// </summary>
		public int mValBreakPegCount{
			get{
				int peg = 0;
				string count = mValue [1];
				if (count != null) {
					count = count.Replace ("L", string.Empty);
					count = count.Replace ("C", string.Empty);
					peg = Convert.ToInt32 (count);
				}
				return peg;
			}
		}

		/// <summary>
		/// A null mValue[1] gives _tNULL; otherwise digits alone mean _tPIN, an L means _tLIFE, and
		/// a C means _tCHACKER, which wins when both letters appear because it is checked last.
		/// </summary>
		public TargetControllerScript._Type mValBreakPegType{
			get{
				TargetControllerScript._Type rtType = TargetControllerScript._Type._tNULL;
				string tag = mValue [1];
				if (tag != null) {
					rtType = TargetControllerScript._Type._tPIN;
					if (tag.IndexOf ("L") >= 0) {
						rtType = TargetControllerScript._Type._tLIFE;
					}
					if (tag.IndexOf ("C") >= 0) {
						rtType = TargetControllerScript._Type._tCHACKER;
					}
				}
				return rtType;
			}
		}

		/// <summary>
		/// Reads mValue[1] as attribute letters, e.g. "TS" gives tiger|scorpion.
		/// </summary>
		public CardParam.ATTR mValAttr{
			get{
				CardParam.ATTR	attr = CardParam.getConvertAttr( mValue[1] );

				return attr;
			}
		}

		public CardParam.TYPE mValType{
			get{
				CardParam.TYPE	type = CardParam.getConvertType( mValue[1] );

				return type;
			}
		}
		//NULL対策追加
		public int mEffectiveTurn {
			// A null slot yields 0, which the note marks as the whole battle; otherwise mValue[2]
			// is parsed as a float and truncated, so "2.7" gives 2.
			get {
				int mult = 0;//戦闘中すべて					
				if( mValue[2] != null){
					mult = (int)Convert.ToSingle( mValue[2] );
				}

				return mult;
			}
		}




		/// <summary>
		/// Copies the listed fields and gives mValue a new array holding the same strings, so
		/// replacing a slot in either array leaves the other alone; mMemberID, mSkillProc and
		/// mSkillProcParam keep this instance's values.
		/// </summary>
		public void Copy ( Skill src )
		{
			mSkillFunction = src.mSkillFunction;
			mSkillText = src.mSkillText;
			mSkillName = src.mSkillName;
			mProc = src.mProc;
			mLevel = src.mLevel;
			mExp = src.mExp;
			mProbability = src.mProbability;
			mIsBattleProc = src.mIsBattleProc;
			mText = src.mText;
			mMaxLv = src.mMaxLv;
			mToNextExp = src.mToNextExp;
			mPrevLevelExp = src.mPrevLevelExp;
			mValue = null;
			if ( src.mValue != null )
			{
				int n = src.mValue.Length;
				mValue = new string[n];
				for ( int i = 0 ; i < n ; ++i )
				{
					mValue[i] = src.mValue[i];
				}
			}
		}

		//jsonData有効チェック
		//	数値はパースエラーの可能性があるので文字列に変換してから数値化している
		public static void ConvertFromJason( ref Skill data, Hashtable jsonList ){
			// A null jsonList leaves data as it was. Otherwise JsonConverter fills the attributed
			// fields, then each value key present overwrites its mValue slot with the value's
			// string form; absent keys keep the earlier slot contents.
			if( jsonList != null ){
				JsonConverter.FromJson<Skill>( jsonList, ref data );
				if( jsonList.ContainsKey( "value0" ) ){
					data.mValue[0] = jsonList["value0"].ToString();
				}

				if( jsonList.ContainsKey( "value1" ) ){
					data.mValue[1] = jsonList["value1"].ToString();
				}

				if( jsonList.ContainsKey( "value2" ) ){
					data.mValue[2] = jsonList["value2"].ToString();
				}

				if( jsonList.ContainsKey( "value3" ) ){
					data.mValue[3] = jsonList["value3"].ToString();
				}

				// "proc" may arrive as a number or as text: primitives are converted to Int32,
				// anything else goes through int.TryParse, and a failed parse leaves 0, i.e.
				// PROC_INVALID; "10" gives PROC_BATTLE|PROC_LASTCHANCE.
				if( jsonList.ContainsKey( "proc" ) ){
					System.Object work = (System.Object)jsonList["proc"];
					int val=0;
					if( work.GetType().IsPrimitive ){
						var nUnBoxed = Convert.ChangeType(work, TypeCode.Int32);
						val = (int)nUnBoxed;
					}else{
						int.TryParse(work.ToString(), out val);
					}
					data.mProc = (Skill.PROC)val;
				}
			}
		}
	}

	[Serializable]
	public class SkillData
	{
		/// <summary>
		/// Starts as an empty array rather than null, so Length can be read before any data is set.
		/// </summary>
		public Skill[] _Skill = new Skill[0];

		public Skill[] mSkill {
			get {
				return _Skill;
			}
			set {
				_Skill = value;
			}
		}

		/// <summary>
		/// Builds a new Skill for each element and copies into it, so the two SkillData objects
		/// share no Skill instances; a null source array makes this one null too.
		/// </summary>
		public void Copy ( SkillData src )
		{
			_Skill = null;
			if ( src._Skill != null )
			{
				int n = src._Skill.Length;
				_Skill = new Skill[n];
				for ( int i = 0 ; i < n ; ++i )
				{
					_Skill[i] = new Skill();
					_Skill[i].Copy( src._Skill[i] );
				}
			}
		}

		/// <summary>
		/// _TOTAL equals the number of entries before it, 5.
		/// </summary>
		public enum SkillType
		{
			sk008,
			sk014,
			sk015,
			sk016,
			sk019,
			_TOTAL,
		};
	}

	[Serializable]
	public class DebugSkill{
		public bool		mUse;
		public Skill[]	_Skill;	//デバッグの時だけ使います
	}
}
