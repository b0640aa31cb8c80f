// The ids of the game's system messages (rows of Resources/SystemMessage.txt) that the boot sequence shows
public class SystemMessageDB
{
	public enum ID
	{
		ACCEPTABLE_USER_POLICY_DIALOG = 2001,
		BAN_USER = 2002,
		FATAL_ERROR_WEB = 2003,
		CONDITIONS_WINDOW_CLOSE = 2004,
		VERSION_UP_CONFIRM_MESSAGE = 2005,
	}
}
