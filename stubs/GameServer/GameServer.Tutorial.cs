// Stand-in for the game server: the tutorial's starter character choice (its progress is kept by updateTutorial/).
using System;
using System.Collections;
using System.Globalization;

namespace GameServer
{
	public partial class GameServer
	{
		partial void RegisterTutorial()
		{
			mHandlers["card/getSelectableCharacter/"] = SelectableCharacter;
			mHandlers["card/setInitialCharacter/"] = SetInitialCharacter;
		}

		private object SelectableCharacter(Request r)
		{
			if (r.User == null)
			{
				return Error("2");
			}
			ArrayList cids = new ArrayList();
			ArrayList titles = new ArrayList();
			foreach (Hashtable row in mMaster.List("tutorial_characters"))
			{
				cids.Add(row["card_mst_id"].ToString());
				titles.Add(row["title"].ToString());
			}
			Hashtable h = new Hashtable();
			h["cids"] = cids;
			h["titles"] = titles;
			return h;
		}

		// gives the chosen starter, puts it at the head of the first deck and moves the tutorial on; once only
		private object SetInitialCharacter(Request r)
		{
			if (r.User == null)
			{
				return Error("2");
			}
			Account a = r.User;
			ArrayList rows = mMaster.List("tutorial_characters");
			int index = Master.ToInt(r.Data["chara_index"]);
			if (index < 0 || index >= rows.Count || a.Decks.Count == 0)
			{
				return Error("3");
			}
			if (a.TutorialIndex >= 1 || a.TutorialEnd != 0)
			{
				return Error("5");
			}
			Account.Card card = a.AddCard(((Hashtable)rows[index])["card_mst_id"].ToString(), mMaster);
			string[] deck = a.Decks[0];
			for (int i = 4; i > 0; i--)
			{
				deck[i] = deck[i - 1];
			}
			deck[0] = card.Id.ToString(CultureInfo.InvariantCulture);
			a.CurrentDeck = 0;
			a.TutorialIndex = 1;
			ArrayList all = (ArrayList)CardDataBlock(a)["card_data_list"];
			Hashtable command = new Hashtable();
			command["addList"] = new ArrayList { all[all.Count - 1] };
			// the answer is the account's data itself, with the new card and decks
			Hashtable h = UserData(a);
			h["card_command"] = command;
			h["deck_data"] = DeckBlock(a);
			h["user_data"] = UserData(a);
			return h;
		}
	}
}
