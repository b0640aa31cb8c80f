// Stand-in for the Partytrack ad tracking SDK: nothing is tracked or sent
public static class Partytrack
{
	public static void start(int appId, string appKey)
	{
	}

	public static void sendPayment(string itemName, int itemNum, string currency, double price)
	{
	}
}
