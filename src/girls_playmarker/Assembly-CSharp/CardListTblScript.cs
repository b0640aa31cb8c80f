/*
 * Looks up card prefab objects by CardID and card detail records by unique ID, both by linear scan
 * in which the last match wins and null means none.
 */
using UnityEngine;

public class CardListTblScript : MonoBehaviour {

	//各カードID
	public enum CardID : int
	{
		_CardNull = -1,
		_Card00 = 0,
		_Card01,
		_Card02,
		_Card03,
		_Card04,
		_Card05,
		_Card06,
		_Card07,
		_Card08,
		_Card09,
		_Card10,
		_Card11,
		_Card12,
		_Card13,
		_Card14,
	};

	public GameObject mCardOutObj = null;
	public CardList[] mCardList;

	public CardDetailList[] mCardDetailList;

	void Awake()
	{
		for (int i = 0; i < mCardDetailList.Length; i++)	{
			// Each detail record gets its array index as text, so the first becomes "0",
			// overwriting any serialized ID.
			mCardDetailList[i].mUniqueID = ((ulong)i).ToString();
		}
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public GameObject getCardObj(CardID cardID)
	{
		int lenMax = mCardList.Length;
		GameObject obj = null;

		for(int len=0; len<lenMax; len++)
		{
			if(mCardList[len].mCardID == cardID)
			{
				obj = mCardList[len].mCardObj;
			}
		}
		return obj;
	}

	public GameObject getCardOutObj()
	{
		return mCardOutObj;
	}
	public CardDetailList getmCardDetail(string uniqueId)
	{
		CardDetailList data = null;
		for (int i = 0; i < mCardDetailList.Length; i++)
		{
			if (mCardDetailList[i].mUniqueID == uniqueId) {
				data = mCardDetailList[i];
			}
		}
		return data;
	}

}
