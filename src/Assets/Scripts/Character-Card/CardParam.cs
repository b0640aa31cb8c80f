/*
 * Defines the card type, attribute and rarity codes and converts them to and from one-letter data
 * codes, display names, colours and sprite names. TYPE and ATTR give each value its own bit, so a
 * card can hold several at once. The converters and name builders walk fixed tables whose order
 * matches the enum bits.
 */
using UnityEngine;
using System;

/*
	TYPEとATTRの文字コード
	TYPE	タイプ	形態	
		・J：仁義
		・Y：野心
		・M：狂気
		・K：求道
	ATTR	ATTR	属性	
		T：虎
		F：隼
		S：蠍
		L：獅子
		Q：麒麟
		P：鳳凰
		A：全
		＊ ATTRは複数の組合せが可能。
*/
namespace _Card{
	[Serializable]
	public class CardParam{
		/// <summary>
		/// Bits 0–3 are the four types; TYPE_NONE sits apart at bit 7, and 0 means nothing was
		/// parsed.
		/// </summary>
		public enum TYPE {
			TYPE_JINGI		= 1<<0,
			TYPE_YASHIN		= 1<<1,
			TYPE_KYOUKI		= 1<<2,
			TYPE_KYUUDOU	= 1<<3,
			TYPE_NONE		= 1<<7,
			TYPE_INVALID	= 0,
		}

		public static Color mCol_Tiger	 = new Color(255.0f/255.0f,  68.0f/255.0f, 59.0f/255.0f, 255.0f/255.0f);	//FF443B
		public static Color mCol_Falcon  = new Color(  0.0f/255.0f, 220.0f/255.0f,238.0f/255.0f, 255.0f/255.0f);	//00DCEE
		public static Color mCol_Scorpion= new Color(  0.0f/255.0f, 219.0f/255.0f, 22.0f/255.0f, 255.0f/255.0f);	//00DB16

		/// <summary>
		/// ATTR_ALL is 63, the six single-attribute bits together; ATTR_NONE is bit 7, so it never
		/// overlaps them.
		/// </summary>
		public enum ATTR{
			ATTR_TIGER		= 1<<0,
			ATTR_FALCON		= 1<<1,
			ATTR_SCORPION	= 1<<2,
			ATTR_LION		= 1<<3,
			ATTR_QILIN		= 1<<4,
			ATTR_PHOENIX	= 1<<5,
			ATTR_ALL		= 63,
			ATTR_NONE		= 1<<7,	//属性[無]は本当に属性[無]みたいなので最後に
			ATTR_INVALID	= 0,
		}

		public static class SEX { public const int MALE = 0; public const int FEMALE = 1; }	// CardData.mSex

		/// <summary>
		/// Each awakened rank is its base value plus 10, and the base ranks are 20 apart.
		/// </summary>
		public enum RARITY{
			RARITY_N		= 10,															//ノーマル
			RARITY_N_AW		= RARITY_N+10,
			RARITY_R		= 30, 															//レア
			RARITY_R_AW		= RARITY_R+10,
			RARITY_SR		= 50, 															//ウルトラレア
			RARITY_SR_AW	= RARITY_SR+10,
			RARITY_UR		= 70, 															//ハイパーレア
			RARITY_UR_AW	= RARITY_UR+10,
			RARITY_LG		= 90,															//レジェンドレア
			RARITY_LG_AW	= RARITY_LG+10,
			RARITY_INVALID	= -1,
		}

		/// <summary>
		/// The order matches the tag letters in getConvertAttr and the names in getAttrChara index
		/// by index, so the three must change together.
		/// </summary>
		static ATTR[] attrTbl = {
			ATTR.ATTR_TIGER	 
			,ATTR.ATTR_FALCON 
			,ATTR.ATTR_SCORPION
			,ATTR.ATTR_LION	 
			,ATTR.ATTR_QILIN	 
			,ATTR.ATTR_PHOENIX
			,ATTR.ATTR_ALL	
			,ATTR.ATTR_NONE

		};

		/// <summary>
		/// Only tiger, falcon and scorpion have colours; any other value, combinations included,
		/// returns white.
		/// </summary>
		public static Color getAttrColor(ATTR attr){
			Color col = Color.white;
			switch(attr){
			case ATTR.ATTR_TIGER:
				col = mCol_Tiger;
				break;
			case ATTR.ATTR_FALCON:
				col = mCol_Falcon;
				break;
			case ATTR.ATTR_SCORPION:
				col = mCol_Scorpion;
				break;
			}

			return col;
		}

		/// <summary>
		/// Looks for each tag letter anywhere in str and ORs in its flag, so order and repeats do
		/// not matter: "FT" gives 3, "A" gives 63, and a string with no tags gives ATTR_INVALID.
		/// </summary>
		public static ATTR getConvertAttr(String str){
			string[] strTag = {
				"T"
				,"F"
				,"S"
				,"L"
				,"Q"
				,"P" 
				,"A"
				,"N"
			};

			ATTR attr = ATTR.ATTR_INVALID;
			for(int i=0, size= strTag.Length; i<size; ++i){
				int com = str.IndexOf(strTag[i]);
				if(com >= 0){
					attr |= attrTbl[i];
				}
			}

			return attr;
		}

		/// <summary>
		/// Exact ATTR_ALL or ATTR_NONE get their own name. Otherwise the names of the six single
		/// bits present are joined in table order with no separator, e.g. tiger|lion (9) gives
		/// "虎獅子", and 0 gives an empty string.
		/// </summary>
		public static string getAttrChara(ATTR attr){
			string[] sTypeName = {
				"虎"			//Tiger
				,"隼"			//Falcon
				,"蠍"			//Scorpion
				,"獅子"
				,"麒麟"
				,"鳳凰"
				,"全"
				,"無"
			};

			string name = string.Empty;

			switch(attr){
			case	ATTR.ATTR_ALL:
				name = sTypeName[6];
				break;
			case	ATTR.ATTR_NONE:
				name = sTypeName[7];
				break;
			default:
				for(int i=0; 6>i; ++i){
					if( (attrTbl[i]&attr) != 0){
						name += sTypeName[i];
					}
				}
				break;
			}

			return name;

		}

		/// <summary>
		/// Only bits 0–3 are checked, so TYPE_NONE yields an empty string; several types are joined
		/// with "/", e.g. 5 gives "仁義/狂気".
		/// </summary>
		public static string getTypeChara(TYPE type){
			string[] sTypeName = {
				"仁義"
				,"野心"
				,"狂気"
				,"求道"
			};
			bool bFirst = true;
			string typeName = string.Empty;
			for(int i=0; 4>i; ++i){
				if( (type & (TYPE)(1<<i)) != 0){
					if(!bFirst){
						typeName = typeName + "/";
					}else {
						bFirst = false;
					}
					typeName = typeName + sTypeName[i];
				}
			}

			return typeName;
		}

		/// <summary>
		/// Returns the raw value for a single type and 100 plus the value when two or more of bits
		/// 0–3 are set, e.g. 4 stays 4 while 5 becomes 105.
		/// </summary>
		public static int getTypeValue(TYPE type){
			int iSum = 0;
			for(int i = 0; i<4;++i){
				if( (type & (TYPE)(1<<i)) != 0){
					++iSum;
				}
			}

			return (iSum>1)? (100+(int)type): (int)type;
		}

		/// <summary>
		/// Same letter scan as getConvertAttr: "JK" gives 9 and "N" gives TYPE_NONE.
		/// </summary>
		public static TYPE getConvertType(String str){
			string[] strTag = {
				"J"
				,"Y"
				,"M"
				,"K"
				,"N"
			};
			TYPE[] typeTbl = {
				TYPE.TYPE_JINGI	 
				,TYPE.TYPE_YASHIN	 
				,TYPE.TYPE_KYOUKI
				,TYPE.TYPE_KYUUDOU
				,TYPE.TYPE_NONE
			};

			TYPE type = TYPE.TYPE_INVALID;
			for(int i=0, size= strTag.Length; i<size; ++i){
				int com = str.IndexOf(strTag[i]);
				if(com >= 0){
					type |= typeTbl[i];
				}
			}

			return type;
		}

		/// <summary>
		/// Base and awakened ranks share a sprite; RARITY_LG, its awakened rank and any other value
		/// fall back to the first name.
		/// </summary>
		public static string getRaritySpriteName(CardParam.RARITY rarity){
			string[] sSpriteName = {
				"feverslot_rarity_n"	//コモン
				,"feverslot_rarity_r"	//レア
				,"feverslot_rarity_sr"	//スーパーレア
				,"feverslot_rarity_ur"	//アンティーク
			};

			string rtStr = sSpriteName[0];
			switch(rarity){
			case RARITY.RARITY_N:
			case RARITY.RARITY_N_AW:
				break;
			case RARITY.RARITY_R:
			case RARITY.RARITY_R_AW:
				rtStr = sSpriteName[1];
				break;
			case RARITY.RARITY_SR:
			case RARITY.RARITY_SR_AW:
				rtStr = sSpriteName[2];
				break;
			case RARITY.RARITY_UR:
			case RARITY.RARITY_UR_AW:
				rtStr = sSpriteName[3];
				break;
			}

			return rtStr;
		}

		/// <summary>
		/// Only falcon and scorpion change the result; every other value, combinations included,
		/// returns the first name.
		/// </summary>
		public static string getAttrSpriteName(ATTR attr){
			string[] sSpriteName = {
				"element_tora" 			//虎
				,"element_hayabusa" 	//隼
				,"element_sasori" 		//蠍
			};

			string rtStr = sSpriteName[0];
			switch(attr){
			case ATTR.ATTR_TIGER:
				break;
			case ATTR.ATTR_FALCON:
				rtStr = sSpriteName[1];
				break;
			case ATTR.ATTR_SCORPION:
				rtStr = sSpriteName[2];
				break;
			}

			return rtStr;
		}

	}
}
