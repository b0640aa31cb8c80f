// Stand-in for the game server: the tutorial's starter character choice and its progress (updateTutorial/).
using System;
using System.Collections;
using System.Globalization;

namespace GameServer
{
	public partial class GameServer
	{
		partial void RegisterTutorial()
		{
			mHandlers["card/getSelectableCharacter/"] = Session(SelectableCharacter);
			mHandlers["card/setInitialCharacter/"] = Session(SetInitialCharacter);
			mHandlers["updateTutorial/"] = Session(TutorialStep);
		}

		// the tutorial's steps: 0 the starter choice, 1 and 2 the first stages, 3 and 4 the how-to over the menus and a quest,
		// 5 the last stage, 6 the summary; past it the tutorial is over
		public const int TutorialLastStep = 6;

		// the client reports the step it has finished; that step (and only that one) moves the player on to the next
		private object TutorialStep(Request r)
		{
			Account a = r.User;
			if (a.TutorialEnd == 0 && a.TutorialIndex > 0 && Master.ToInt(r.Data["tutorial_index"]) == a.TutorialIndex)
			{
				a.TutorialEndIndex = a.TutorialIndex;
				if (a.TutorialIndex >= TutorialLastStep)
				{
					a.TutorialEnd = 1;
				}
				else
				{
					a.TutorialIndex++;
				}
			}
			a.TutorialGachaEnd = Math.Max(a.TutorialGachaEnd, Master.ToInt(r.Data["tutorial_gacha_end"]));
			return UserData(a);
		}

		private object SelectableCharacter(Request r)
		{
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
			// the tutorial's first deck: the starter leads, the first starting card of another character beside it (the guide's steps
			// start from a deck of two; the other cards are what the power-up uses)
			string[] deck = a.Decks[0];
			string character = mMaster.Card(card.MstId)["character_id"].ToString();
			string second = "0";
			for (int i = 0; i < deck.Length; i++)
			{
				Account.Card member = a.FindCard(deck[i]);
				if (second == "0" && member != null && mMaster.Card(member.MstId)["character_id"].ToString() != character)
				{
					second = deck[i];
				}
				deck[i] = "0";
			}
			deck[1] = second;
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
