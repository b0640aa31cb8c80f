// Stand-in for the game server: one player's present box, age setting and purchases.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Account
	{
		public class Present
		{
			public int Id;
			public int AssetTypeId;
			public int CountGroup;
			public string CardMstId;
			public int Count;
			public string Message;
			public DateTime Created;
			public DateTime Used;
		}

		public List<Present> Presents = new List<Present>();
		public List<Present> ReceivedPresents = new List<Present>();
		public bool PresentsGiven;
		public int NextPresentId = 1;

		// the birth year and month given for the purchase limit; null until given
		public string AgeYear;
		public string AgeMonth;
		// yen spent by month ("yyyy-MM"), the store orders already credited and the packs bought
		public Dictionary<string, int> SpentByMonth = new Dictionary<string, int>();
		public HashSet<string> Orders = new HashSet<string>();
		public Dictionary<string, int> PacksBought = new Dictionary<string, int>();

		public Present AddPresent(int assetTypeId, int countGroup, string cardMstId, int count, string message)
		{
			Present p = new Present();
			p.Id = UserId * 10000 + NextPresentId++;
			p.AssetTypeId = assetTypeId;
			p.CountGroup = countGroup;
			p.CardMstId = cardMstId;
			p.Count = count;
			p.Message = message;
			p.Created = DateTime.UtcNow;
			Presents.Add(p);
			return p;
		}
	}
}
