using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class AssetBundleManager : MonoBehaviourSingleton<AssetBundleManager>
{
	#region libData
	public static bool Ready(){ return MonoBehaviourSingleton<AssetBundleManager>.GetInstance().IsReady; }
	public static string GetBaseUrl(){ return MonoBehaviourSingleton<AssetBundleManager>.GetInstance().BaseUrl;}
	public static void SetBaseUrl(string url){ MonoBehaviourSingleton<AssetBundleManager>.GetInstance().BaseUrl = url;}
	public static void SetVersion(int version,int clear_version,int force){MonoBehaviourSingleton<AssetBundleManager>.GetInstance().setVersion(version, clear_version, force);}
	public static int LoadCount(){ return MonoBehaviourSingleton<AssetBundleManager>.GetInstance().Count; }
	public static UnityEngine.Object ResourcesLoad (string name)
	{
		return MonoBehaviourSingleton<AssetBundleManager>.GetInstance().Load<UnityEngine.Object>(name);
	}

	public static UnityEngine.Object DirectResourcesLoad(string name)
	{
		return Resources.Load (name);
	}

	public static T LoadStart<T> (string url ,string name) where T : UnityEngine.Object
	{
		return MonoBehaviourSingleton<AssetBundleManager>.GetInstance().loadStart<T>(url, name);
	}

	public static T GetObject<T> (string url ,string name) where T : UnityEngine.Object
	{
		return MonoBehaviourSingleton<AssetBundleManager>.GetInstance().getObject<T>(url, name);
	}

	public static void Release (string url ,string name)
	{
		if (MonoBehaviourSingleton<AssetBundleManager>.IsInstance())
			MonoBehaviourSingleton<AssetBundleManager>.GetInstance ().release (url, name);
	}

	public static bool IsLoaded (string url ,string name)
	{
		return MonoBehaviourSingleton<AssetBundleManager>.GetInstance().isLoaded(url, name);
	}

	#endregion

	#region classData
	public static T LoadStart<T> (AssetBundleLoading abls) where T : UnityEngine.Object
	{
		return MonoBehaviourSingleton<AssetBundleManager>.GetInstance().loadStart<T>(abls);
	}

	public static T GetObject<T>(AssetBundleLoading abls) where T : UnityEngine.Object
	{
		return MonoBehaviourSingleton<AssetBundleManager>.GetInstance().getObject<T>(abls);
	}

	public static void Release(AssetBundleLoading abls)
	{
		if (MonoBehaviourSingleton<AssetBundleManager>.IsInstance())
			MonoBehaviourSingleton<AssetBundleManager>.GetInstance().release(abls);
	}

	public static bool IsLoaded(AssetBundleLoading abls)
	{
		return MonoBehaviourSingleton<AssetBundleManager>.GetInstance().isLoaded(abls);
	}

	public static bool HasExec(AssetBundleLoading abls)
	{
		return MonoBehaviourSingleton<AssetBundleManager>.GetInstance().Contains(abls);
	}

	public static string GetLastErrorMessage()
	{
		return MonoBehaviourSingleton<AssetBundleManager>.GetInstance().LastErrorMessage;
	}

	public static bool Reset()
	{
		if (MonoBehaviourSingleton<AssetBundleManager>.IsInstance())
			return MonoBehaviourSingleton<AssetBundleManager>.GetInstance().reset();
		return false;
	}

	public class AssetBundleLoading
	{
		public string url;
		public string assetName;
		public bool load_only;
		public bool isError;
		public DataType type= DataType.GENUIN;
		public string error_mess = string.Empty;
		string key = string.Empty;
		public AssetBundleLoading()
		{
		}
		public AssetBundleLoading(string _url,string _name)
		{
			this.url = _url;
			this.assetName = _name;
			this.key = this.url + ":" + this.assetName;
		}
		public AssetBundleLoading(string _url,string _name,DataType t)
		{
			this.url = _url;
			this.assetName = _name;
			this.type = t;
			this.key = this.url + ":" + this.assetName;
		}
		public string GetKey()
		{
			if(this.key.Length == 0)
				this.key = this.url + ":" + this.assetName;

			return this.key;
		}
	}

	#endregion
	
	public const string AssetBundleExtension = ".unity3d";

	public bool force_local = false;

	private Dictionary<string, AssetBundleLoader> loaderList = new Dictionary<string, AssetBundleLoader>();

	private Util.Mode<AssetBundleManager, STATE> mMode;
	private bool mReciveUrl = false;
	private bool mInitialized = false;
	private bool mCacheClear = false;
	private List<string> removeKeyList = new List<string>();
	private AssetBundleListSaveData mAssetBundleVersionList;
	private AssetBundleData setting = new AssetBundleData();
	private AssetBundleLoader settingLoader;
	private string assetSaveHeadStr = string.Empty;
	private int update_version = 1;
	private int version = 1;
	private int clear_version = 0;
	private string baseUrl;
	private int time_out_second = 20;
	private string last_error_message = string.Empty;

	public enum DataType
	{
		RESOURCE,
		LOCAL,
		GENUIN,
		LOAD_ONLY = RESOURCE
	}

	protected override void PostAwake ()
	{
		if (PlayerPrefs.HasKey ("AssetBundleVersion")) {
			int i_version = PlayerPrefs.GetInt ("AssetBundleVersion");
			if (i_version <= 0) {
				i_version = 1;
			}
			this.update_version = this.version = i_version;
		} else {
			PlayerPrefs.SetInt ("AssetBundleVersion", 1);
		}

		if (PlayerPrefs.HasKey ("AssetBundleClearVersion")) {
			int i_cv = PlayerPrefs.GetInt ("AssetBundleClearVersion");
			if (i_cv <= 0) {
				i_cv = 0;
			}
			this.clear_version = i_cv;
		} else {
			PlayerPrefs.SetInt ("AssetBundleClearVersion", 0);
		}
	}

	void Start ()
	{
		if (this.mMode == null) {
			this.mMode = new Util.Mode<AssetBundleManager, STATE> (this);
		}
		this.mMode.Set (STATE.CONNECT_WAIT);
		this.DebugLog ("Start AssetBundles");
	}
	
	void Update ()
	{
		this.mMode.Proc ();
	}
	
	protected override void PreDestroy ()
	{
		this.dispach ();
		base.PreDestroy ();
	}
	
	private bool reset ()
	{
		if (this.IsReady) {
			this.dispach ();
			return true;
		}
		return false;
	}
	
	private void dispach ()
	{
		this.StopAllCoroutines ();
		//全てのローダーを破棄
		foreach (AssetBundleLoader loader in this.loaderList.Values) {
			UnityEngine.Object.Destroy (loader);
		}
		this.loaderList.Clear ();
	}
	
	public enum STATE
	{
		CLEAN_EXECUTE,
		CONNECT_WAIT,
		INIT_WAIT,
		CHECK_SYSTEM,
		SETTING_WAIT,
		SETTING_CHECK,
		EXECUTE,
	}
	
	void CONNECT_WAIT_Proc ()
	{
		if (!string.IsNullOrEmpty (this.assetSaveHeadStr)) {
			this.mMode.Set (STATE.INIT_WAIT);
		}
	}

	void INIT_WAIT_Init()
	{
		this.DebugLog ("INIT_WAIT_Init");
		if (this.mAssetBundleVersionList == null) {
			try{
				this.mAssetBundleVersionList = new AssetBundleListSaveData (this.assetSaveHeadStr);
			}catch(Exception ex){
				this.DebugLog (ex.Message);
			}
			this.DebugLog ("Create Asset VersionList :" + this.mAssetBundleVersionList.mAssetBundleListSettings.fileName);
			this.mAssetBundleVersionList.Load ();
		}
	}
	
	void INIT_WAIT_Proc ()
	{
		if(this.version != this.update_version)
			return;
		if (this.mReciveUrl) {
			this.mMode.Set (STATE.CHECK_SYSTEM);
		}
	}
	
	void CHECK_SYSTEM_Init ()
	{
		
		if (this.mAssetBundleVersionList == null) {
			this.mAssetBundleVersionList = new AssetBundleListSaveData (this.assetSaveHeadStr);
			this.DebugLog ("Create Asset VersionList :" + this.mAssetBundleVersionList.mAssetBundleListSettings.fileName);
			this.mAssetBundleVersionList.Load ();
		}
		
		//設定ファイルの読み込み
		this.settingLoader = ScriptableObject.CreateInstance<AssetBundleLoader> ();
		string _setfile = "Common/AssetBundleData.unity3d";
		settingLoader.setSetting (DataType.GENUIN, _setfile, "AssetBundleData.bytes", this.version, 100, this.setting);
		this.mMode.Set (STATE.SETTING_WAIT);
	}
	
	void CHECK_SYSTEM_Proc ()
	{

	}
	
	void CHECK_SYSTEM_Term ()
	{
	}
	
	void SETTING_WAIT_Init ()
	{
		this.DebugLog ("SETTING_WAIT_Init");
		settingLoader.LoadStart<TextAsset> ();
	}
	
	void SETTING_WAIT_Proc ()
	{
		
		if (settingLoader.Original == null) {
			settingLoader.Loading<UnityEngine.Object> ();	
		}
		
		if (settingLoader.status == AssetBundleLoader.Status.LOADED) {
			this.mMode.Set (STATE.EXECUTE);
		} else if (settingLoader.status == AssetBundleLoader.Status.ERROR) {
			this.mMode.Set (STATE.SETTING_CHECK);
		}
	}
	
	void SETTING_WAIT_Term ()
	{
	}
	
	void SETTING_CHECK_Init ()
	{
		if (this.settingLoader.retry > 0) {
			settingLoader.type = DataType.LOCAL;
			settingLoader.status = AssetBundleLoader.Status.INIT;
			this.mMode.Set (STATE.SETTING_WAIT);
			this.DebugLog ("Retry Local Data");
		} else {
			this.mMode.Set (STATE.EXECUTE);
		}
	}
	
	void SETTING_CHECK_Proc ()
	{
	}
	
	void SETTING_CHECK_Term ()
	{
	}

	void EXECUTE_Init ()
	{
		if (this.mInitialized == false) {
			this.LoadSetting ();
			UnityEngine.Object.Destroy (this.settingLoader);
			this.mInitialized = true;
		}
	}
	
	void EXECUTE_Proc ()
	{
		int load_count = 0;
		this.removeKeyList.Clear ();
		if (this.loaderList.Count > 0) {
			foreach (string key in this.loaderList.Keys) {
				AssetBundleLoader loader = this.loaderList [key];
				if(loader.IsDone)
				{
					this.removeKeyList.Add (key);
					continue;
				}
				if (loader.IsError) {
					this.last_error_message = loader.ErrorMessage;
					this.removeKeyList.Add (key);
				}

				if (loader.Original == null) {
					load_count++;
					if (load_count <= this.setting.readMax) {
						if (loader.Original == null) {
							loader.Loading <UnityEngine.Object>();
						}
					}
				}
			}
		}
		//開放コマンドの実行
		if (this.removeKeyList.Count > 0) {
			foreach (string key in this.removeKeyList) {
				AssetBundleLoader loader = this.loaderList [key];
				this.loaderList.Remove (key);
				UnityEngine.Object.Destroy (loader);
			}
		}
	}
	
	void EXECUTE_Term ()
	{
	}

	private void UpdateAssetBundleList ()
	{
		this.DebugLog ("UpdateAssetBundleList");
		if(GameContext.instance.mSession != null && GameContext.instance.mSession.sId != null)
		{
			Hashtable sendHash = new Hashtable();
			JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref sendHash);
			sendHash.Add("abv",version);
			string enc = NetworkSecurity.JsonEncode(sendHash, Ralnezo.Security.Mode.X_OR);
			ServerModule mod = new ServerModule("updateAssetBundle/" + enc);
			mod.SetCallBackOnLoadEnd(delegate(IServerModule m){
				ServerModule moduleData = m as ServerModule;
				if(moduleData != null){
					if( moduleData.Request.exception != null
						|| !ServerModule.isSuccess( moduleData ) ){
						this.update_version = this.version;
					}else{
						string str_data = moduleData.Request.response.Text;						
						AppDebug.Log( str_data );
						if(!string.IsNullOrEmpty(str_data)){
							string ans = Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, str_data);
							AppDebug.Log( ans );
							Hashtable rjsonHash = Dorbetor.NewJSON.JsonDecode( ans ) as Hashtable;
							if( rjsonHash != null && rjsonHash.Count > 0 ){
								this.mAssetBundleVersionList.UpdateFileData( rjsonHash );
								this.mAssetBundleVersionList.Save();
								this.version = this.update_version;
								PlayerPrefs.SetInt ("AssetBundleVersion", this.version);
							}
							else{
								this.update_version = this.version;
							}
						}else{
							this.update_version = this.version;
						}
					}
				}else{
					this.update_version = this.version;
				}
				return true;
			});
			MonoBehaviourSingleton<ServerManager>.GetInstance().Request(mod);
		}
		else
		{
			this.update_version = this.version;
		}
	}
	
	private void LoadSetting ()
	{
		if (this.settingLoader.Original != null) {
			TextAsset tAsset = (TextAsset)settingLoader.Instantiate<UnityEngine.TextAsset> ();
			if (tAsset != null) {
				try {
					MemoryStream mStream = new MemoryStream (tAsset.bytes);
					BinaryReader br = new BinaryReader (mStream);
					uint load_version = br.ReadUInt32 ();
					if (load_version >= 0) {
						this.setting.ReadBin (br);
					}
					if (this.setting.readMax <= 0)
						this.setting.readMax = 1;
					this.DebugLog ("LoadSettings");
					this.mMode.Set (STATE.EXECUTE);
					return;
				} catch (Exception ex) {
					this.DebugLogError (ex.ToString ());
				} finally {
					UnityEngine.Object.Destroy (tAsset);
				}
			}
		}
	}

	public Coroutine CleanCaches ()
	{
		return StartCoroutine (cleanCachesYield ());
	}
	
	private IEnumerator cleanCachesYield ()
	{
		//全て開放されるまで待機
		while (this.loaderList.Count != 0) {
			yield return new WaitForEndOfFrame ();
		}

		this.mMode.Set (STATE.CLEAN_EXECUTE);
		if (Caching.enabled) {
			while (!Caching.ready) {
				yield return new WaitForEndOfFrame();
			}
			if (!Caching.CleanCache ()) {
				DebugLogError ("Cache Clean faild");
			} else {
				this.mCacheClear = true;
			}
		}
		this.DebugLog ("Cache Clean end");
		PlayerPrefs.SetInt ("AssetBundleClearVersion", this.clear_version);
		PlayerPrefs.SetInt ("AssetBundleVersion", this.clear_version);
		this.update_version = this.version = this.clear_version;
		if (this.mInitialized) {
			this.mMode.Set (STATE.EXECUTE);
		} else {
			this.mMode.Set (STATE.INIT_WAIT);
			this.mAssetBundleVersionList.Delete();
		}
	}

	private UnityEngine.Object Load<T> (string name) where T : UnityEngine.Object
	{
		AssetBundleLoading abls = this.GetNameToAssetBundleLoading(name);
		if(abls.type == DataType.RESOURCE){
			return Resources.Load(name);
		}
		if (this.IsReady == false)
			return null;
		UnityEngine.Object ans = null;
		AssetBundleLoader loader = null;
		if (this.loaderList.ContainsKey (abls.GetKey())) {
			loader = this.loaderList [abls.GetKey()];
			ans = loader.Instantiate<T> ();
			if (ans != null || loader.IsError)
				loader.refarence_count++;
		} else {
			ans = this.RegistLoader<T>(abls);
			loader = this.loaderList [abls.GetKey()];
		}

		if (loader != null) {
			if(loader.IsError){
				this.release(abls);
				throw new Exception("assetBundleError");
			}
			if(ans != null){
				this.release(abls);
			}
		}
		return ans;
	}

	bool isLoaded (string url ,string name)
	{
		AssetBundleLoading abls = new AssetBundleLoading(url,name);
		return this.isLoaded(abls);
	}

	void release (string url ,string name)
	{
		AssetBundleLoading abls = new AssetBundleLoading(url,name);
		this.release(abls);
	}

	T getObject<T> (string url ,string name) where T : UnityEngine.Object
	{
		AssetBundleLoading abls = new AssetBundleLoading(url,name);
		return this.getObject<T>(abls);
	}

	T loadStart<T> (string url ,string name) where T : UnityEngine.Object
	{
		DataType _type = DataType.GENUIN;
		if(this.baseUrl == null){
			_type = DataType.LOCAL;
		}
		AssetBundleLoading abls = new AssetBundleLoading(url,name,_type);
		return this.loadStart<T>(abls);
	}

	T loadStart<T> (AssetBundleLoading abls) where T : UnityEngine.Object
	{
		if (abls.type == DataType.RESOURCE) {
			return Resources.Load (abls.assetName) as T;
		}
		if (!this.loaderList.ContainsKey (abls.GetKey ())) {
			T ans = this.RegistLoader<T> (abls);
			if (ans != null) {
				return ans;
			}
		} else {
			this.loaderList [abls.GetKey ()].refarence_count++;
		}
		return null;
	}

	T getObject<T> (AssetBundleLoading abls) where T : UnityEngine.Object
	{
		if (abls.type == DataType.RESOURCE) {
			return Resources.Load (abls.assetName) as T;
		}
		if (this.loaderList.ContainsKey (abls.GetKey ())) {
			Debug.Log (abls.GetKey ());
			return this.loaderList [abls.GetKey ()].Instantiate<T> ();
		}
		return null;
	}

	void release (AssetBundleLoading abls)
	{
		if (this.loaderList.ContainsKey (abls.GetKey ())) {
			AssetBundleLoader loader = this.loaderList [abls.GetKey ()];
			loader.refarence_count--;
			if (loader.refarence_count <= 0) {
				abls.isError = false;
				abls.error_mess = string.Empty;
				loader.status = AssetBundleLoader.Status.DONE;
			}
		}
	}

	bool isLoaded (AssetBundleLoading abls)
	{
		if (this.loaderList.ContainsKey (abls.GetKey ())) {
			AssetBundleLoader loader = this.loaderList [abls.GetKey ()];
			if (loader.Original != null) {
				return true;
			}
			if (loader.IsError) {
				abls.error_mess = loader.ErrorMessage;
				abls.isError = loader.IsError;
			}
		}
		return false;
	}

	bool Contains (AssetBundleLoading abls)
	{
		return this.loaderList.ContainsKey (abls.GetKey ());
	}

	T RegistLoader<T> (AssetBundleLoading abls) where T : UnityEngine.Object
	{
		AssetBundleLoader loader = ScriptableObject.CreateInstance<AssetBundleLoader> ();
		this.loaderList.Add (abls.GetKey (), loader);
		loader.refarence_count++;
		int file_version = this.mAssetBundleVersionList.GetVersion (abls.url);
		loader.setSetting (abls.type, abls.url, abls.assetName, file_version, this.time_out_second, this.setting);
		loader.load_only = abls.load_only;
		abls.isError = false;
		abls.error_mess = string.Empty;
		T ans = loader.LoadStart<T> ();
		if (ans == null) {
			this.DebugLog ("regist : " + abls.GetKey ());
		}
		return ans;
	}

	AssetBundleLoading GetNameToAssetBundleLoading(string name)
	{
		AssetBundleLoading abls = new AssetBundleLoading();
		abls.url = name;
		abls.assetName = name;
		if (Path.HasExtension(name))
		{
			abls.type = DataType.GENUIN;
			string extension = Path.GetExtension(name);
			abls.url = abls.url.Replace(extension, AssetBundleExtension);
			abls.assetName = Path.GetFileName(name);
			if (this.baseUrl == null)
			{
				abls.type = DataType.LOCAL;
			}
		}
		else
		{
			abls.type = DataType.RESOURCE;
		}
		return abls;
	}

	//-----------------------------------

	bool IsReady{
		get{
			if (this.mMode == null)
				return false;
			return this.mMode.Get() == STATE.EXECUTE;
		}
	}

	string BaseUrl{
		get{ 
			if(this.baseUrl == null || this.force_local )
				return Application.streamingAssetsPath;
			return this.baseUrl;
		}
		set{
			if (this.baseUrl == null) {
				this.baseUrl = value;
				this.mReciveUrl = true;
				this.DebugLog(this.baseUrl );
			}
		}
	}

	void  setVersion (int value,int clear_version,int force)
	{
		if (PlayerPrefs.HasKey ("ABD_DL") 
		    && PlayerPrefs.GetInt ("ABD_DL") == 1) {
			this.CleanCaches ();
		} else if (this.version < clear_version
		    || force > 0) {
			this.clear_version = clear_version;
			this.CleanCaches ();
		} else if (this.version < value) {
			this.update_version = value;
			this.UpdateAssetBundleList ();
		}
	}

	public void getVersion(out int _version)
	{
		_version = this.version;
	}

	int Version{
		get{ return version; }
	}

	int Count{
		get{ return this.loaderList.Count; }
	}

	public int ReadMax{
		get{
			if(this.setting !=null)
				return this.setting.readMax;
			return 1;
		}
	}
	
	public int GetAssetbundleVersion(string filename)
	{
		if(mAssetBundleVersionList == null){
			return 1;
		}
		return this.mAssetBundleVersionList.GetVersion (filename);
	}
	
	public void UpdateAssetbundleFiles(Hashtable table)
	{
		if(mAssetBundleVersionList == null){
			return;
		}
		this.mAssetBundleVersionList.UpdateFileData (table);
		this.mAssetBundleVersionList.Save ();
	}

	public int IsCashClear
	{
		get{
			return this.mCacheClear ? 1 : 0;
		}
	}

	private string LastErrorMessage
	{
		get{
			return this.last_error_message;
		}
	}

	public string SaveHeadStr{
		set{
			this.assetSaveHeadStr = value;
		}
	}

	#region ASSETBUNDLEMANAGER

	public int TimeOutMaxSecond{
		get{ return this.time_out_second; }
		set{ this.time_out_second = value; }
	}
	
	public void SetTimeout(Hashtable rjsonHash){
		if (rjsonHash.Contains ("abtom")) {
			int value = 20;
			if(int.TryParse(rjsonHash["abtom"].ToString(), out value)){
				this.time_out_second = value;
			}
		}
	}

	private class AssetBundleListSaveData : LocalSaveDataBase
	{
		private Dictionary<string, int> assetbundleVersionList = new Dictionary<string, int>();

		public SaveSettingData mAssetBundleListSettings;

		public AssetBundleListSaveData (string head)
		{
			mAssetBundleListSettings = new SaveSettingData ("AssetBundleList_" + head.ToString () + ".txt");
			mAssetBundleListSettings.settings.saveLocation = ES2Settings.SaveLocation.File;
		}
		
		public void UpdateFileData (Hashtable tables)
		{
			foreach (string key in tables.Keys) {
				if(!key.Contains(".unity3d"))
					continue;
				if (!assetbundleVersionList.ContainsKey (key)) {
					int value = 1;
					object vo = tables[key];
					if(vo.GetType().Equals( typeof(string))){
						value = int.Parse(vo as string);
					}else{
						value = (int)vo;
					}
					assetbundleVersionList.Add (key, value);
				} else {
					int value = 1;
					object vo = tables[key];
					if(vo.GetType().Equals( typeof(string))){
						value = int.Parse(vo as string);
					}else{
						value = (int)vo;
					}
					assetbundleVersionList [key] = value;
				}
			}
		}
		
		public int GetVersion (string name)
		{
			if (assetbundleVersionList.ContainsKey (name)) {
				return assetbundleVersionList [name];
			}
			return 1;
		}

		public void Save ()
		{
			this.Save (mAssetBundleListSettings);
		}
		
		public void Load ()
		{
			this.Load (mAssetBundleListSettings);
		}
		
		public override void Save (SaveSettingData setting)
		{
			if (assetbundleVersionList.Count > 0) {
				ES2Settings.SaveLocation _defsave = ES2GlobalSettings.defaultSaveLocation;
				ES2GlobalSettings.defaultSaveLocation = ES2Settings.SaveLocation.File;
				ES2.Save (assetbundleVersionList, 
				          setting.GetSaveTagName(this, "AssetBundleList"), setting.settings);
				ES2GlobalSettings.defaultSaveLocation = _defsave;
			}
		}

		public override void Load (SaveSettingData setting)
		{
			if (!ES2.Exists (setting.fileName)) {
				return;
			}
			try {
				string _tagname = setting.GetSaveTagName (this, "AssetBundleList");
				if (ES2.Exists (_tagname)) {
					assetbundleVersionList.Clear ();
					Dictionary<string, int> dic = ES2.LoadDictionary<string, int> (_tagname, setting.settings);
					foreach (string key in dic.Keys) {
						if (!assetbundleVersionList.ContainsKey (key)) {
							int add_value = dic [key];
							assetbundleVersionList.Add (key, add_value);
						} else {
							int old_value = assetbundleVersionList [key];
							int now_value = dic [key];
							if (old_value < now_value) {
								old_value = now_value;
							}
							assetbundleVersionList [key] = old_value;
						}
					}
				}
			} catch {
				assetbundleVersionList = new Dictionary<string, int> ();
				Debug.LogError ("not load asset data");
			}
		}
		
		public void Delete ()
		{
			ES2.Delete(this.mAssetBundleListSettings.fileName, this.mAssetBundleListSettings.settings);
			assetbundleVersionList.Clear ();
		}
	}

	#endregion

	#region DEBUG

	public static void ForceDelete(){
	}

	void DebugLog (object mess)
	{
		AppDebug.Log ("[AssetBundleManager]" + mess.ToString ());
	}
	
	void DebugLogError (object mess)
	{
		AppDebug.LogError ("[AssetBundleManager]" + mess.ToString ());
	}

	#endregion
}
