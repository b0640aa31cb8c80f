// The start: the tutorial's prefabs (the starter choice screen and its guide window), with the parts their code reaches
using System;
using System.Reflection;
using UnityEngine;

namespace GameHost
{
	public static partial class Prefabs
	{
		static partial void RegisterTutorial()
		{
			PlayerLoop.RegisterPrefab("Tutorial/HowToWindowPrefab", HowToWindow);
			PlayerLoop.RegisterPrefab("Tutorial/TutorialMngPrefab", TutorialMng);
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

		// the starter choice: three characters to page through, the world map of the opening and its guide window
		static GameObject TutorialMng()
		{
			GameObject go = new GameObject("TutorialMng");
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
			return go;
		}
	}
}
