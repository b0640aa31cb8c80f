using UnityEngine;

/// <summary>
/// One entry of CardListTblScript's table: a card id and the object that shows it.
/// </summary>
[System.Serializable]
public class CardList
{
	public CardListTblScript.CardID mCardID = CardListTblScript.CardID._CardNull;
	public GameObject mCardObj;
}
