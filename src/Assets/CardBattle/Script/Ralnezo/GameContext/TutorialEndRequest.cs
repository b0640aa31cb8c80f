/*
 * Copy fills the four tutorial fields from a UserAccountData, and the JsonField attributes name
 * the keys each one is sent under.
 */
using System;
using System.Collections;

/// <summary>
/// The "updateTutorial/" request: the player's tutorial progress as the client holds it.
/// </summary>
public class TutorialEndRequest : SessionData
{
	[JsonField("tutorial_end", typeof(int))]
	protected int tutorial_end = 0;
	[JsonField("tutorial_index", typeof(int))]
	protected int tutorial_index = 0;
	[JsonField("tutorial_end_index", typeof(int))]
	protected int tutorial_end_index = 0;
	[JsonField("tutorial_gacha_end", typeof(int))]
	protected int tutorial_gacha_end = 0;

	public TutorialEndRequest(Ralnezo.CmnAccount.SessionKey _sessionKey) : base(_sessionKey) { }
	public TutorialEndRequest(SessionData _sessionKey) : base(_sessionKey) { }

	public void Copy(UserAccountData src)
	{
		// true becomes 1 and false 0, the same form UserAccountData keeps, where any non-zero
		// value reads as true.
		tutorial_end = src.TutorialEnd ? 1 : 0;
		tutorial_index = src.TutorialIndex;
		tutorial_end_index = src.TutorialEndIndex;
		tutorial_gacha_end = src.TutorialGachaEnd ? 1 : 0;
	}
}
