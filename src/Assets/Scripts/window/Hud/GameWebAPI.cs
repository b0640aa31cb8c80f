// The ids of the system messages (rows of Resources/SystemMessage.txt) of the account take-over.
public class GameWebAPI
{
	public class RespDataMA_MessageMasterAdd
	{
		public enum MA_MessageMaster
		{
			SERVER_CONECTION_EXCEPTION = 157,
			SERVER_CONNECTION_ERROR = 1027,
			SUCCESS_SUCCESSION = 208,
			PASSWORD_RECONFIRM_DIFFERENCE = 3103,
			TAKE_OVER_PERIOD_UPDATE = 3104,
			INHERITANCE_ID_FAILED = 3105,
			INPUT_CHAR_NUM_OVER_TAKE_OVER = 3107,
		}
	}
}
