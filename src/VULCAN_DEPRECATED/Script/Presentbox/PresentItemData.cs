/*
 * Holds one present-box entry parsed from a JSON hashtable. JsonConverter.FromJson fills the
 * fields tagged with JsonField from their named keys. SetData then parses the two timestamps
 * separately from "created_time" and "used_time".
 */
using System;
using System.Collections;

namespace Presentbox
{
	public class PresentItemData
	{
		[JsonField( "present_box_id" , typeof( int ) )]
		public int mPresentboxID = 0;
		
		[JsonField( "asset_type_id" , typeof( int ) )]
		public Item.AssetTypeID mAssetTypeID = 0;
		
		[JsonField( "name" , typeof( string ) )]
		public string mName = null;
		
		[JsonField( "message" , typeof( string ) )]
		public string mMessage = null;
		
		[JsonField( "unit" , typeof( string ) )]
		public string mUnit = null;
		
		[JsonField( "asset_count" , typeof( int ) )]
		public int mCount = 0;
		
		[JsonField( "image" , typeof( string ) )]
		public string mImage = null;
		
		/// <summary>
		/// Neither timestamp carries a JsonField tag, so both keep MinValue unless SetData parses
		/// them.
		/// </summary>
		public DateTime mReceivedDatetime = DateTime.MinValue;
		public DateTime mUsedDatetime = DateTime.MinValue;
		
		public static void SetData( Hashtable jsonHash , ref PresentItemData presentItemData )
		{
			JsonConverter.FromJson<PresentItemData>( jsonHash , ref presentItemData );
			// A missing or non-string value becomes null through the as cast, and DateTime.Parse
			// then throws, so both keys must be present as strings.
			presentItemData.mReceivedDatetime = DateTime.Parse( jsonHash["created_time"] as String );
			presentItemData.mUsedDatetime = DateTime.Parse( jsonHash["used_time"] as String );
		}
	}
}
