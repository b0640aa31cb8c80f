/*
 * Downloads the asset bundles named in a server list file and caches them, reporting progress
 * through two caller-set callbacks. start arms a run, and mMode then goes INVALID, REQUEST,
 * DOWNLOAD_LIST, DOWNLOAD, and for download type 0 DOWNLOAD_LATEST, ending in END. The list text
 * kept in responsetext is parsed into dl_list with only entries not yet cached. DOWNLOAD starts
 * loads in batches and polls them through AssetBundleManager. Network failures open dialogs whose
 * buttons lead to END or back to REQUEST or DOWNLOAD, and End turns true once END is reached.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AssetBundleDownLoader : MonoBehaviourSingleton<AssetBundleDownLoader> {

	public delegate void FileTotalCallBack (float total);
	public delegate void CurrentFileNumCallBack (int current, int remain);

	private enum STATUS {
		INVALID = 0,
		REQUEST,
		DOWNLOAD,
		DOWNLOAD_LIST,
		DOWNLOAD_LATEST,
		STATE_NETWORK_DL_ERROR,
		STATE_NETWORK_ERROR,
		END
	}
	
	private const int MAX_FILE = 50;
	private int download_type = -1;
	
	private Util.Mode<AssetBundleDownLoader, STATUS> mMode;
	
	private bool mStart = false;
	
	private int current_dl_count = 0;
	
	private int current_page = 0;
	private int total_num = 0;
	private int already_count = 0;
	private long time = 0;
	
	/// <summary>
	/// Set by abort; DOWNLOAD_Proc only checks it when no loads are in flight, so an abort waits
	/// for the current batch.
	/// </summary>
	private bool forceClose = false;
	
	/// <summary>
	/// Set when a bundle load fails and cleared at each REQUEST; retries through DOWNLOAD keep it,
	/// so DOWNLOAD_LATEST can still show the failure message.
	/// </summary>
	private bool error_occurd = false;
	
	private string responsetext;
	private System.IO.StringReader reader;

	private int check_total_num = 0;

	/// <summary>
	/// Entries still to fetch; DOWNLOAD_Proc removes each one once loaded, so entries that failed
	/// stay here for a retry.
	/// </summary>
	private List<DownloadData> dl_list;
	private List<DownloadData> remove_list;
	private List<DownloadData> dling_list;

	private FileTotalCallBack _FileTotalCallBack;
	private CurrentFileNumCallBack _CurrentFileNumCallBack;

	/// <summary>
	/// Maps url to the version AssetBundleManager reported whenever that differs from the list
	/// file's version; each url is added once.
	/// </summary>
	private Hashtable newAssetTabls = new Hashtable();


	public class DownloadData
	{
		[JsonFieldAttribute("url", typeof(string))]
		public string url = string.Empty;
		[JsonFieldAttribute("assetName", typeof(string))]
		public string assetName = string.Empty;
		[JsonFieldAttribute("ver", typeof(int))]
		public int ver = 1;

		private AssetBundleManager.AssetBundleLoading loader = null;

		public DownloadData() {
		}

		/// <summary>
		/// The loader is created lazily and then reused, so each poll and each retry works on the
		/// same loader for this entry.
		/// </summary>
		public AssetBundleManager.AssetBundleLoading getLoader() {
			if (loader == null) {
				loader = new AssetBundleManager.AssetBundleLoading(url, assetName);
				loader.load_only = true;
			}

			return loader;
		}
	}

	protected override void PostAwake()
	{
		dl_list = new List<DownloadData>();
	}
	
	protected override void PreDestroy()
	{
		if (CommonDialog.Exists() && CommonDialog.IsShowDialog() == true)
		{
			CommonDialog.GetInstance().ForceClose();
		}

		base.PreDestroy();
	}
	
	/////////////////////////////////////////////////////////////////////////
	//
	// MonoBehavior method
	//
	/////////////////////////////////////////////////////////////////////////
	private void Start()
	{
		mMode = new Util.Mode<AssetBundleDownLoader, STATUS>(this);
		mMode.Set(STATUS.INVALID);
	
		current_dl_count = 0;
		already_count = 0;

	}
	
	/////////////////////////////////////////////////////////////////////////
	//
	// MonoBehavior method
	//
	/////////////////////////////////////////////////////////////////////////
	private void Update()
	{
		mMode.Proc();
	}
	
	/////////////////////////////////////////////////////////////////////////
	//
	//	public method
	//
	/////////////////////////////////////////////////////////////////////////
	public void start(int _download_type)
	{
		// Leaving END for INVALID lets a later start begin a new run; if mMode does not exist yet,
		// mStart alone is set and INVALID_Proc acts on it after Start.
		if (mMode != null && mMode.EnumMode == STATUS.END) {
			mMode.Set(STATUS.INVALID);
		}

		forceClose = false;
		mStart = true;
		download_type = _download_type;
		current_dl_count = 0;
		already_count = 0;
	}
	
	/////////////////////////////////////////////////////////////////////////
	//
	//	public method
	//
	/////////////////////////////////////////////////////////////////////////
	public void abort()
	{
		// Clears the same PlayerPrefs flag that REQUEST_Init sets to 1 and END_Init resets.
		PlayerPrefs.SetInt ("ABD_DL",0);
		forceClose = true;
	}
	
	/////////////////////////////////////////////////////////////////////////
	//
	//	public method
	//
	/////////////////////////////////////////////////////////////////////////
	public bool End
	{
		get 
		{
			if( mMode == null )
			{
				return false;
			}
		
			if( mMode.EnumMode == STATUS.END )
			{
				return true;
			}
		
			return false;
		}
	}
	
	/////////////////////////////////////////////////////////////////////////
	//
	//	private method
	//
	/////////////////////////////////////////////////////////////////////////
	private void INVALID_Proc()
	{
		if( mStart == true )
		{
			mMode.Set( STATUS.REQUEST );
		}
	}
	
	/////////////////////////////////////////////////////////////////////////
	//
	//	private method
	//
	/////////////////////////////////////////////////////////////////////////
	private void REQUEST_Init()
	{
		PlayerPrefs.SetInt ("ABD_DL",1);
		error_occurd = false;
		string name = "asset_pc.txt";
		name = "asset_android.txt";
		// A nonzero type is appended to the file name, so type 2 requests asset_android.txt2.
		if (download_type != 0)
		{
			name = name + download_type;
		}
		// The tick count makes every request URL different; the next line turns platform
		// separators into forward slashes for the URL.
		string path = System.IO.Path.Combine(AssetBundleManager.GetBaseUrl(), name + "?v=" + DOCMTimeUtil.UTCNow().Ticks);
		path = path.Replace(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);


		ContentsModule reqModule = new ContentsModule(path);

		// 通信中スクリーンを起動
		ConnectingScreen.ShowIndicator();

		reqModule.SetCallBackOnLoadEnd(delegate(IServerModule m) {
			// 通信中スクリーンを終了
			ConnectingScreen.HideIndicator();
			
			ContentsModule tempReqModule = m as ContentsModule;
			if (tempReqModule != null) {
				if (tempReqModule.Exception != null)
				{
					// For type 0 each failure below opens the retry dialog; other types end
					// quietly.
					if( download_type == 0 )
					{
						mMode.Set( STATUS.STATE_NETWORK_DL_ERROR );
					}
					else
					{
						mMode.Set( STATUS.END );
					}
				}
				else if (!string.IsNullOrEmpty(tempReqModule.Request.error))
				{
					if( download_type == 0 )
					{
						mMode.Set( STATUS.STATE_NETWORK_DL_ERROR );
					}
					else
					{
						mMode.Set( STATUS.END );
					}
				}
				else {

					responsetext = tempReqModule.Request.text;

					// An empty body is treated the same as a failed request.
					if( string.IsNullOrEmpty( responsetext ) )
					{
						if( download_type == 0 )
						{
							mMode.Set( STATUS.STATE_NETWORK_DL_ERROR );
						}
						else
						{
							mMode.Set( STATUS.END );
						}
					}
					else
					{
						mMode.Set( STATUS.DOWNLOAD_LIST );
					}
				}
			}
			return true;
		});
		
		ServerManager manager = MonoBehaviourSingleton<ServerManager>.GetInstance();
		manager.Request(reqModule);
	}
	
	/////////////////////////////////////////////////////////////////////////
	//
	//	private method
	//
	/////////////////////////////////////////////////////////////////////////
	private void DOWNLOAD_LIST_Init()
	{
		if( string.IsNullOrEmpty(responsetext) ) {
			mMode.Set(STATUS.END);
			return;
		}
		
		reader = new System.IO.StringReader( responsetext );
		string remove_c = responsetext.Replace(",", string.Empty);
		// Counts commas as the expected number of entries: for "a,1\nb,2\n" the difference in
		// length is 2, so check_total_num is 2.
		check_total_num = responsetext.Length - remove_c.Length;
		total_num = 0;
		newAssetTabls.Clear();
		dl_list.Clear();
	}
	
	/////////////////////////////////////////////////////////////////////////
	//
	//	private method
	//
	/////////////////////////////////////////////////////////////////////////
	private void DOWNLOAD_LIST_Proc()
	{
		if( reader == null ) {
			mMode.Set( STATUS.END );
			return;
		}
		
		// At most 100 lines are read per frame; when the reader runs out, the mode is set to
		// DOWNLOAD.
		for (int i = 0; i < 100; i++) {
			string s = reader.ReadLine();
			if (s == null) {
				mMode.Set( STATUS.DOWNLOAD );
				continue;
			}

			try
			{
				// Each line is expected as url,version; empty fields are dropped, so lines with
				// fewer than two fields are logged and skipped.
				string[] v = s.Split(new String[]{","}, StringSplitOptions.RemoveEmptyEntries);
				if (v == null) {
					AppDebug.LogError( s );
					continue;
				}
				if (v.Length < 2) {
					AppDebug.LogError( s );
					continue;
				}
				DownloadData d = new DownloadData();
				d.url = v[0];
				// A version that is not a number throws, and the catch below logs it and moves to
				// the next line.
				d.ver = int.Parse(v[1]);

				if (!string.IsNullOrEmpty(d.url)) {
					total_num += 1;
					// The version from AssetBundleManager replaces the list's one, and that
					// version is what the cache check uses: if the list says 3 and the manager
					// says 2, d.ver becomes 2 and version 2 is looked up.
					int ver = AssetBundleManager.GetInstance().GetAssetbundleVersion(d.url);
					if (d.ver != ver) {
						d.ver = ver;
						if (!newAssetTabls.ContainsKey(d.url)){
							newAssetTabls.Add(d.url, ver);
						}
					}
					string path = System.IO.Path.Combine(AssetBundleManager.GetBaseUrl(), d.url);
					path = path.Replace(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);

					if (!Caching.IsVersionCached(path, ver))
					{
						dl_list.Add(d);
						Debug.Log("r:" + path + ":" + dl_list.Count);
					}
					else {
						already_count += 1;
						Debug.Log("a:" + path + ":" + already_count);
					}
				}
				
			} catch (Exception e) {
				Debug.LogError( e.Message );
			}


			if (_FileTotalCallBack != null)
			{
				// With check_total_num 2, the first counted entry reports 0.5 and the second 1.0.
				float rate = (float)total_num/(float)check_total_num;
				_FileTotalCallBack(rate);
			}
		}
	}
	
	/////////////////////////////////////////////////////////////////////////
	//
	//	private method
	//
	/////////////////////////////////////////////////////////////////////////
	private void DOWNLOAD_LIST_Term()
	{
		if( reader != null ) {
			reader.Close();
			reader = null;
		}
		
		if( dl_list == null ) {
			mMode.Set( STATUS.END );
			return;
		}
		
		Debug.Log(dl_list.Count);
		Debug.Log(already_count);

		if (_FileTotalCallBack != null)
		{
			// The same callback now gets the count of listed entries rather than a ratio.
			_FileTotalCallBack(total_num);
		}

		ConnectingScreen.HideIndicator();
	}
	
	/////////////////////////////////////////////////////////////////////////
	//
	//	private method
	//
	/////////////////////////////////////////////////////////////////////////
	private void DOWNLOAD_Init()
	{
		// remove_list and dling_list are rebuilt on every entry to DOWNLOAD, including a retry
		// from STATE_NETWORK_ERROR.
		if( dl_list == null ) {
			mMode.Set( STATUS.END );
			return;
		}
		
		remove_list = new List<DownloadData>();
		dling_list = new List<DownloadData>();
	}
	
	/////////////////////////////////////////////////////////////////////////
	//
	//	private method
	//
	/////////////////////////////////////////////////////////////////////////
	private void DOWNLOAD_Proc()
	{
		// A new batch starts only when no load is in flight; otherwise the else branch polls the
		// running batch.
		if( AssetBundleManager.LoadCount() == 0 ) {
			if (_CurrentFileNumCallBack != null)
			{
				// current_dl_count counts entries started, so progress is started plus already
				// cached, out of total_num.
				_CurrentFileNumCallBack(current_dl_count + already_count, total_num);
			}
			
			if( forceClose == true ) {
				mMode.Set( STATUS.END );
				return;
			}
			if( dl_list.Count == 0 ) {
				if( download_type == 0 )
				{
					mMode.Set( STATUS.DOWNLOAD_LATEST );
				}
				else
				{
					mMode.Set( STATUS.END );
				}
				return;
			}
			
			int count = 0;

			dling_list.Clear();
			foreach (DownloadData data in dl_list) {

				// A non-null result means the bundle is already at hand, so it is released at once
				// and queued for removal without counting toward the batch.
				UnityEngine.Object o = AssetBundleManager.LoadStart<UnityEngine.Object> (data.getLoader());
				if( o != null ) {

					AssetBundleManager.Release( data.getLoader() );
					remove_list.Add( data );
				} else {
					dling_list.Add( data );
					count++;
				}
				// If ReadMax is 3, the loop stops once three entries are in flight; entries that
				// returned at once do not count toward the three.
				current_dl_count++;
				if (count >= AssetBundleManager.GetInstance().ReadMax) {
					break;
				}
			}
		}
		else {

			foreach (DownloadData data in dling_list) {
				if( AssetBundleManager.IsLoaded( data.getLoader() ) == true ) {
					AssetBundleManager.Release( data.getLoader() );
					remove_list.Add( data );
				} else if (data.getLoader().isError) {
					AssetBundleManager.Release( data.getLoader() );
					// The failed entry stays in dl_list, so a retry from the error dialog starts
					// it again.
					mMode.Set( STATUS.STATE_NETWORK_ERROR );
				}
			}
		}
		
		// Removal happens after both loops, because dl_list and dling_list cannot be changed while
		// they are being enumerated.
		foreach (DownloadData d in remove_list) {
			dl_list.Remove( d );
		}
		remove_list.Clear();
	}

	
	/////////////////////////////////////////////////////////////////////////
	//
	//	private method
	//
	/////////////////////////////////////////////////////////////////////////
	private void DOWNLOAD_End()
	{
		// 通信中スクリーンを終了
		ConnectingScreen.HideIndicator();

		dling_list.Clear();
		remove_list.Clear();
	}
	

	/////////////////////////////////////////////////////////////////////////
	//
	//	private method
	//
	/////////////////////////////////////////////////////////////////////////
	private void DOWNLOAD_LATEST_Init()
	{
		// 通信中スクリーンを終了
		ConnectingScreen.HideIndicator();

		// If a dialog is open or running, it is force-closed and this dialog is set up in its
		// next-callback instead of right away.
		if (CommonDialog.IsShowDialog () || CommonDialog.IsExecDialog ()) {
			CommonDialog.GetInstance ().ForceClose ();
			CommonDialog.GetInstance ().SetNextCallBack (
				delegate() {
					CommonDialog.GetInstance ().SetButton0_CallBack (
						delegate() {
							CommonDialog.GetInstance ().SetNextCallBack (
								delegate() {
									mMode.Set (STATUS.END);
								}
							);
							// Button 0 defers END to the dialog's next-callback, so the state
							// changes only after the dialog has closed.
							return (-1);
						}
					);
						
					if (error_occurd) {
						CommonDialog.GetInstance ().SetOpeningCallBack (
							delegate(ref string title, ref string contents, ref string button0, ref string button1, ref string button2) {
								// Replaces the dialog text with a notice that some files failed
								// and the download should be started again.
								contents = "ダウンロードできなかったファイルがあります。\nもう一度開始してください。";
							}
						);
					}
					CommonDialog.GetInstance ().Show (147);
				}
			);
		} else {
			CommonDialog.GetInstance ().SetButton0_CallBack (
				delegate() {
					CommonDialog.GetInstance ().SetNextCallBack (
						delegate() {
							mMode.Set (STATUS.END);
						}
					);
					return (-1);
				}
			);
			
			if (error_occurd) {
				CommonDialog.GetInstance ().SetOpeningCallBack (
					delegate(ref string title, ref string contents, ref string button0, ref string button1, ref string button2) {
						contents = "ダウンロードできなかったファイルがあります。\nもう一度開始してください。";
					}
				);
			}
			CommonDialog.GetInstance ().Show (147);
		}
	}
	

	/////////////////////////////////////////////////////////////////////////
	//
	//	private method
	//
	/////////////////////////////////////////////////////////////////////////
	private void STATE_NETWORK_DL_ERROR_Init()
	{
		// 通信中スクリーンを終了
		ConnectingScreen.HideIndicator();

		if (CommonDialog.IsShowDialog () || CommonDialog.IsExecDialog ()) {
			CommonDialog.GetInstance ().ForceClose ();
			CommonDialog.GetInstance ().SetNextCallBack (
				delegate() {
					CommonDialog.GetInstance ().SetButton0_CallBack (
						delegate() {
							CommonDialog.GetInstance ().SetNextCallBack (
								delegate() {
									mMode.Set (STATUS.END);
								}
							);
							return (-1);
						}
					);
					// Button 1 returns to REQUEST, which fetches the list file again.
					CommonDialog.GetInstance ().SetButton1_CallBack (
						delegate() {
							// リトライ
							CommonDialog.GetInstance ().SetNextCallBack (
								delegate() {
									mMode.Set (STATUS.REQUEST);
								}
							);
							return (-1);
						}
					);
					
					CommonDialog.GetInstance ().Show (177);
				}
			);
		} else {
			CommonDialog.GetInstance ().SetButton0_CallBack (
				delegate() {
					CommonDialog.GetInstance ().SetNextCallBack (
						delegate() {
							mMode.Set (STATUS.END);
						}
					);
					return (-1);
				}
			);
			CommonDialog.GetInstance ().SetButton1_CallBack (
				delegate() {
					// リトライ
					CommonDialog.GetInstance ().SetNextCallBack (
						delegate() {
							mMode.Set (STATUS.REQUEST);
						}
					);
					return (-1);
				}
			);
			
			CommonDialog.GetInstance ().Show (177);
		}
	}
	
	/////////////////////////////////////////////////////////////////////////
	//
	//	private method
	//
	/////////////////////////////////////////////////////////////////////////
	private void STATE_NETWORK_ERROR_Init()
	{
		error_occurd = true;
		// 通信中スクリーンを終了
		ConnectingScreen.HideIndicator();

		if (CommonDialog.IsShowDialog () || CommonDialog.IsExecDialog ()) {
			CommonDialog.GetInstance ().ForceClose ();
			CommonDialog.GetInstance ().SetNextCallBack (
				delegate() {
					CommonDialog.GetInstance ().SetButton0_CallBack (
						delegate() {
							CommonDialog.GetInstance ().SetNextCallBack (
								delegate() {
									mMode.Set (STATUS.END);
								}
							);
							return (-1);
						}
					);
					// Unlike the list-error dialog, retry here returns to DOWNLOAD and goes on
					// with what is left in dl_list.
					CommonDialog.GetInstance ().SetButton1_CallBack (
						delegate() {
							// リトライ
							CommonDialog.GetInstance ().SetNextCallBack (
								delegate() {
									mMode.Set (STATUS.DOWNLOAD);
								}
							);
							return (-1);
						}
					);
					
					CommonDialog.GetInstance ().Show (177);
				}
			);
		} else {

			CommonDialog.GetInstance ().SetButton0_CallBack (
				delegate() {
					CommonDialog.GetInstance ().SetNextCallBack (
						delegate() {
							mMode.Set (STATUS.END);
						}
					);
					return (-1);
				}
			);
			CommonDialog.GetInstance ().SetButton1_CallBack (
				delegate() {
					// リトライ
					CommonDialog.GetInstance ().SetNextCallBack (
						delegate() {
							mMode.Set (STATUS.DOWNLOAD);
						}
					);
					return (-1);
				}
			);
			
			CommonDialog.GetInstance ().Show (177);
		}
	}



	/////////////////////////////////////////////////////////////////////////
	//
	//	private method
	//
	/////////////////////////////////////////////////////////////////////////
	private void END_Init()
	{
		PlayerPrefs.SetInt ("ABD_DL",0);
		// 通信中スクリーンを終了
		ConnectingScreen.HideIndicator();
		
		mStart = false;
		// Callbacks are cleared at the end of every run, so callers must set them again before the
		// next start.
		_FileTotalCallBack = null;
		_CurrentFileNumCallBack = null;
	}
	
	public void SetFileTotalCallBack(FileTotalCallBack fileTotalCallBack)
	{
		_FileTotalCallBack = fileTotalCallBack;
	}
	
	public void SetCurrentFileNumCallBack(CurrentFileNumCallBack currentFileNumCallBack)
	{
		_CurrentFileNumCallBack = currentFileNumCallBack;
	}

}
