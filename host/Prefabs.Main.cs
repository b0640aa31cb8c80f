// The start: the main screen's own panels (my page)
using UnityEngine;

namespace GameHost
{
	public static partial class Prefabs
	{
		static partial void RegisterMain()
		{
			PlayerLoop.RegisterPrefab("Panel/_MyPage", MyPage);
			// the gacha commercial that the login report plays when the server schedules it (bundle Interrupt/gacha_cm01)
			PlayerLoop.RegisterPrefab("Gacha_cm", GachaCm);
			// an event's story (bundle interrupt/event02): with no art to play, it waits for Skip
			PlayerLoop.RegisterPrefab("EventStory02", EventStory);
		}

		static GameObject EventStory()
		{
			GameObject go = new GameObject("EventStory02");
			PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
			Fsms.Table(fsm.Fsm, "Begin");
			fsm.Fsm.GetState("Begin").AddAction(new HutongGames.PlayMaker.Actions.SendMessage { functionName = "BeginScene" });
			go.AddComponent<InterruptedSceneControl>();
			Scenes.Button(go, "SkipButton", go, "AllSkipClick");
			return go;
		}

		// the gacha commercial: its FSM starts the scene once the scene control has fitted it to the screen;
		// scene 2 shows each character the server's argument names, Next steps on, Skip ends it
		static GameObject GachaCm()
		{
			GameObject go = new GameObject("Gacha_cm");
			PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
			Fsms.Table(fsm.Fsm, "Begin");
			fsm.Fsm.GetState("Begin").AddAction(new HutongGames.PlayMaker.Actions.SendMessage { functionName = "BeginScene" });
			fsm.Fsm.GetState("Begin").AddAction(new HutongGames.PlayMaker.Actions.SendMessage { functionName = "StartAnimation" });
			go.AddComponent<InterruptedSceneControl>();
			GachaCmController cm = go.AddComponent<GachaCmController>();
			go.AddComponent<InterruptedSceneArgInitializer_GachaCm>();
			GameObject ui = Scenes.Child(go, "UI Root (2D)");
			ui.AddComponent<UIRoot>();
			foreach (string camera in new[] { "Camera", "FloatCamera", "GUICamera" })
			{
				Scenes.Child(ui, camera).AddComponent<Camera>();
			}
			GameObject scene = cm.mScene02;
			GameObject additional = Scenes.Child(scene, "additional");
			Scenes.Child(Scenes.Child(additional, "charaName"), "charaNameText").AddComponent<UILabel>();
			Scenes.Child(additional, "textMessage").AddComponent<UILabel>();
			Scenes.Child(additional, "charaImage").AddComponent<UITexture>();
			GameObject original = Scenes.Child(scene, "original");
			GameObject chara = Scenes.Child(original, "gacha_cm_scene02_charactor_ogj");
			GameObject rank = Scenes.Child(original, "gacha_cm_scene02_rank_logp");
			foreach (GameObject model in new[] { Scenes.Child(chara, "dummy_common_nameframe_blue_model"), Scenes.Child(chara, "gacha_cm_info_frame_model"),
				Scenes.Child(chara, "dummy_gang_l1_nomal_model"), Scenes.Child(rank, "gacha_cm_paint_pad_model"), Scenes.Child(rank, "gacha_cm_rank_logo_model") })
			{
				model.AddComponent<Animation>();
			}
			rank.transform.Find("gacha_cm_rank_logo_model").gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			GameObject icons = Scenes.Child(original, "gacha_cm_scene02_transition_icon");
			Scenes.Child(icons, "gacha_cm_next_icon_model");
			Scenes.Child(icons, "gacha_cm_to_mypage_icon_model");
			Scenes.Child(original, "gacha_cm_scene02_toujou_logo");
			Scenes.Child(Scenes.Child(original, "gacha_cm_scene02_background"), "gacha_cm_scene_02_white_in_out_model_prefab");
			Scenes.Button(go, "NextButton", go, "OnClickNext");
			Scenes.Button(go, "SkipButton", go, "AllSkipClick");
			return go;
		}

		// my page: the deck's members in a row, the leader first
		static GameObject MyPage()
		{
			GameObject go = new GameObject("_MyPage");
			MypageControl page = go.AddComponent<MypageControl>();
			page.memberChara = new UITexture[5];
			for (int i = 0; i < page.memberChara.Length; i++)
			{
				page.memberChara[i] = Scenes.Child(go, "Member" + i).AddComponent<UITexture>();
			}
			Number(page.mTotalPower.mNum);
			// the present button opens the present box that the panel holder keeps
			GameObject present = page.presentBtnCollider.gameObject;
			Scenes.Button(present, null, present, "OnClickSelect00");
			present.AddComponent<PanelButtonScript>();
			present.AddComponent<HolderLink>().mPath = "SubHolder/PresentBoxHolder";
			// the battle ranking's top under the page (placed by the page's collider), its button to the whole ranking
			go.AddComponent<BoxCollider>();
			MypageRankingControl ranking = Scenes.Child(go, "MypageRankingControl").AddComponent<MypageRankingControl>();
			ranking.gameObject.AddComponent<BoxCollider>();
			Drop(ranking, "mRankingPrefab");
			ranking.mRankingPrefab = new GameObject("RankingRow").AddComponent<BattleRankingUserListComponent>().gameObject;
			ranking.mBtnRanking.AddComponent<UIButtonOffset>();
			Scenes.Button(ranking.mBtnRanking, null, ranking.gameObject, "DetailOnClick");
			return go;
		}

		// a number drawn with a sprite a digit: the digit the script copies
		public static void Number(ComboNumDispScript number)
		{
			if (number.mBaseObj.GetComponent<UISprite>() == null)
			{
				number.mBaseObj.AddComponent<UISprite>();
			}
		}
	}
}
