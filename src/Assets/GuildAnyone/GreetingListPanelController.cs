using UnityEngine;

namespace Greeting
{
	// The greetings screen; other screens open its send-greeting dialog for a player.
	public class GreetingListPanelController : MonoBehaviour
	{
		public static void OpenSendGreetingDialog( string publicId )
		{
			GreetingDialog.GetInstance().ShowDialog( publicId );
		}
	}
}
