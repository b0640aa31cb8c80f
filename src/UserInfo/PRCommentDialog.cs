using UnityEngine;

// Shows a player's whole PR comment; its CloseButton closes it
public class PRCommentDialog : MonoBehaviour
{
	static PRCommentDialog sInstance;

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

	UILabel mComment;
	GameObject mCloseButton;

	public static PRCommentDialog GetInstance()
	{
		if (sInstance == null)
		{
			GameObject go = new GameObject("PRCommentDialog");
			DontDestroyOnLoad(go);
			go.AddComponent<PRCommentDialog>();
		}
		return sInstance;
	}

	void Awake()
	{
		sInstance = this;
		GameObject comment = new GameObject("Comment");
		comment.transform.parent = transform;
		mComment = comment.AddComponent<UILabel>();
		comment.SetActive(false);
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

	public void ShowDialog(string comment)
	{
		mComment.text = comment;
		mComment.gameObject.SetActive(true);
		mCloseButton.SetActive(true);
	}

	public void Close()
	{
		mComment.gameObject.SetActive(false);
		mCloseButton.SetActive(false);
	}
}
