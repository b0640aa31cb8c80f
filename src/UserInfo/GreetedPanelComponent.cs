using UnityEngine;

// One received greeting on the profile screen: who sent it, the message and when; the sender's card picture goes into mUserImage.
public class GreetedPanelComponent : MonoBehaviour
{
	public UITexture mUserImage;
	public UILabel mName;
	public UILabel mMessage;
	public UILabel mDate;

	public void SetData( GreetedData data )
	{
		if ( data == null )
		{
			return;
		}
		if ( mName != null )
		{
			mName.text = data.mUserName;
		}
		if ( mMessage != null )
		{
			mMessage.text = data.mMessage;
		}
		if ( mDate != null )
		{
			mDate.text = data.mDate;
		}
	}
}
