// The ids of the system messages (rows of Resources/SystemMessage.txt) of the account take-over.
public class GameWebAPI
{
	public class RespDataMA_MessageMasterAdd
	{
		public enum MA_MessageMaster
		{
			SERVER_CONECTION_EXCEPTION = 3101,
			SERVER_CONNECTION_ERROR = 3102,
			PASSWORD_RECONFIRM_DIFFERENCE = 3103,
			TAKE_OVER_PERIOD_UPDATE = 3104,
			INHERITANCE_ID_FAILED = 3105,
			SUCCESS_SUCCESSION = 3106,
			INPUT_CHAR_NUM_OVER_TAKE_OVER = 3107,
		}
	}
}
