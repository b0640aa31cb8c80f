// The start: the tutorial's prefabs (the tutorial manager with the starter choice, the scripted stage, the how-to overlay, the guide window) and the settings panel, with the parts their code reaches
using System;
using System.Reflection;
using HutongGames.PlayMaker;
using UnityEngine;

namespace GameHost
{
	public static partial class Prefabs
	{
		static partial void RegisterTutorial()
		{
			PlayerLoop.RegisterPrefab("Tutorial/HowToWindowPrefab", HowToWindow);
			PlayerLoop.RegisterPrefab("Tutorial/TutorialMngPrefab", TutorialMng);
			PlayerLoop.RegisterPrefab("Tutorial/TutorialGamePrefab", TutorialGame);
			PlayerLoop.RegisterPrefab("Tutorial/HowToMngPrefab", HowToMng);
			PlayerLoop.RegisterPrefab("Tutorial/HowToBarPrefab", () => With(new GameObject("HowToBar"), typeof(HowToYellowBarScript)));
			PlayerLoop.RegisterPrefab("Tutorial/BrokenLinePrefab", () => With(new GameObject("BrokenLine"), typeof(BrokenLineScript)));
			PlayerLoop.RegisterPrefab("Tutorial/FukidashiPrefab", Fukidashi);
			PlayerLoop.RegisterPrefab("Tutorial/HowToArrowPrefab", () => With(new GameObject("HowToArrow"), typeof(HowToArrowDispScript)));
			PlayerLoop.RegisterPrefab("Tutorial/HowToCirclePrefab", () => new GameObject("HowToCircle"));
			PlayerLoop.RegisterPrefab("Tutorial/TutorialSummaryPrefab", TutorialSummary);
			PlayerLoop.RegisterPrefab("Panel/Menu/Config", Config);
			PlayerLoop.RegisterPrefab("Menu/DownloadProgressPrefab", DownloadProgress);
		}

		// a prefab's FSM table, made for each copy as it wakes (a copy gets an FSM of its own, not the prefab's)
		public class FsmTable : MonoBehaviour
		{
			public Action<Fsm> mTable;

			void Awake()
			{
				mTable(GetComponent<PlayMakerFSM>().Fsm);
			}
		}

		static GameObject WithTable(GameObject go, Action<Fsm> table)
		{
			go.AddComponent<FsmTable>().mTable = table;
			go.AddComponent<PlayMakerFSM>();
			return go;
		}

		static GameObject With(GameObject go, Type script)
		{
			go.AddComponent(script);
			return go;
		}

		// what the inspector gives a plain serialized object: each view field a child carrying it
		static object Parts(object owner, GameObject parent)
		{
			foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.GetValue(owner) != null)
				{
					continue;
				}
				if (f.FieldType == typeof(GameObject))
				{
					GameObject go = new GameObject(f.Name);
					go.transform.parent = parent.transform;
					f.SetValue(owner, go);
				}
				else if (typeof(Component).IsAssignableFrom(f.FieldType))
				{
					GameObject go = new GameObject(f.Name);
					go.transform.parent = parent.transform;
					f.SetValue(owner, go.AddComponent(f.FieldType));
				}
			}
			return owner;
		}

		static GameObject HowToWindow()
		{
			GameObject go = new GameObject("HowToWindow");
			HowToWinDispScript w = go.AddComponent<HowToWinDispScript>();
			w.mLineMask = new LineMask[3];
			for (int i = 0; i < w.mLineMask.Length; i++)
			{
				w.mLineMask[i] = (LineMask)Parts(new LineMask(), go);
			}
			return go;
		}

		// the tutorial manager: its FSM, and the starter choice (three characters to page through, the world map of the opening and its guide window), shown on the first step
		static GameObject TutorialMng()
		{
			GameObject mng = WithTable(new GameObject("TutorialMng"), Fsms.TutorialMng);
			GameObject go = Scenes.Child(mng, "CharSel");
			TutorialCharSelScript s = go.AddComponent<TutorialCharSelScript>();
			s.mLabel.text = "{0} / {1}";
			s.mCharacter = new selectCharacter[3];
			for (int i = 0; i < s.mCharacter.Length; i++)
			{
				GameObject chara = new GameObject("Character" + i);
				chara.transform.parent = go.transform;
				s.mCharacter[i] = (selectCharacter)Parts(new selectCharacter(), chara);
			}
			s.mWorldViewMap = (WorldViewMap)Parts(s.mWorldViewMap ?? new WorldViewMap(), go);
			s.mWindowPrefab = Resources.Load("Tutorial/HowToWindowPrefab") as GameObject;
			Button(go, "ButtonR", go, "OnClickButtonR");
			Button(go, "ButtonL", go, "OnClickButtonL");
			Button(go, "ButtonOK", go, "OnClickButtonOK");
			Button(go, "ButtonBG", go, "OnClickButtonBG");
			Button(go, "ButtonMap", go, "OnClickButtonMap");
			go.SetActive(false);
			return mng;
		}

		// the scripted stage: the guide's window and marks over the game screen, and the screen-wide button its taps go to
		static GameObject TutorialGame()
		{
			GameObject go = WithTable(new GameObject("TutorialGame"), Fsms.TutorialGame);
			TutorialGameScript s = go.AddComponent<TutorialGameScript>();
			// the game screen's controller sets itself there when it makes the copy
			Drop(s, "mGameControllerScript");
			s.mGameControllerScript = null;
			s.mWindowPrefab = Resources.Load("Tutorial/HowToWindowPrefab") as GameObject;
			s.mBarPrefab = Resources.Load("Tutorial/HowToBarPrefab") as GameObject;
			s.mBrokeLinePrefab = Resources.Load("Tutorial/BrokenLinePrefab") as GameObject;
			s.mFukidashiPrefab = Resources.Load("Tutorial/FukidashiPrefab") as GameObject;
			s.mCirclePrefab = Resources.Load("Tutorial/HowToCirclePrefab") as GameObject;
			s.mArrowPrefab = Resources.Load("Tutorial/HowToArrowPrefab") as GameObject;
			s.mSwipePrefab = Resources.Load("Tutorial/HowToArrowPrefab") as GameObject;
			Scenes.Button(s.mBGCollisionObj, null, go, "OnClickBGButton");
			return go;
		}

		// the how-to overlay over the main screen: the guide's window, the mask round the menu to tap, and the screen-wide button
		static GameObject HowToMng()
		{
			GameObject go = WithTable(new GameObject("HowToMng"), Fsms.HowToMng);
			HowToMngScript s = go.AddComponent<HowToMngScript>();
			s.mWindowPrefab = Resources.Load("Tutorial/HowToWindowPrefab") as GameObject;
			s.mCirclePrefab = Resources.Load("Tutorial/HowToCirclePrefab") as GameObject;
			// the screen-wide button is the holder's: the guide hides the dark background at times and still waits for a tap
			Scenes.Button(s.mHolderObj, null, go, "OnClickBGButton");
			return go;
		}

		static GameObject Fukidashi()
		{
			GameObject go = new GameObject("Fukidashi");
			Scenes.Child(go, "Label").AddComponent<UILabel>();
			return go;
		}

		// the summary: three pages, a tap shows the next
		static GameObject TutorialSummary()
		{
			GameObject go = new GameObject("TutorialSummary");
			TutorialSummaryScript s = go.AddComponent<TutorialSummaryScript>();
			s.mPages = new GameObject[3];
			for (int i = 0; i < s.mPages.Length; i++)
			{
				s.mPages[i] = Scenes.Child(go, "Page" + i);
			}
			Button(go, "Next", go, "OnClick");
			return go;
		}

		// the settings panel: on/off pairs for BGM, SE and the pushes, the asset download, and save
		static GameObject Config()
		{
			GameObject go = new GameObject("Config");
			PanelConfigScript s = go.AddComponent<PanelConfigScript>();
			s.mButtonBGM = Toggle(go, "BGM");
			s.mButtonSE = Toggle(go, "SE");
			s.mButtonPNSnews = Toggle(go, "PNSnews");
			s.mButtonPNSevent = Toggle(go, "PNSevent");
			s.mButtonPNSfullHp = Toggle(go, "PNSfullHp");
			s.mProgressPrefab = Resources.Load("Menu/DownloadProgressPrefab") as GameObject;
			Button(go, "DownloadButton", go, "OnClickDownload_On");
			Button(go, "SaveButton", go, "OnClickSaveConfig_On");
			return go;
		}

		static OnOffButton Toggle(GameObject panel, string name)
		{
			GameObject pair = Scenes.Child(panel, name);
			OnOffButton b = (OnOffButton)Parts(new OnOffButton(), pair);
			b.mUISpriteOn.spriteName = "config_on";
			b.mUISpriteOff.spriteName = "config_off";
			Button(pair, "On", panel, "OnClick" + name + "_On");
			Button(pair, "Off", panel, "OnClick" + name + "_Off");
			return b;
		}

		static GameObject DownloadProgress()
		{
			GameObject go = new GameObject("DownloadProgress");
			DownloadProgressScript s = go.AddComponent<DownloadProgressScript>();
			Scenes.Button(s.mAbortButton.gameObject, null, go, "OnClickDownload_Abort");
			return go;
		}
	}
}
