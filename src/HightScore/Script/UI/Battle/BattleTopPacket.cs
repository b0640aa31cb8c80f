/*
 * Battle-top packet built on SessionData; Copy has an empty body, so the copy constructor adds
 * nothing beyond the base constructor.
 */
using Ralnezo;
using CmnAccount = Ralnezo.CmnAccount;


public class BattleTopPacket : SessionData
{
#region コンストラクタ
	public BattleTopPacket(CmnAccount.SessionKey _sessionKey) : base(_sessionKey)
	{
	}

	public BattleTopPacket(SessionData _sessionKey) : base(_sessionKey)
	{
	}

	public BattleTopPacket(BattleTopPacket src) : base(src)
	{
		// バトルトップのオブジェクト同士でやり取り
		Copy(src);
	}

	public void Copy(BattleTopPacket src)
	{
	}
#endregion
}
