// The start: the game screen's parts that the BB scene file holds (enemies, targets, the player's launcher and shots), built on the scripts' made-up parts
using System;
using System.Reflection;
using UnityEngine;

namespace GameHost
{
	public static class GameScreen
	{
		// the pins and boxes in TargetControllerScript's pinTbl order
		static readonly string[] sTargets = {
			"pinB", "pinR", "pinG", "pinP", "chacker", "barB", "barR", "barG", "pinG2", "pinG3", "pinG4", "pinG5", "pinS", "pinK", "pinT",
			"coinGld", "coinSc", "coinFev", "boxGld", "boxSc", "boxFev", "boxEv", "life", "chackerBig",
		};

		public static void Build(GameControllerScript game)
		{
			foreach (string name in sTargets)
			{
				string path = "Game/Target/" + name;
				PlayerLoop.RegisterPrefab(path, () => Target(name));
			}
			PlayerLoop.RegisterPrefab("Game/TargetHolder", () => {
				TargetHolderScript holder = new GameObject("TargetHolder").AddComponent<TargetHolderScript>();
				holder.mReboneTargetEffectPrefab = Resources.Load("Game/Effect") as GameObject;
				return holder.gameObject;
			});
			PlayerLoop.RegisterPrefab("Game/HormingCoin", () => Filled(HormingCoin));
			PlayerLoop.RegisterPrefab("Game/LifeGauge", () => Filled(() => new GameObject("LifeGauge").AddComponent<EnemyStatusDispScript>().gameObject));
			PlayerLoop.RegisterPrefab("Game/Ball", Ball);
			PlayerLoop.RegisterPrefab("Game/BallManager", () => new GameObject("BallManager"));
			PlayerLoop.RegisterPrefab("Game/Effect", () => new GameObject("Effect"));
			PlayerLoop.RegisterPrefab("Game/CutIn", () => Filled(() => new GameObject("CutIn").AddComponent<CutInScript>().gameObject));
			PlayerLoop.RegisterPrefab("Demo/OpeningDemoPrefab", () => new GameObject("OpeningDemo").AddComponent<OpeningDemoController>().gameObject);

			// the scene's opening demo state plays the quest's demo, which sends "ok" when it ends
			PlayMakerFSM scene = game.transform.parent.GetComponent<PlayMakerFSM>();
			scene.Fsm.GetState("OpeningDemo").AddAction(new Fsms.MakePrefab { Path = "Demo/OpeningDemoPrefab" });

			// the enemies: four in a row, their places in front and behind
			PlayerLoop.FillSerializedFields = false;
			EnemyControllerScript enemies = game.mEnemyControllerObject.AddComponent<EnemyControllerScript>();
			enemies.mPlayerScript = game.mPlayerScript;
			enemies.mEnemyHolder = Scenes.Child(enemies.gameObject, "mEnemyHolder").transform;
			enemies.mEnemyStock = new GameObject[4];
			enemies.mFrontPosition = new PointList[4];
			enemies.mRearPosition = new PointList[4];
			enemies.mLifeGaugePos = new Vector3[4];
			enemies.mLifeGaugePrefab = Resources.Load("Game/LifeGauge") as GameObject;
			for (int i = 0; i < enemies.mEnemyStock.Length; i++)
			{
				GameObject enemy = Scenes.Child(enemies.mEnemyHolder.gameObject, "Enemy" + i);
				NormalEnemyScript script = enemy.AddComponent<NormalEnemyScript>();
				script.mEnemyControllerScript = enemies;
				script.mPlayerScript = game.mPlayerScript;
				script.mWaitingScale = AnimationCurve.Linear(0f, 1f, 1f, 1f);
				script.mWaitingXpos = AnimationCurve.Linear(0f, 0f, 1f, 0f);
				script.mWaitingYpos = AnimationCurve.Linear(0f, 0f, 1f, 0f);
				enemy.SetActive(false);
				enemies.mEnemyStock[i] = enemy;
				enemies.mFrontPosition[i] = Row(i + 1, 100f);
				enemies.mRearPosition[i] = Row(i + 1, 200f);
				enemies.mLifeGaugePos[i] = new Vector3(-240f + 160f * i, 300f, 0f);
			}

			// the targets: the prefab of each pin, the holder they are made in
			TargetControllerScript targets = game.mTargetControllerScript;
			targets.mScrpt = game;
			targets.mTargets = new GameObject[sTargets.Length];
			for (int i = 0; i < sTargets.Length; i++)
			{
				targets.mTargets[i] = Resources.Load("Game/Target/" + sTargets[i]) as GameObject;
			}
			targets.mTargetHolderPrefab = Resources.Load("Game/TargetHolder") as GameObject;
			targets.mTargetGroup = null;

			// the player: the launcher and its balls
			PlayerScript player = game.mPlayerScript;
			player.mGameControllerScript = game;
			player.mTargetControllerScript = targets;
			player.mFacePlate = new facePlate[6];
			for (int i = 0; i < player.mFacePlate.Length; i++)
			{
				GameObject face = Scenes.Child(player.gameObject, "Face" + i);
				player.mFacePlate[i] = new facePlate { mTextureFace = face.AddComponent<UITexture>(), mColor = face.AddComponent<TweenColor>() };
			}
			LauncherScript launcher = player.mLauncherScript;
			launcher.mBallObject = Resources.Load("Game/Ball") as GameObject;
			launcher.mFireBallObject = launcher.mBallObject;
			launcher.mRainbowBallObject = launcher.mBallObject;
			// the muzzle sits on the swinging gun, turned to the field (the gun swings from 120 to 240 degrees): a ball leaves where the gun points
			launcher.mGunPoint.transform.parent = launcher.mGunPodObject.transform;
			launcher.mGunPoint.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
			game.mBallManagerPrefab = Resources.Load("Game/BallManager") as GameObject;
			game.mSkillManagerScript.mCutInSmallScript.mCutInOBject = Resources.Load("Game/CutIn") as GameObject;
			game.mDamageMarkObject = Resources.Load("Game/Effect") as GameObject;
			game.mExplosionObj = game.mDamageMarkObject;
			game.mFireObj = game.mDamageMarkObject;
			game.mEffectManagerScript.mHormingCoinPrefab = Resources.Load("Game/HormingCoin") as GameObject;
			game.mEffectManagerScript.mHormingFeverPrefab = game.mEffectManagerScript.mHormingCoinPrefab;

			// the parts below the depth the engine fills: the scene holds them all, and a script named twice is the same one
			for (int pass = 0; pass < 8 && Fill(game.gameObject); pass++)
			{
			}
			PlayerLoop.FillSerializedFields = true;
			// each enemy makes its own life gauge
			foreach (GameObject enemy in enemies.mEnemyStock)
			{
				enemy.GetComponent<NormalEnemyScript>().mEnemyStatusDispScript = null;
			}

			// the score, the coins and the items dropped
			ScoreDispScript score = game.mScoreDispScript;
			score.mScoreTextDisp = new ScoreTextDisp[3];
			for (int i = 0; i < score.mScoreTextDisp.Length; i++)
			{
				GameObject text = Scenes.Child(score.gameObject, new[] { "Score", "Coin", "Item" }[i]);
				score.mScoreTextDisp[i] = new ScoreTextDisp { mScoreText = text.AddComponent<UILabel>(), mTweenScale = text.AddComponent<TweenScale>() };
			}

			// the play area takes the tap that shoots (a touch anywhere on it)
			GameObject shot = Scenes.Button(game.gameObject, "ShotButton", player.gameObject, "OnClickButton");
			shot.AddComponent<BoxCollider>().size = new Vector3(640f, 1136f, 1f);
			shot.AddComponent<TouchArea>();
			// the fever gauge: a finger put down on it when it is full starts the fever's swipe, else it shoots
			Scenes.Button(player.mGaugeObject.mGaugeObject, null, player.gameObject, "OnClickFeverButton").GetComponent<UIButtonMessage>().trigger = UIButtonMessage.Trigger.OnPress;
			// the pause button in the screen's corner
			Scenes.Button(game.gameObject, "PauseButton", game.mPauseScript.gameObject, "OnClickPause");

			// the numbers copy their first digit; the background walks and stops by its two clips; the bottom's fire is a particle
			foreach (ComboNumDispScript number in game.GetComponentsInChildren<ComboNumDispScript>(true))
			{
				Prefabs.Number(number);
			}
			BackgroundAnimationScript bg = game.mBackgroundAnimationScript;
			bg.anim = new[] { "BgWait", "BgWalk" };
			Animation anim = bg.gameObject.AddComponent<Animation>();
			foreach (string clip in bg.anim)
			{
				anim.AddClip(new AnimationClip(clip, 1f), clip);
			}
			anim.clip = new AnimationClip(bg.anim[1], 1f);
			game.mBottomPartsCtrlScript.mParticle.AddComponent<ParticleSystem>();
		}

		static bool Fill(GameObject root)
		{
			bool made = false;
			Assembly own = typeof(GameControllerScript).Assembly;
			foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				for (Type t = mb.GetType(); t != null && t.Assembly == own; t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						Type ft = f.FieldType;
						if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(HideInInspector), false))
						{
							continue;
						}
						if (ft.IsClass && ft.Assembly == own && ft.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
						{
							// a serialized plain class of the game: its view parts are children of the script's object
							if (f.GetValue(mb) == null)
							{
								f.SetValue(mb, Activator.CreateInstance(ft));
							}
							made |= FillPlain(f.GetValue(mb), mb.gameObject, root, own);
							continue;
						}
						if (ft != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract || ft == typeof(Component)))
						{
							continue;
						}
						if (f.GetValue(mb) as UnityEngine.Object != null)
						{
							continue;
						}
						Component shared = ft.Assembly != own ? null : root.GetComponentInChildren(ft, true);
						if (shared != null)
						{
							f.SetValue(mb, shared);
							continue;
						}
						GameObject part = Scenes.Child(mb.gameObject, f.Name);
						f.SetValue(mb, ft == typeof(GameObject) ? (object)part : ft == typeof(Transform) ? part.transform : part.AddComponent(ft));
						made = true;
					}
				}
			}
			return made;
		}

		static bool FillPlain(object owner, GameObject parent, GameObject root, Assembly own)
		{
			bool made = false;
			foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type ft = f.FieldType;
				if ((ft != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract)) || f.GetValue(owner) as UnityEngine.Object != null)
				{
					continue;
				}
				Component shared = ft.Assembly != own ? null : root.GetComponentInChildren(ft, true);
				GameObject part = shared != null ? null : Scenes.Child(parent, f.Name);
				f.SetValue(owner, shared != null ? (object)shared : ft == typeof(GameObject) ? (object)part : ft == typeof(Transform) ? part.transform : part.AddComponent(ft));
				made = true;
			}
			return made;
		}

		// what NGUI's camera does for the play area: a finger down on the screen presses it, lifted there it is a tap
		class TouchArea : MonoBehaviour
		{
			bool mPressed;

			void Update()
			{
				Vector3 p = Input.mousePosition;
				if (Input.GetMouseButtonDown(0) && p.x >= 0f && p.y >= 0f && p.x <= Screen.width && p.y <= Screen.height)
				{
					mPressed = true;
					gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				}
				else if (mPressed && Input.GetMouseButtonUp(0))
				{
					mPressed = false;
					gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
					gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		// a coin flying to its counter, turning through its pictures: the gold coin's, the score coin's, the fever's
		static GameObject HormingCoin()
		{
			HormingCointScript coin = new GameObject("HormingCoin").AddComponent<HormingCointScript>();
			coin.patCoin = new[] { "coin_gold_01", "coin_gold_02", "coin_gold_03" };
			coin.patScore = new[] { "coin_score_01", "coin_score_02", "coin_score_03" };
			coin.patFever = new[] { "coin_fever_01", "coin_fever_02", "coin_fever_03" };
			coin.mAnimPatChangeScript.txt = coin.patFever;
			return coin.gameObject;
		}

		// the places of a row of n enemies across the screen
		static PointList Row(int n, float y)
		{
			PointList list = new PointList();
			list.mPosition = new Vector3[n];
			for (int i = 0; i < n; i++)
			{
				list.mPosition[i] = new Vector3(-320f + 640f * (i + 0.5f) / n, y, 0f);
			}
			return list;
		}

		// a ball: a sphere that moves by its velocity
		static GameObject Ball()
		{
			bool fill = PlayerLoop.FillSerializedFields;
			PlayerLoop.FillSerializedFields = false;
			GameObject go = new GameObject("Ball");
			go.tag = "ball";
			go.AddComponent<SphereCollider>().radius = 12f;
			go.AddComponent<Rigidbody>();
			go.AddComponent<ShotParamScript>();
			go.AddComponent<PlayerShotScript>().mLifeTime = 10f;
			PlayerLoop.FillSerializedFields = fill;
			return go;
		}

		// a target of the stage by its pinTbl name
		static GameObject Target(string name)
		{
			return Filled(() => MakeTarget(name));
		}

		// a prefab built with its view parts filled in; what it finds in the scene (the game, the holder) it finds when it wakes
		static GameObject Filled(Func<GameObject> build)
		{
			bool fill = PlayerLoop.FillSerializedFields;
			PlayerLoop.FillSerializedFields = true;
			GameObject go = build();
			PlayerLoop.FillSerializedFields = fill;
			foreach (ComboNumDispScript number in go.GetComponentsInChildren<ComboNumDispScript>(true))
			{
				Prefabs.Number(number);
			}
			foreach (Component c in go.GetComponentsInChildren<Component>(true))
			{
				if (c != null && c.gameObject != go && (c is GameControllerScript || c is TargetHolderScript || c is PlayerScript))
				{
					UnityEngine.Object.DestroyImmediate(c.gameObject);
				}
			}
			return go;
		}

		static GameObject MakeTarget(string name)
		{
			GameObject go = new GameObject(name);
			// the part that is hit: a box's lid and body lie below the target, which the box hides when it has been opened
			GameObject body = name.StartsWith("box", StringComparison.Ordinal) ? Scenes.Child(go, "Box") : go;
			// only the coins, boxes and hearts keep their hit points (a digit each) for the resume
			TargetResumeScript resume = null;
			switch (name)
			{
			case "chacker":
			case "chackerBig":
				go.AddComponent<BoxCollider>().size = new Vector3(80f, 20f, 40f);
				go.AddComponent<ChackerScript>().mName = new[] { name, name };
				break;
			case "coinGld":
			case "coinSc":
			case "coinFev":
				SphereCollider coin = go.AddComponent<SphereCollider>();
				coin.radius = 16f;
				coin.isTrigger = true;
				resume = go.AddComponent<TargetResumeScript>();
				// each coin gives its own: the gold coin money, the score coin points, the fever coin the gauge
				TargetCoinScript gives = go.AddComponent<TargetCoinScript>();
				gives.mAddCoin = name == "coinGld" ? 10 : 0;
				gives.mAddScore = name == "coinSc" ? 1000 : 0;
				gives.mAddFever = name == "coinFev" ? 0.5f : 0f;
				break;
			case "boxGld":
			case "boxSc":
			case "boxFev":
			case "boxEv":
				body.AddComponent<BoxCollider>().size = new Vector3(40f, 40f, 40f);
				resume = body.AddComponent<TargetResumeScript>();
				TargetTBoxScript box = body.AddComponent<TargetTBoxScript>();
				box.mHitPoint = box.mHitPointBase = 1f;
				// an opened box's coins fly to their counter
				UnityEngine.Object.DestroyImmediate(box.mEffectObj);
				box.mEffectObj = Resources.Load("Game/HormingCoin") as GameObject;
				break;
			case "life":
				go.AddComponent<SphereCollider>().radius = 16f;
				resume = go.AddComponent<TargetResumeScript>();
				TargetHeartScript heart = go.AddComponent<TargetHeartScript>();
				heart.mHitPoint = heart.mHitPointBase = 1f;
				break;
			case "barB":
			case "barR":
			case "barG":
				CapsuleCollider bar = go.AddComponent<CapsuleCollider>();
				bar.radius = 8f;
				bar.height = 80f;
				go.AddComponent<TargetBarScript>().mCollision = bar;
				break;
			default:
				go.AddComponent<SphereCollider>().radius = 12f;
				TargetObjScript pin = go.AddComponent<TargetObjScript>();
				// the red pins hit the enemy above them
				pin.mDamagePoint = name == "pinR" ? 10f : 0f;
				pin.mHitPoint = 1f;
				pin.mHitPointBase = 1f;
				pin.mScore = 10;
				pin.mSpriteName = new[] { name, name + "_1", name + "_2" };
				break;
			}
			foreach (MonoBehaviour mb in body.GetComponents<MonoBehaviour>())
			{
				FieldInfo f = mb.GetType().GetField("mTargetResumeScript");
				if (f != null)
				{
					f.SetValue(mb, resume);
				}
			}
			if (resume != null)
			{
				resume.mHitPoint = 1f;
			}
			// the engine's made-up stand-in for the reference would count as a target of its own
			Transform madeUp = body.transform.Find("mTargetResumeScript");
			if (madeUp != null)
			{
				UnityEngine.Object.DestroyImmediate(madeUp.gameObject);
			}
			return go;
		}
	}
}
