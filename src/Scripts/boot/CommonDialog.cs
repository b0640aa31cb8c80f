/*
 * Shows one message dialog at a time, built from child GameObjects made in code, with texts from a
 * tab-separated SystemMessage resource keyed by id. Show and Open only record a request; the next
 * Update opens it, reading the message, running the opening call-back and switching buttons on. A
 * tap reaches OnButton through DialogButton, which runs that button's call-back and then closes
 * unless it answered KEEP_DIALOG or asked for another dialog. Closing clears every call-back and
 * attached object before the closed and next call-backs run, so those may open a new dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The game's common message dialog: a title, a message and up to three buttons, texts from the system message table
public class CommonDialog : MonoBehaviourSingleton<CommonDialog>
{
	public delegate int ClickButtonFunction();
	public delegate void NextCallFunction();
	public delegate void ClosedFunction();
	public delegate void OpningFunction(ref string title, ref string contents, ref string button0, ref string button1, ref string button2);

	/// <summary>
	/// OnButton only tests for 0: a call-back returning KEEP_DIALOG keeps the dialog, and any other
	/// number closes it.
	/// </summary>
	public enum NextState { CLOSE_DIALOG = -1, KEEP_DIALOG = 0 }
	public enum ButtonFunctionResult { FUNCTION_CALLED = -1 }
	public enum CSSceneCloseFunctionRetCode { NOCLOSE = -1 }

	/// <summary>
	/// Messages are looked up by the member's number, so members of different enums with the same
	/// number (RETRY and RETRY_CANCEL are both 1) open the same message; the member's name is only
	/// the text shown when the table lacks that id.
	/// </summary>
	public enum TYPE { RETRY = 1, REQUEST_RETRY_REBOOT = 1, YES_NO = 1001 }
	public enum Type { RETRY_REBOOT = 1 }
	public enum DialogType { RetryConnect = 1, ReturnTitle = 2, YES_NO = 1001 }
	public enum DIALOG_TYPE { RETRY_CANCEL = 1, COMP_1_BTN_RETRY_REBOOT = 1, COMP_1_BTN_OK = 1002, COMP_0_BTN = 1003, COMP_1_BTN_OK_YOUR_BIRTH_UPDATE_IS_COMPLATED = 1004 }
	public enum DialogID { KAKUNIN_SELL = 1010, KAKUNIN_SELL_RARE = 1011, CONTINUE = 1012, CONTINUE_CONFIRM = 1013, CONTINUE_BUY = 1014, QUIT = 1015 }
	public enum DIALOG_ID { UNKNOWN_WORD = 1020, PROPRIETY = 1021, PARAMETER = 1022, NO_NAME_CONFIRM = 1023, GUILD_RESETTING_CONFIRM = 1024, GUILD_RESETTING_COMPLETE = 1025, GUILD_NAME_ERROR = 1026, COMMUNICATION_ERROR_EVENT = 1027 }
	public enum ID { FUSION_CONFIRM = 1030, FUSION_INCLUDE_RARE = 1031 }
	public enum PATTERNS { Both_Yellow = 1040 }
	public enum View { ResumeWarning = 1041 }
	public enum eMode { PRESENT_RECEIVED_ALL = 1050, PRESENT_RECEIVED_PART = 1051, PRESENT_RECEIVE_NONE = 1052, NETWORK_ERROR = 157 }

	/// <summary>
	/// The id of a dialog with no table message: open leaves the title and buttons empty, turns the
	/// close button on and hides the message label once something is attached.
	/// </summary>
	public const int CUSTOM_ID = 600;
	const string MessageResource = "SystemMessage";

	class Message
	{
		public string mTitle;
		public string mContents;
		public string[] mButtons;
	}

	/// <summary>
	/// Shared by every instance; null until Reload runs, which is what Ready and IsReady test.
	/// </summary>
	static Dictionary<int, Message> sMessages;

	UILabel mTitleLabel;
	UILabel mContentsLabel;
	UIPanel mParentPanel;
	GameObject[] mButtons = new GameObject[3];
	UILabel[] mButtonLabels = new UILabel[3];
	GameObject mCloseButton;
	GameObject mTitleObj;

	int mID = -1;
	string mFallbackText;
	bool mPending;
	bool mShow;
	bool mClosing;
	/// <summary>
	/// Increased by every request; OnButton compares it before and after a call-back to see whether
	/// the call-back asked for another dialog.
	/// </summary>
	int mShowSerial;
	int mWidth;
	int mHeight;

	ClickButtonFunction[] mButtonFuncs = new ClickButtonFunction[3];
	ClickButtonFunction mCloseButtonFunc;
	NextCallFunction mNextFunc;
	ClosedFunction mClosedFunc;
	OpningFunction mOpeningFunc;

	class Attached
	{
		public Transform mTrans;
		public Transform mOldParent;
	}
	List<Attached> mAttached = new List<Attached>();

	// a button of the dialog: a tap on it reaches the dialog
	public class DialogButton : MonoBehaviour
	{
		public int mIndex;

		public void OnClick()
		{
			// The dialog is looked up on the button's parent, so buttons must stay direct children
			// as makeChild places them.
			CommonDialog dialog = transform.parent != null ? transform.parent.GetComponent<CommonDialog>() : null;
			if (dialog != null)
			{
				dialog.OnButton(mIndex);
			}
		}
	}

	public static bool Exists()
	{
		return MonoBehaviourSingleton<CommonDialog>.IsInstance();
	}

	public static bool Ready()
	{
		if (Exists() == false)
		{
			// Creating the singleton runs PostAwake, which loads the table; Reload leaves a table
			// even when the resource is missing, so this is true once any load has run.
			GetInstance();
		}
		return sMessages != null;
	}

	public static void Reset()
	{
		if (Exists())
		{
			GetInstance().ForceClose();
		}
	}

	public static bool IsExecDialog()
	{
		return Exists() && GetInstance().IsExec();
	}

	public static bool IsShowDialog()
	{
		return Exists() && GetInstance().IsShow();
	}

	public static void ShowDialog(int id)
	{
		GetInstance().Show(id);
	}

	public static void ShowDialog(Enum id)
	{
		GetInstance().Show(id);
	}

	public static void Close()
	{
		if (Exists())
		{
			GetInstance().CloseDialog(-1);
		}
	}

	protected override void PostAwake()
	{
		buildView();
		if (sMessages == null)
		{
			Reload();
		}
	}

	void buildView()
	{
		// Guarded by the title label, so the properties and request can call it freely and the
		// parts are built once.
		if (mTitleLabel != null)
		{
			return;
		}
		mTitleObj = makeChild("Title");
		mTitleLabel = mTitleObj.AddComponent<UILabel>();
		GameObject contents = makeChild("Contents");
		mContentsLabel = contents.AddComponent<UILabel>();
		GameObject panel = makeChild("Panel");
		mParentPanel = panel.AddComponent<UIPanel>();
		for (int i = 0; i < mButtons.Length; i++)
		{
			mButtons[i] = makeChild("Button" + i);
			mButtons[i].AddComponent<DialogButton>().mIndex = i;
			GameObject label = new GameObject("Label");
			label.transform.parent = mButtons[i].transform;
			mButtonLabels[i] = label.AddComponent<UILabel>();
		}
		mCloseButton = makeChild("CloseButton");
		mCloseButton.AddComponent<DialogButton>().mIndex = -1;
		hideView();
	}

	GameObject makeChild(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = transform;
		return go;
	}

	void hideView()
	{
		mTitleObj.SetActive(false);
		mContentsLabel.gameObject.SetActive(false);
		mParentPanel.gameObject.SetActive(false);
		for (int i = 0; i < mButtons.Length; i++)
		{
			mButtons[i].SetActive(false);
		}
		mCloseButton.SetActive(false);
	}

	// reads the system message table (id, title, message, buttons separated by '|')
	public void Reload()
	{
		Dictionary<int, Message> table = new Dictionary<int, Message>();
		TextAsset asset = Resources.Load<TextAsset>(MessageResource);
		if (asset == null)
		{
			Debug.LogError("CommonDialog: no " + MessageResource + " resource");
		}
		else
		{
			// A line such as 12, Title, Line1\n Line2, Yes|No separated by tabs gives id 12, a
			// two-line message and the buttons Yes and No; lines with fewer than three columns or
			// a non-numeric id are skipped, and a later line with the same id replaces an earlier
			// one.
			foreach (string raw in asset.text.Split('\n'))
			{
				string line = raw.TrimEnd('\r');
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				string[] cols = line.Split('\t');
				int id;
				if (cols.Length < 3 || int.TryParse(cols[0], out id) == false)
				{
					continue;
				}
				Message msg = new Message();
				msg.mTitle = unescape(cols[1]);
				msg.mContents = unescape(cols[2]);
				string buttons = cols.Length > 3 ? cols[3] : string.Empty;
				msg.mButtons = buttons.Length == 0 ? new string[0] : buttons.Split('|');
				table[id] = msg;
			}
		}
		// The table is swapped in whole at the end, so a missing resource leaves an empty,
		// non-null table.
		sMessages = table;
	}

	static string unescape(string s)
	{
		return s.Replace("\\n", "\n");
	}

	public int getID()
	{
		return mID;
	}

	public bool IsReady()
	{
		return sMessages != null;
	}

	public bool IsShow()
	{
		return mShow;
	}

	public bool IsExec()
	{
		// Also true while a request waits for Update and while a close is in progress.
		return mPending || mShow || mClosing;
	}

	public UILabel contensLabel
	{
		get { buildView(); return mContentsLabel; }
	}

	public Transform closeButton
	{
		get { buildView(); return mCloseButton.transform; }
	}

	public UIPanel parentPanel
	{
		get { buildView(); return mParentPanel; }
	}

	public void Show(int id)
	{
		request(id, null);
	}

	public void Show(Enum id)
	{
		// The enum name is kept as the text to show if the table has no such id.
		request(Convert.ToInt32(id), id.ToString());
	}

	public void Open(int id)
	{
		Show(id);
	}

	public void Open(Enum id)
	{
		Show(id);
	}

	// a dialog of the given size holding only what was attached to it
	public void Show(int width, int height, bool touchClose, bool withButtons)
	{
		mWidth = width;
		mHeight = height;
		request(CUSTOM_ID, null);
	}

	void request(int id, string fallback)
	{
		buildView();
		mID = id;
		mFallbackText = fallback;
		// Only marks the request; call-backs set after Show and before the next Update still
		// apply, and a second request in the same frame replaces the id and text.
		mPending = true;
		mShowSerial++;
	}

	void Update()
	{
		if (mPending)
		{
			open();
		}
	}

	void open()
	{
		mPending = false;
		string title = string.Empty;
		string contents = string.Empty;
		string[] buttons = new string[3];
		int count = 0;
		bool custom = mID == CUSTOM_ID;
		if (custom == false)
		{
			Message msg = null;
			// A missing id gives an empty title, the enum name or "Message <id>" as text, and a
			// single OK button.
			if (sMessages == null || sMessages.TryGetValue(mID, out msg) == false)
			{
				Debug.LogWarning("CommonDialog: no message " + mID);
				msg = new Message();
				msg.mTitle = string.Empty;
				msg.mContents = mFallbackText != null ? mFallbackText : "Message " + mID;
				msg.mButtons = new string[] { "OK" };
			}
			title = msg.mTitle;
			contents = msg.mContents;
			// At most three buttons are used; extra entries in the table are ignored.
			count = Math.Min(msg.mButtons.Length, 3);
			for (int i = 0; i < count; i++)
			{
				buttons[i] = msg.mButtons[i];
			}
		}
		// the opening call-back may turn the close button on (a dialog whose resource has none), or attach its own contents
		mCloseButton.SetActive(custom || mCloseButtonFunc != null);
		mContentsLabel.gameObject.SetActive(custom == false || mAttached.Count == 0);
		if (mOpeningFunc != null)
		{
			// The table's texts are kept to see afterwards what the opening call-back changed.
			string rowTitle = title;
			string rowContents = contents;
			string rowButtons = string.Join("|", buttons);
			mOpeningFunc(ref title, ref contents, ref buttons[0], ref buttons[1], ref buttons[2]);
			if (custom == false && contents != rowContents && rowContents.IndexOf('{') < 0 && title == rowTitle
				&& string.Join("|", buttons) == rowButtons && Array.TrueForAll(mButtonFuncs, f => f == null))
			{
				// the caller's own message with nothing set for the row's title and buttons: those went with the row's message;
				// the message shows alone, with one button that closes it
				title = string.Empty;
				buttons = new string[] { "OK", null, null };
				count = 1;
			}
		}
		mTitleLabel.text = title;
		mContentsLabel.text = contents;
		mTitleObj.SetActive(string.IsNullOrEmpty(title) == false);
		mParentPanel.gameObject.SetActive(true);
		for (int i = 0; i < mButtons.Length; i++)
		{
			// A button shows if the message has it, or if the opening call-back gave it a text and
			// a click call-back is set; e.g. a one-button message whose call-back fills button 1
			// with text and sets SetButton1_CallBack shows two buttons.
			bool on = i < count || (i >= count && string.IsNullOrEmpty(buttons[i]) == false && mButtonFuncs[i] != null);
			mButtons[i].SetActive(on);
			mButtonLabels[i].text = buttons[i] != null ? buttons[i] : string.Empty;
		}
		mShow = true;
		Debug.Log("CommonDialog " + mID + ": " + title + " / " + contents);
	}

	public void EnableButton0(bool enable)
	{
		enableButton(0, enable);
	}

	public void EnableButton1(bool enable)
	{
		enableButton(1, enable);
	}

	void enableButton(int index, bool enable)
	{
		buildView();
		UIButton button = mButtons[index].GetComponent<UIButton>();
		if (button == null)
		{
			button = mButtons[index].AddComponent<UIButton>();
		}
		button.isEnabled = enable;
	}

	// a tap on button 0..2, or -1 for the close button
	public void OnButton(int index)
	{
		// Taps are ignored unless the dialog is shown and not closing, and on a button whose
		// UIButton is disabled.
		if (mShow == false || mClosing)
		{
			return;
		}
		if (index >= 0)
		{
			UIButton button = mButtons[index].GetComponent<UIButton>();
			if (button != null && button.isEnabled == false)
			{
				return;
			}
		}
		// Taken before the call-back, since a call-back that opens another dialog raises
		// mShowSerial.
		int serial = mShowSerial;
		ClickButtonFunction func = index >= 0 ? mButtonFuncs[index] : mCloseButtonFunc;
		if (func != null)
		{
			if (func() == (int)NextState.KEEP_DIALOG)
			{
				// the call-back keeps the dialog open
				return;
			}
		}
		if (serial != mShowSerial)
		{
			// the call-back asked for another dialog: that one takes this one's place
			return;
		}
		CloseDialog(index);
	}

	void CloseDialog(int index)
	{
		// Closing with nothing shown or pending does nothing, so no call-back runs twice.
		if (mShow == false && mPending == false)
		{
			return;
		}
		mClosing = true;
		// The closed and next call-backs are taken before clear wipes them, and run only after it,
		// so they can set up a new dialog without it being cleared.
		ClosedFunction closed = mClosedFunc;
		NextCallFunction next = mNextFunc;
		clear();
		mClosing = false;
		if (closed != null)
		{
			closed();
		}
		if (next != null)
		{
			next();
		}
	}

	void clear()
	{
		mPending = false;
		mShow = false;
		for (int i = 0; i < mButtonFuncs.Length; i++)
		{
			mButtonFuncs[i] = null;
		}
		mCloseButtonFunc = null;
		mNextFunc = null;
		mClosedFunc = null;
		mOpeningFunc = null;
		for (int i = 0; i < mButtons.Length; i++)
		{
			UIButton button = mButtons[i].GetComponent<UIButton>();
			if (button != null)
			{
				button.isEnabled = true;
			}
		}
		foreach (Attached a in mAttached)
		{
			if (a.mTrans == null)
			{
				continue;
			}
			// Attached objects go back to their old parent; one that had none is destroyed, except
			// on ForceClose, where it is left at the scene root.
			if (a.mOldParent != null || mForced)
			{
				// a forced close leaves the attached object to its owner
				a.mTrans.parent = a.mOldParent;
			}
			else
			{
				UnityEngine.Object.Destroy(a.mTrans.gameObject);
			}
		}
		mAttached.Clear();
		hideView();
	}

	// closes at once with no call-back
	public void ForceClose()
	{
		buildView();
		// mForced is true only for the length of this clear.
		mForced = true;
		clear();
		mForced = false;
	}

	bool mForced;

	// the back key: as the close button, else the last button
	public void BackKeyForceClose()
	{
		if (mShow == false)
		{
			return;
		}
		// The close button comes first, then the highest active button; with none active the
		// dialog closes without any call-back.
		if (mCloseButton.activeSelf)
		{
			OnButton(-1);
			return;
		}
		for (int i = mButtons.Length - 1; i >= 0; i--)
		{
			if (mButtons[i].activeSelf)
			{
				OnButton(i);
				return;
			}
		}
		CloseDialog(-1);
	}

	// puts an object into the dialog; with hideContents the message label is hidden
	public void AttachChildren(Transform child, bool hideContents)
	{
		buildView();
		Attached a = new Attached();
		a.mTrans = child;
		// The old parent is kept so clear can put the object back on close.
		a.mOldParent = child.parent;
		mAttached.Add(a);
		child.parent = mParentPanel.transform;
		if (hideContents)
		{
			mContentsLabel.gameObject.SetActive(false);
		}
	}

	public void SetButton0_CallBack(ClickButtonFunction func) { mButtonFuncs[0] = func; }
	public void SetButton0_CallBack(Func<NextState> func) { mButtonFuncs[0] = wrap(func); }
	public void SetButton0_CallBack(Func<ButtonFunctionResult> func) { mButtonFuncs[0] = wrap(func); }
	public void SetButton0_CallBack(Func<CSSceneCloseFunctionRetCode> func) { mButtonFuncs[0] = wrap(func); }

	public void SetButton1_CallBack(ClickButtonFunction func) { mButtonFuncs[1] = func; }
	public void SetButton1_CallBack(Func<NextState> func) { mButtonFuncs[1] = wrap(func); }
	public void SetButton1_CallBack(Func<ButtonFunctionResult> func) { mButtonFuncs[1] = wrap(func); }
	public void SetButton1_CallBack(Func<CSSceneCloseFunctionRetCode> func) { mButtonFuncs[1] = wrap(func); }

	public void SetButton2_CallBack(ClickButtonFunction func) { mButtonFuncs[2] = func; }

	public void SetCloseButton_CallBack(ClickButtonFunction func) { mCloseButtonFunc = func; }

	static ClickButtonFunction wrap<T>(Func<T> func)
	{
		if (func == null)
		{
			return null;
		}
		// The enum's number is what OnButton compares with KEEP_DIALOG, so NextState.KEEP_DIALOG
		// (0) keeps the dialog and the -1 members close it.
		return () => Convert.ToInt32(func());
	}

	public void SetNextCallBack(NextCallFunction func)
	{
		mNextFunc = func;
	}

	public void SetClosedCallBack(ClosedFunction func)
	{
		mClosedFunc = func;
	}

	public void SetOpeningCallBack(OpningFunction func)
	{
		// Runs once when the dialog opens, and is cleared on close like every other call-back.
		mOpeningFunc = func;
	}
}
