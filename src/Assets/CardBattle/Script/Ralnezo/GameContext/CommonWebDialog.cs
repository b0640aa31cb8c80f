/*
 * Show only stores the URL and marks the dialog pending, and the next Update opens the page and
 * shows the close button made in PostAwake. The page opens through the opening callback if one is
 * set, otherwise through WebGUI.Init. close destroys the web view, resets both flags and clears
 * all three callbacks, so they must be set again before each Show. Only the close button's
 * close(true) runs the closed and then the next callbacks; ForceClose skips them.
 */
using UnityEngine;

// A dialog showing a web page of the server; its CloseButton closes the page
public class CommonWebDialog : MonoBehaviourSingleton<CommonWebDialog>
{
	public delegate void OpeningFunction(string url, Rect rect);
	public delegate void ClosedFunction();
	public delegate void NextCallFunction();

	public class CloseButton : MonoBehaviour
	{
		public void OnClick()
		{
			if (IsInstance())
			{
				GetInstance().close(true);
			}
		}
	}

	GameObject mCloseButton;
	OpeningFunction mOpening;
	ClosedFunction mClosed;
	NextCallFunction mNext;
	string mUrl;
	bool mPending;
	bool mShow;

	public static bool Exist()
	{
		return IsInstance();
	}

	protected override void PostAwake()
	{
		mCloseButton = new GameObject("CloseButton");
		mCloseButton.transform.parent = transform;
		mCloseButton.AddComponent<CloseButton>();
		mCloseButton.SetActive(false);
	}

	public bool IsShow()
	{
		return mShow;
	}

	public bool IsExec()
	{
		// True from Show until the page opens as well as while it is open, so callers see the
		// dialog busy before Update has run.
		return mShow || mPending;
	}

	public void SetOpeningCallBack(OpeningFunction func)
	{
		mOpening = func;
	}

	public void SetClosedCallBack(ClosedFunction func)
	{
		mClosed = func;
	}

	public void SetNextCallBack(NextCallFunction func)
	{
		mNext = func;
	}

	public void Show(string url)
	{
		mUrl = url;
		mPending = true;
	}

	void Update()
	{
		if (mPending == false)
		{
			return;
		}
		mPending = false;
		mShow = true;
		mCloseButton.SetActive(true);
		// the page area: the screen less a frame and the close button's band
		Rect rect = new Rect(20f, 120f, Screen.width - 40f, Screen.height - 240f);
		if (mOpening != null)
		{
			mOpening(mUrl, rect);
		}
		else
		{
			WebGUI.Init(mUrl, rect);
		}
	}

	public void ForceClose()
	{
		close(false);
	}

	void close(bool callBack)
	{
		if (mShow == false && mPending == false)
		{
			return;
		}
		WebGUI.Destroy();
		mPending = false;
		mShow = false;
		mCloseButton.SetActive(false);
		// The callbacks are copied and cleared before being called, so a callback that sets new
		// ones or shows another page keeps them.
		ClosedFunction closed = mClosed;
		NextCallFunction next = mNext;
		mOpening = null;
		mClosed = null;
		mNext = null;
		if (callBack == false)
		{
			return;
		}
		if (closed != null)
		{
			closed();
		}
		if (next != null)
		{
			next();
		}
	}
}
