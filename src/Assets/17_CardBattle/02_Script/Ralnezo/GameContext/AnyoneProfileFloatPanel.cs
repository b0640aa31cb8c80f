using UnityEngine;

// The floating profile of another player, by public id; its CloseButton closes it
public class AnyoneProfileFloatPanel : MonoBehaviourSingleton<AnyoneProfileFloatPanel>
{
	public delegate void ClosedFunction();
	public delegate void GreetingRegistFunction(bool result);

	public class CloseButton : MonoBehaviour
	{
		public void OnClick()
		{
			if (IsInstance())
			{
				GetInstance().Close();
			}
		}
	}

	UILabel mIdLabel;
	GameObject mCloseButton;
	string mPublicId;
	ClosedFunction mClosed;
	GreetingRegistFunction mGreetingRegist;
	bool mShow;

	public static bool IsShowDialog()
	{
		return IsInstance() && GetInstance().mShow;
	}

	public static bool IsExecDialog()
	{
		return IsShowDialog();
	}

	protected override void PostAwake()
	{
		GameObject id = new GameObject("PublicId");
		id.transform.parent = transform;
		mIdLabel = id.AddComponent<UILabel>();
		id.SetActive(false);
		mCloseButton = new GameObject("CloseButton");
		mCloseButton.transform.parent = transform;
		mCloseButton.AddComponent<CloseButton>();
		mCloseButton.SetActive(false);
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
