// Stand-in for Easy Save 2: ES2GlobalSettings (the defaults new ES2Settings take)
public static class ES2GlobalSettings
{
	public static ES2Settings.SaveLocation defaultSaveLocation = ES2Settings.SaveLocation.File;
	public static bool defaultEncrypt = false;
	public static string defaultEncryptionPassword = "65w84e4p994z3Oq";
	// folder of relative file paths; null means Application.persistentDataPath
	public static string defaultPcDataPath = null;
}
