/*
 * Shows a message in a yellow bar and, given a nonzero position, reveals a target marker hidden in
 * Awake and moves it there.
 */
using UnityEngine;

public class HowToYellowBarScript : MonoBehaviour {
	public UILabel mLabel ;
    public GameObject mTargetObj;

	private void Awake() {
		mTargetObj.SetActive (false);
	}

	public void setMessage(string mss) {
        mLabel.text = mss;
	}

    public void setTarget(Vector2 pos) {
        if (pos.x != 0f || pos.y != 0)
        {
            mTargetObj.SetActive(true);
            mTargetObj.transform.localPosition = new Vector3(pos.x, pos.y, 0);
        }
    }
}
