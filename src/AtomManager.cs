/*
 * Sends URL-scheme data to a server through AtomLib and shows the result in a dialog. Init
 * registers AtomManagerDelegate and the accepted schemes, and SendUrlScheme needs both scheme data
 * and a session id. It shows the connecting indicator, and OnFinishSendServer hides it when the
 * result arrives. IsWaiting stays true while the request or any dialog is running.
 */
using System;
using UnityEngine;
public class AtomManager
{
	static string[] schemeList = new string[] {
		"squads.atom",
	};

	public static void Init() {
		AtomLib.Init(new AtomManagerDelegate());
		AtomLib.SetValidSchemeList(schemeList);
	}

	public static bool SendUrlScheme() {
		AtomLib.AtomData atomData = AtomLib.GetUrlSchemeInfo();
		
		if(atomData == null) {
			return false;
		}
		
		string session_id = GameContext.instance.mSession.sId;
		// Without a session id nothing is sent and the indicator is never shown, so there is
		// nothing to hide later.
		if(session_id == null) {
			return false;
		}
		
		AtomLib.SetSessionID(session_id);
		
		ConnectingScreen.ShowIndicator();
		
		AtomLib.SendServer(atomData);

		return true;
	}

	public static bool IsWaiting() {
		if(AtomLib.IsRequesting()) {
			return true;
		}
		if(CommonDialog.IsExecDialog()) {
			return true;
		}
		
		return false;
	}
	
	public static void Destroy(){
		AtomLib.Destroy();
	}
	
	public static bool isValidScheme() {
		// Matches by substring, so any stored scheme containing "squads.atom" passes.
		if(PlayerPrefs.HasKey("UrlScheme") == true) {
			string urlScheme = (string)PlayerPrefs.GetString("UrlScheme");
			foreach(var scheme in schemeList) {
				if(urlScheme.Contains(scheme) == true) {
					return true;
				}
			}
		}
		return false;
	}


}

public class AtomManagerDelegate : AtomLib.AtomDelegateInterface
{
	public void OnFinishSendServer(AtomLib.AtomServerResultStatus status, AtomLib.AtomServerResponse r)
	{
		Debug.Log("OnFinishSendServer: " + status);
		
		ConnectingScreen.HideIndicator();

		// The campaign name is the default title; the invite and network cases below replace it.
		string _dialogTitle = r != null ? r.campaignName : string.Empty;
		string _dialogComment = string.Empty;
		switch(status)
		{
		case AtomLib.AtomServerResultStatus.RESULT_SUCCESS:
			// A success with no response still gets a single space, so the dialog opens with an
			// empty-looking body.
			_dialogComment = r != null ? r.acceptanceMessage : " ";
			break;
		case AtomLib.AtomServerResultStatus.RESULT_CODE_USED:
			_dialogComment = "既に使用されたキャンペーンコードです。";
			break;
		case AtomLib.AtomServerResultStatus.RESULT_ALREADY_PRESENT_RECIVED:
			_dialogComment = "既にプレゼントを受け取り済みです。";
			break;
		case AtomLib.AtomServerResultStatus.RESULT_INVALID_PARAM:
			_dialogComment = "認証に失敗しました。";
			break;
		case AtomLib.AtomServerResultStatus.RESULT_ALREADY_ACCEPTED_INVITE_CODE:
			_dialogTitle = "友達招待";
			_dialogComment = "既に招待コードを入力済みです。";
			break;
		case AtomLib.AtomServerResultStatus.RESULT_MYSELF_INVITE_CODE:
			_dialogTitle = "友達招待";
			_dialogComment = "自分の招待コードは利用できません。";
			break;
		case AtomLib.AtomServerResultStatus.RESULT_NOT_EXIST_INVITE_CAMPAIGN:
			_dialogTitle = "友達招待";
			_dialogComment = "現在招待キャンペーンを実施していません。 ";
			break;
		case AtomLib.AtomServerResultStatus.RESULT_NETWORK_ERROR:
			_dialogTitle = "ネットワークエラー";
			_dialogComment = "通信が良いところで再度お試しください。";
			break;
		default:
			// Unknown statuses leave the comment empty, and the check below then shows no dialog.
			_dialogComment = string.Empty;
			break;
		}
		if(_dialogComment != string.Empty){
			CommonDialog.GetInstance().SetOpeningCallBack(delegate( ref string title, ref string comment, ref string button0, ref string button1, ref string button2 ) {
				title = _dialogTitle;
				comment = _dialogComment;
			} );
			CommonDialog.GetInstance().Show(13);
		}

	}
}
