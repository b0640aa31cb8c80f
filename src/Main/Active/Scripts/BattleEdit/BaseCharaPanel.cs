/*
 * Handles panel messages: click and press-hold only log, while ShowProfile takes the card data
 * from the sender's BaseCharaPanelButton and spawns a copy of the profile prefab showing that
 * card.
 */
using UnityEngine;
using _Card;

namespace Fusion
{
	public class BaseCharaPanel : UnityEngine.MonoBehaviour 
	{
		public UnityEngine.GameObject ProfilePrefs;

		private void Start()
		{
			
		}

		private void Update()
		{
		}

		private void ClickMessage( ) 
		{
			Debug.Log("OnClick");
		}
		
		private void PressHoldMessage( ) 
		{
			Debug.Log("OnPressHold");
		}
		
		private void ShowProfile(GameObject gameObject)
		{
			BaseCharaPanelButton button = gameObject.GetComponent<BaseCharaPanelButton>();
			CardData cd = button.GetCardData();

			Debug.Log("ShowProfile BP");
			Debug.Log(cd.mName);
			
			GameObject instance = UnityEngine.GameObject.Instantiate(ProfilePrefs) as GameObject;
			instance.GetComponent<ProfileController>().SetCardData(cd);
		}
	}
}
