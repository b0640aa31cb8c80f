/*
 * Stores one deck as two arrays of card unique ids: main slots and support slots. A slot is empty
 * when it is null, empty or "0". ConvertFromJson and DeckSelectToJsonConvert map the arrays to and
 * from flat "main_card_id_N" and "sub_card_id_N" keys. GetDeckMain and GetDeckSuppport resolve the
 * ids against a full card list into CardData copies.
 */
using System.Collections;
using System.Collections.Generic;

namespace _Card
{
	public class DeckData
	{
		/// <summary>
		/// Taken from the JSON "deck_index" and written back unchanged when the selection is sent.
		/// </summary>
		public int deck_index;		// デッキ番号
		public string[]		main_card_ids;
		public string[]		sub_card_ids;

		/// <summary>
		/// Starts with fixed-size arrays, sized by the Deck constants, in which every slot is
		/// empty.
		/// </summary>
		public DeckData()
		{
			this.main_card_ids = new string[Deck._MainMemberMine];
			for( int i = 0 ;i <Deck._MainMemberMine;i++ )
			{
				this.main_card_ids[i] = null;
			}

			this.sub_card_ids = new string[Deck._SubMember];
			for( int i = 0 ;i <Deck._SubMember;i++ )
			{
				this.sub_card_ids[i] = null;
			}
		}

		private void Copy( DeckData src )
		{
			this.deck_index = src.deck_index;
			this.main_card_ids = null;
			if( src.main_card_ids != null )
			{
				int	n = src.main_card_ids.Length;
				this.main_card_ids = new string[ n ];
				for( int i = 0 ; i < n ; i++ )
				{
					this.main_card_ids[ i ] = src.main_card_ids[ i ];
				}
			}
			this.sub_card_ids = null;
			if( src.sub_card_ids != null )
			{
				int	n = src.sub_card_ids.Length;
				this.sub_card_ids = new string[ n ];
				for( int i = 0 ; i < n ; i++ )
				{
					this.sub_card_ids[ i ] = src.sub_card_ids[ i ];
				}
			}
		}

		/// <summary>
		/// Returns null if the main array is null. Empty slots become blank CardData placeholders
		/// whose EnableUserCard is false. Ids not present in alldatas are dropped, so the result
		/// can be shorter than the slot count and later cards move up.
		/// </summary>
		public CardData[] GetDeckMain( CardData[] alldatas )
		{
			if( this.main_card_ids == null )
			{
				return null;
			}

			List<CardData>	work = new List<CardData>();
			Dictionary<string, CardData>	tbl 
				= new Dictionary<string, CardData>();

			// When several cards share a unique id, the first one wins; later duplicates are
			// ignored.
			for( int i = 0,n = alldatas.Length ; i < n ; i++ )
			{
				if( tbl.ContainsKey( alldatas[i].mUniqueID ) == false )
				{
					tbl.Add( alldatas[i].mUniqueID, alldatas[i] );
				}
			}

			for( int i = 0,n = this.main_card_ids.Length ; i < n ; i++ )
			{
				if( string.IsNullOrEmpty( this.main_card_ids[i] ) )
				{
					CardData	temp = new CardData();
					work.Add( temp );
				}else
				if(this.main_card_ids[i] == "0" )
				{
					CardData	temp = new CardData();
					work.Add( temp );
				}else
				if( tbl.ContainsKey( this.main_card_ids[i] ) )
				{
					// Returns a copy, so changes to the result never touch the entries in
					// alldatas.
					CardData	temp = new CardData();
					temp.Copy( tbl[ this.main_card_ids[i] ] );
					work.Add( temp );
				}
			}

			return work.ToArray();
		}
		public int	DeckMainNum
		{
			get{ return main_card_ids.Length; }
		}

		/// <summary>
		/// Counts slots holding a real id, whether or not that id resolves in a card list.
		/// </summary>
		public int	DeckMainEnableNum
		{
			get{
				int	num = 0;
				for( int i = 0,n = this.main_card_ids.Length ; i < n ; i++ )
				{
					if( string.IsNullOrEmpty( this.main_card_ids[i] ) )
					{
						continue;
					}else
					if(this.main_card_ids[i] == "0" )
					{
						continue;
					}
					num++;
				}
				return num;
			}
		}

		/// <summary>
		/// Same resolution as GetDeckMain, applied to the support slots.
		/// </summary>
		public CardData[] GetDeckSuppport( CardData[] alldatas )
		{
			if( this.sub_card_ids == null )
			{
				return null;
			}

			List<CardData>	work = new List<CardData>();
			Dictionary<string, CardData>	tbl 
				= new Dictionary<string, CardData>();

			for( int i = 0,n = alldatas.Length ; i < n ; i++ )
			{
				if( tbl.ContainsKey( alldatas[i].mUniqueID ) == false )
				{
					tbl.Add( alldatas[i].mUniqueID, alldatas[i] );
				}
			}

			for( int i = 0,n = this.sub_card_ids.Length ; i < n ; i++ )
			{
				if( string.IsNullOrEmpty( this.sub_card_ids[i] ) )
				{
					CardData	temp = new CardData();
					work.Add( temp );
				}else
				if(this.sub_card_ids[i] == "0" )
				{
					CardData	temp = new CardData();
					work.Add( temp );
				}else
				if( tbl.ContainsKey( this.sub_card_ids[i] ) )
				{
					CardData	temp = new CardData();
					temp.Copy( tbl[ this.sub_card_ids[i] ] );
					work.Add( temp );
				}
			}

			return work.ToArray();
		}
		public int	DeckSuppportNum
		{
			get{ return this.sub_card_ids.Length; }
		}

		public int	DeckSuppportEnableNum
		{
			get{
				int	num = 0;
				for( int i = 0,n = this.sub_card_ids.Length ; i < n ; i++ )
				{
					if( string.IsNullOrEmpty( this.sub_card_ids[i] ) )
					{
						continue;
					}else
					if(this.sub_card_ids[i] == "0" )
					{
						continue;
					}
					num++;
				}
				return num;
			}
		}

		/// <summary>
		/// Resizes the main array to datas.Length. A blank placeholder in datas contributes its "0"
		/// id, so it reads back as empty.
		/// </summary>
		public void SetDeckMain( CardData[] datas )
		{
			int	num = datas.Length;
			this.main_card_ids = new string[ num ];
			for( int i = 0,n = num; i < n ; i++ )
			{
				this.main_card_ids[i] = datas[ i ].mUniqueID;
			}
		}

		public void SetDeckSupport( CardData[] datas )
		{
			int	num = datas.Length;
			this.sub_card_ids = new string[ num ];
			for( int i = 0,n = num; i < n ; i++ )
			{
				this.sub_card_ids[i] = datas[ i ].mUniqueID;
			}
		}

		/// <summary>
		/// Leaves data untouched when jsonList is null or has no "deck_index". Otherwise it
		/// rebuilds both arrays at their fixed sizes, and any key missing from the JSON leaves its
		/// slot null.
		/// </summary>
		public static void ConvertFromJson( ref DeckData data, Hashtable jsonList )
		{
			if( jsonList == null )
			{
				return;
			}
			if( jsonList.ContainsKey(  "deck_index" ) == false )
			{
				return;
			}

			// int.Parse accepts the value whether the JSON gave a number or a string, because
			// ToString is applied first. A non-numeric value throws.
			string	tempstr = jsonList[ "deck_index" ].ToString();
			data.deck_index = int.Parse( tempstr ); 
			data.main_card_ids = new string[Deck._MainMemberMine];
			for( int i = 0 ;i <Deck._MainMemberMine;i++ )
			{
				string	key = "main_card_id_"+i.ToString();
				data.main_card_ids[i] = null;
				if( jsonList.ContainsKey( key ) )
				{
					// ToString turns a numeric 0 into "0", which the other members read as empty.
					data.main_card_ids[i] = jsonList[ key ].ToString();
				}
			}

			data.sub_card_ids = new string[Deck._SubMember];
			for( int i = 0 ;i <Deck._SubMember;i++ )
			{
				string	key = "sub_card_id_"+i.ToString();
				data.sub_card_ids[i] = null;
				if( jsonList.ContainsKey( key ) )
				{
					data.sub_card_ids[i] = jsonList[ key ].ToString();
				}
			}
		}

		/// <summary>
		/// Builds the request body: session fields first, then SetMasterVersion, then deck_index
		/// and exactly one key for every slot. The result goes through NetworkSecurity.JsonEncode
		/// in X_OR mode.
		/// </summary>
		public static string DeckSelectToJsonConvert( int _deck_index, CardData[] _mainDeck, CardData[] _supportDeck )
		{
			Hashtable jsonList = new Hashtable();

			JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref jsonList );
			jsonList = SessionData.SetMasterVersion( jsonList );

			jsonList.Add( "deck_index", _deck_index );

			int	num = _mainDeck.Length;
			for(int i = 0 ;i < Deck._MainMemberMine;i++ )
			{
				// Entries past the array's end and null entries are sent as integer 0. For
				// example, if _mainDeck has two cards, main_card_id_2 onward is 0. Entries beyond
				// the slot count are not sent.
				if( i < num )
				{
					if( _mainDeck[ i ] != null )
					{
						jsonList.Add( "main_card_id_"+i.ToString(), _mainDeck[ i ].mUniqueID );
					}else{
						jsonList.Add( "main_card_id_"+i.ToString(), 0 );
					}
				}
				else
				{
					jsonList.Add( "main_card_id_"+i.ToString(), 0 );
				}
			}

			num = _supportDeck.Length;
			for(int i = 0 ;i < Deck._SubMember;i++ )
			{
				if( i < num )
				{
					if( _supportDeck[ i ] != null )
					{
						jsonList.Add( "sub_card_id_"+i.ToString(), _supportDeck[ i ].mUniqueID );
					}else{
						jsonList.Add( "sub_card_id_"+i.ToString(), 0 );
					}
				}
				else
				{
					jsonList.Add( "sub_card_id_"+i.ToString(), 0 );
				}
			}

			return NetworkSecurity.JsonEncode( jsonList, Ralnezo.Security.Mode.X_OR );
		}
	}
}
