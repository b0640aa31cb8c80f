/*
 * Shows the player's accumulated attack points as a flashing number. Start hides the display when
 * the points are zero; otherwise it sets the number, offsets the holder, plays a sound and picks a
 * colour table by threshold. Update then cycles that table's colours, and OnDestroy clears the
 * points.
 */
using UnityEngine;

[System.Serializable]
public class FlashColorList{
	public int mLimit;
	public Color[] mColor;
	public bool useParticle;
	public int _Total{
		get{
			return mColor.Length;
		}
	}
	
	/// <summary>
	/// An id past the end falls back to the first colour.
	/// </summary>
	public Color _Color(int id){
		if(id >= _Total){
			id = 0;
		}
		return mColor[id];
	}
	
}

public class AttackDamageDispScript : MonoBehaviour {
    public ComboNumDispScript mComboNumDispScript;
	public Transform mHolder;
	public FlashColorList[] mColorList;
	int mColIndex = 0;
	public int mTblIndex = 0;
	
	public GameObject mParticleObj;
	
	private bool isDisp = true;
	public GameObject mBaseHolder;
	// Use this for initialization
	void Start () {
		int num = (int)GameContext.instance.mPlayerStat.mAttackPoint;
		if(num == 0){
			isDisp = false;
		}
		mBaseHolder.SetActive(isDisp);
		if(isDisp){
		mComboNumDispScript.setNum(num);
		mComboNumDispScript.numUpdate();
		
		Vector3 pos = Vector3.zero;
		pos = mComboNumDispScript.mLeftPos;
		// Moves the holder by half of mLeftPos.x in the opposite direction.
		pos.x *= -0.5f;
		mHolder.localPosition = pos;
		
		GameContext.instance.playSE(AudioDB.Category.Game,29);
		
		// Scans the tables from last to first and takes the first whose mLimit num reaches. With
		// limits 0, 100 and 500 and num 250, this selects index 1. If none matches, mTblIndex
		// keeps its current value.
		for(int i=0;mColorList.Length > i;i++){
			int id = mColorList.Length - i - 1;
			if(num >= mColorList[id].mLimit){
				mTblIndex = id;
				mParticleObj.SetActive(mColorList[id].useParticle);
				break;
			}
		}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(isDisp){
		// mColIndex counts frames, and shifting it right by 2 turns the count into a colour index,
		// so each colour shows for four frames. With 3 colours the count wraps after 12 frames.
		if(mColIndex >= ((mColorList[mTblIndex]._Total << 2)))mColIndex = 0;
		Color col = mColorList[mTblIndex]._Color(mColIndex >> 2);

        mComboNumDispScript.setColor(col);
		mColIndex++;
		}
	}
    
    void OnDestroy(){
        if(GameContext.Exists()){
            GameContext.instance.mPlayerStat.clearAttackPoint();
        }
    }
}
