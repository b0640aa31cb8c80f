/*
 * Album bonus row: a click calls the parent's StartReceiveBonus with this row's ID, but only while
 * the toggle button is enabled.
 */
using UnityEngine;

namespace Album {
public class BonusTypeComponent : MonoBehaviour
{
	public UILabel mName;

	public UILabel mCount;

	public UILabel mPresentName;

	public UILabel mPresentNum;

	public ButtonToggleComponent mButton;

	public AlbumBonusController mParent;

	public int mAlbumBonusMstID;

	public bool mReceivableBonus;

	public void OnClick()
	{
		if (!mButton.enable)
		{
			return;
		}

		mParent.StartReceiveBonus( mAlbumBonusMstID );
	}
}
}
