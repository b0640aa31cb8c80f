/*
 * Holds one medal exchange entry read from a decoded JSON hashtable. The JsonField attributes map
 * JSON keys to fields. SetData fills those fields and, when a "card" object is present, builds
 * mCardMst from master card data overlaid with this entry's stats and skills.
 */
using System.Collections;
using _Card;
using Item;

namespace MedalExchange
{
	public class MedalExchangeItemData
	{
		[JsonField( "ex_id", typeof(int) )]
		public int mMedalExchangeID;
		[JsonField( "name", typeof(string) )]
		public string mName;
		[JsonField( "asset_type_id", typeof(int) )]
		public AssetTypeID mAssetTypeID;
		[JsonField( "target_medal", typeof(CountGroup) )]
		public CountGroup mTargetMedal;
		[JsonField( "medal_num", typeof(int) )]
		public int mMedalNum;
		[JsonField( "need_medal", typeof(string) )]
		public string mNeedMedal;
		[JsonField( "description", typeof(string) )]
		public string mDescription;
		[JsonField( "limit_type", typeof(int) )]
		public int mLimitType;
		[JsonField( "rest", typeof(int) )]
		public int mRest;
		[JsonField( "image", typeof(string) )]
		public string mImage;
		/// <summary>
		/// Stays null unless the entry's JSON contains a "card" object.
		/// </summary>
		public CardData mCardMst = null;

		public static void SetData( Hashtable jsonHash, ref MedalExchangeItemData data )
		{
			JsonConverter.FromJson( jsonHash, ref data );
			if( jsonHash.ContainsKey( "card" ) )
			{
				// シリアルカードはここに来る
				data.mCardMst = new CardData();
				Hashtable cardData = jsonHash[ "card" ] as Hashtable;
				// Reading with "as string" turns a missing or non-string value into null.
				var cardMstID = cardData[ "id" ] as string;
				var cardHp = cardData[ "hp" ] as string;
				var cardOf = cardData[ "of" ] as string;
				var cardDf = cardData[ "df" ] as string;
				var cardSkill0 = cardData[ "s0" ] as string;
				var cardSkill1 = cardData[ "s1" ] as string;
				// The id, life, offence and defence from this entry are written onto the card
				// master hash before it is converted.
				var hash = GameContext.instance.GetCardMst( cardMstID );
				hash[ "card_mst_id" ] = cardMstID;
				hash[ "life" ] = cardHp;
				hash[ "offence" ] = cardOf;
				hash[ "defence" ] = cardDf;
				ArrayList skills = new ArrayList();
				// Each skill is added only when present, so the list holds zero to two skill
				// masters in s0, s1 order.
				if( cardSkill0 != null )
				{
					skills.Add( GameContext.instance.GetSkillMst( cardSkill0 ) );
				}
				if( cardSkill1 != null )
				{
					skills.Add( GameContext.instance.GetSkillMst( cardSkill1 ) );
				}
				hash[ "skill" ] = skills;
				CardData.ConvertFromJason( ref data.mCardMst, hash );
			}
		}
	}
}
