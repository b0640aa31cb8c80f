/// <summary>
/// The account's user block that GameContext keeps beside the player data.
/// </summary>
public class UserData
{
}
