// The start: the PlayMaker FSM tables that the scene files would hold, taken from the state methods and the events they send
using System;
using HutongGames.PlayMaker;

namespace GameHost
{
	public static partial class Fsms
	{
		// "state event next" a line; the first state is where the FSM starts
		public static void Table(Fsm fsm, string table)
		{
			// Blank lines and indentation are dropped, so the newline right after @" and the tabs
			// of each line add nothing.
			foreach (string line in table.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (fsm.GetState(w[0]) == null)
				{
					fsm.AddState(w[0]);
				}
				// A one-word line only adds its state. A line whose word count is not three adds
				// no transition.
				if (w.Length == 3)
				{
					// The target state is created before AddTransition so that both ends exist.
					if (fsm.GetState(w[2]) == null)
					{
						fsm.AddState(w[2]);
					}
					fsm.AddTransition(w[0], w[1], w[2]);
				}
			}
		}

		// SceneControllerScript: load, checks, the main screen, the report, the game screen and back
		public static void SceneController(Fsm fsm)
		{
			// One state may take several events. CancelResumeData sends both ok and FALSE to
			// ModeCheck, so either result leads on.
			Table(fsm, @"
				Init ok MasterDataLoad
				MasterDataLoad ok Load
				Load ok TutorialResourceLoad
				TutorialResourceLoad ok SequenceCheck
				SequenceCheck ok StatusCheck
				SequenceCheck Tutorial ModeCheck
				StatusCheck ok ModeCheck
				StatusCheck Resume IsResume
				IsResume TRUE DecideResumeData
				IsResume FALSE ConfirmResumeData
				ConfirmResumeData TRUE CancelResumeData
				ConfirmResumeData FALSE IsResume
				DecideResumeData ok LoadGameData
				DecideResumeData NetWorkErr GameAccessErr
				DecideResumeData err ResumeErr
				ResumeErr ok ModeCheck
				CancelResumeData ok ModeCheck
				CancelResumeData FALSE ModeCheck
				ModeCheck ok ReportScreen
				ModeCheck HowToPlay MakeHowToPlay
				ModeCheck Tutorial Tutorial
				ModeCheck EncountBattle NetworkAccessGameScreen
				MakeHowToPlay ok ReportScreen
				ReportScreen ok MainScreen
				MainScreen ok TipsDisp
				MainScreen Update MasterDataLoad
				TipsDisp ok NetworkAccessGameScreen
				NetworkAccessGameScreen ok LoadGameData
				NetworkAccessGameScreen NetWorkErr GameAccessErr
				LoadGameData ok OpeningDemoCheck
				OpeningDemoCheck TRUE OpeningDemo
				OpeningDemoCheck FALSE GameScreen
				OpeningDemo ok GameScreen
				GameScreen ok ClearDemoCheck
				ClearDemoCheck TRUE ClearDemoLoad
				ClearDemoCheck FALSE ModeCheck
				ClearDemoLoad ok ClearDemo
				ClearDemo ok ModeCheck
				Tutorial ok ModeCheck
				Tutorial Game NetworkAccessGameScreen
				GameAccessErr ok MainScreen
				GameAccessErr UpdateMessage UpdateMessageErr
				UpdateMessageErr ok MainScreen
				UpdateMessageErr RebootGame Reboot
				MainScreen RebootGame Reboot
				ReportScreen RebootGame Reboot
				GameScreen RebootGame Reboot
				Reboot");
		}

		// ReportScreenScript: the first-login report, the news and bonus pages, the present box, in turn
		public static void ReportScreen(Fsm fsm)
		{
			// NetworkAccessEvery goes to isNewsLoginBonus on TRUE and on FALSE alike, so the bonus
			// pages follow whatever that access returns.
			Table(fsm, @"
				Init ok isFirst
				isFirst TRUE NetworkAccess
				isFirst FALSE NetworkAccessEvery
				NetworkAccess TRUE isNewsEvent
				NetworkAccess FALSE ReportExit
				isNewsEvent TRUE NewsEvent
				isNewsEvent FALSE isNewsHelpReport
				NewsEvent ok isNewsHelpReport
				isNewsHelpReport TRUE NewsHelpReport
				NewsHelpReport ok NetworkAccessEvery
				NetworkAccessEvery TRUE isNewsLoginBonus
				NetworkAccessEvery FALSE isNewsLoginBonus
				isNewsLoginBonus TRUE NewsLoginBonus
				isNewsLoginBonus FALSE isNewsGacha
				NewsLoginBonus ok isNewsGacha
				isNewsGacha TRUE NewsGacha
				isNewsGacha FALSE isEventAnim
				NewsGacha ok isEventAnim
				isEventAnim TRUE EventAnim
				isEventAnim FALSE isPresentBox
				EventAnim ok isPresentBox
				isPresentBox TRUE PresentBox
				isPresentBox FALSE ReportExit
				PresentBox ok ReportExit");
		}

		// the game screen's table (GameControllerScript), from the shooting stage's area
		public static void GameScreen(Fsm fsm)
		{
			GameController(fsm);
		}

		/// <summary>
		/// A partial void method may be left without a body. In that case the call in GameScreen
		/// has no effect and the FSM gets no states.
		/// </summary>
		static partial void GameController(Fsm fsm);
	}
}
