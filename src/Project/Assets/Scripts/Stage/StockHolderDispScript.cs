/*
 * Shows the player's remaining shots each frame. During fever every ball icon is lit; otherwise it
 * shows up to four icons, or one icon plus a count. When shots reach zero it shows the speech
 * bubble and tints the dragon sprites red.
 */
using UnityEngine;

public class StockHolderDispScript : MonoBehaviour {
	public GameObject[] mBallObj;
	public PlayerScript mPlayerScript;
	public UILabel mShotNumText;
	public GameObject mFukidashiObj;
	public UISprite[] mDragonObj;
	
	/// <summary>
	/// Last shot count drawn; -1 forces a redraw on the next non-fever frame.
	/// </summary>
	public int mCanShotNum = -1;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		//フィーバー中かどうかで表示する弾を決定
		bool isFever = GameContext.instance.mPlayerStat._IsFever;
		bool isDrop = false;
		
		if( isFever ) {
			//フィーバー中は弾を全表示にしておく。
			for(int i=0; mBallObj.Length > i ; i++ ) {
				mBallObj[i].SetActive(true);
			}
			mCanShotNum = -1;
		}
		else {
			int shotNum = mPlayerScript.getCanShotNum();		//残りショットの取得
			
			// A negative count skips redrawing and keeps the bubble hidden.
			if( 0 <= shotNum ) {

				//数が異なっていたら表示を書き直す。
				if( mCanShotNum != shotNum ) {
					// Above four, one ball is shown plus "×" and the count padded to two places,
					// e.g. 7 gives "× 7"; this branch writes mBallObj[1] to mBallObj[3], so
					// mBallObj needs at least four entries.
					if( 4 < shotNum ) {
						mShotNumText.gameObject.SetActive(true);
						mBallObj[0].SetActive(true);
						for(int i=1; 4 > i ; i++ ) {
							mBallObj[i].SetActive(false);
						}
						
						//文字列を変更
						mShotNumText.text = "×" + string.Format("{0,2}", shotNum);

					} else {
						mShotNumText.gameObject.SetActive(false);
						for(int i=0; shotNum > i ; i++) {
							mBallObj[i].SetActive(true);
						}
						for(int i=shotNum; mBallObj.Length > i ; i++) {
							mBallObj[i].SetActive(false);
						}
					}
					
					mCanShotNum = shotNum;
				}
			
				//残弾数が0になったらドラゴンフラグを立てる
				if( 0 == shotNum ) {
					isDrop = true;
				}
			}
			
		}
		
		fukidashiDisp( isDrop );
	}
	
	void fukidashiDisp( bool isDisp ) {
		Color pointColor = Color.white;
		
		//吹き出しの表示状態が異なっていたら書き変える
		if( isDisp != mFukidashiObj.activeSelf ) {
			mFukidashiObj.SetActive(isDisp);
		}
		
		if( isDisp ) {
			//ドラゴンの色をかえる
			pointColor = Color.red;
		}

		for( int i=mDragonObj.Length,j=0; i > j; j++ ) {
			mDragonObj[j].color = pointColor;
		}
	}
}
