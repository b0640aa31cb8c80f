/*
 * Holds one party as two lists of CardData: six main slots and forty-five sub slots. The
 * constructor fills both with blank cards. updateData later copies new values into those existing
 * objects in place and does not replace them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace _Card
{
	[System.SerializableAttribute]
	public class Deck
	{
		/// <summary>
		/// Index of the main slot that updateData overwrites with the helper card; with six main
		/// slots it is the last one.
		/// </summary>
		public readonly static int _MainMemberMine = 5;
		public readonly static int _MainMember = 6;
		public readonly static int _SubMember = 45;
		/// <summary>
		/// Fifty-one in total: six main slots plus forty-five sub slots.
		/// </summary>
		public readonly static int _TotalMember = Deck._MainMember + Deck._SubMember;
		/// <summary>
		/// Number of sub groups used by MemberData; five groups of nine members cover all
		/// forty-five sub slots.
		/// </summary>
		public readonly static int _SubMemberGroup = 5;
		
		public int total
		{
			get
			{
				return (this._cardData.Count);
			}
		}
		public int subTotal
		{
			get
			{
				return (this._cardDataSub.Count);
			}
		}
		public List<CardData> _cardData = new List<CardData>();
		public List<CardData> _cardDataSub = new List<CardData>();
	
		public Deck()
		{
			for (int i = 0; i < _MainMember; ++i)
			{
				_cardData.Add(new CardData());
			}
			for (int i = 0; i < _SubMember; ++i)
			{
				_cardDataSub.Add(new CardData());
			}
		}
	
		/// <summary>
		/// maindata must have no more than six entries. The helper copy runs after the main loop,
		/// so a non-null helpData always replaces whatever maindata put in slot 5.
		/// </summary>
		public void updateData(CardData[] maindata, CardData[] subData, CardData helpData)
		{
			for (int i = 0; i < maindata.Length; i++)
			{
				_cardData[i].Copy(maindata[i]);
			}
			if (helpData != null)
			{
				_cardData[_MainMemberMine].Copy(helpData);
			}
			// A length mismatch is only logged, and copying still runs for subData.Length entries.
			if (_cardDataSub.Count != subData.Length)
			{
				Debug.LogError("bad length."+ _cardDataSub.Count.ToString() + ":" + subData.Length.ToString());
			}
			for (int i = 0; i < subData.Length; i++)
			{
				_cardDataSub[i].Copy(subData[i]);
			}
		}
	}
}
