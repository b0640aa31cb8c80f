/*
 * Computes a deck's displayed stats from its main and support cards. The static Get overloads
 * build a fresh DeckStatus, sum the stats of the cards the player owns, scale the support totals
 * down and combine them. Main-deck offence is also weighted against three target attributes using
 * the battle calculator's attack rates, and GetOffenceVsAttr reads those values back afterward.
 */
using System.Collections.Generic;
using UnityEngine;

namespace _Card
{
	/// <summary>
	/// デッキの各種ステータスを計算＆保持するクラス
	/// </summary>
	public class DeckStatus
	{
		/// <summary>
		/// The share of support-deck stats that counts toward the deck. Each support total is
		/// multiplied by this and floored, e.g. 1234 offence → 111.06 → 111.
		/// </summary>
		private const float subDeckCoefficient = 0.09f;
		public int totalPower;
		public int offence;
		public int defence;
		public int hitPoint;
		public int mainDeckOffence;
		public int mainDeckDefence;
		public int mainDeckHitPoint;
		public int subDeckOffence;
		public int subDeckDefence;
		public int subDeckHitPoint;

		/// <summary>
		/// The only target attributes that get weighted offence. Other attributes fall back to the
		/// plain total in GetOffenceVsAttr.
		/// </summary>
		private static CardParam.ATTR[] attrList = { CardParam.ATTR.ATTR_TIGER, CardParam.ATTR.ATTR_FALCON, CardParam.ATTR.ATTR_SCORPION};

		private Dictionary<CardParam.ATTR, float> offenceVsAttrMainDeck = new Dictionary<CardParam.ATTR, float>();

		/// <summary>
		/// 指定したデッキのステータスを計算し返す
		/// </summary>
		/// <param name="deckIndex"></param>
		/// <returns></returns>
		public static DeckStatus Get(int deckIndex)
		{
			CardData[] mainDeck = GameContext.instance.GetDeckMainCardData(deckIndex);
			CardData[] subDeck = GameContext.instance.GetDeckSubCardData(deckIndex);
			return Get(mainDeck, subDeck);
		}

		/// <summary>
		/// メンバー編成時で使った際に呼ぶ用.
		/// GameContext.instance.mMainDeckがまだ更新されてない時はこっちを使う
		/// </summary>
		/// <returns></returns>
		public static DeckStatus GetByMemberData(int deckIndex)
		{
			List<CardData> cardList = new List<CardData>();
			foreach(_Member.MemberParam member in GameContext.instance.mMemberData.mMainMember)
			{
				cardList.Add(member.mCardData);
			}
			CardData[] mainDeck = cardList.ToArray();
			cardList.Clear();
			foreach (_Member.MemberParam member in GameContext.instance.mMemberData.mSubMember)
			{
				cardList.Add(member.mCardData);
			}
			CardData[] subDeck = cardList.ToArray();


			return Get(mainDeck, subDeck);
		}

		/// <summary>
		/// 指定したデッキのステータスを計算し返す
		/// </summary>
		/// <param name="mainDeck"></param>
		/// <param name="subDeck"></param>
		/// <returns></returns>
		public static DeckStatus Get(CardData[] mainDeck, CardData[] subDeck)
		{
			DeckStatus deckStatus = new DeckStatus();

			// Every key is preset to 0 so the += below never meets a missing key, even for an
			// empty main deck.
			foreach (CardParam.ATTR attr in attrList)
			{
				deckStatus.offenceVsAttrMainDeck.Add(attr, 0);
			}

			for (int i = 0, mainDeckNum = mainDeck.Length; i < mainDeckNum; i++)
			{
				if (mainDeck[i] == null) { continue; }
				// Null entries and placeholder cards without a user id add nothing.
				if (mainDeck[i].EnableUserCard == true)
				{
					deckStatus.mainDeckOffence += mainDeck[i].mOffence;
					deckStatus.mainDeckDefence += mainDeck[i].mDefence;
					deckStatus.mainDeckHitPoint += mainDeck[i].mHitPoint;

					foreach (CardParam.ATTR attr in attrList)
					{
						// Weights each card's offence by the rate of its own attribute against the
						// target. With offence 1000 and rate 1.5 against tiger, 1500 is added to
						// the tiger entry.
						float coef = GameContext.instance.mBattleCalc.getAtkRate((int)mainDeck[i].mAttr, (int)attr);
						deckStatus.offenceVsAttrMainDeck[attr] += mainDeck[i].mOffence * coef;
					}
				}
			}
			for (int i = 0, subDeckNum = subDeck.Length; i < subDeckNum; i++)
			{
				if (subDeck[i] == null) { continue; }
				if (subDeck[i].EnableUserCard == true)
				{
					deckStatus.subDeckOffence += subDeck[i].mOffence;
					deckStatus.subDeckDefence += subDeck[i].mDefence;
					deckStatus.subDeckHitPoint += subDeck[i].mHitPoint;
				}
			}

			// Flooring happens once on each summed total, not per card.
			deckStatus.subDeckOffence = Mathf.FloorToInt(deckStatus.subDeckOffence * subDeckCoefficient);
			deckStatus.subDeckDefence = Mathf.FloorToInt(deckStatus.subDeckDefence * subDeckCoefficient);
			deckStatus.subDeckHitPoint = Mathf.FloorToInt(deckStatus.subDeckHitPoint * subDeckCoefficient);

			deckStatus.offence = deckStatus.mainDeckOffence + deckStatus.subDeckOffence;
			deckStatus.defence = deckStatus.mainDeckDefence + deckStatus.subDeckDefence;
			deckStatus.hitPoint = deckStatus.mainDeckHitPoint + deckStatus.subDeckHitPoint;
			// Sums offence, defence and hit points, each already including the scaled support
			// part.
			deckStatus.totalPower = deckStatus.offence + deckStatus.defence + deckStatus.hitPoint;

			return deckStatus;
		}

		/// <summary>
		/// Floors the weighted main offence, then adds the scaled support offence unweighted.
		/// </summary>
		public int GetOffenceVsAttr(CardParam.ATTR attr)
		{
			if (offenceVsAttrMainDeck.ContainsKey(attr))
			{
				return Mathf.FloorToInt(offenceVsAttrMainDeck[attr]) + subDeckOffence;
			}
			else
			{
				return offence;
			}
		}

		public int GetOffenceVsAttrPercent(CardParam.ATTR attr)
		{
			// Percentage of the plain offence: weighted 1500 against offence 1000 gives 150.
			return Mathf.RoundToInt(GetOffenceVsAttr(attr) / (float)offence * 100);
		}




		/// <summary>
		/// 指定したデッキのコストを返す
		/// </summary>
		/// <param name="deckIndex"></param>
		/// <returns></returns>
		public static int GetCost(int deckIndex)
		{
			// Sums cost over the main deck only, counting only the cards the player owns.
			int totalCost = 0;
			CardData[] mainDeck = GameContext.instance.GetDeckMainCardData(deckIndex);
			for (int i = 0, mainDeckNum = mainDeck.Length; i < mainDeckNum; i++)
			{
				if (mainDeck[i].EnableUserCard == true)
				{
					totalCost += mainDeck[i].mCost;
				}
			}
			return totalCost;
		}
	}
}
