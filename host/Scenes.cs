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
				context.gameObject.AddComponent<AudioListener>();
				context.mAudioDB = null;
				context.mBattleCalc = null;
				// the tab holder: made under the main screen's "holderTop" when a tab needs it (getTabHolder)
				context.mTabHolder = null;
			}
			// the managers stand in the scene before bootScript, so that they start first
			Manager<ServerManager>();
			Manager<AssetBundleManager>();
			Manager<AssetBundleDownLoader>();
			Manager<TextManager>();
			// the store's receiver: Purchase answers through it to PurchaseManager
			Manager<PurchaseManager>();
			CommonDialog.GetInstance();
			ConnectingScreen.GetInstance();
			GameObject root = UiRoot("Boot");
			bootScript boot = root.AddComponent<bootScript>();
			boot.bootRoot.AddComponent<TweenAlpha>().enabled = false;
			Button(boot.titleRoot, "TitleButton", root, "ClickTitle");
			Button(boot.titleRoot, "TakeOverButton", root, "TakeOverClick");
			Button(boot.acceptablePolicyButton.gameObject, "PolicyButton", root, "AcceptablePolicyClick");
			Button(boot.takeOverRoot, "ReturnButton", root, "TakeOverReturnClick");
			// the slide between the title and the take-over screen tells the boot script when it has played
			boot.takeOverFrontTween.enabled = false;
			boot.takeOverFrontTween.eventReceiver = root;
			boot.takeOverFrontTween.callWhenFinished = "TitleToTakeOverMoveAnimEnd";
			NameEntry.NameEntryController entry = boot.mInputNamePanel;
			UIInput input = entry.GetComponentInChildren<UIInput>(true);
			input.label = entry.transform.Find("mName").GetComponent<UILabel>();
			input.eventReceiver = entry.gameObject;
			Button(entry.gameObject, "OkButton", entry.gameObject, "OK");
			Button(entry.gameObject, "HomeButton", entry.gameObject, "ShowPullDown");
			GameObject takeOver = Child(boot.takeOverRoot, "TakeOver");
			TakeOverScript script = takeOver.AddComponent<TakeOverScript>();
			Input(script.passwordSettingLabel, takeOver, "InputTextPaswordSettingEnter");
			Input(script.passwordRecomSettingLabel, takeOver, "InputTextPaswordReconfirmSettingEnter");
			Input(script.takeOverSendIdLabel, takeOver, "InputTextTakeOverSendIdEnter");
			Input(script.takeOverSendPasswordLabel, takeOver, "InputTextTakeOverSendIdEnter");
			Button(script.takeOverButton.gameObject, null, takeOver, "TakeOverClick");
			Button(script.takeOverPasswordSettingButton.gameObject, null, takeOver, "TakeOverPasswordSettingClick");
		}

		// the NGUI root of a scene: its camera sees the screen
		static GameObject UiRoot(string name)
		{
			GameObject root = new GameObject(name);
			root.AddComponent<UIRoot>();
			root.AddComponent<Camera>();
			root.AddComponent<UICamera>();
			return root;
		}

		public static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}

		// a button as the scene holds it: a tap sends the function's name to the target
		public static GameObject Button(GameObject parent, string name, GameObject target, string function)
		{
			GameObject go = name == null ? parent : Child(parent, name);
			// a button the game greys out (ButtonToggleComponent) has the game's own button message, the kind it switches off
			if (go.GetComponent<ButtonToggleComponent>() != null)
			{
				UIButtonMessage_bis own = go.AddComponent<UIButtonMessage_bis>();
				own.target = target;
				own.functionName = function;
				return go;
			}
			UIButtonMessage message = go.AddComponent<UIButtonMessage>();
			message.target = target;
			message.functionName = function;
			return go;
		}

		// an input on a label: its submit sends the function's name to the receiver
		public static UIInput Input(UILabel label, GameObject receiver, string function)
		{
			UIInput input = label.gameObject.AddComponent<UIInput>();
			input.eventReceiver = receiver;
			input.functionName = function;
			return input;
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
			GameObject root = UiRoot("BB");
			PlayMakerFSM fsm = root.AddComponent<PlayMakerFSM>();
			Fsms.SceneController(fsm.Fsm);
			SceneControllerScript scene = root.AddComponent<SceneControllerScript>();
			UnityEngine.Object.DestroyImmediate(scene.mFSM.gameObject);
			scene.mFSM = fsm;
			MainScreenScript main = scene.mMainScreen.gameObject.AddComponent<MainScreenScript>();
			main.mMainBackGroundCtrlScript.mMypageBgStr = "MypageBgPrefab";
			// my page's help button, as the menu tabs' own
			Button(main.mPanelAddStatScript.mHelpButton, null, main.mPanelAddStatScript.gameObject, "OnClickHelp");
			// the list's panel: what a quest's stamina panel opens under
			main.gameObject.AddComponent<UIPanel>();
			Child(main.gameObject, "holderTop");
			// the bottom menu: a button a tab
			GameObject menu = Child(main.gameObject, "Menu");
			// the tabs _Battle to _Other in their order, as MainScreenScript counts them, then my page's
			main.mMenuButtonScript = new MenuButtonScript[(int)PanelState._Stat._Other];
			foreach (PanelState._Stat stat in new[] { PanelState._Stat._Battle, PanelState._Stat._Quest, PanelState._Stat._Card, PanelState._Stat._Gacha, PanelState._Stat._Menu, PanelState._Stat._Other, PanelState._Stat._MyPage })
			{
				// named as the scene names them: HowToMngScript finds "buttonGacha"
				GameObject button = Child(menu, "button" + stat.ToString().TrimStart('_'));
				MenuButtonScript script = button.AddComponent<MenuButtonScript>();
				script.mPanelButtonState.mStat = stat;
				Button(button, null, button, "OnClickButton");
				if (stat <= PanelState._Stat._Other)
				{
					main.mMenuButtonScript[(int)stat - 1] = script;
				}
			}
			GameObject game = scene.mGameScreen.gameObject;
			Fsms.GameScreen(game.AddComponent<PlayMakerFSM>().Fsm);
			GameScreen.Build(game.AddComponent<GameControllerScript>());
			// the login report runs while the scene's ReportScreen state does
			GameObject report = Child(root, "ReportScreen");
			Fsms.ReportScreen(report.AddComponent<PlayMakerFSM>().Fsm);
			report.AddComponent<ReportScreenScript>();
			report.SetActive(false);
			fsm.Fsm.GetState("ReportScreen").AddAction(new HutongGames.PlayMaker.Actions.ActivateGameObject { gameObject = report });
		}
	}
}
