// The game's own key for the AES that ServerManager reads the "ni" resource (the server address) and the saved user id with.
public static class Modify
{
	private const string KEY = "Dorbetor-Ralnezo-ni-2015";

	public static string Get()
	{
		return KEY;
	}
}
