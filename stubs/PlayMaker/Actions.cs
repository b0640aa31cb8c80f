// Stand-in for PlayMaker: the input actions InterruptedSceneControl names (as types only; no scene here uses them)
namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// These actions have empty bodies and read no input, unlike PlayMaker's, which poll keys,
	/// buttons, axes or mouse.
	/// </summary>
	public class AnyKey : FsmStateAction
	{
	}

	public class GetAxis : FsmStateAction
	{
	}

	public class GetAxisVector : FsmStateAction
	{
	}

	public class GetButton : FsmStateAction
	{
	}

	public class GetButtonDown : FsmStateAction
	{
	}

	public class GetButtonUp : FsmStateAction
	{
	}

	public class GetKey : FsmStateAction
	{
	}

	public class GetKeyDown : FsmStateAction
	{
	}

	public class GetKeyUp : FsmStateAction
	{
	}

	public class GetMouseButton : FsmStateAction
	{
	}

	public class GetMouseButtonDown : FsmStateAction
	{
	}

	public class GetMouseButtonUp : FsmStateAction
	{
	}

	public class GetMouseX : FsmStateAction
	{
	}

	public class GetMouseY : FsmStateAction
	{
	}

	public class MouseLook : FsmStateAction
	{
	}

	public class MouseLook2 : FsmStateAction
	{
	}

	public class MousePick : FsmStateAction
	{
	}

	public class MousePickEvent : FsmStateAction
	{
	}

	public class ResetInputAxes : FsmStateAction
	{
	}

	public class ScreenPick : FsmStateAction
	{
	}

	public class TransformInputToWorldSpace : FsmStateAction
	{
	}
}
