/*
 * A bonus target that reacts to a ball. On collision it reports to the game controller, spawns
 * effects and a sound, and blinks its sprite for two seconds, while its holder swings sideways
 * each frame. Start finds the controller on the AnchorGameScreen object when none is assigned and
 * records the holder's rest position for the swing.
 */
using System;
using UnityEngine;

public class ChackerScript : MonoBehaviour
{
	public GameControllerScript mCtrl;

	public GameObject kirakiraObj;

	public GameObject mHolderObj;

	public UISprite mSprite;

	public string[] mName;

	private TargetControllerScript._PIN mPin = TargetControllerScript._PIN._CHACKER;

	private float mBias = 0.015f;

	private string mSpriteName;

	private float mCount;

	public TweenAlpha mAlpha;

	public float mSwingTime;

	private float mMoveBias;

	private Vector3 mPos;

	private void Awake()
	{
	}

	private void Start()
	{
		if (mCtrl == null)
		{
			GameObject gameObject = GameObject.Find("AnchorGameScreen");
			if ((bool)gameObject)
			{
				mCtrl = gameObject.GetComponent<GameControllerScript>();
			}
		}
		mPos = mHolderObj.transform.localPosition;
		mSpriteName = mName[0];
	}

	private void Update()
	{
		mCount -= Time.deltaTime * Time.timeScale;
		if (mCount > 0f)
		{
			// mCount is counted in 1/60 s units, and bit 8 flips every 8 units. While mCount is
			// positive the sprite alternates between mName[0] and mName[1] about every 0.13 s.
			int num = (int)(mCount * 60f);
			string text = mName[0];
			if ((num & 8) != 0)
			{
				text = mName[1];
			}
			if (mSpriteName != text)
			{
				mSprite.spriteName = text;
				mSpriteName = text;
			}
		}
		mSwingTime += GameContext.instance.deltaTime * 60f;
		Vector3 vector = mPos;
		// mSwingTime grows by 60 per second, so one full sine cycle takes 2 / 0.015 ≈ 133 units,
		// about 2.2 s. The swing width is mMoveBias, which is 0 until setMoveBias is called.
		float num2 = (float)Math.PI * mSwingTime * mBias;
		vector.x += Mathf.Sin(num2) * mMoveBias;
		mHolderObj.transform.localPosition = vector;
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "ball")
		{
			// Skill_BATTLING and Skill_BATTLING_End bracket the controller calls made for this
			// pin.
			mCtrl.Skill_BATTLING(mPin);
			mCtrl.getChacker(collision.gameObject);
			makeEffect(base.transform.parent.transform.position);
			kiraMake();
			GameContext.instance.playSE(AudioDB.Category.Game, 28);
			mCount = 2f;
			mAlpha.Restart();
			mCtrl.Skill_BATTLING_End();
		}
	}

	private void makeEffect(Vector3 pos)
	{
		mCtrl.mEffectManagerScript.makeFeverChargeEffect(pos);
	}

	private void kiraMake()
	{
		// The sparkle is parented to the holder and placed at its origin, so it follows the swing.
		GameObject gameObject = UnityEngine.Object.Instantiate(kirakiraObj) as GameObject;
		gameObject.transform.parent = mHolderObj.transform;
		gameObject.transform.position = gameObject.transform.position;
		gameObject.transform.localPosition = Vector3.zero;
	}

	public void setMoveBias(float bias)
	{
		mMoveBias = bias;
	}
}
