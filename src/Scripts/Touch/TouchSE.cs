/*
 * Plays the chosen common sound effect when the object is pressed down while this component is
 * enabled; release does nothing.
 */
using UnityEngine;

//============================================================================
//汎用の効果音を再生するクラス
//持たせるだけで簡単に効果音が鳴ります
//============================================================================
public class TouchSE : MonoBehaviour
{
	public AudioDB.Common mTouchSE = AudioDB.Common.SE_btn_tap;

	void OnPress( bool isPressed )
	{
    if ( enabled && isPressed )
			GameContext.instance.playSE(AudioDB.Category.Common, (int)mTouchSE );
	}
}
