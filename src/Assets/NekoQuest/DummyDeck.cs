/*
 * Serializable main and support card arrays for debugging, held by a MonoBehaviour with one deck
 * slot.
 */
using UnityEngine;
using System;

using _Card;

namespace _Card
{
	[System.Serializable]
	public class usrDummyDeck
	{
		public CardData[] 					mMainMember		= new CardData[Deck._MainMember];
		public CardData[] 					mSubMember		= new CardData[Deck._SubMember];
	}

	/// <summary>
	/// デバッグ用
	/// </summary>
	public class DummyDeck : MonoBehaviour
	{
		public usrDummyDeck[]	mUsrDummyDeck = new usrDummyDeck[1];
	}

}
