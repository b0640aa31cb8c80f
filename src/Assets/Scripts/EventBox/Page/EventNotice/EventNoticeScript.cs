/*
 * Builds the event notice page URL by appending data to the server base URL.
 */
using UnityEngine;

public class EventNoticeScript : EventWebBaseScript {

	protected override string getPageUrl(string data)
	{
		string url = MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl + "event/notice/" + data;
		return url;
	}

}
