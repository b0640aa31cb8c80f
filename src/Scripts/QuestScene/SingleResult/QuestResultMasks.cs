/*
 * Hides each non-null object in mMaskObj when isMask is true and shows it when false.
 */
using UnityEngine;

[System.Serializable]
public class QuestResultMasks {
	public GameObject[] mMaskObj;

	public void resultMask(bool isMask){
		int len = mMaskObj.Length;
		for(int i = 0; len > i; i++){
			if(mMaskObj[i] != null){
				mMaskObj[i].SetActive(!isMask);
			}
		}
	}
}
