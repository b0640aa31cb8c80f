/*
 * Holds the sub-deck dialog's reset button and the deck it edits.
 */
using UnityEngine;

namespace DeckEdit
{
	public class SubDeckEditDialog : MonoBehaviour 
	{

		public ButtonToggleComponent mBtnReset;


		//表示時に値を入れておく
		[HideInInspector]
		public int mCurrentDeckIndex=0;

	}

}
