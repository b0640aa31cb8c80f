/*
 * Sorts album cards by rarity or attribute as enum integers; the NUMBER key compares album numbers
 * alone. Equal keys fall back to the album number, and DESCENDING negates the final result.
 */
using System.Collections.Generic;

namespace Album
{
	/// <summary>
	/// Orders album cards by the chosen key and direction; ties fall back to the album number.
	/// </summary>
	public class AlbumCardDataCompare : IComparer<AlbumCardData>
	{
		public SortKey sortKey = SortKey.NUMBER;
		public SortOrder sortOrder = SortOrder.ASCENDING;

		public int Compare(AlbumCardData a, AlbumCardData b)
		{
			if (ReferenceEquals(a, b)) return 0;
			// Nulls return before the direction is applied, so they sort last in both orders.
			if (a == null) return 1;
			if (b == null) return -1;
			int result = 0;
			switch (sortKey)
			{
			case SortKey.RARITY:
				result = ((int)Rarity(a)).CompareTo((int)Rarity(b));
				break;
			case SortKey.ATTRIBUTE:
				result = ((int)Attr(a)).CompareTo((int)Attr(b));
				break;
			}
			if (result == 0) result = a.albumNo.CompareTo(b.albumNo);
			// Example: rarities 3 and 5 give -1, and DESCENDING turns that into 1, so the rarity-5
			// card comes first.
			return sortOrder == SortOrder.DESCENDING ? -result : result;
		}

		static _Card.CardParam.RARITY Rarity(AlbumCardData d)
		{
			// A card without data ranks as RARITY_INVALID, and for attribute as default(ATTR), the
			// enum's zero value.
			return d.cardData != null ? d.cardData.mRarity : _Card.CardParam.RARITY.RARITY_INVALID;
		}

		static _Card.CardParam.ATTR Attr(AlbumCardData d)
		{
			return d.cardData != null ? d.cardData.mAttr : default(_Card.CardParam.ATTR);
		}
	}
}
