/*
 * Serializable tip record holding master and dialog IDs plus integer coordinates.
 */
using UnityEngine;

[System.Serializable]
public class tutorialTips{
	public int mMstID;
	public int mDialogID;
	public int x;
	public int hy;
	public int ly;
}
