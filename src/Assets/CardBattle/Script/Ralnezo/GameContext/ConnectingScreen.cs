/*
 * A lazily made singleton that stays across scene loads and holds two child objects, a full
 * indicator and a mini one, which are toggled separately. GetInstance creates the GameObject, and
 * AddComponent runs Awake at once, which sets _instance and builds the children, so the new
 * instance is returned right away. The Hide methods do nothing when no instance exists instead of
 * creating one. IsShowDialog is true while either indicator is active.
 */
using UnityEngine;

// The "connecting" indicator shown over the screen while the game waits for the server
public class ConnectingScreen : MonoBehaviour
{
	public static ConnectingScreen _instance;

	GameObject mIndicator;
	GameObject mMiniIndicator;

	public static ConnectingScreen GetInstance()
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("ConnectingScreen");
			DontDestroyOnLoad(go);
			go.AddComponent<ConnectingScreen>();
		}
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		build();
	}

	void OnDestroy()
	{
		// Only the current instance clears the static, so destroying a second copy leaves the live
		// one registered.
		if (_instance == this)
		{
			_instance = null;
		}
	}

	void build()
	{
		if (mIndicator != null)
		{
			return;
		}
		mIndicator = new GameObject("Indicator");
		mIndicator.transform.parent = transform;
		mIndicator.SetActive(false);
		mMiniIndicator = new GameObject("MiniIndicator");
		mMiniIndicator.transform.parent = transform;
		mMiniIndicator.SetActive(false);
	}

	public void Show()
	{
		build();
		mIndicator.SetActive(true);
	}

	public static void ShowIndicator()
	{
		GetInstance().Show();
	}

	public static void HideIndicator()
	{
		if (_instance != null)
		{
			_instance.build();
			_instance.mIndicator.SetActive(false);
		}
	}

	public static void ShowMiniIndicator()
	{
		ConnectingScreen screen = GetInstance();
		screen.build();
		screen.mMiniIndicator.SetActive(true);
	}

	public static void HideMiniIndicator()
	{
		if (_instance != null)
		{
			_instance.build();
			_instance.mMiniIndicator.SetActive(false);
		}
	}

	public static bool IsShowDialog()
	{
		return _instance != null && _instance.mIndicator != null && (_instance.mIndicator.activeSelf || _instance.mMiniIndicator.activeSelf);
	}
}
