/*
 * Serializable per-card record holding its unique ID, card type, level, experience, level cap,
 * experience needed and favourite flag.
 */
using System;
using UnityEngine;

[Serializable]
public class CardDetailList {

	public string mUniqueID;
	public CardListTblScript.CardID mCardID = CardListTblScript.CardID._CardNull;
	public int mLevel = 1;
	public int mExp = 0;
	public int mMaxLevel = 100;
	public int mNeedExp = 100;
	public bool mIsFavorite = false;

}
