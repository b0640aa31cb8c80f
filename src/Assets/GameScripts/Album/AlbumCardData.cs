/*
 * Builds one album entry from a decoded server table. The card fields come from the card
 * converter, and the master id and the found flag are read from the table by hand as fallbacks.
 */
using System;
using System.Collections;

namespace Album
{
	/// <summary>
	/// One card of the album: its master data and whether the player has found it.
	/// </summary>
	public class AlbumCardData
	{
		public int albumNo;
		public bool discovered;
		public _Card.CardData cardData;

		public void SetData(Hashtable data)
		{
			// A fresh CardData is made on each call, so a null table leaves a blank card, while
			// albumNo and discovered keep their earlier values.
			cardData = new _Card.CardData();
			if (data == null) return;
			_Card.CardData.ConvertFromJason(ref cardData, data);
			// The master id is read only when the converter left mCardID negative, and an
			// unparsable value leaves it as it is.
			if (data.ContainsKey("card_mst_id") && cardData.mCardID < 0)
			{
				int id;
				if (int.TryParse(Convert.ToString(data["card_mst_id"]), out id)) cardData.mCardID = id;
			}
			albumNo = cardData.mAlbumNo;
			discovered = ToBool(data["discovered"]);
		}

		/// <summary>
		/// A bool, "true" in any case, or a nonzero number counts as found: "1" and "2.5" give
		/// true, while "0", "no" and null give false.
		/// </summary>
		static bool ToBool(object value)
		{
			if (value == null) return false;
			if (value is bool) return (bool)value;
			string s = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
			if (string.Equals(s, "true", StringComparison.OrdinalIgnoreCase)) return true;
			double d;
			return double.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d) && d != 0;
		}
	}
}
