// Stand-in helper for the native SDK bridges: answers they give on a later frame, as native callbacks arrive
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

internal class SdkDispatcher : MonoBehaviour
{
	static SdkDispatcher sInstance;

	readonly List<Action> mQueue = new List<Action>();
	readonly List<KeyValuePair<Task, Action>> mWaits = new List<KeyValuePair<Task, Action>>();

	static SdkDispatcher Instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject go = new GameObject("~SdkDispatcher");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				sInstance = go.AddComponent<SdkDispatcher>();
			}
			return sInstance;
		}
	}

	// runs the action on the next frame
	public static void Post(Action action)
	{
		Instance.mQueue.Add(action);
	}

	// runs the action on the first frame after the task is done (each frame waits for it a short while)
	public static void When(Task task, Action action)
	{
		Instance.mWaits.Add(new KeyValuePair<Task, Action>(task, action));
	}

	void Update()
	{
		List<Action> run = new List<Action>(mQueue);
		mQueue.Clear();
		for (int i = 0; i < mWaits.Count; i++)
		{
			Task task = mWaits[i].Key;
			if (!task.IsCompleted)
			{
				try
				{
					task.Wait(TimeSpan.FromMilliseconds(1000.0 / 30.0));
				}
				catch (AggregateException)
				{
				}
			}
			if (task.IsCompleted)
			{
				run.Add(mWaits[i].Value);
				mWaits.RemoveAt(i);
				i--;
			}
		}
		foreach (Action a in run)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
