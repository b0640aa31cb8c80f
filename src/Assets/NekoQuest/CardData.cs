/*
 * Holds one card's data as filled from server JSON, either a card the player owns or a blank
 * placeholder, and offers static helpers that turn its enums and image numbers into display text
 * and asset paths. ConvertFromJason fills an instance from a Hashtable, first the attributed
 * fields and then the nested skill list. Copy duplicates every stored field into another instance,
 * so callers can work on their own copy. The label helpers read TextManager's DB when a
 * TextManager instance exists and otherwise fall back to the enum name. The image helpers all
 * build names from one image number string.
 */
using System;
using System.Collections;

namespace _Card
{
	/// <summary>
	/// カードデータ
	/// </summary>
	[System.Serializable]
	public class CardData
	{
		/// <summary>
		/// -1 means "not yet recorded": the first NewFlag assignment stores the server's original
		/// mNewFlag here, and later assignments leave it alone.
		/// </summary>
		protected int mNewFlagOld = -1;
		//----------------
		[JsonField("character_id", typeof(int))]
		public int mCharacterID;			// キャラクターNO

		/// <summary>
		/// The default -1 makes EnableCard false until a real card id is loaded.
		/// </summary>
		[JsonField ("card_mst_id", typeof(int))]
		public int mCardID = -1;			// カードNO

		[JsonField ("awaking_id", typeof(int))]
		public int mAwakingID = -1;			// 覚醒後のカードNO

		/// <summary>
		/// "0" is the empty-slot id. A fresh CardData keeps it, so EnableUserCard is false, and
		/// deck slots holding "0" are treated as empty.
		/// </summary>
		[JsonField ("card_data_id", typeof(string))]
		public string mUniqueID = "0";		// ユーザーカードNO

		[JsonField ("rarity", typeof(int))]
		public CardParam.RARITY	mRarity = CardParam.RARITY.RARITY_INVALID;		// レア度

		[JsonField ("image", typeof(string))]
		public string	mImage		= "_900000";	// サムネイル画像保存番号

		[JsonField ("image2", typeof(string))]
		public string	mImage2;	// フルサイズ画像保存番号

		[JsonField("name", typeof(string))]
		public string	mName;				// カード名

		[JsonField("type", typeof(int))]
		public CardParam.TYPE 	mType;		// 流派

		[JsonField("attribute", typeof(int))]
		public CardParam.ATTR	mAttr;		// 属性

		[JsonField("lv", typeof(int))]
		public int mLevel;					// レベル

		[JsonField("max_lv", typeof(int))]
		public int mMaxLevel;				// マックスレベル

		[JsonField ("exp", typeof(int))]
		public int mExp;					// 経験値

		[JsonField ("to_next_exp", typeof(int))]
		public int mToNextExp;				// 次のレベルになるまでに必要な経験値

		[JsonField ("prev_level_exp", typeof(int))]
		public int mPrevLevelExp;			// 現在レベルになるときに必要な経験値

		[JsonField ("kizuna_point", typeof(int))]
		public int mKizunaPoint;			// 絆ポイント

		[JsonField ("max_kizuna_point", typeof(int))]
		public int mMaxKizunaPoint;			// 最大絆ポイント

		[JsonField ("life", typeof(int))]
		public int mHitPoint;				// HP

		/// <summary>
		/// Stays null when the JSON has no "role"; the mRole property then substitutes fixed text.
		/// </summary>
		[JsonField ("role", typeof(string))]
		protected string	_mRole = null;				// 役職

		[JsonField ("offence", typeof(int))]
		public int mOffence;				// 攻撃力

		[JsonField ("defence", typeof(int))]
		public int mDefence;				// 守備力

		[JsonField("title", typeof(string))]
		protected string _mProfileTitle = null;		// プロフィールタイトル

		[JsonField ("text", typeof(string))]
		public string mProfileTxt;			// プロフィール文章

		[JsonField ("illustrator", typeof(string))]
		public string mIllustrator;			// 原画師

		[JsonField ("cost", typeof(int))]
		public int mCost;					// コスト

		[JsonField ("zeni", typeof(int))]
		public int mZeni;					// 所持銭

		[JsonField ("fusion_exp", typeof(int))]
		public int mCompoundExp;			// 合成経験値

		[JsonField ("fusion_base_price", typeof(int))]
		public int mCompoundBasePrice;		// 合成コスト

		[JsonField ("sell_price", typeof(int))]
		public int mPrice;					// 売却額

		[JsonField ("create_date", typeof(string))]
		public string mCreateDate;			// 入手日時

		/// <summary>
		/// Stored as an int so the JSON field maps directly; any non-zero value reads as true
		/// through NewFlag.
		/// </summary>
		[JsonField ("new_flag", typeof(int))]
		protected int mNewFlag;						// 未確認フラグ

		/// <summary>
		/// Reads non-zero as true and writes 1 or 0. The setter saves the pre-change value once, so
		/// the first value stays available after later writes.
		/// </summary>
		public bool	NewFlag
		{
			get { return (mNewFlag != 0) ? true : false; }
			set
			{
				if (mNewFlagOld == -1)
				{
					mNewFlagOld = mNewFlag;
				}

				mNewFlag = value == true ? 1 : 0;
			}
		}

		[JsonField ("protected", typeof(int))]
		protected int _mProtected	= 0;		// 保護フラグ

		public int	mProtected
		{
			get { return _mProtected; }
			set{ _mProtected = value; }
		}

		[JsonField ("special_effeect", typeof(int))]
		public int mSpecialEffeect;				// 特殊効果
	
		/// <summary>
		/// 0 means the card may be placed in a deck (see EnableInDeck); any other value blocks it.
		/// </summary>
		[JsonField ("deck_disable", typeof(int))]
		protected int mDeckDisable;				// デッキセット可/不可
	
		[JsonField ("album_no", typeof(int))]
		public int mAlbumNo;					// 図鑑番号
	
		[JsonField ("sex", typeof(int))]
		public int mSex;						// 性別

		[JsonField ("skill_text", typeof(string))]
		public string mSkillText;				// スキル説明テキスト

		/// <summary>
		/// True only for a card the player owns. A null, empty or "0" unique id, as in a
		/// default-constructed placeholder, gives false.
		/// </summary>
		public bool EnableUserCard
		{
			get	{
				if (string.IsNullOrEmpty(this.mUniqueID) == true )
				{
					return false;
				}
				if (this.mUniqueID.Equals("0") == true)
				{
					return false;
				}

				return true;
			}
		}

		//----------------------------------------
		// EnableCard
		//----------------------------------------
		public bool EnableCard
		{
			get	{
				// Master ids start at 1, so the default -1 and 0 both count as no card.
				if (this.mCardID <= 0 )
				{
					return false;
				}

				return true;
			}
		}

		public bool EnableInDeck
		{
			get	{
				if (this.mDeckDisable == 0)
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Returns a fixed fallback text when the JSON left _mRole null. Copy transfers the raw
		/// field, so a null role stays null in the copy.
		/// </summary>
		public string mRole
		{
			get { return _mRole == null ? "住所不定無職" : _mRole; }
		}

		public string mProfileTitle
		{
			get { return _mProfileTitle == null ? "すてきなタイトル" : _mProfileTitle; }
		}

		/// <summary>
		/// Created eagerly so Copy can call _SkillData.Copy without a null check on the
		/// destination.
		/// </summary>
		public SkillData _SkillData = new SkillData();
		public SkillData mSkillData
		{
			get { return _SkillData; }
			set{ _SkillData = value;}
		}

		/// <summary>
		/// Copies field by field, including the protected flags and mNewFlagOld. Skills are copied
		/// into this instance's own _SkillData through SkillData.Copy instead of taking over src's
		/// reference.
		/// </summary>
		public void Copy( CardData src )
		{
			mCardID = src.mCardID;
			mAwakingID = src.mAwakingID;
			mUniqueID = src.mUniqueID;
			mCharacterID = src.mCharacterID;
			mRarity = src.mRarity;
			mImage = src.mImage;
			mImage2 = src.mImage2;
			mName = src.mName;
			mType = src.mType;
			mAttr = src.mAttr;
			mLevel = src.mLevel;
			mMaxLevel = src.mMaxLevel;
			mExp = src.mExp;
			mToNextExp = src.mToNextExp;
			mPrevLevelExp = src.mPrevLevelExp;
			mKizunaPoint = src.mKizunaPoint;
			mMaxKizunaPoint = src.mMaxKizunaPoint;
			mHitPoint = src.mHitPoint;
			_mRole = src._mRole;
			mOffence = src.mOffence;
			mDefence = src.mDefence;
			_mProfileTitle = src._mProfileTitle;
			mProfileTxt = src.mProfileTxt;
			mIllustrator = src.mIllustrator;
			mCost = src.mCost;
			mZeni = src.mZeni;
			mCompoundExp = src.mCompoundExp;
			mCompoundBasePrice = src.mCompoundBasePrice;
			mPrice = src.mPrice;
			mCreateDate = src.mCreateDate;
			mNewFlag = src.mNewFlag;
			// Copying the saved original as well keeps a copy's "changed since load" state the
			// same as its source.
			mNewFlagOld = src.mNewFlagOld;
			_mProtected = src._mProtected;
			mSpecialEffeect = src.mSpecialEffeect;
			mDeckDisable = src.mDeckDisable;
			mAlbumNo = src.mAlbumNo;
			mSex = src.mSex;
			mSkillText = src.mSkillText;

			this._SkillData.Copy( src._SkillData );
		}

		//------------------------------------------------
		//	流派
		//------------------------------------------------
		public static string GetTypeToStr( CardParam.TYPE r )
		{
			// Checks the four type flags in a fixed order and joins their labels with "/". For
			// example, JINGI|KYOUKI gives "<JINGI label>/<KYOUKI label>". If no listed flag is
			// set, the result is an empty string.
			string		str = string.Empty;
			if( Util.EnumBit.FlagCheck<CardParam.TYPE>( r, CardParam.TYPE.TYPE_JINGI )== true )
			{
				str = _GetTypeToStr( CardParam.TYPE.TYPE_JINGI );
			}
			if( Util.EnumBit.FlagCheck<CardParam.TYPE>( r, CardParam.TYPE.TYPE_YASHIN )== true )
			{
				if (string.IsNullOrEmpty(str))
				{
					str = _GetTypeToStr(CardParam.TYPE.TYPE_YASHIN);
				}
				else
				{
					str += "/" + _GetTypeToStr(CardParam.TYPE.TYPE_YASHIN);
				}
			}
			if( Util.EnumBit.FlagCheck<CardParam.TYPE>( r, CardParam.TYPE.TYPE_KYOUKI )== true )
			{
				if (string.IsNullOrEmpty(str))
				{
					str = _GetTypeToStr(CardParam.TYPE.TYPE_KYOUKI);
				}
				else
				{
					str += "/" + _GetTypeToStr(CardParam.TYPE.TYPE_KYOUKI);
				}
			}
			if( Util.EnumBit.FlagCheck<CardParam.TYPE>( r, CardParam.TYPE.TYPE_KYUUDOU )== true )
			{
				if (string.IsNullOrEmpty(str))
				{
					str = _GetTypeToStr(CardParam.TYPE.TYPE_KYUUDOU);
				}
				else
				{
					str += "/" + _GetTypeToStr(CardParam.TYPE.TYPE_KYUUDOU);
				}
			}

			return	str;
		}

		/// <summary>
		/// Resolves one single type value to its label. The COMMON_0082–0085 keys map one to one to
		/// the four types.
		/// </summary>
		public static string _GetTypeToStr( CardParam.TYPE r )
		{
			// Without a TextManager instance, the enum name is returned so callers still get
			// non-empty text.
			if( MonoBehaviourSingleton<TextManager>.IsInstance() == false )
			{
				return r.ToString();
			}

			TextDB	alltext = MonoBehaviourSingleton<TextManager>.GetInstance().DB;

			TextDBData	textDBData = null;
			switch( r )
			{
				case CardParam.TYPE.TYPE_JINGI:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0082" );
					break;
				case CardParam.TYPE.TYPE_YASHIN:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0083" );
					break;
				case CardParam.TYPE.TYPE_KYOUKI:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0084" );
					break;
				case CardParam.TYPE.TYPE_KYUUDOU:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0085" );
					break;
				// Combined or unknown values have no single key and show as "--". Pass
				// combinations through GetTypeToStr instead.
				default:
					return "--";
			}

			// A key missing from the DB falls back to the enum name rather than returning null.
			if( textDBData == null )
			{
				return r.ToString();
			}

			return textDBData.Texts;
		}

		//------------------------------------------------
		//	属性
		//------------------------------------------------
		public static string GetAttrToShortStr(CardParam.ATTR r)
		{
			// Same joining scheme as GetTypeToStr across the six attribute flags, in the order
			// tiger, falcon, scorpion, lion, qilin, phoenix.
			string		str = string.Empty;
			if( Util.EnumBit.FlagCheck<CardParam.ATTR>( r, CardParam.ATTR.ATTR_TIGER )== true )
			{
				str = _GetAttrToShortStr( CardParam.ATTR.ATTR_TIGER );
			}
			if( Util.EnumBit.FlagCheck<CardParam.ATTR>( r, CardParam.ATTR.ATTR_FALCON )== true )
			{
				if (string.IsNullOrEmpty(str))
				{
					str = _GetAttrToShortStr(CardParam.ATTR.ATTR_FALCON);
				}
				else
				{
					str += "/" + _GetAttrToShortStr(CardParam.ATTR.ATTR_FALCON);
				}
			}
			if( Util.EnumBit.FlagCheck<CardParam.ATTR>( r, CardParam.ATTR.ATTR_SCORPION )== true )
			{
				if (string.IsNullOrEmpty(str))
				{
					str = _GetAttrToShortStr(CardParam.ATTR.ATTR_SCORPION);
				}
				else
				{
					str += "/" + _GetAttrToShortStr(CardParam.ATTR.ATTR_SCORPION);
				}
			}
			if( Util.EnumBit.FlagCheck<CardParam.ATTR>( r, CardParam.ATTR.ATTR_LION )== true )
			{
				if (string.IsNullOrEmpty(str))
				{
					str = _GetAttrToShortStr(CardParam.ATTR.ATTR_LION);
				}
				else
				{
					str += "/" + _GetAttrToShortStr(CardParam.ATTR.ATTR_LION);
				}
			}
			if( Util.EnumBit.FlagCheck<CardParam.ATTR>( r, CardParam.ATTR.ATTR_QILIN )== true )
			{
				if (string.IsNullOrEmpty(str))
				{
					str = _GetAttrToShortStr(CardParam.ATTR.ATTR_QILIN);
				}
				else
				{
					str += "/" + _GetAttrToShortStr(CardParam.ATTR.ATTR_QILIN);
				}
			}
			if( Util.EnumBit.FlagCheck<CardParam.ATTR>( r, CardParam.ATTR.ATTR_PHOENIX )== true )
			{
				if (string.IsNullOrEmpty(str))
				{
					str = _GetAttrToShortStr(CardParam.ATTR.ATTR_PHOENIX);
				}
				else
				{
					str += "/" + _GetAttrToShortStr(CardParam.ATTR.ATTR_PHOENIX);
				}
			}

			return	str;
		}

		/// <summary>
		/// Single-attribute label lookup using keys COMMON_0076–0081. It has the same fallbacks as
		/// _GetTypeToStr: the enum name when there is no TextManager or the key is missing, and
		/// "--" for other values.
		/// </summary>
		private static string _GetAttrToShortStr( CardParam.ATTR r )
		{
			if( MonoBehaviourSingleton<TextManager>.IsInstance() == false )
			{
				return r.ToString();
			}

			TextDB	alltext = MonoBehaviourSingleton<TextManager>.GetInstance().DB;

			TextDBData	textDBData = null;
			switch( r )
			{
				case CardParam.ATTR.ATTR_TIGER:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0076" );
					break;
				case CardParam.ATTR.ATTR_FALCON:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0077" );
					break;
				case CardParam.ATTR.ATTR_SCORPION:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0078" );
					break;
				case CardParam.ATTR.ATTR_LION:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0079" );
					break;
				case CardParam.ATTR.ATTR_QILIN:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0080" );
					break;
				case CardParam.ATTR.ATTR_PHOENIX:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0081" );
					break;
				default:
					return "--";
			}

			if( textDBData == null )
			{
				return r.ToString();
			}

			return textDBData.Texts;
		}

		//------------------------------------------------
		//	レア
		//------------------------------------------------
	    public static string GetRarityToShortStr( CardParam.RARITY r )
		{
			// Rarity is treated as a plain value, not flags. Each of the ten rarities has its own
			// COMMON key, and anything else, including RARITY_INVALID, shows "--".
			if( MonoBehaviourSingleton<TextManager>.IsInstance() == false )
			{
				return r.ToString();
			}

			TextDB	alltext = MonoBehaviourSingleton<TextManager>.GetInstance().DB;

			TextDBData	textDBData = null;
			switch( r )
			{
				case CardParam.RARITY.RARITY_N:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0086" );
					break;
				case CardParam.RARITY.RARITY_N_AW:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0087" );
					break;
				case CardParam.RARITY.RARITY_R:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0088" );
					break;
				case CardParam.RARITY.RARITY_R_AW:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0089" );
					break;
				case CardParam.RARITY.RARITY_SR:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0090" );
					break;
				case CardParam.RARITY.RARITY_SR_AW:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0091" );
					break;
				case CardParam.RARITY.RARITY_UR:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0092" );
					break;
				case CardParam.RARITY.RARITY_UR_AW:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0093" );
					break;
				case CardParam.RARITY.RARITY_LG:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0094" );
					break;
				case CardParam.RARITY.RARITY_LG_AW:
					textDBData = alltext.GetTextData( "COMMON", "COMMON_0095" );
					break;
				default:
					return "--";
			}

			if( textDBData == null )
			{
				return r.ToString();
			}

			return textDBData.Texts;
		}

		/// <summary>
		/// Fills carddata in place from one card's JSON object. JsonConverter maps the
		/// JsonField-tagged fields, and the "skill" array is then converted element by element.
		/// </summary>
		public static void ConvertFromJason( ref CardData carddata, Hashtable jsonList)
		{

			/// カードデータ
			JsonConverter.FromJson<CardData>( jsonList, ref carddata );

			/// スキルデータ
			if( jsonList.ContainsKey(  "skill" ) == true )
			{
				// When "skill" is absent or has zero entries, the existing _Skill array is left
				// unchanged rather than cleared.
				ArrayList arrayList = jsonList[ "skill" ] as ArrayList;
				int cm = arrayList.Count;
				if( cm >0 )
				{
					// The array is sized to the JSON count, so skill i keeps the position it has
					// in the JSON.
					carddata.mSkillData._Skill = new Skill[ cm ]; 
					for(int i = 0;i< cm;i++ )
					{
						Hashtable jsonSkillData = arrayList[ i ] as Hashtable;
						Skill	skillparam = new Skill();
						Skill.ConvertFromJason( ref skillparam,  jsonSkillData );
						carddata.mSkillData._Skill[ i ] = skillparam;
					}
				}
			}
		}

		/// <summary>
		/// Large image family. Every family has the same five helpers: a base name, a .png file
		/// name, a .unity3d bundle path in its folder, the folder-prefixed png, and a loader. For
		/// image "123": "gang_l123", "gang_l123.png", "GangL/gang_l123.unity3d",
		/// "GangL/gang_l123.png".
		/// </summary>
		public static string GetLargeCardName( string imageNum )
		{
			return "gang_l"+imageNum;
		}

		public static string GetLargeCardFileName( string imageNum )
		{
			return "gang_l"+imageNum+".png";
		}

		public static string	GetLargeCardAssetPath( string imageNum )
		{
			return "GangL/gang_l"+imageNum+".unity3d";
		}

		public static string	GetLargeCardAssetFileName( string imageNum )
		{
			return "GangL/"+GetLargeCardFileName( imageNum );
		}

		/// <summary>
		/// Pairs the bundle path with the bare png file name. This matches the name passed for the
		/// asset inside the bundle, not the folder-prefixed one.
		/// </summary>
		public static AssetBundleManager.AssetBundleLoading	GetLargeCardAssetLoader( string imageNum )
		{
			AssetBundleManager.AssetBundleLoading loader
				= new AssetBundleManager.AssetBundleLoading(
					GetLargeCardAssetPath( imageNum ), GetLargeCardFileName( imageNum ) );

			return loader;
		}

		public static string GetSmallCardName( string imageNum )
		{
			return "gang_s"+imageNum;
		}

		public static string GetSmallCardFileName( string imageNum )
		{
			return "gang_s"+imageNum+".png";
		}

		public static string	GetSmallCardAssetFileName( string imageNum )
		{
			return "GangS/"+GetSmallCardFileName( imageNum );
		}

		public static string	GetSmallCardAssetPath( string imageNum )
		{
			return "GangS/gang_s"+imageNum+".unity3d";
		}

		/// <summary>
		/// Small-image loader, built the same way as the large one under GangS.
		/// </summary>
		public static AssetBundleManager.AssetBundleLoading	GetSmallCardAssetLoader( string imageNum )
		{
			AssetBundleManager.AssetBundleLoading	loader
				= new AssetBundleManager.AssetBundleLoading(
					GetSmallCardAssetPath( imageNum ), GetSmallCardFileName( imageNum ) );

			return loader;
		}

		public static string GetFaceCardName( string imageNum )
		{
			return "gang_f"+imageNum;
		}

		public static string GetFaceCardFileName( string imageNum )
		{
			return "gang_f"+imageNum+".png";
		}

		public static string	GetFaceCardAssetFileName( string imageNum )
		{
			return "GangF/"+GetFaceCardFileName( imageNum );
		}

		public static string	GetFaceCardAssetPath( string imageNum )
		{
			return "GangF/gang_f"+imageNum+".unity3d";
		}

		/// <summary>
		/// Face image loader, built the same way under GangF.
		/// </summary>
		public static AssetBundleManager.AssetBundleLoading	GetFaceCardAssetLoader( string imageNum )
		{
			AssetBundleManager.AssetBundleLoading	loader
				= new AssetBundleManager.AssetBundleLoading(
					GetFaceCardAssetPath( imageNum ), GetFaceCardFileName( imageNum ) );

			return loader;
		}

		public static string GetQuestBossCardName( string imageNum )
		{
			return "gang_q"+imageNum;
		}

		public static string GetQuestBossCardFileName( string imageNum )
		{
			return "gang_q"+imageNum+".png";
		}

		public static string	GetQuestBossCardAssetFileName( string imageNum )
		{
			return "GangQ/"+GetQuestBossCardFileName( imageNum );
		}

		public static string	GetQuestBossCardAssetPath( string imageNum )
		{
			return "GangQ/gang_q"+imageNum+".unity3d";
		}

		/// <summary>
		/// Quest boss image loader, built the same way under GangQ.
		/// </summary>
		public static AssetBundleManager.AssetBundleLoading	GetQuestBossCardAssetLoader( string imageNum )
		{
			AssetBundleManager.AssetBundleLoading	loader
				= new AssetBundleManager.AssetBundleLoading(
					GetQuestBossCardAssetPath( imageNum ), GetQuestBossCardFileName( imageNum ) );

			return loader;
		}
	}
}
