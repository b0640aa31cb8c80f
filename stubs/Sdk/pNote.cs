// Stand-in for the pNote push notification SDK: registration answers success on the next frame with a locally made token
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class pNote
{
	public enum STATUS
	{
		NONE,
		REGISTOR_SENDING,
		REGISTOR_END,
		UNREGISTOR_SENDING,
		UNREGISTOR_END,
		TAG_SENDING,
		TAG_END,
	}

	public enum PUSH_TAG
	{
		NEWS = 1,
		EVENT = 2,
	}

	public delegate void SendEndCallBack(STATUS status);
	public delegate void SendErrorCallBack(STATUS status, string error_message);

	static pNote sInstance;

	readonly Dictionary<int, int> mTags = new Dictionary<int, int>();
	STATUS mStatus = STATUS.NONE;
	int mRequest;
	string mDeviceToken;

	public static pNote GetInstance()
	{
		if (sInstance == null)
		{
			sInstance = new pNote();
		}
		return sInstance;
	}

	public static bool IsInstance()
	{
		return sInstance != null;
	}

	public string DeviceToken
	{
		get { return mDeviceToken; }
	}

	public void pushAprove(string userId, string publicId, SendEndCallBack end, SendErrorCallBack error)
	{
		Send(STATUS.REGISTOR_SENDING, () =>
		{
			if (string.IsNullOrEmpty(userId))
			{
				return "no user id";
			}
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(userId + "/" + publicId));
			mDeviceToken = Convert.ToHexString(hash).ToLowerInvariant();
			return null;
		}, STATUS.REGISTOR_END, end, error);
	}

	public void unRegistDeviceToken(SendEndCallBack end, SendErrorCallBack error)
	{
		Send(STATUS.UNREGISTOR_SENDING, () =>
		{
			mDeviceToken = null;
			mTags.Clear();
			return null;
		}, STATUS.UNREGISTOR_END, end, error);
	}

	public void RegistTag(int tag, int value, SendEndCallBack end, SendErrorCallBack error)
	{
		Send(STATUS.TAG_SENDING, () =>
		{
			if (mDeviceToken == null)
			{
				return "device token is not registered";
			}
			mTags[tag] = value;
			return null;
		}, STATUS.TAG_END, end, error);
	}

	// gives up the request in flight: its answer is not delivered
	public void TimeOut()
	{
		mRequest++;
		mStatus = STATUS.NONE;
	}

	void Send(STATUS sending, Func<string> work, STATUS done, SendEndCallBack end, SendErrorCallBack error)
	{
		int request = ++mRequest;
		mStatus = sending;
		SdkDispatcher.Post(() =>
		{
			if (request != mRequest)
			{
				return;
			}
			string fail = work();
			if (fail != null)
			{
				mStatus = STATUS.NONE;
				if (error != null)
				{
					error(sending, fail);
				}
				return;
			}
			mStatus = done;
			if (end != null)
			{
				end(done);
			}
		});
	}
}
