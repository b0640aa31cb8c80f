using UnityEngine;

// The floating profile of another player, by public id; its CloseButton closes it
public class AnyoneProfileFloatPanel : MonoBehaviour
{
	public delegate void ClosedFunction();
	public delegate void GreetingRegistFunction(bool result);

	static AnyoneProfileFloatPanel sInstance;

	public class CloseButton : MonoBehaviour
	{
		public void OnClick()
		{
			if (sInstance != null)
			{
				sInstance.Close();
			}
		}
	}

	UILabel mIdLabel;
	GameObject mCloseButton;
	string mPublicId;
	ClosedFunction mClosed;
	GreetingRegistFunction mGreetingRegist;
	bool mShow;

	public static AnyoneProfileFloatPanel GetInstance()
	{
		if (sInstance == null)
		{
			GameObject go = new GameObject("AnyoneProfileFloatPanel");
			DontDestroyOnLoad(go);
			go.AddComponent<AnyoneProfileFloatPanel>();
		}
		return sInstance;
	}

	public static bool IsShowDialog()
	{
		return sInstance != null && sInstance.mShow;
	}

	public static bool IsExecDialog()
	{
		return IsShowDialog();
	}

	void Awake()
	{
		sInstance = this;
		GameObject id = new GameObject("PublicId");
		id.transform.parent = transform;
		mIdLabel = id.AddComponent<UILabel>();
		id.SetActive(false);
		mCloseButton = new GameObject("CloseButton");
		mCloseButton.transform.parent = transform;
		mCloseButton.AddComponent<CloseButton>();
		mCloseButton.SetActive(false);
	}

	void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	public void SetPublicId(string publicId)
	{
		mPublicId = publicId;
	}

	public void SetClosedCallBack(ClosedFunction func)
	{
		mClosed = func;
	}

	// called with the result when a greeting is registered from this profile
	public void SetGreetingRegistFunction(GreetingRegistFunction func)
	{
		mGreetingRegist = func;
	}

	public void Show()
	{
		mIdLabel.text = mPublicId;
		mIdLabel.gameObject.SetActive(true);
		mCloseButton.SetActive(true);
		mShow = true;
	}

	public void Close()
	{
		if (mShow == false)
		{
			return;
		}
		mShow = false;
		mIdLabel.gameObject.SetActive(false);
		mCloseButton.SetActive(false);
		ClosedFunction closed = mClosed;
		mClosed = null;
		mGreetingRegist = null;
		if (closed != null)
		{
			closed();
		}
	}
}
