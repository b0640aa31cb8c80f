// The game's own singleton base for managers: one instance, found in the scene or made on a GameObject of its own.
using UnityEngine;

public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T mInstance = null;

	public static T GetInstance()
	{
		if (mInstance == null)
		{
			mInstance = Object.FindObjectOfType<T>();
			if (mInstance == null)
			{
				GameObject obj = new GameObject(typeof(T).Name);
				// Awake sets mInstance
				T made = obj.AddComponent<T>();
				if (mInstance == null)
				{
					mInstance = made;
				}
			}
		}
		return mInstance;
	}

	public static bool IsInstance()
	{
		return mInstance != null;
	}

	public static void Destroy()
	{
		if (mInstance != null)
		{
			GameObject obj = mInstance.gameObject;
			mInstance = null;
			Object.Destroy(obj);
		}
	}

	protected virtual void Awake()
	{
		if (mInstance != null && mInstance != this)
		{
			Object.Destroy(this);
			return;
		}
		mInstance = this as T;
		if (transform.parent == null)
		{
			DontDestroyOnLoad(gameObject);
		}
		PostAwake();
	}

	protected virtual void OnDestroy()
	{
		if (mInstance == this)
		{
			PreDestroy();
			mInstance = null;
		}
	}

	protected virtual void PostAwake()
	{
	}

	protected virtual void PreDestroy()
	{
	}
}
