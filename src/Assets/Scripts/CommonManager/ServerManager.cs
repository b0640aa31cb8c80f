/*
 * Coordinates the app's server requests as a single component. At Start it decrypts a bundled base
 * URL. A connection check through Ralnezo.ServerConnector then either replaces that URL or moves
 * the manager into an error or maintenance state. Callers queue IServerModule objects with
 * Request, keyed by their ManagerControlKey, and a state machine driven from Update starts one
 * queued module at a time as a coroutine. Each module calls EndFunction when it finishes, which
 * removes it and lets STATE_END pick up the next one, while Abort, OnApplicationPause and
 * OnDestroy cancel modules and the per-server user id is kept AES-encrypted in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using MoodkieSecurity;
/// <summary>
/// 非同期のサーバーアクセスを管理するコンポーネントです。
/// </summary>
public class ServerManager : MonoBehaviourSingleton<ServerManager>
{
    /// <summary>
    /// サーバーワーカーメソッドからのリストです。
    /// </summary>
    private class RequestBuffer : Dictionary<string, IServerModule>
    {
        public RequestBuffer() : base() { }
        public RequestBuffer(Dictionary<string, IServerModule> d) : base(d) { }
        /// <summary>
        /// Copies only keys that are not already present; on a duplicate key the entry already here
        /// is kept and the one in origin is dropped.
        /// </summary>
        public void AddRange(Dictionary<string, IServerModule> origin)
        {
            foreach (string key in origin.Keys)
            {
                if (!ContainsKey(key))
                {
                    Add(key, origin[key]);
                }
            }
        }
    }

    /// <summary>
    /// Chooses which PlayerPrefs key RecordUserID and getUUID use for the user id; STATE_NONE_Init
    /// also saves the value cast to int under PrevServerType, so the numeric order of these members
    /// is what gets stored.
    /// </summary>
    public enum SERVER_TYPE
    {
        DUMMY_SERVER,
        LOCAL_SERVER,
        TEAM_SERVER,
        TERMINAL_SERVER,
        TEST_SERVER,
        QA_SERVER,
        STAGE_SERVER,
        STAGE_SERVER2,
        STAGE_SERVER3,
        ANYONE,         //開発中のパブリックSV
        GENUIN_SERVER
    }
    public SERVER_TYPE serverType = SERVER_TYPE.GENUIN_SERVER;

    public readonly bool debug_connection = false;
    private DEBUG_STATE debug_state;
    private enum DEBUG_STATE
    {
        SELECT_SERVER,
        INPUT_GAMEVERSION,
        INITIALIZED,
        END,
        MODE_DEBUG
    }

    /// <summary>
    /// The request cycle runs NONE, INIT, WAIT, END and back to INIT; CONNECT_ERROR and
    /// CONNECT_MAINTENANCE are entered from the connection check and read by IsError and
    /// IsMaintenance.
    /// </summary>
    enum STATE
    {
        STATE_DEBUG_CONNECTION,
        STATE_NONE,
        STATE_INIT,
        STATE_WAIT,
        STATE_END,
        STATE_CONNECT_ERROR,
        STATE_CONNECT_MAINTENANCE,
    };
    /// <summary>
    /// Update calls Proc on this every frame, and the private STATE_&lt;name&gt;_Init/Proc/Term
    /// methods below follow its naming for each STATE value.
    /// </summary>
    private Util.Mode<ServerManager, STATE> mMode;

    /// <summary>
    /// Fetched anew on every use; the same key encrypts the stored user ids and decrypts the
    /// bundled URL asset, so ids saved under one key cannot be read back under another.
    /// </summary>
    private string AESKey
    {
        get
        {
            return Modify.Get();
        }
    }

    /// <summary>
    /// start_requestUrl is the decrypted URL from the bundled asset and stays fixed; requestUrl
    /// starts as a copy of it and is replaced by the connection check's result on success.
    /// </summary>
    private string start_requestUrl = string.Empty;
    private string requestUrl = string.Empty;
    /// <summary>
    /// request_end marks that a connection check has been started and request_recived that its
    /// callback has run; Reboot clears both, and Ready needs both to be true.
    /// </summary>
    private bool request_end = false;
    private bool request_recived = false;
    public delegate void OnLoadEndDelegate(IServerModule module);
    private RequestBuffer requestBuffer = new RequestBuffer();

    private static string anyone_server = string.Empty;

	/// <summary>
	/// AESで復号化
	/// </summary>
	public string DecryptAes(string src)
	{
		// A new encryptor is built on each call from the current AESKey; nothing is cached between
		// calls.
		AESEncryptor aes = new AESEncryptor(AESKey);
		return aes.Decrypt(src);
	}

	/// <summary>
	/// AESで暗号化
	/// </summary>
	public string EncryptAes(string src)
	{
		AESEncryptor aes = new AESEncryptor(AESKey);
		return aes.Encrypt(src);
	}

	/// <summary>
	/// Returns requestUrl, which is the bundled start URL until the connection check succeeds and
	/// the URL that check reported afterwards.
	/// </summary>
	public string BaseUrl
    {
        get
        {
            return requestUrl;
        }
    }

    /// <summary>
    /// サーバーアクセスが可能かどうかを判定
    /// </summary>
    public bool Ready()
    {
        // Becomes true only after STATE_NONE_Init has started the check, its callback has run and
        // requestUrl is non-empty; the error and maintenance outcomes leave the start URL in
        // place, so Ready alone does not tell success from failure.
        if (request_end == false)
        {
            return false;
        }

        if (request_recived == false)
        {
            return false;
        }
        else
        {
            return !string.IsNullOrEmpty(requestUrl);
        }
    }

    /// <summary>
    /// Stores and reads the user id for the current serverType; each server type has its own
    /// PlayerPrefs key, so switching serverType switches which id is seen.
    /// </summary>
    public string RecordUserID
    {
        set
        {
            // A null value is ignored and nothing is written.
            if (value != null)
            {
                string enc = EncryptAes(value);
                // DUMMY_SERVER has no case, so for it the id is encrypted but not stored, while
                // PlayerPrefs.Save still runs.
                switch (serverType)
                {
                    case SERVER_TYPE.GENUIN_SERVER:
                        PlayerPrefs.SetString("uid", enc);
                        break;
                    case SERVER_TYPE.LOCAL_SERVER:
                        PlayerPrefs.SetString("uid_local", enc);
                        break;
                    case SERVER_TYPE.TEAM_SERVER:
                        PlayerPrefs.SetString("uid_team", enc);
                        break;
                    case SERVER_TYPE.TERMINAL_SERVER:
                        PlayerPrefs.SetString("uid_teamTerminal", enc);
                        break;
                    case SERVER_TYPE.QA_SERVER:
                        PlayerPrefs.SetString("uid_qa", enc);
                        break;
                    case SERVER_TYPE.STAGE_SERVER:
                        PlayerPrefs.SetString("uid_stg", enc);
                        break;
                    case SERVER_TYPE.STAGE_SERVER2:
                        PlayerPrefs.SetString("uid_stg2", enc);
                        break;
                    case SERVER_TYPE.STAGE_SERVER3:
                        PlayerPrefs.SetString("uid_stg3", enc);
                        break;
                    case SERVER_TYPE.ANYONE:
                        PlayerPrefs.SetString("uid_anyone", enc);
                        break;
                    case SERVER_TYPE.TEST_SERVER:
                        PlayerPrefs.SetString("uid_test", enc);
                        break;
                }

                PlayerPrefs.Save();
            }
        }
        get
        {
            // Returns null when the key for serverType was never written, and always returns null
            // for DUMMY_SERVER.
            switch (serverType)
            {
                case SERVER_TYPE.GENUIN_SERVER:
                    if (PlayerPrefs.HasKey("uid"))
                    {
                        return DecryptAes(PlayerPrefs.GetString("uid"));
                    }
                    break;
                case SERVER_TYPE.LOCAL_SERVER:
                    if (PlayerPrefs.HasKey("uid_local"))
                    {
                        return DecryptAes(PlayerPrefs.GetString("uid_local"));
                    }
                    break;
                case SERVER_TYPE.TEAM_SERVER:
                    if (PlayerPrefs.HasKey("uid_team"))
                    {
                        return DecryptAes(PlayerPrefs.GetString("uid_team"));
                    }
                    break;
                case SERVER_TYPE.TERMINAL_SERVER:
                    if (PlayerPrefs.HasKey("uid_teamTerminal"))
                    {
                        return DecryptAes(PlayerPrefs.GetString("uid_teamTerminal"));
                    }
                    break;
                case SERVER_TYPE.QA_SERVER:
                    if (PlayerPrefs.HasKey("uid_qa"))
                    {
                        return DecryptAes(PlayerPrefs.GetString("uid_qa"));
                    }
                    break;
                case SERVER_TYPE.STAGE_SERVER:
                    if (PlayerPrefs.HasKey("uid_stg"))
                    {
                        return DecryptAes(PlayerPrefs.GetString("uid_stg"));
                    }
                    break;
                case SERVER_TYPE.STAGE_SERVER2:
                    if (PlayerPrefs.HasKey("uid_stg2"))
                    {
                        return DecryptAes(PlayerPrefs.GetString("uid_stg2"));
                    }
                    break;
                case SERVER_TYPE.STAGE_SERVER3:
                    if (PlayerPrefs.HasKey("uid_stg3"))
                    {
                        return DecryptAes(PlayerPrefs.GetString("uid_stg3"));
                    }
                    break;
                case SERVER_TYPE.ANYONE:
                    if (PlayerPrefs.HasKey("uid_anyone"))
                    {
                        return DecryptAes(PlayerPrefs.GetString("uid_anyone"));
                    }
                    break;
                case SERVER_TYPE.TEST_SERVER:
                    if (PlayerPrefs.HasKey("uid_test"))
                    {
                        return DecryptAes(PlayerPrefs.GetString("uid_test"));
                    }
                    break;
            }
            return null;
        }
    }

    /// <summary>
    /// Does the same lookup as the RecordUserID getter but for any given type, so an id saved under
    /// another server type can be read without changing serverType; the key names here must stay in
    /// step with the setter.
    /// </summary>
    public string getUUID(SERVER_TYPE type)
    {
        switch (type)
        {
            case SERVER_TYPE.GENUIN_SERVER:
                if (PlayerPrefs.HasKey("uid"))
                {
                    return DecryptAes(PlayerPrefs.GetString("uid"));
                }
                break;
            case SERVER_TYPE.LOCAL_SERVER:
                if (PlayerPrefs.HasKey("uid_local"))
                {
                    return DecryptAes(PlayerPrefs.GetString("uid_local"));
                }
                break;
            case SERVER_TYPE.TEAM_SERVER:
                if (PlayerPrefs.HasKey("uid_team"))
                {
                    return DecryptAes(PlayerPrefs.GetString("uid_team"));
                }
                break;
            case SERVER_TYPE.TERMINAL_SERVER:
                if (PlayerPrefs.HasKey("uid_teamTerminal"))
                {
                    return DecryptAes(PlayerPrefs.GetString("uid_teamTerminal"));
                }
                break;
            case SERVER_TYPE.QA_SERVER:
                if (PlayerPrefs.HasKey("uid_qa"))
                {
                    return DecryptAes(PlayerPrefs.GetString("uid_qa"));
                }
                break;
            case SERVER_TYPE.STAGE_SERVER:
                if (PlayerPrefs.HasKey("uid_stg"))
                {
                    return DecryptAes(PlayerPrefs.GetString("uid_stg"));
                }
                break;
            case SERVER_TYPE.STAGE_SERVER2:
                if (PlayerPrefs.HasKey("uid_stg2"))
                {
                    return DecryptAes(PlayerPrefs.GetString("uid_stg2"));
                }
                break;
            case SERVER_TYPE.STAGE_SERVER3:
                if (PlayerPrefs.HasKey("uid_stg3"))
                {
                    return DecryptAes(PlayerPrefs.GetString("uid_stg3"));
                }
                break;
            case SERVER_TYPE.ANYONE:
                if (PlayerPrefs.HasKey("uid_anyone"))
                {
                    return DecryptAes(PlayerPrefs.GetString("uid_anyone"));
                }
                break;
            case SERVER_TYPE.TEST_SERVER:
                if (PlayerPrefs.HasKey("uid_test"))
                {
                    return DecryptAes(PlayerPrefs.GetString("uid_test"));
                }
                break;
        }
        return null;

    }
    

    /// <summary>
    /// 接続エラー発生中?
    /// </summary>
    public bool IsError
    {
        get
        {
            // True only while mMode is in STATE_CONNECT_ERROR; it stays there until a later
            // mMode.Set, such as from Reboot, Abort, EndFunction or a pause.
            return mMode.EnumMode == STATE.STATE_CONNECT_ERROR;
        }
    }

    public bool IsMaintenance
    {
        get
        {
            return mMode.EnumMode == STATE.STATE_CONNECT_MAINTENANCE;
        }
    }

    void Start()
    {
        // mMode is created here rather than at declaration, so Update, IsError and IsMaintenance
        // work only after Start has run; OnApplicationPause guards against that with its null
        // check.
        mMode = new Util.Mode<ServerManager, STATE>(this);
		if (debug_connection)
		{
            mMode.Set(STATE.STATE_DEBUG_CONNECTION);
        }
		else
		{
            mMode.Set(STATE.STATE_NONE);
        }

        Log(serverType);
        initializeURL();
    }

    /// <summary>
    /// Reads the encrypted base URL from the Resources text asset "ni", decrypts it and passes it
    /// through DummyServerReplace. It then sets the result as both the start and current URL and
    /// initializes Dorbetor.Http with that base.
    /// </summary>
    private void initializeURL()
    {
        TextAsset ni = Resources.Load("ni") as TextAsset;
        // Any failure, including a missing asset (ni is then null) or a failed decrypt, is
        // swallowed. The URLs then stay empty, Dorbetor.Http may be left uninitialized, and Ready
        // stays false unless the connection check later supplies a URL.
        try {
            var aes = new AESEncryptor(AESKey);
            start_requestUrl = aes.Decrypt(ni.text);
            start_requestUrl = DummyServerReplace(start_requestUrl, serverType);
            requestUrl = start_requestUrl;

            Dorbetor.Http.Init(new Dorbetor.HttpConnector.Creater(Dorbetor.UniWebConnector.Factory));
            Dorbetor.Http.base_url = start_requestUrl;
        } catch (Exception) {
        }
    }

    /// <summary>
    /// Drives the state machine once per frame, so all request dispatch happens on Unity's main
    /// thread.
    /// </summary>
    void Update()
    {
        mMode.Proc();
    }

    /// <summary>
    /// Aborts every queued module, including the one in flight, so their load-end callbacks are
    /// cleared; the modules are aborted directly, so no state change happens here.
    /// </summary>
    void OnDestroy()
    {
        foreach (string key in requestBuffer.Keys)
        {
            IServerModule module = requestBuffer[key];
            if (module != null)
            {
                module.Abort();
            }
        }
        requestBuffer.Clear();
    }

    /// <summary>
    /// Runs the connection check once per boot. request_end is set before the call, so re-entering
    /// STATE_NONE later, for example from STATE_INIT with an empty buffer, does not start another
    /// check until Reboot clears it.
    /// </summary>
    private void STATE_NONE_Init()
    {
        if (request_end == false)
        {
            PlayerPrefs.SetInt("PrevServerType", (int)serverType);

            request_recived = false;
            request_end = true;

            // Resets the Http base to the start URL so a reboot checks from the same address, not
            // from the one a previous check returned.
            Dorbetor.Http.base_url = start_requestUrl;

            Ralnezo.ServerConnector connection = new Ralnezo.ServerConnector();
            // The callback sets request_recived on every outcome, so after it runs Ready depends
            // only on the URL; on success both requestUrl and the Http base switch to the returned
            // URL.
            connection.connections(delegate (Ralnezo.ServerConnector.RetMes mes, Ralnezo.ServerConnector scon) {
                Debug.Log(mes);
                if (mes == Ralnezo.ServerConnector.RetMes.SUCCESS)
                {
                    requestUrl = scon.ResultBaseUrl;
                    Dorbetor.Http.base_url = scon.ResultBaseUrl;
                    Log(requestUrl);
                }
                else if (mes == Ralnezo.ServerConnector.RetMes.MAINTENANCE)
                {
                    mMode.Set(STATE.STATE_CONNECT_MAINTENANCE);
                }
                else
                {
                    mMode.Set(STATE.STATE_CONNECT_ERROR);
                }
                request_recived = true;
            });            
        }
    }

    private void STATE_NONE_Proc()
    {
        // Queued requests are dispatched from here even before the check's callback has run, in
        // which case they are sent against the start URL.
        if (requestBuffer.Count > 0)
        {
            mMode.Set(STATE.STATE_INIT);
        }
    }

    private void STATE_NONE_Term()
    {
    }

    /// <summary>
    /// Starts exactly one queued module, the first key the dictionary enumerates; the loop only
    /// serves to reach that first key and breaks after it.
    /// </summary>
    private void STATE_INIT_Init()
    {
        if (requestBuffer.Count > 0)
        {
            foreach (string key in requestBuffer.Keys)
            {
                // WAIT is set before the coroutine starts because StartCoroutine runs the module
                // up to its first yield at once. A module that finishes without yielding calls
                // EndFunction, which sets STATE_END, and setting WAIT afterwards would overwrite
                // that END and leave the manager stuck in WAIT.
                mMode.Set(STATE.STATE_WAIT);
                IServerModule module = requestBuffer[key];
                StartCoroutine(module.SetRequest(requestUrl, EndFunction));
                break;
            }
        }
        else
        {
            // With nothing queued the manager returns to STATE_NONE; request_end is already true,
            // so no new connection check starts.
            mMode.Set(STATE.STATE_NONE);
        }
    }
    private void STATE_INIT_Proc()
    {

    }
    private void STATE_INIT_Term()
    {

    }

    /// <summary>
    /// WAIT does nothing itself; it is left when EndFunction sets END, Abort sets INIT or a pause
    /// sets END.
    /// </summary>
    private void STATE_WAIT_Init()
    { 
    
    }
    private void STATE_WAIT_Proc()
    {

    }
    private void STATE_WAIT_Term()
    {

    }

    private void STATE_END_Init()
    {

    }
    /// <summary>
    /// Starts the next queued module; with an empty buffer the manager stays in END, and a later
    /// Request is picked up here.
    /// </summary>
    private void STATE_END_Proc()
    {
        if (requestBuffer.Count > 0)
        {
            mMode.Set(STATE.STATE_INIT);
        }
    }

    private void STATE_END_Term()
    {
    }

    /// <summary>
    /// On pause, stops all coroutines so the in-flight module never reaches EndFunction, cancels it
    /// through onPauseCancel and drops it. It then sets STATE_END so the remaining modules start
    /// from the beginning on a later Proc; resuming does nothing here.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (mMode != null)
            {
                StopAllCoroutines();
                // Modules are collected here and removed after the loop because removing from a
                // Dictionary while enumerating it throws.
                List<IServerModule> keys = new List<IServerModule>();
                foreach (string key in requestBuffer.Keys)
                {
                    IServerModule module = requestBuffer[key];
                    if (module is ServerModuleBase)
                    {
                        ServerModuleBase sm = module as ServerModuleBase;
                        if (sm != null)
                        {
                            ConnectingScreen.HideIndicator();
                            sm.onPauseCancel();
                            keys.Add(module);
                        }
                    }
                    // Only the first enumerated entry is examined, matching how STATE_INIT picks
                    // the module it starts.
                    break;
                }
                foreach (IServerModule module in keys)
                {
                    if (requestBuffer.ContainsKey(module.ManagerControlKey))
                    {
                        requestBuffer.Remove(module.ManagerControlKey);
                    }
                }
                mMode.Set(STATE.STATE_END);
            }
        }
    }

    /// <summary>
    /// Called by a module's SetRequest when it finishes; if Abort or a pause has already removed
    /// its key, nothing changes, so a late finish cannot move the state machine.
    /// </summary>
    private void EndFunction(IServerModule module)
    {
        if (requestBuffer.ContainsKey(module.ManagerControlKey))
        {
            requestBuffer.Remove(module.ManagerControlKey);
            mMode.Set(STATE.STATE_END);
        }
    }

    /// <summary>
    /// Queues the module under its ManagerControlKey and returns that key for Abort. If the key is
    /// already queued, the new module is not added, yet the same key is returned; ServerModule keys
    /// are the page name, so a second request for a queued page is dropped, while ContentsModule
    /// keys include the instance hash.
    /// </summary>
    public string Request(IServerModule module)
    {
        if (requestBuffer.ContainsKey(module.ManagerControlKey) == false)
        {
            requestBuffer.Add(module.ManagerControlKey, module);
        }
        return module.ManagerControlKey;
    }

    /// <summary>
    /// Returns false for an unknown key or a null entry; otherwise it returns the module's own
    /// Abort result.
    /// </summary>
    public bool Abort(string managerControlKey)
    {
        if (requestBuffer.ContainsKey(managerControlKey))
        {
            IServerModule delModule = requestBuffer[managerControlKey];
            requestBuffer.Remove(managerControlKey);

            if (delModule != null)
            {
                // StopAllCoroutines stops whatever module is in flight, not only the aborted one;
                // if that was another module, it stays queued and is later started again from the
                // beginning.
                StopAllCoroutines();
                mMode.Set(STATE.STATE_INIT);
                return delModule.Abort();
            }
        }
        return false;
    }

    /// <summary>
    /// Clears both flags so the next STATE_NONE_Init runs a fresh connection check; queued modules
    /// are kept.
    /// </summary>
    public void Reboot()
    {
        request_end = false;
        request_recived = false;
        mMode.Set(STATE.STATE_NONE);
    }

    /// <summary>
    /// All three log helpers prefix "[Server]" and print "Null" for a null argument.
    /// </summary>
    public void Log(System.Object mess)
    {
        AppDebug.Log("[Server]" + (mess != null ? mess.ToString() : "Null"));
    }
    public void LogWarning(System.Object mess)
    {
        AppDebug.LogWarning("[Server]" + (mess != null ? mess.ToString() : "Null"));
    }
    public void LogError(System.Object mess)
    {
        AppDebug.LogError("[Server]" + (mess != null ? mess.ToString() : "Null"));
    }

    public bool DebugWaitEnd()
    {
        return true;
    }

    public bool DebugConnection()
    {
        return false;
    }

    /// <summary>
    /// Replaces only the first match of the pattern in the URL with the other path segment and
    /// returns the result; a URL without a match comes back unchanged.
    /// </summary>
    public static string DummyServerReplace(string requestUrl, SERVER_TYPE serverType)
    {
        Regex regex = null;

        regex = new Regex("/gcd.service.example/");
        requestUrl = regex.Replace(requestUrl, "/android-gcd.service.example/", 1);
        return requestUrl;
    }


}
