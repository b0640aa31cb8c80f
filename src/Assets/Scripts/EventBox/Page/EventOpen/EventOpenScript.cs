/*
 * Builds the open-event page URL by appending data to the server base URL.
 */
using UnityEngine;

public class EventOpenScript : EventWebBaseScript {


	protected override string getPageUrl(string data)
	{
		string url = MonoBehaviourSingleton<ServerManager>.GetInstance().BaseUrl + "event/open/" + data;
		return url;
	}


}
