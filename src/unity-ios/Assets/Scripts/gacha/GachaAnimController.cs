/*
 * Plays the gacha reveal animation as a fixed sequence of cuts and then hands control back to the
 * owning controller. Restart binds one Cut to each named child under Anim, reads the rarity of
 * every drawn card from the controller's card list and picks a scenario: an array of cut indices
 * that ends in C_INVALID. Update then drives the current cut each frame, moves to the next entry
 * when the cut stops playing, and calls GoToResult once it reaches the terminator.
 * SetGachaController must run before Restart, and Restart must run before any Update reads the
 * scenario.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Gacha
{
	public class GachaAnimController : MonoBehaviour
	{
		/// <summary>
		/// Each value is the index into mCuts of the child named at the same position in Restart's
		/// tCuts array, so the two orders must change together; C_INVALID marks the end of a
		/// scenario.
		/// </summary>
		enum CUT_NAME
		{
			C_01 = 0,
			C_02 = 1,
			C_03_B = 2,
			C_05_B = 3,
			C_06_B = 4,
			C_03_A = 5,	//やや弱い
			C_05_A = 6,
			C_06_A = 7,
			C_04 = 8,
			C_05_C = 9,	//これは強い
			C_06_C = 10,
			C_05_EX = 11,
			C_06_EX = 12,
			C_INVALID = -1
		};

		private Cut[] mCuts;
		private int mIndex;
		private int mMaxRarity;
		private CUT_NAME[] mScenario;
		public GachaController mGachaController;
		private bool mGoNext;
		private Transform mRoot;

		public static GachaAnimController CreateGachaAnim ()
		{
			Debug.Log ("CreateGachaAnim");
			GameObject tPrefab = Resources.Load ("GachaAnimPrefab") as GameObject;
			GameObject tGameObject = GameObject.Instantiate (tPrefab) as GameObject;
			GachaAnimController tGachaAnimController = tGameObject.GetComponent<GachaAnimController> ();

			return tGachaAnimController;
		}
		public void SetGachaController(GachaController gc)
		{
			mGachaController = gc;
		}
		// Use this for initialization
		void Awake ()
		{
		
		}
		
		// Use this for initialization
		void Start ()
		{
		
		}
		
		public void Restart ()
		{
			string[] tCuts = { "01", "02", "03_B", "05_B", "06_B", "03_A", "05_A", "06_A", "04", "05_C", "06_C", "05_EX", "06_EX" };
			mCuts = new Cut[tCuts.Length];

			for (int i = 0; i < tCuts.Length; i++)
			{
				mCuts [i] = new Cut ();
				mCuts [i].SetHolder (transform.FindChild ("Anim/cut_" + tCuts [i]));
				mCuts [i].Reset ();
			}

			//カードリストを取り出し演出を決定する
			ArrayList tCardList = mGachaController.GetCardList ();
			mMaxRarity = 1;
			for (int i = 0; i < tCardList.Count; i++)
			{
				Hashtable tCard = tCardList [i] as Hashtable;
				int tRarity = 0;
				// A missing or non-numeric rarity leaves tRarity at 0, and integer division
				// buckets the rest: "45" gives 2, and "70" gives 3 after the cap. Because
				// mMaxRarity starts at 1, buckets 0 and 1 pick the same scenario.
				int.TryParse(tCard ["rarity"] as string, out tRarity);
				tRarity /= 20; //20 に１ランク
				if (tRarity > 3) {
					tRarity = 3;
				}
				if (tRarity > mMaxRarity) {
					mMaxRarity = tRarity;
				}
			}

			//モンスターのなかに弱が一枚もない以下演出
			if (mMaxRarity <= 1) {
				mScenario = new CUT_NAME[5];
				mScenario [0] = CUT_NAME.C_01;
				mScenario [1] = CUT_NAME.C_03_A;
				mScenario [2] = CUT_NAME.C_05_A;
				mScenario [3] = CUT_NAME.C_06_A;
				mScenario [4] = CUT_NAME.C_INVALID;
			}
		
			//最大が弱の場合
			if (mMaxRarity == 2) {
				mScenario = new CUT_NAME[6];
				mScenario [0] = CUT_NAME.C_01;
				mScenario [1] = CUT_NAME.C_02;
				mScenario [2] = CUT_NAME.C_03_B;
				mScenario [3] = CUT_NAME.C_05_B;
				mScenario [4] = CUT_NAME.C_06_B;
				mScenario [5] = CUT_NAME.C_INVALID;
			}

			//ランダムに演出決定
			if (mMaxRarity == 3) {
				// Range(0, 100) yields 0 to 99, so 69 of the 100 values take the C_04 branch and
				// 31 take the EX branch.
				int tRand = UnityEngine.Random.Range (0, 100);
				if(tRand > 30){
					mScenario = new CUT_NAME[7];
					mScenario [0] = CUT_NAME.C_01;
					mScenario [1] = CUT_NAME.C_02;
					mScenario [2] = CUT_NAME.C_03_B;
					mScenario [3] = CUT_NAME.C_04;
					mScenario [4] = CUT_NAME.C_05_C;
					mScenario [5] = CUT_NAME.C_06_C;
					mScenario [6] = CUT_NAME.C_INVALID;
				}else{
					mScenario = new CUT_NAME[6];
					mScenario [0] = CUT_NAME.C_01;
					mScenario [1] = CUT_NAME.C_03_A;
					mScenario [2] = CUT_NAME.C_05_EX;
					mScenario [3] = CUT_NAME.C_06_EX;
					mScenario [4] = CUT_NAME.C_INVALID;
					mScenario [5] = CUT_NAME.C_INVALID;
				}
			}

			mIndex = 0;
			mCuts [(int)mScenario [mIndex]].StartAnim ();
		}

		// Update is called once per frame
		void Update ()
		{
			this.transform.localPosition = new Vector3(0, -606, 0);

            if ((int)mScenario[mIndex] < 0)
		    {
		        return;
		    }
		    mCuts[(int)mScenario[mIndex]].Update();
            if (!mCuts[(int)mScenario[mIndex]].IsPlaying()) {
				// Every scenario ends with C_INVALID, so looking one entry past a valid current
				// cut stays inside the array.
				if ((int)mScenario [mIndex + 1] >= 0) { //次まだあるか？
					mCuts [(int)mScenario [mIndex]].StopAnim ();
					mIndex++;
					Debug.Log ("GoToNextScene:" + mScenario [mIndex]);
					mCuts [(int)mScenario [mIndex]].StartAnim ();
				} else {
					// mIndex is not advanced here, so this call repeats every frame while the
					// object stays active; GachaController.GoToResult returns early once the
					// result scene is active.
					mGachaController.GoToResult ();
					return;
				}
			}
			if (ConnectingScreen.IsShowDialog ()) {
				ConnectingScreen.HideIndicator ();
			}
		}

		public void GoToResult ()
		{
			mGachaController.GoToResult ();
		}
	}
}
