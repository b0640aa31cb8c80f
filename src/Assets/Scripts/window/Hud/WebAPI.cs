// The ids of the system messages (rows of Resources/SystemMessage.txt) for the take-over server's error codes.
public class WebAPI
{
	public const int InherenceIdNotExist = 3111;
	public const int InherencePassWordMismatch = 3112;
	public const int InherencePassWordReset = 3113;
	public const int InherenceUnavailable = 3114;
}
