using System.Collections;
using UnityEngine;

namespace Greeting
{
	// The greetings screen: every greeting the player received, newest first (getMyProfile/'s "list"), and a way back; other screens open its send-greeting dialog for a player.
	public class GreetingListPanelController : MonoBehaviour
	{
		public GameObject mGreetedPanelPrefab;
		public UIGrid mListHolder;

		private Util.Request mRequest = new Util.Request();

		void Start()
		{
			mRequest.Start("getMyProfile/", null, null, RecvResult);
		}

		void RecvResult(Hashtable rjsonHash)
		{
			// The reply can arrive after this panel is destroyed. Unity's overloaded null check
			// then skips building rows on a dead object.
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
			}
			// The grid is laid out once, after every row has been added.
			mListHolder.Reposition();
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
