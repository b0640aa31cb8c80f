// The ids of the user board's messages shown by CommonDialog (rows of Resources/SystemMessage.txt)
public class CommonDialogMsg
{
	public const int MSG_USERBOARD_THREAD_SENDOK = 1060;
	public const int MSG_USERBOARD_COMMENT_SENDOK = 1061;
	public const int MSG_USERBOARD_INPUT_ERR1 = 1062;
	public const int MSG_USERBOARD_INPUT_NG = 1063;
}
