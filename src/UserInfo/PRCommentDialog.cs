/*
 * A singleton dialog that builds its comment label and close button as hidden children in
 * PostAwake; ShowDialog sets the text and shows both, and Close hides both. CloseButton.OnClick
 * reaches Close through the singleton instance.
 */
using UnityEngine;

// Shows a player's whole PR comment; its CloseButton closes it
public class PRCommentDialog : MonoBehaviourSingleton<PRCommentDialog>
{
	public class CloseButton : MonoBehaviour
	{
		public void OnClick()
		{
			// A click when no instance exists does nothing.
			if (IsInstance())
			{
				GetInstance().Close();
			}
		}
	}

	UILabel mComment;
	GameObject mCloseButton;

	protected override void PostAwake()
	{
		GameObject comment = new GameObject("Comment");
		comment.transform.parent = transform;
		mComment = comment.AddComponent<UILabel>();
		comment.SetActive(false);
		mCloseButton = new GameObject("CloseButton");
		mCloseButton.transform.parent = transform;
		mCloseButton.AddComponent<CloseButton>();
		mCloseButton.SetActive(false);
	}

	public void ShowDialog(string comment)
	{
		// This relies on PostAwake having already run, because it uses the objects made there.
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
