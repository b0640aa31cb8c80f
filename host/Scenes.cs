// The start: the scenes and prefabs that Unity's scene files would hold, built from the game's own scripts
using System;
using UnityEngine;

namespace GameHost
{
	public static class Scenes
	{
		public static void Register()
		{
			StoreBilling.Install();
			PlayerLoop.RegisterScene("Boot", BuildBoot);
			PlayerLoop.RegisterScene("BB", BuildBB);
			Prefabs.Register();
		}

		// scene "Boot": bootScript with its title parts; the managers it reaches make themselves as singletons
		public static void BuildBoot()
		{
			if (UnityEngine.Object.FindObjectOfType<GameContext>() == null)
			{
				// the scene's GameContext: what it loads itself from prefabs starts empty
				GameContext context = new GameObject("GameContext").AddComponent<GameContext>();
				context.mAudioDB = null;
				context.mBattleCalc = null;
			}
			// the managers stand in the scene before bootScript, so that they start first
			Manager<ServerManager>();
			Manager<AssetBundleManager>();
			Manager<AssetBundleDownLoader>();
			Manager<TextManager>();
			CommonDialog.GetInstance();
			ConnectingScreen.GetInstance();
			GameObject root = new GameObject("Boot");
			root.AddComponent<bootScript>();
		}

		static void Manager<T>() where T : MonoBehaviour
		{
			if (UnityEngine.Object.FindObjectOfType<T>() == null)
			{
				new GameObject(typeof(T).Name).AddComponent<T>();
			}
		}

		// scene "BB": the sequence FSM that switches between the main screen and the game screen
		public static void BuildBB()
		{
			GameObject root = new GameObject("BB");
			PlayMakerFSM fsm = root.AddComponent<PlayMakerFSM>();
			Fsms.SceneController(fsm.Fsm);
			SceneControllerScript scene = root.AddComponent<SceneControllerScript>();
			scene.mFSM = fsm;
		}
	}
}
