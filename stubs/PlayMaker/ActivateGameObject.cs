// Stand-in for PlayMaker: the stock action ActivateGameObject (the state shows an object while it runs)
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class ActivateGameObject : FsmStateAction
	{
		public GameObject gameObject;
		public bool activate = true;
		public bool resetOnExit = true;

		public override void OnEnter()
		{
			gameObject.SetActive(activate);
		}

		public override void OnExit()
		{
			if (resetOnExit)
			{
				gameObject.SetActive(!activate);
			}
		}
	}
}
