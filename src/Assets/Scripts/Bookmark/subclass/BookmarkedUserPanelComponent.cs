/*
 * One row of the bookmark list. SetData copies a record into the labels and keeps the public id,
 * and each button forwards that id to parentObj, which must be assigned before any click.
 */
namespace BookmarkUser
{
	using UnityEngine;

	public class BookmarkedUserPanelComponent : MonoBehaviour
	{
		public UILabel mName;
		public UILabel mLv;
		public UILabel mLastLogin;
		public UILabel mGuildName;
		public UITexture mUserImage;

		/// <summary>
		/// Kept only to be passed back to parentObj; it is not displayed.
		/// </summary>
		private string mPublicID;

		public BookmarkUserPanelInterface parentObj;

		public void SetData (BookmarkedUserData bookmarkedUserData)
		{
			mPublicID = bookmarkedUserData.mPublicID;
			mName.text = bookmarkedUserData.mUserName;
			mLv.text = "俺ランク: " + bookmarkedUserData.mLv;
			mLastLogin.text = "最終ログイン： " + bookmarkedUserData.mLastLogin;
			mGuildName.text = "所属連合： " + bookmarkedUserData.mGuildName;
		}

		public void OnClickBtnGreeting ()
		{
			parentObj.OpenSendGreetingDialog (mPublicID);
		}

		public void OnClickBtnRemove ()
		{
			// Passes the displayed name label, which holds mUserName from SetData.
			parentObj.OpenRemoveDialog (mPublicID, mName.text);
		}

		public void OnClickBtnAdd ()
		{
			parentObj.OpenAddDialog (mPublicID, mName.text);
		}

		public void ShowUserProfile ()
		{
			this.parentObj.ShowUserProfile (mPublicID);
		}
	}
}
