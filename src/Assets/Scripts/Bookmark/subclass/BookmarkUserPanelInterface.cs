/*
 * Base component that holds the bookmarked-user records and the actions a list row can ask for.
 * Its dialog hooks have empty bodies, so rows call them through parentObj and a subclass decides
 * what each one does.
 */
namespace BookmarkUser
{
	using UnityEngine;
	using System;

	public class BookmarkUserPanelInterface : MonoBehaviour
	{
		protected BookmarkedUserData[] mBookmarkedUserData;

		protected delegate void VoidDelegate();

		public virtual void OpenSendGreetingDialog (string publicID)
		{
		}

		public virtual void OpenRemoveDialog (string publicID, string userName)
		{
		}

		public virtual void OpenAddDialog (string publicID, string userName)
		{
		}

		public virtual void GreetingRegist (bool result)
		{
		}

		public void ShowUserProfile (String publicID)
		{
			// Registers GreetingRegist before setting the id and showing the panel, so a subclass
			// override receives the greeting result.
			AnyoneProfileFloatPanel.GetInstance ().SetGreetingRegistFunction (GreetingRegist);
			AnyoneProfileFloatPanel.GetInstance ().SetPublicId (publicID);
			AnyoneProfileFloatPanel.GetInstance ().Show ();
		}
	}
}
