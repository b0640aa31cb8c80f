using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	[Collection("Game")]
	public class TutorialProbe
	{
		readonly GameFixture mFixture;
		readonly ITestOutputHelper mOut;
		public TutorialProbe(GameFixture fixture, ITestOutputHelper o) { mFixture = fixture; mOut = o; }

		[Fact]
		public void Probe()
		{
			mFixture.NewPlayer("Probe");
			PlayMakerFSM fsm = GameObject.Find("BB").GetComponent<PlayMakerFSM>();
			string last = "";
			for (int i = 0; i < 100; i++)
			{
				PlayerLoop.RunFrames(10);
				if (fsm.Fsm.ActiveStateName != last) { last = fsm.Fsm.ActiveStateName; mOut.WriteLine(i + " " + last); }
			}
			foreach (GameObject r in PlayerLoop.Roots) mOut.WriteLine("root " + r.name);
		}
	}
}
