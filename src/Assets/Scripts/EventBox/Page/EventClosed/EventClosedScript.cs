/*
 * Builds the closed-event page URL by appending data to the server base URL.
 */
using UnityEngine;

public class EventClosedScript : EventWebBaseScript {


	protected override string getPageUrl(string data)
	{
		string url = MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl + "event/closed/" + data;
		return url;
	}

}
