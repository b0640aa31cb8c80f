// Stand-in for the game server: one player's card box, album and album bonuses.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	public partial class Account
	{
		// the cards the player has met (owned once), for the album
		public HashSet<string> MetCards = new HashSet<string>();
		public HashSet<int> AlbumBonusReceived = new HashSet<int>();

		public Card FindCard(string cardDataId)
		{
			foreach (Card c in Cards)
			{
				if (c.Id.ToString(CultureInfo.InvariantCulture) == cardDataId)
				{
					return c;
				}
			}
			return null;
		}

		// true when the card stands in any deck, main or support
		public bool InDeck(string cardDataId)
		{
			foreach (string[] deck in Decks)
			{
				if (Array.IndexOf(deck, cardDataId) >= 0)
				{
					return true;
				}
			}
			return false;
		}

		public void RemoveCard(Card card)
		{
			MetCards.Add(card.MstId);
			Cards.Remove(card);
		}
	}
}
