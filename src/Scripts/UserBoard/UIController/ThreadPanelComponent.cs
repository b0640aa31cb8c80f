/*
 * Displays one thread row as its title with message count plus date and owner name, and on click
 * hands that thread to the detail view and switches to it.
 */
using UnityEngine;
using UserBoard;

namespace UserBoard
{
	public class ThreadPanelComponent : MonoBehaviour
	{
		public UserBoardController parent;
		public UILabel mLabelTitle;
		public UILabel mLabelInfo;

		private int mThreadID;
		
		// Use this for initialization
		void Start ()
		{
			
		}
		
		// Update is called once per frame
		void Update ()
		{
		}
		
		public void SetData(ThreadPanelData item) {
			mThreadID = item.mThreadID;
			mLabelTitle.text = string.Format("{0} ({1})", item.mTitle, item.mMessageNum);
			mLabelInfo.text = string.Format("{0} 作成者：{1}", item.mLastDate, item.mOwnerName);
		}
		
		private void OnClickPanel() {
			// The ID goes to the parent first because the detail view reads it there for its
			// request; clearing detail data makes it fetch page 0.
			parent.mThreadID = mThreadID;
			ThreadPanelData data = parent.mPanelThreadList.GetThreadDataByThreadID(mThreadID);
			parent.mPanelThreadDetail.SetThreadInfo(data);
			parent.mPanelThreadDetail.ClearListData();
			parent.ShowThreadDetail();
		}
	}
}
