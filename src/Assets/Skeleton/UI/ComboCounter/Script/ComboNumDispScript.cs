/*
 * Shows an integer as a row of digit sprites, with the ones digit at index 0 on the right and
 * leading zeros hidden by the sprite name "null". Awake builds mDigit sprites from mBaseObj and
 * its clones. numUpdate redraws only when the value given to setNum has changed.
 */
using System;
using UnityEngine;

public class ComboNumDispScript : MonoBehaviour
{
    public GameObject mBaseObj;
	public int mDigit=5;
	private string mDigitStr=String.Empty;

    public UISprite[] mSprite;
    private string[]	mSpriteName;

	private int mNum;
	/// <summary>
	/// Starting at -999 makes the first update always redraw for the default value 0.
	/// </summary>
	private int mNumOld=-999;

	private float mCount;
	public string mDefaultSpriteName = "white_";

	private Vector3 mScale;
	public Vector3 mLeftPos;
	private bool mInitialized = false;

	private void Awake()
	{
		if (this.mInitialized == false)
		{
			mSprite = new UISprite[mDigit];
			mSpriteName = new string[mDigit];

			int num=this.mSprite.Length;
			Vector3 pos = Vector3.zero;
			GameObject clone=this.mBaseObj;
			// Index 0 reuses mBaseObj itself; each further digit is a clone placed one sprite
			// width further to the left.
			for (int i=0;num>i;i++)
			{
				if(i!=0)
				{
					clone = Instantiate(this.mBaseObj) as GameObject;
					clone.transform.parent = transform;
					mSpriteName[i] = "null";
				}
				else
				{
					mSpriteName[i] = "null";
				}
				this.mSprite[i] = clone.GetComponent<UISprite>();
				this.mSprite[i].spriteName = mDefaultSpriteName + "0";
				this.mSprite[i].transform.localPosition=pos;
				this.mSprite[i].transform.localScale = mBaseObj.transform.localScale;
				this.mSprite[i].transform.localRotation = mBaseObj.transform.localRotation;
				pos.x -= this.mSprite[i].width;
				// mDigitStr ends up as mDigit zeros, such as "00000", which works as a custom
				// format that pads the number to that many digits.
				this.mDigitStr += "0";
			}

			this.mScale = mBaseObj.transform.localScale;

			this.mInitialized = true;
		}
	}

	void Start()
	{
	}

	public void setNum(int n)
	{
		this.mNum=n;
	}
	void Update()
	{
		numUpdate();
	}

	//変更があったら次位牌のキャラで表示する-
	public void numUpdate()
	{
		int numNew = mNum;
		if (numNew != this.mNumOld)
		{
			int num = this.mSprite.Length;
			// マイナスにはならないハズ
			if (numNew < 0)
			{
				for (int i = 0; i < num; i++)
				{
					mSpriteName[i] = "null";
				}
			}
			else
			{
				string tmp2 = numNew.ToString(mDigitStr); 
				bool isMoreThanZero = false;
				int col=0;	//何けた目に表示されているのか 表示の位置に影響する

				// Example with mDigit 5 and the value 42: "00042" gives "null" at indexes 4, 3 and
				// 2, "white_4" at index 1 (col becomes 1) and "white_2" at index 0.
				for (int i=0; i < num-1; i++)
				{
					char tmp = tmp2[i];						//数値を一つ取り出して
					string sname = mDefaultSpriteName;
					if (!isMoreThanZero && tmp == '0')		//一番最大けた目以外は０だったらnullにする
					{
						sname = "null";
					}
					else
					{
						sname += tmp.ToString();		//そうでなければ数値をつなげて名前にする
						++col;
						isMoreThanZero = true;
					}
					mSpriteName[num-1-i] = sname;
				}
				// The ones digit is always drawn, so the value 0 still shows a single "0".
				mSpriteName[0] = mDefaultSpriteName+tmp2[num-1].ToString();

                // col equals the index of the leftmost drawn digit, so mLeftPos becomes that
                // sprite's position.
                mLeftPos = mSprite[col].transform.localPosition;
			}

			for (int i = 0; i < num; i++)
			{
				this.mSprite[i].spriteName = mSpriteName[i];
			}

			this.mNumOld = numNew;
		}
	}
    public void setColor(Color col)
    {
        int num = this.mSprite.Length;
        for (int i = 0; i < num; i++)
        {
            this.mSprite[i].color = col;
        }
    }
    public void ForceUpdate( )
    {
        // Lets a caller draw before Awake has run.
        if(mInitialized==false)
            Awake( );
        Update();
    }

}
