/*
 * A serializable counter for a result label: it keeps the label's design-time text as a format
 * template and writes an animated number into it, always with three decimals. Call init first,
 * then setTime to set the range and duration, dispStart to show the base object, and CountUp every
 * frame.
 */
using UnityEngine;

/*-----------------------------------------------------------
 * @brief	: バトル結果数字カウントクラス
-----------------------------------------------------------*/
[System.Serializable]
public class EVResultNumDisp
{
	public GameObject mBaseObj;
	public UILabel mLabel;
	public string mText;
	public Util.CountUp mCountUp;
	private float mNum;

/*-----------------------------------------------------------
 * @brief  : 初期設定
-----------------------------------------------------------*/
	public void init()
	{
		mNum = 0.0f;
		mText = mLabel.text;
		mLabel.text = string.Format( mText, mNum.ToString( "f3" ) );
		mBaseObj.SetActive( false );
	}

/*-----------------------------------------------------------
 * @brief  : 待ち時間セット
-----------------------------------------------------------*/
	public void setTime( float f, float t, float _count )
	{
		mCountUp.init( f, t, _count );	// 0からt数字カウントする
		mNum = t;
	}
	
/*-----------------------------------------------------------
 * @brief  : ベースオブジェアクティブする
-----------------------------------------------------------*/
	public void dispStart()
	{
		mBaseObj.SetActive( true );
	}

/*-----------------------------------------------------------
 * @brief  : カウントUP
-----------------------------------------------------------*/
	public void CountUp()
	{
		if( mLabel != null ){
			float f = mCountUp.get();
			// "f3" gives three decimals, so 12.5 shows as 12.500.
			mLabel.text = string.Format( mText, f.ToString("f3") );
		}
	}
}
