using UnityEngine;

namespace Fusion
{
	// Turns the page: after a short wait the page this sits on is hidden and mSecondPage shown.
	public class PageChanger : MonoBehaviour
	{
		public GameObject mSecondPage;
		public float mWait = 0.5f;

		private float mCount = -1.0f;

		public void StartPageChange()
		{
			mCount = mWait;
			if ( !gameObject.activeInHierarchy )
			{
				change();
			}
		}

		void Update()
		{
			if ( mCount < 0.0f )
			{
				return;
			}
			mCount -= Time.deltaTime;
			if ( mCount < 0.0f )
			{
				change();
			}
		}

		void change()
		{
			mCount = -1.0f;
			if ( mSecondPage != null )
			{
				for ( Transform t = mSecondPage.transform.parent; t != null; t = t.parent )
				{
					if ( t == transform )
					{
						mSecondPage.transform.parent = transform.parent;
						break;
					}
				}
				mSecondPage.SetActive( true );
			}
			gameObject.SetActive( false );
		}
	}
}
