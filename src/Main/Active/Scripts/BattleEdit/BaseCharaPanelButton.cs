using UnityEngine;
using _Card;

namespace Fusion
{
	public class BaseCharaPanelButton : UnityEngine.MonoBehaviour 
	{
		// Use this for initialization
		private void Start()
		{
	
		}
	
		// Update is called once per frame
		private void Update()
		{
	
		}
		
		public void Hello()
		{
			Debug.Log("Hello, I'm BaseCharaPanelButton");
		}
		
		/// <summary>
		/// Returns the first entry of GameContext.instance.mCardData. Throws if that array is
		/// empty.
		/// </summary>
		public CardData GetCardData()
		{
			CardData[] array = GameContext.instance.mCardData;
			
			return array[0];
		}
	}
}
