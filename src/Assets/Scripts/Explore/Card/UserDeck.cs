/*
 * Keeps a list of Deck objects indexed by position, with slot zero exposed as the main deck. The
 * list is empty until one of the init overloads fills it, and every accessor expects that to have
 * happened.
 */
using UnityEngine;
using System.Collections.Generic;
namespace _Card
{
	[System.SerializableAttribute]
	public class UserDeck
	{
		public Deck mMainDeck
		{
			get
			{
				return _deck[0];
			}
			set
			{
				_deck[0] = value;
			}
		}
		
		public Deck this[int i]
		{
			get
			{
				return _deck[i];
			}
			set
			{
				_deck[i] = value;
			}
		}
		private List<Deck> _deck = new List<Deck>();

		private readonly static int _totalDeck = 6; //< バトル上限後に変更

		public UserDeck()
		{
		}
		
		// initialize
		public void init()
		{
			// Appends without clearing, so each call adds six more decks.
			for (int i = 0; i < _totalDeck; ++i)
			{
				_deck.Add(new Deck());
			}
		}
		
		// initialize
		public void init(int max_deck_num)
		{
			// Clearing first makes this overload replace any earlier decks; a count of zero leaves
			// the list empty.
			_deck.Clear();
			for (int i = 0; i < max_deck_num; ++i)
			{
				_deck.Add(new Deck());
			}
		}
		
		//test用
		public void updateDatas(int deck_index, CardData[] main_cards, CardData[] sub_cards, CardData helpData)
		{
			// deck_index must be below the number of decks created by init.
			_deck[deck_index].updateData(main_cards, sub_cards, helpData);
		}
	}
}
