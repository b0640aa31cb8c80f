/*
 * Drives the screen for entering the player's name and choosing a home region from the region
 * master list. Start fills the labels from the player data, substituting a fixed default name when
 * the name is null. Update keeps a live "count / 10" counter that turns red past the limit. OK
 * validates the input length, then opens a confirmation dialog whose button leads to
 * SendNameAndHome. That method posts the name and the region index, and RecvResult writes the
 * server's reply back into the player data. Closing the final dialog runs finish_delegate once if
 * set, otherwise presses the main screen's back button.
 */
using UnityEngine;
using System.Collections;

namespace NameEntry
{
	public class NameEntryController : MonoBehaviour
	{
		/// <summary>
		/// Maximum accepted length; exactly 10 characters is still allowed.
		/// </summary>
		const int MAX_NUM = 10;
		
		public delegate void VoidDelegate();
		
		[SerializeField]
		UILabel mName;
		[SerializeField]
		UILabel mHome;
		[SerializeField]
		UILabel mCharaNum;
		[SerializeField]
		UIInput mInput;
		/// <summary>
		/// Called once after the result dialog closes, then cleared; when null the main screen's
		/// back button is pressed instead.
		/// </summary>
		public VoidDelegate finish_delegate = null; 
		
		private Util.Request mNameAndHomeRequest;

		// Use this for initialization
		public void Start ()
		{
			UserAccountData userData = GameContext.instance.mPlayerData;

			string name = ( userData.Name == null ? "ヒロト" : userData.Name );
			SetName( name );
			mInput.value = name;
			SetHome( userData.LocalRegionNameUpData );
		}
		
		void OnDestroy()
		{
			// Closes the region pull-down if one is still open when this screen goes away.
			if( PullDownDialog._instance != null )
			{
				PullDownDialog.GetInstance().Close();
			}
		}
		
		void Update ()
		{
			int charaLength = mInput.value.Length;
			
			// Recomputed every frame, e.g. 11 characters shows "11 / 10" in red, 10 characters
			// stays white.
			if( charaLength > MAX_NUM )
			{
				mCharaNum.color = new Color( 255, 0, 0 );
			}
			else
			{
				mCharaNum.color = new Color( 255, 255, 255 );
			}
			
			mCharaNum.text = charaLength + " / " + MAX_NUM;
		}
		
		public void OnSubmit()
		{
			int length = mInput.value.Length;
			// An empty submission is replaced by the same default name used in Start.
			if (length == 0) {
				mInput.value = "ヒロト";
			}
		}

		public void ShowPullDown()
		{
			Debug.Log( "ShowPullDown" );
			// Registers OpeningFunc to fill the list and SelectItemFunc to handle a pick before
			// the dialog is shown.
			PullDownDialog.GetInstance().SetOpeningCallBack( new PullDownDialog.OpeningFunction(OpeningFunc) );
			PullDownDialog.GetInstance().SetSelectItemFunction( new PullDownDialog.SelectItemFunction(SelectItemFunc) );
			PullDownDialog.GetInstance().Show();
		}
	
		void OpeningFunc( ref string title, ref string[] panelList, ref int selectedIndex )
		{
			UserAccountData userData = GameContext.instance.mPlayerData;
			LocalRegionMst[] localRegionMsts = GameContext.instance.mLocalRegionMst;
			
			title = "地名選択";
			
			int length = localRegionMsts.Length;
			
			panelList = new string[length];
			
			// Stays -1 when the current home text matches no region; if several regions share the
			// name, the last match wins.
			selectedIndex = -1;
			
			for( int i = 0; i < length; i++ )
			{
				panelList[i] = localRegionMsts[i].mName;
				if( mHome.text == localRegionMsts[i].mName )
				{
					selectedIndex = i;
				}
			}
			
		}
		
		public int SelectItemFunc( PullDownPanelController pc )
		{
			PullDownDialog.GetInstance().Close();

			// The panel index maps straight into mLocalRegionMst, because OpeningFunc built the
			// list in that array's order.
			int index = pc.GetIndex();
			
			LocalRegionMst[] localRegionMsts = GameContext.instance.mLocalRegionMst;
			
			SetHome( localRegionMsts[index].mName );
			
			return 0;
		}
		
		public void OK()
		{
			// Empty and over-limit input each show their own dialog with a no-op callback and stop
			// here.
			if( mInput.value.Length == 0 )
			{
				ShowCommonDialog( 13, () => {} );
				return;
			}
            else if (mInput.value.Length > MAX_NUM)
			{
				ShowCommonDialog( 84, () => {} );
				return;
            }

            // The callback runs before the dialog opens, so the content formatter and the button-1
            // handler are registered in time; pressing button 1 only queues ClickedOK as the
            // dialog's next callback.
            ShowCommonDialog(14, () =>
                {
                    CommonDialog.GetInstance().SetOpeningCallBack(OpeningFuncTest);
                    CommonDialog.GetInstance().SetButton1_CallBack(delegate()
                        {
                            CommonDialog.GetInstance().SetNextCallBack(delegate()
                                {
                                    ClickedOK();
                                    return;
                                });
                            return -1;
                        });
                    return;
                });
        }

        void OpeningFuncTest(ref string title, ref string contents, ref string button0, ref string button1, ref string button2)
        {
            // Fills placeholder {0} of the dialog text with the name label and {1} with the home
            // label.
            contents = string.Format(contents, mName.text, mHome.text);
        }

        int ClickedOK()
        {
            SendNameAndHome();
            return -1;
        }

        public void SetName(string name)
        {
            mName.text = name;
        }
		
		public void SetHome( string home )
		{
			mHome.text = home;
		}
		
		void SendNameAndHome()
		{
			Hashtable hash = new Hashtable();
			
			// The index of the matching region in mLocalRegionMst, with the last match winning, or
			// -1 if no name matches.
			int localRegionId = -1;
			LocalRegionMst[] localRegionMsts = GameContext.instance.mLocalRegionMst;
			for( int i = 0, length = localRegionMsts.Length; i < length; i++ )
			{
				if(  mHome.text == localRegionMsts[i].mName )
				{
					localRegionId = i;
				}
			}
			
			hash.Add("name", mName.text);
			hash.Add("localRegionId", localRegionId);
			
			// Created on first send and reused for later sends.
			if( mNameAndHomeRequest == null ){ mNameAndHomeRequest = new Util.Request();}
			mNameAndHomeRequest.Start("setNameAndLocalRegion/", hash, ErrorProc, RecvResult);
		}
		
		public bool ErrorProc(Hashtable rjsonHash)
		{
			// Returns true only for error code "3", after showing its own dialog; any other error
			// returns false.
			if(rjsonHash["err"] as string == "3")
			{
				CommonDialog.GetInstance().Show(85);
				return true;
			}
			return false;
		}
		
		// 受信
		public void RecvResult(Hashtable rjsonHash)
		{
			// シーンが変わると壊れる
			if( this == null )
			{
				// Unity's overloaded equality makes a destroyed component compare equal to null,
				// so a late reply is ignored.
				return ;
			}
			
			UserAccountData userData = GameContext.instance.mPlayerData;
			userData.Name = rjsonHash["name"].ToString();
			
			// The server's region id is used directly as an index into mLocalRegionMst, matching
			// how SendNameAndHome derived it.
			int localRegionId = int.Parse(rjsonHash["local_region_id"].ToString());
			userData.LocalRegionId = localRegionId;
			
			LocalRegionMst[] localRegionMsts = GameContext.instance.mLocalRegionMst;
			userData.LocalRegionNameUpData = localRegionMsts[localRegionId].mName;

			ShowCommonDialog( 169, () => {
				CommonDialog.GetInstance().SetClosedCallBack( () =>
				                                              {
																  if(finish_delegate != null) {
																  	finish_delegate.Invoke();
																  	finish_delegate = null;
																  } else if(GameContext.instance.getMainScreenScript() != null) {
																  	GameContext.instance.getMainScreenScript().pressRevButton();
																  }
				} ); } );
	
		}

        /// <summary>
        /// Runs the preparation callback first so any dialog callbacks it registers are in place
        /// before the dialog is shown.
        /// </summary>
        void ShowCommonDialog(int id, VoidDelegate preOpenCallback)
        {
            preOpenCallback();

            CommonDialog.ShowDialog(id);
        }
	}
}
