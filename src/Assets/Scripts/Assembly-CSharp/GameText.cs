// The ids of the system messages (rows of Resources/SystemMessage.txt) the login report shows.
public class GameText
{
	public enum Id
	{
		REPORT_DIALOG_ONCE_NETWORK_ACCESS_ERROR = 1,
		REPORT_DIALOG_ONCE_NETWORK_ACCESS_REBOOT = 2,
		NEWSBOARD_HELPED_DIALOG_COMMENT = 3003,
	}
}
