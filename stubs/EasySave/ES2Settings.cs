// Stand-in for Easy Save 2: ES2Settings (where and how a file is saved)
public class ES2Settings
{
	public enum SaveLocation
	{
		File,
		PlayerPrefs,
		Memory,
	}

	public SaveLocation saveLocation = ES2GlobalSettings.defaultSaveLocation;
	public bool encrypt = ES2GlobalSettings.defaultEncrypt;
	public string encryptionPassword = ES2GlobalSettings.defaultEncryptionPassword;

	public ES2Settings()
	{
	}

	internal ES2Settings Clone()
	{
		return (ES2Settings)MemberwiseClone();
	}
}
