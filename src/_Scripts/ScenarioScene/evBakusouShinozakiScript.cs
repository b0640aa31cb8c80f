using UnityEngine;

public class evBakusouShinozakiScript : MonoBehaviour {
	
	public UILabel mLabelDistance;
	public UILabel mLabelReward;
	public UILabel mLabelRewardItem;
	public UILabel mLabelAttention;

	/// <summary>
	/// Set by GoNext and never cleared in this class. Callers poll it.
	/// </summary>
	public bool mIsClick = false;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void GoNext()
	{
		mIsClick = true;
	}

}
