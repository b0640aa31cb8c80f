// The start: the panels that open web pages (events, help, serial codes) and the invite panel
using System;
using UnityEngine;

namespace GameHost
{
	public static partial class Prefabs
	{
		/// <summary>
		/// Each path gets a builder: Add&lt;T&gt; makes an object named after the path's last
		/// segment carrying T, while the help and invite panels use the builders below.
		/// </summary>
		static partial void RegisterWeb()
		{
			Add<EventOpenScript>("Panel/Event/EventOpen");
			Add<EventNoticeScript>("Panel/Event/EventNotice");
			Add<EventClosedScript>("Panel/Event/EventClosed");
			PlayerLoop.RegisterPrefab("Panel/_GuideHelp", HelpPanel);
			Add<CodeInputPanelController>("Panel/Menu/CodeInput");
			PlayerLoop.RegisterPrefab("Panel/Menu/Invite", InvitePanel);
		}

		static GameObject HelpPanel()
		{
			GameObject go = new GameObject("_GuideHelp");
			// The only setup the help panel gets is the page address it posts to.
			go.AddComponent<HelpTop>().post_url = "help/top/";
			return go;
		}

		static GameObject InvitePanel()
		{
			GameObject go = new GameObject("Invite");
			go.AddComponent<BoxCollider>();
			InvitePanelController c = go.AddComponent<InvitePanelController>();
			// The invited-count label starts out as a two-slot format string.
			c.mLabelInvitedNum.text = "{0} / {1}";
			// Each button is a new child whose tap sends its function name to the panel object
			// itself, where InvitePanelController sits.
			Button(go, "BtnCopy", go, "OnClickCopy");
			Button(go, "BtnTwitter", go, "OnClickTwitter");
			Button(go, "BtnLine", go, "OnClickLine");
			Button(go, "BtnMail", go, "OnClickMail");
			return go;
		}
	}
}
