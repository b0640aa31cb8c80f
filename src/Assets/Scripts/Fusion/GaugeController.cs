/*
 * Shows a percentage as the bar's x scale. SetValue wraps its input modulo 100, while SetTarget
 * animates mSpeed units per frame, wrapping past 100 and landing on mTarget % 100.
 */
using UnityEngine;

namespace Fusion
{
	public class GaugeController : MonoBehaviour {
		[SerializeField]Transform mBar;

		int mValue;
		int mTarget;
		int mCnt=-1;
		int mSpeed=2;

		void Awake () {
			if( mBar == null ) {
				mBar = transform.FindChild("Bar");
			}
		}

		void Start () {
		
		}

		void Update () {
			if( mCnt > 0 ) {
				--mCnt;
				mValue += mSpeed;
				if( mCnt == 0 ) {
					mValue = mTarget % 100;
					SetFill( mValue/100.0f );
				} else {
					mValue = mValue % 100;
					SetFill( mValue/100.0f );
				}
			}
		}


		void SetFill( float ratio ) {
			mBar.localScale = new Vector3( ratio, 1.0f, 1.0f );
		}

		public void SetValue( int value ) {
			mCnt   = -1;
			mValue = value % 100;
			SetFill( mValue/100.0f );
		}
		public void SetValue2( int value ) {
			mCnt   = -1;
			mValue = value % 1000;
			SetFill( mValue/1000.0f );
		}

		public void SetFull() {
			mCnt   = -1;
			SetFill( 1.0f );
		}

		public void SetTarget( int value ) {
			mTarget = value;
			// Frame count for the animation: from 20 to a target of 150, this gives 65 frames
			// ending at 50.
			mCnt = (mTarget-mValue)/mSpeed;
		}
	}
}
