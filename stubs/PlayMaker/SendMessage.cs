// Stand-in for PlayMaker: the stock action SendMessage (on entering its state, a method of the FSM's own object is called by name)
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public class SendMessage : FsmStateAction
	{
		public string functionName;

		public override void OnEnter()
		{
			if (Owner != null)
			{
				// PlayMaker's action can also target other objects and pass a parameter.
				Owner.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
			}
			Finish();
		}
	}
}
