/*
 * Shows the player's invite code and invited count and lets them share an invite message through
 * Twitter, LINE or mail, or copy the code. Start sizes the panel and its collider to fit the
 * notice label, then calls LoadData. LoadData's success callback stores the server reply in
 * mServerResponse, which every share handler reads through GetInviteMessage. A failed request
 * opens an error dialog whose button runs LoadData again, and Update advances mMode every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InvitePanelController : MonoBehaviour {
	public UILabel mLabelInviteCode;
	public UILabel mLabelInvitedNum;
	public UILabel mLabelNotice;
	public GameObject mFacebookDialogPanel;
	private GameObject mFacebookDialogPanelInstance = null;


	//Facebookシェア用
	private enum STATE_FACEBOOK
	{
		FB_INVALID,
		FB_INIT,
		FB_LOGIN,
		FB_DIALOG,
		FB_COMMIT,
		FB_LOGOUT,
		FB_TEXT_ERROR,
	};
	private Dictionary<string, string[]> FeedProperties = new Dictionary<string, string[]>();
	private string facebook_result_text = string.Empty;



	private AtomInviteLib.AtomInviteServerResponse mServerResponse = null;

	/// <summary>
	/// Created in Start with this panel as its owner and stepped by Proc in Update.
	/// </summary>
	private Util.Mode<InvitePanelController, STATE_FACEBOOK> mMode;

	void Start () {
		mMode = new Util.Mode<InvitePanelController, STATE_FACEBOOK>( this );
		// The code and count labels stay hidden until LoadData's success callback fills them.
		mLabelInviteCode.gameObject.SetActive( false );
		mLabelInvitedNum.gameObject.SetActive( false );
		mLabelNotice.text = MonoBehaviourSingleton<TextManager>.GetInstance().DB.GetTextData( "INVITE", "INVITE_0008" ).Texts;
		// The height is the label's distance below the origin plus its height plus a 400 margin,
		// e.g. a label at y = -300 with height 200 gives 300 + 200 + 400 = 900.
		float panelHeight = ( -mLabelNotice.transform.position.y + mLabelNotice.height + 400f );
		GameContext.instance.getMainScreenScript().mPanelHolderScript.resizePanel( panelHeight );
		BoxCollider collider = GetComponent< BoxCollider >();
		collider.size = new Vector3( collider.size.x, panelHeight, collider.size.z );
		// Moving the centre down by half the height makes the collider span from y = 0 down to
		// -panelHeight, e.g. centre -450 for a height of 900.
		collider.center = new Vector3( collider.center.x, - (panelHeight/2.0f), collider.center.z );
		LoadData ();
	}

	void Update()
	{
		mMode.Proc();
	}

	void OnDestroy()
	{
		// The checks short-circuit, so GetInstance is reached only when a dialog exists and is
		// showing, and only dialog 173 is force-closed.
		if (CommonDialog.Exists())
		{
			if (CommonDialog.IsShowDialog())
			{
				if (CommonDialog.GetInstance().getID() == 173)
				{
					CommonDialog.GetInstance().ForceClose();
				}
			}
		}
	}

	private void OnClickCopy()
	{
		Debug.Log( "OnClickCopy" );
		CopyClipBoardPlugin.SetClipBoard( mServerResponse.inviteCode );
	}
	
	private void OnClickTwitter()
	{
		Debug.Log( "OnClickTwitter" );

		string inviteMessage = GetInviteMessage( "twitter" );
		string url = "http://twitter.com/intent/tweet?text=" + WWW.EscapeURL( inviteMessage );
		Application.OpenURL( url );
	}
	private void OnClickLine()
	{
		Debug.Log( "OnClickLine" );

		string inviteMessage = GetInviteMessage( "line" );
		string url = "http://line.me/R/msg/text/?" + WWW.EscapeURL( inviteMessage, System.Text.Encoding.UTF8 );
		Application.OpenURL( url );
	}
	private void OnClickMail()
	{
		Debug.Log( "OnClickMail" );

		string inviteMessage = GetInviteMessage( "mail" );

		string inviteSubject = GetInviteMessage( "mail_subject" );

		// Subject and body are percent-encoded separately, so an '&' or '?' in the text cannot
		// split the mailto fields.
		string url = "mailto:?subject=" + Uri.EscapeDataString(inviteSubject) + "&body=" + Uri.EscapeDataString(inviteMessage);
		Application.OpenURL( url );
	}

	private void LoadData () {
		AtomInviteLib api = new AtomInviteLib();

		api.SetErrorCallback(() => {
			ConnectingScreen.HideIndicator();
			ShowNetworkErrorDialog();
		});

		api.SetSucceedCallback((AtomInviteLib.AtomInviteServerResponse r) => {
			ConnectingScreen.HideIndicator();
			// Unity's overloaded equality makes a destroyed component compare equal to null, so a
			// late reply stops here after the indicator is hidden.
			if (this == null) return;

			mServerResponse = r;
			mLabelInviteCode.text = mServerResponse.inviteCode;
			// The label's existing text is the template, with {0} the invited count and {1} the
			// limit.
			mLabelInvitedNum.text = string.Format( mLabelInvitedNum.text, mServerResponse.invitedNum, mServerResponse.invitedNumLimit );
			mLabelInviteCode.gameObject.SetActive( true );
			mLabelInvitedNum.gameObject.SetActive( true );
	 	});

		api.RequestServer( GameContext.instance.mSession.sId );
		ConnectingScreen.ShowIndicator();
	}

	private string GetInviteMessage( string key ) {
		// This link is passed as {0} into the chosen channel's template.
		string invitationCode =  string.Format( "http://pre.invite-net.example/invite/inputcode?cid={0}&code={1}&lang=ja", mServerResponse.campaignCode, mServerResponse.inviteCode);

		// inviteMessage holds a JSON object keyed by channel, each value a format string; a
		// non-object payload or a missing key yields an empty message.
		System.Collections.Hashtable invitedMsgHash = Dorbetor.NewJSON.JsonDecode( mServerResponse.inviteMessage ) as System.Collections.Hashtable;
		if( invitedMsgHash == null )
		{
			return string.Empty;
		}

		if( invitedMsgHash.ContainsKey( key ) == false )
		{
			return string.Empty;
		}

		return string.Format( invitedMsgHash[key].ToString(), invitationCode );

	}

	private void ShowNetworkErrorDialog()
	{
		CommonDialog.GetInstance().SetButton0_CallBack(() => {
			// The retry is queued as the dialog's next callback rather than run directly from the
			// button handler.
			CommonDialog.GetInstance().SetNextCallBack(() => {
				LoadData ();
				return;
			});
			return -1;
		});
		CommonDialog.ShowDialog(157);
	}


}
