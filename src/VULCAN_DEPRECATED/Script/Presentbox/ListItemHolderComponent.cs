/*
 * Slides a list item horizontally with its TweenPosition, 640 units in or out from either side,
 * always in local x with y and z at zero. Each slide sets isAnimation to true. Only
 * OnFinishAnimation clears it, so it must be called when the tween ends or scrolling stays frozen.
 */
using UnityEngine;

namespace Presentbox
{
	/// <summary>
	/// スクロール等アニメーションを適用するアイテムがコイツになる
	/// </summary>
	public class ListItemHolderComponent : MonoBehaviour 
	{
		//アニメーション中はTRUEにしてスクロールは凍結される
		public bool isAnimation = false;

		/// <summary>
		/// 画面右側からスクロールインするアニメーションを再生する
		/// </summary>
		public void ScrollInFromRight()
		{
			// Set before the tween starts, so the freeze covers the whole slide.
			this.isAnimation = true;
			TweenPosition tp = GetComponent<TweenPosition>();
			// Rewinds the tween before new endpoints are set, so PlayForward runs from the new
			// start rather than continuing the previous slide.
			tp.ResetToBeginning();
			tp.from = new Vector3( 640f , 0f , 0f );
			tp.to = new Vector3( 0f , 0f , 0f );
			tp.PlayForward();
		}

		/// <summary>
		/// 画面右側へスクロールアウトするアニメーションを再生する
		/// </summary>
		public void ScrollOutToRight()
		{
			this.isAnimation = true;
			TweenPosition tp = GetComponent<TweenPosition>();
			tp.ResetToBeginning();
			tp.from = new Vector3( 0f , 0f , 0f );
			tp.to = new Vector3( 640f , 0f , 0f );
			tp.PlayForward();
		}

		/// <summary>
		/// 画面左側からスクロールインするアニメーションを再生する
		/// </summary>
		public void ScrollInFromLeft()
		{
			this.isAnimation = true;
			TweenPosition tp = GetComponent<TweenPosition>();
			tp.ResetToBeginning();
			tp.from = new Vector3( -640f , 0f , 0f );
			tp.to = new Vector3( 0f , 0f , 0f );
			tp.PlayForward();
		}

		/// <summary>
		/// 画面左側へスクロールアウトするアニメーションを再生する
		/// </summary>
		public void ScrollOutToLeft()
		{
			this.isAnimation = true;
			TweenPosition tp = GetComponent<TweenPosition>();
			tp.ResetToBeginning();
			tp.from = new Vector3( 0f , 0f , 0f );
			tp.to = new Vector3( -640f , 0f , 0f );
			tp.PlayForward();
		}

		//アニメーション終了通知
		public void OnFinishAnimation()
		{
			this.isAnimation = false;
		}
	}
}
