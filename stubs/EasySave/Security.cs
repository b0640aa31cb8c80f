// Stand-in for Easy Save 2: MoodkieSecurity.Security (named only by an alias in Main/Rpc.cs, where the game's Ralnezo.Security takes the name)
namespace MoodkieSecurity
{
	public static class Security
	{
	}
}
