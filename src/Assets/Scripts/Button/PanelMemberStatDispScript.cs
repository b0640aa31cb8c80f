using UnityEngine;

// The status panel of one card, opened over the current tab from a card button
public class PanelMemberStatDispScript : MonoBehaviour
{
	public int mCardID = -1;

	public void setCardID(int cardID)
	{
		mCardID = cardID;
		foreach (CardStatusDispScript child in GetComponentsInChildren<CardStatusDispScript>())
		{
			child.setParent(this);
		}
	}

	public void closeStatus()
	{
		Destroy(gameObject);
	}
}
