namespace Guild
{
	// The ids of the guild screens' system messages (rows of Resources/SystemMessage.txt).
	public enum setting_tips
	{
		Respect_Notice = 69,
		System_Error = 203,
		Respect_Confirm = 68,
	}
}
