/*
 * Holds what every server module shares: the page name that doubles as its queue key, whether to
 * show the connecting indicator, and the load-end callback that decides when a finished request is
 * handed back to the manager.
 */
using System;

/// <summary>
/// ServerManagerのベースモジュールです。できるだけ機材依存のモジュールは継承関係を作らないようにします。
/// </summary>
public class ServerModuleBase
{
    public delegate bool OnLoadEndDelegate(IServerModule module);
    public delegate void OnUpdateBummyDataDelegate(string baseUri, IServerModule module);
    protected OnLoadEndDelegate onLoadEndFunc;

    protected string requestPageName;
    public bool showIndicator = true;

    public ServerModuleBase(string page)
    {
        requestPageName = page;
        SetUniqKey();

        ActionDebug(page);
    }

    public ServerModuleBase(string page, bool _showIndicator)
    {
        showIndicator = _showIndicator;
        requestPageName = page;
        SetUniqKey();

        ActionDebug(page);
    }

    public static void ActionDebug(string page)
    {
    }

    virtual public string ManagerControlKey
    {
        get
        {
            return requestPageName;
        }
    }

    protected string serverUniqKey = string.Empty;
    virtual public string UniqueKey
    {
        get
        {
            return serverUniqKey;
        }
    }

    public string requestUri
    {
        get
        {
            if (string.IsNullOrEmpty(requestPageName))
            {
                UnityEngine.Debug.LogError("request Page is NULL");
            }
            return requestPageName;
        }
    }

    virtual protected void SetUniqKey()
    {
        // Uses only the millisecond part of the current UTC time, so the value is in the range 0
        // to 999.
        serverUniqKey = DOCMTimeUtil.UTCNow().Millisecond.ToString();
    }

    public void SetCallBackOnLoadEnd(OnLoadEndDelegate delegateFunc)
    {
        onLoadEndFunc = delegateFunc;
    }

    public bool OnLoadEnd(IServerModule module)
    {
        // With no callback set this returns false, and the SetRequest loops in the subclasses wait
        // for true, so the callback must be set before the module is queued.
        if (onLoadEndFunc != null) return onLoadEndFunc(module);
        return false;
    }

    virtual public bool Abort()
    {
        // Clearing the callback makes later OnLoadEnd calls return false, so no result reaches the
        // caller; this always reports true.
        onLoadEndFunc = null;
        return true;
    }

    public virtual void onPauseCancel()
    {
    }

    public void SetCallBackOnUpdateDummy(OnUpdateBummyDataDelegate delegateFunc)
    {
    }

    public void UpdateDummyData(string baseUri, IServerModule module)
    {
    }

    #region Log Wrapper
	public void Log(System.Object mess)
	{
		AppDebug.Log( "[Server]" + (mess != null ? mess.ToString() : "Null"));
	}
	public void LogWarning( System.Object mess)
	{
		AppDebug.LogWarning( "[Server]" + (mess != null ? mess.ToString() : "Null"));
	}
	public void LogError( System.Object mess)
	{
		AppDebug.LogError( "[Server]" + (mess != null ? mess.ToString() : "Null"));
	}
	#endregion
}
