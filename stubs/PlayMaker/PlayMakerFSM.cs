// Stand-in for PlayMaker: PlayMakerFSM (the component that runs an Fsm)
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	Fsm mFsm;

	public Fsm Fsm
	{
		get
		{
			if (mFsm == null)
			{
				mFsm = new Fsm(this);
			}
			else if (mFsm.Owner != this)
			{
				// a copy of a prefab runs an FSM of its own, as Unity copies the serialized FSM
				mFsm = mFsm.CopyFor(this);
			}
			return mFsm;
		}
	}

	public string FsmName
	{
		get { return Fsm.Name; }
		set { Fsm.Name = value; }
	}

	public string ActiveStateName
	{
		get { return Fsm.ActiveStateName; }
	}

	public void SendEvent(string eventName)
	{
		Fsm.Event(eventName);
	}

	public void SetState(string stateName)
	{
		Fsm.SetState(stateName);
	}

	bool mStopped;

	void Start()
	{
		Fsm.Start();
	}

	void OnEnable()
	{
		if (mStopped)
		{
			mStopped = false;
			Fsm.Start();
		}
	}

	void OnDisable()
	{
		// Always reset here; PlayMaker resets only when Reset On Disable is set.
		if (Fsm.Started)
		{
			Fsm.Stop();
			mStopped = true;
		}
	}

	void Update()
	{
		Fsm.Update();
	}
}
