/*
 * Helper for one star row of a result display. init stores the target number and the label
 * template, setTime prepares the count-up, dispStart shows the star effect, and CountUp writes the
 * current value into the label. As a plain serializable class its Update runs only when an owning
 * script calls it.
 */
using UnityEngine;
using Util;

[System.Serializable]
public class starDisp {
	/// <summary>
	/// 表示するオブジェクトの下地
	/// </summary>
	public GameObject						mBaseObj;
	/// <summary>
	/// 「★」
	/// </summary>
	public UISprite							mSprite;
	/// <summary>
	/// スターのエフェクト
	/// </summary>
	public UISprite							mStarEffect;
	
	/// <summary>
	/// カウントアップ
	/// </summary>
	public Util.CountUp						mCountUp;

	/// <summary>
	/// もしLabelを使う場合
	/// </summary>
	public UILabel							mLabel;
	private string							mLabelText;
	
	private int								mNum;
	public bool								mIsDisp;

	/// <summary>
	/// ★に変わるタイミング
	/// </summary>
	public TweenColor						mColor;
	
	//---------------------------------------------------

	private float							mCount = -1.0f;

	/// <summary>
	/// n becomes the count-up target; the label's current text is kept as a format template, and
	/// the label is reset to show 0.
	/// </summary>
	public void init(bool isDisp, int n) {
		int maxBall = GameContext.instance.mPlayerStat._ball;

		mNum = n;

		if( null != mLabel ) {
			mLabelText = mLabel.text;
			mLabel.text = string.Format(mLabelText, "0");
		}
		mStarEffect.gameObject.SetActive(false);

		mIsDisp = isDisp;
	}
	
	/// <summary>
	/// メーターが0から最大値に成るまでのかかる時間
	/// </summary>
	public void setTime( float _count )
	{
		// The count-up range is 0 to the n given to init.
		mCountUp.init(0.0f, mNum, _count);
	}

	/// <summary>
	/// 表示スタート
	/// </summary>
	public void dispStart()
	{
		if( mIsDisp ) {
			mStarEffect.spriteName = "result_star_01";
			mStarEffect.gameObject.SetActive(true);
			// After 0.25 s, Update swaps the star sprite.
			mCount = 0.25f;
		}
	}

	/// <summary>
	/// カウントアップ
	/// </summary>
	public void CountUp() {
		// With no label assigned, the count-up still runs but nothing is shown.
		if( null != mLabel ) {
			int num = (int)mCountUp.get();
			mLabel.text = string.Format(mLabelText, num.ToString());
		}
	}

	public void setColor()
	{
		mColor.enabled = true;
	}

	/// <summary>
	/// 星が瞬く
	/// </summary>
	public void Update()
	{
		// mCount starts at -1, so the timer runs only after dispStart has set it positive.
		if( 0.0f < mCount ) {
			mCount -= Time.deltaTime;
			if( 0.0f > mCount ) {
				if( mIsDisp ) {
					mSprite.spriteName = "result_star_01";
				}
			}
		}
	}
}
