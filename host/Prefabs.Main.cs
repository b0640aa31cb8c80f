// The start: the main screen's own panels (my page)
using UnityEngine;

namespace GameHost
{
	public static partial class Prefabs
	{
		static partial void RegisterMain()
		{
			PlayerLoop.RegisterPrefab("Panel/_MyPage", MyPage);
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
