using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Greeting
{
	// The greetings screen: every greeting the player received, newest first (getMyProfile/'s "list"), each with its sender's card picture, and a way back; other screens open its send-greeting dialog for a player.
	public class GreetingListPanelController : MonoBehaviour
	{
		public GameObject mGreetedPanelPrefab;
		public UIGrid mListHolder;

		private Util.Request mRequest = new Util.Request();
		private Dictionary<string, AssetBundleManager.AssetBundleLoading> mAssetLoadList = new Dictionary<string, AssetBundleManager.AssetBundleLoading>();

		void Start()
		{
			mRequest.Start("getMyProfile/", null, null, RecvResult);
		}

		void RecvResult(Hashtable rjsonHash)
		{
			if (this == null)
			{
				return;
			}
			foreach (object row in rjsonHash["list"] as ArrayList)
			{
				GreetedData data = new GreetedData();
				GreetedData.SetData(row as Hashtable, ref data);
				GameObject o = Instantiate(mGreetedPanelPrefab) as GameObject;
				o.transform.parent = mListHolder.transform;
				o.transform.localScale = Vector3.one;
				o.GetComponent<GreetedPanelComponent>().SetData(data);
				StartCoroutine(ShowThumbnail(o.GetComponent<GreetedPanelComponent>(), data.mUserImage));
			}
			mListHolder.Reposition();
		}

		IEnumerator ShowThumbnail(GreetedPanelComponent gpc, string cardImage)
		{
			while (!AssetBundleManager.Ready())
			{
				yield return new WaitForEndOfFrame();
			}
			if (!mAssetLoadList.ContainsKey(cardImage))
			{
				mAssetLoadList.Add(cardImage, _Card.CardData.GetSmallCardAssetLoader(cardImage));
				AssetBundleManager.LoadStart<GameObject>(mAssetLoadList[cardImage]);
			}
			while (!AssetBundleManager.IsLoaded(mAssetLoadList[cardImage]))
			{
				yield return new WaitForEndOfFrame();
			}
			gpc.mUserImage.mainTexture = AssetBundleManager.GetObject<Texture2D>(mAssetLoadList[cardImage]);
		}

		void OnDestroy()
		{
			foreach (var list in mAssetLoadList)
			{
				AssetBundleManager.Release(list.Value);
			}
		}

		public void OnClickBack()
		{
			GameContext.instance.getMainScreenScript().pressRevButton();
		}

		public static void OpenSendGreetingDialog( string publicId )
		{
			GreetingDialog.GetInstance().ShowDialog( publicId );
		}
	}
}
