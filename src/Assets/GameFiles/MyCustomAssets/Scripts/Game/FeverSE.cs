using UnityEngine;

[System.Serializable]
public class FeverSE
{
	private float mCount;						// カウント.
	
	private int mNum = 3;						// 繰り返し回数.
	
	// Update is called once per frame
	public void update()
	{
		// Starts at 0, so the first sound plays at once and two more follow 0.2 s apart.
		if( mNum > 0 ){							// 繰返し有効区間.
			mCount -= Time.deltaTime;
			
			if( 0 > mCount ){					// カウントが負数になった.
				GameContext.instance.playSE( AudioDB.Category.Game, 13 );
				mNum--;
				mCount = 0.2f;					// カウント補充.
			}
		}
	}
}
