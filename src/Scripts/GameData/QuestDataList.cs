/*
 * Loads quest data from the server in a chain of states driven by mMode. First comes the quest
 * master, taken from a local encrypted cache when the server reports the same version. Next the
 * user's progress per quest is merged into it, and last the event chapter data is fetched. init
 * picks the starting state and each update call advances it through mMode.Proc; each state's
 * request callback fills mQuestCategoryDataList or mQuestStageEventDataList and moves mMode on.
 * mIsLoadEnd and mIsEventLoad record the two halves of the load, and isLoadEnd is true only when
 * both are set. Failed requests show a retry dialog whose buttons re-send the request or reboot
 * the game.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using Ralnezo;
using Dorbetor.RSA;

[System.Serializable]
public class QuestDataList
{
	/// <summary>
	/// クエストのカテゴリ
	/// </summary>
	public enum Category
	{
		/// <summary>
		/// ノーマルクエスト
		/// </summary>
		Normal_Stage,
		/// <summary>
		/// スペシャルクエスト
		/// </summary>
		Special_Stage,
		/// <summary>
		/// サイドストーリィ
		/// </summary>
		Side_Stroy,

		/// <summary>
		/// CategoryMax is the count of real categories (3) and sizes mQuestCategoryDataList, so a
		/// chapter_type from the server is kept only if it is 0, 1 or 2.
		/// </summary>
		CategoryMax,
	}
	/// <summary>
	/// Each value has a private method named after it (STATE_Init, and for two states STATE_Proc);
	/// nothing in the class calls those methods directly, so they run through mMode.
	/// </summary>
	private enum STATE
	{
		/// <summary>
		/// The machine is left here, doing nothing, when init finds no ServerManager.
		/// </summary>
		STATE_INVALID = 0,
		QUEST_MASTER,
		QUEST_MASTER_RELOAD,
		QUEST_USER_DATA,
		QUEST_INFO,
		CHAPTER_EVENT_INFO,
	}
	/// <summary>
	/// Created in init, so update must not be called before init.
	/// </summary>
	private Util.Mode<QuestDataList, STATE> mMode;
	/// <summary>
	/// Passed to every ServerModule this class creates; it starts true and is set true again once
	/// event data has loaded.
	/// </summary>
	private bool isInit = true;
	/// <summary>
	/// Set once master and user data are merged, or once the QUEST_INFO list exists; it decides
	/// whether init restarts from QUEST_MASTER or only refreshes events, and only reset clears it.
	/// </summary>
	private bool mIsLoadEnd;
	/// <summary>
	/// Set when event chapter data has arrived; init clears it, so isLoadEnd stays false until
	/// events load again.
	/// </summary>
	private bool mIsEventLoad;
	/// <summary>
	/// Shared by every request callback and the retry buttons, and read through IsError.
	/// </summary>
	private bool isError;
	/// <summary>
	/// True from the start of the event request until its callback runs, so CHAPTER_EVENT_INFO_Proc
	/// cannot finish on data from an earlier request.
	/// </summary>
	private bool mIsEventRequest;
	private int error_count;

	/// <summary>
	/// Indexed by Category value; a slot stays null when the server sends no chapter of that type.
	/// </summary>
	public QuestCategoryData[] mQuestCategoryDataList;

	public QuestStageEventDataList mQuestStageEventDataList;

	/// <summary>
	/// 初期化
	/// </summary>
	public QuestDataList () {}

	/// <summary>
	/// Makes the next init reload the quest master instead of only refreshing event chapters.
	/// </summary>
	public void reset() { mIsLoadEnd = false; }

	/// <summary>
	/// 初期化
	/// </summary>
	public void init()
	{
		// A new machine is built on every init, dropping whatever state the previous one was in.
		mMode = new Util.Mode<QuestDataList, STATE>( this);

		mMode.Set( (System.Enum)STATE.STATE_INVALID);

		if ( MonoBehaviourSingleton<ServerManager>.IsInstance() == true)
		{
			if ( mIsLoadEnd == false)
			{
				mMode.Set( (System.Enum)STATE.QUEST_MASTER);
			}
			else
			{
				// Quest data is already loaded, so only the event chapters are fetched again.
				mMode.Set( (System.Enum)STATE.CHAPTER_EVENT_INFO);
			}
		}
		mIsEventLoad = false;

		error_count = 0;
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void update()
	{
		mMode.Proc();
	}

	/// <summary>
	/// [STATE = QUEST_MASTER]初期化
	/// </summary>
	private void QUEST_MASTER_Init()
	{
		isError = false;

		/// クエストマスターWEB取得
		MasterSaveData save = new MasterSaveData( "QuestMaster");
		// Holds the decoded cached master so the callback can use it in place of the reply when
		// the server reports the same version.
		System.Collections.Hashtable loadHash = null;
		// Any exception while reading the cache counts as a bad cache, like the cases inside.
		try
		{
			save.Load();
			if ( save.masterData != null)
			{
				if ( save.masterData.Count > 0)
				{
					// Only the first entry is read, because the loop breaks after one pass; it is
					// stored encrypted and decrypted with the same X_OR mode as a server reply.
					foreach( int key in save.masterData.Keys)
					{
						string value = save.masterData[key];
						string data = Security.decrypt( Security.Mode.X_OR, value, null);
						AppDebug.Log( data);
						loadHash = Dorbetor.NewJSON.JsonDecode( data) as System.Collections.Hashtable;
						if ( loadHash != null)
						{
							// A cache without quest_info, one that does not decode to a table, or
							// an empty one is bad: isError is set and the stored version is reset
							// to 0.
							if ( !loadHash.ContainsKey("quest_info"))
							{
								isError = true;
								PlayerPrefs.SetInt( "quest_master_version", 0);
							}
						}
						else
						{
							isError = true;
							PlayerPrefs.SetInt( "quest_master_version", 0);
						}
						break;
					}
				}
				else
				{
					isError = true;
					PlayerPrefs.SetInt( "quest_master_version", 0);
				}
			}
		}
		catch ( System.Exception e)
		{
			isError = true;
			PlayerPrefs.SetInt( "quest_master_version", 0);
		}

		Hashtable rsendHash = new Hashtable();
		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref rsendHash);
		int master_version = 0;
		// Example: a good cache with stored version 12 sends 12, while a bad cache or no stored
		// version sends 0.
		if ( !isError && PlayerPrefs.HasKey( "quest_master_version"))
		{
			master_version = PlayerPrefs.GetInt( "quest_master_version");
		}
		rsendHash.Add( "quest_master_version", master_version);
		// Cleared so that from here on only the server result decides the error state.
		isError = false;

		string url_param = NetworkSecurity.JsonEncode( rsendHash, Security.Mode.X_OR);

		ServerModule module = new ServerModule( "quest/getMasterInfo/" + url_param, isInit);
		module.SetCallBackOnLoadEnd(
			delegate ( IServerModule m) 
			{
				ServerModule mm = m as ServerModule;
				if ( mm != null)
				{
					// A transport failure or failed status shows a retry dialog; the first button
					// re-sends the same module and the second reboots the game.
					if ( mm.Request.exception != null || ServerModule.isSuccess( mm) == false)
					{
						AppDebug.LogError( "Quest:" + mm.Request.exception);

						if ( GameContext.instance.sceneControllerScript != null)
						{
							CommonDialog.GetInstance().SetButton0_CallBack( delegate()
							{
								CommonDialog.GetInstance().SetNextCallBack( delegate()
								{
									isError = false;
									MonoBehaviourSingleton<ServerManager>.GetInstance().Request( mm);
								});
								return -1;
							});
							CommonDialog.GetInstance().SetButton1_CallBack( delegate()
							{
								CommonDialog.GetInstance().SetNextCallBack( delegate()
								{
									GameContext.instance.sceneControllerScript.rebootGame();
								});
								return -1;
							});
							CommonDialog.GetInstance().Show( CommonDialog.TYPE.RETRY);
						}

						isError = true;
					}
					else
					{
						string response = mm.Request.response.Text;
						AppDebug.Log( response);

						string data = Security.decrypt( Security.Mode.X_OR, response, null);
						AppDebug.Log( data);

						Hashtable rjsonHash = Dorbetor.NewJSON.JsonDecode( data) as System.Collections.Hashtable;

						// A non-empty err field in the decrypted reply counts as a failure even
						// when the request itself succeeded.
						if ( rjsonHash.Contains("err") && !string.IsNullOrEmpty( rjsonHash["err"].ToString()))
						{
							isError = true;
						}

						if ( isError == false)
						{
							// If the reply has no quest_master_version, the downloaded master is
							// used as it is and the cache is left untouched.
							if ( PlayerPrefs.HasKey( "quest_master_version"))
							{
								master_version = PlayerPrefs.GetInt( "quest_master_version");
								if ( rjsonHash.ContainsKey( "quest_master_version"))
								{
									int version = int.Parse( rjsonHash["quest_master_version"].ToString());
									// A new version replaces the cache: the preference takes the
									// new number and the still-encrypted response is stored under
									// it, the same form the cache loop above decrypts.
									if ( version != master_version)
									{
										if ( rjsonHash.ContainsKey( "quest_info"))
										{
											try
											{
												PlayerPrefs.SetInt( "quest_master_version", version);
												save.Delete();
												save.Save( version, response);
											}
											catch ( System.Exception e)
											{
												PlayerPrefs.SetInt( "quest_master_version", 0);
												isError = true;
											}
										}
										else
										{
											PlayerPrefs.SetInt( "quest_master_version", 0);
											isError = true;
										}
									}
									else
									{
										// Same version: the cache parsed earlier is used instead
										// of the reply; with no usable cache the version is reset
										// to 0 and a reload is offered.
										if ( loadHash != null)
										{
											rjsonHash = loadHash;
										}
										else
										{
											PlayerPrefs.SetInt( "quest_master_version", 0);
											isError = true;
										}
									}
								}
							}
							else
							{
								// No stored version yet, so master_version is still the 0 set
								// before the request, and the response is cached and recorded
								// under version 0.
								PlayerPrefs.SetInt( "quest_master_version", master_version);
								save.Save( master_version, response);
							}
							// On a data error the first button goes through QUEST_MASTER_RELOAD,
							// which empties the category list and returns to QUEST_MASTER.
							if ( isError)
							{
								CommonDialog.GetInstance().SetButton0_CallBack( delegate()
								{
									CommonDialog.GetInstance().SetNextCallBack( delegate()
									{
										mMode.Set( (System.Enum)STATE.QUEST_MASTER_RELOAD);
									});
									return -1;
								});
								CommonDialog.GetInstance().SetButton1_CallBack( delegate()
								{
									CommonDialog.GetInstance().SetNextCallBack( delegate()
									{
										GameContext.instance.sceneControllerScript.rebootGame();
									});
									return -1;
								});
								CommonDialog.GetInstance().Show( CommonDialog.TYPE.RETRY);
							}
							else
							{
								// UpdateQuestMaster builds the category list and moves the machine
								// to QUEST_USER_DATA.
								UpdateQuestMaster( rjsonHash);
							}
						}
					}
				}
				return true;
			}
		);
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request( module);
	}

	/// <summary>
	/// [STATE = QUEST_MASTER_RELOAD]初期化
	/// </summary>
	private void QUEST_MASTER_RELOAD_Init()
	{
		mQuestCategoryDataList = null;
		// Going back to QUEST_MASTER requests the master again with the category list already
		// emptied.
		mMode.Set( (System.Enum)STATE.QUEST_MASTER);
	}

	/// <summary>
	/// [STATE = QUEST_USER_DATA]初期化
	/// </summary>
	private void QUEST_USER_DATA_Init()
	{
		isError = false;

		Hashtable rsendHash = new Hashtable();
		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref rsendHash);
		rsendHash = SessionData.SetMasterVersion( rsendHash);

		string url_param = NetworkSecurity.JsonEncode( rsendHash, Security.Mode.X_OR);

		// Fetches the user's progress per quest, which UpdateQuestUserData merges into the list
		// that QUEST_MASTER built.
		ServerModule module = new ServerModule( "quest/getDataInfo/" + url_param, isInit);
		module.SetCallBackOnLoadEnd(
			delegate ( IServerModule m) 
			{
				ServerModule mm = m as ServerModule;
				if ( mm != null)
				{
					if ( mm.Request.exception != null || ServerModule.isSuccess( mm) == false)
					{
						AppDebug.LogError( "Quest:" + mm.Request.exception);

						if ( GameContext.instance.sceneControllerScript != null)
						{
							// Here the first button re-sends at once instead of through
							// SetNextCallBack.
							CommonDialog.GetInstance().SetButton0_CallBack( delegate()
							{
								isError = false;
								MonoBehaviourSingleton<ServerManager>.GetInstance().Request( mm);
								return -1;
							});
							CommonDialog.GetInstance().SetButton1_CallBack( delegate()
							{
								CommonDialog.GetInstance().SetNextCallBack( delegate()
								{
									GameContext.instance.sceneControllerScript.rebootGame();
								});
								return -1;
							});
							CommonDialog.GetInstance().Show( CommonDialog.TYPE.RETRY);
						}

						isError = true;
					}
					else
					{
						string response = mm.Request.response.Text;
						AppDebug.Log( response);

						string data = Security.decrypt( Security.Mode.X_OR, response, null);
						AppDebug.Log( data);

						Hashtable rjsonHash = Dorbetor.NewJSON.JsonDecode( data) as System.Collections.Hashtable;

						if ( rjsonHash.Contains("err") && !string.IsNullOrEmpty( rjsonHash["err"].ToString()))
						{
							isError = true;
						}

						if ( isError == false)
						{
							// On success UpdateQuestUserData merges the reply and moves on to
							// CHAPTER_EVENT_INFO.
							UpdateQuestUserData( rjsonHash);
						}
					}
				}
				return true;
			}
		);

		MonoBehaviourSingleton<ServerManager>.GetInstance().Request( module);
	}

	/// <summary>
	/// [STATE = QUEST_INFO_Init]初期化
	/// </summary>
	private void QUEST_INFO_Init()
	{
		isError = false;

		Hashtable rsendHash = new Hashtable();
		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref rsendHash);
		rsendHash = SessionData.SetMasterVersion( rsendHash);

		string url_param = NetworkSecurity.JsonEncode( rsendHash, Security.Mode.X_OR);

		// Reached only from CHAPTER_EVENT_INFO_Init when no category list exists; UpdateQuestData
		// fills the list from this reply.
		ServerModule module = new ServerModule( "quest/getInfo/" + url_param, isInit);
		module.SetCallBackOnLoadEnd(
			delegate ( IServerModule m) 
			{
				ServerModule mm = m as ServerModule;
				if ( mm != null)
				{
					if ( mm.Request.exception != null || ServerModule.isSuccess( mm) == false)
					{
						AppDebug.LogError( "Quest:" + mm.Request.exception);

						if ( GameContext.instance.sceneControllerScript != null)
						{
							CommonDialog.GetInstance().SetButton0_CallBack( delegate()
							{
								isError = false;
								MonoBehaviourSingleton<ServerManager>.GetInstance().Request( mm);
								return -1;
							});
							CommonDialog.GetInstance().SetButton1_CallBack( delegate()
							{
								CommonDialog.GetInstance().SetNextCallBack( delegate()
								{
									GameContext.instance.sceneControllerScript.rebootGame();
								});
								return -1;
							});
							CommonDialog.GetInstance().Show( CommonDialog.TYPE.RETRY);
						}

						isError = true;
					}
					else
					{
						string response = mm.Request.response.Text;
						AppDebug.Log( response);

						string data = Security.decrypt( Security.Mode.X_OR, response, null);
						AppDebug.Log( data);

						Hashtable rjsonHash = Dorbetor.NewJSON.JsonDecode( data) as System.Collections.Hashtable;

						if ( rjsonHash.Contains("err") && !string.IsNullOrEmpty( rjsonHash["err"].ToString()))
						{
							isError = true;
						}

						if ( isError == false)
						{
							UpdateQuestData( rjsonHash);
						}
					}
				}
				return true;
			}
		);
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request( module);
	}

	/// <summary>
	/// クエスト情報を取得しました
	/// </summary>
	private void QUEST_INFO_Proc()
	{
		// Polled through mMode until UpdateQuestData has filled the list, then marks quest data
		// loaded and fetches events if they are not loaded yet.
		if ( mQuestCategoryDataList != null)
		{
			mIsLoadEnd = true;

			if ( mIsEventLoad == false)
			{
				mMode.Set( (System.Enum)STATE.CHAPTER_EVENT_INFO);
			}
		}
	}

	/// <summary>
	/// イベントチャプター取得
	/// </summary>
	private void CHAPTER_EVENT_INFO_Init()
	{
		// Raised first so CHAPTER_EVENT_INFO_Proc waits for this request; it is lowered again on
		// the bad-sequence path and in the callback.
		mIsEventRequest = true;
		isError = false;

		// Events are requested only once quest data exists; otherwise the QUEST_INFO step runs
		// first and returns here.
		if ( mQuestCategoryDataList == null)
		{
			AppDebug.LogError( "Quest:Bad sequence");
			mIsEventRequest = false;
			mMode.Set( (System.Enum)STATE.QUEST_INFO);
			return;
		}
		// Cleared so CHAPTER_EVENT_INFO_Proc cannot take the previous result for this request's.
		mQuestStageEventDataList = null;

		Hashtable rsendHash = new Hashtable();
		JsonConverter.ToJsonFiled( GameContext.instance.mSession, ref rsendHash);
		rsendHash = SessionData.SetMasterVersion( rsendHash);

		string url_param = NetworkSecurity.JsonEncode( rsendHash, Security.Mode.X_OR);

		ServerModule module = new ServerModule( "quest/getEventInfo/" + url_param, isInit);
		module.SetCallBackOnLoadEnd(
			delegate ( IServerModule m) 
			{
				// Lowered first, on success and failure alike, so CHAPTER_EVENT_INFO_Proc can
				// finish as soon as new event data is set.
				mIsEventRequest = false;
				ServerModule mm = m as ServerModule;
				if ( mm != null)
				{
					if ( mm.Request.exception != null || ServerModule.isSuccess( mm) == false)
					{
						AppDebug.LogError( "Quest:" + mm.Request.exception);

						if ( GameContext.instance.sceneControllerScript != null)
						{
							CommonDialog.GetInstance().SetNextCallBack( delegate()
							{
								isError = false;
								MonoBehaviourSingleton<ServerManager>.GetInstance().Request( mm);
							});
							CommonDialog.GetInstance().SetButton1_CallBack( delegate()
							{
								CommonDialog.GetInstance().SetNextCallBack( delegate()
								{
									GameContext.instance.sceneControllerScript.rebootGame();
								});
								return -1;
							});
							CommonDialog.GetInstance().Show( CommonDialog.TYPE.RETRY);
						}

						isError = true;
					}
					else
					{
						string response = mm.Request.response.Text;
						AppDebug.Log( response);

						string data = Security.decrypt( Security.Mode.X_OR, response, null);
						AppDebug.Log( data);

						Hashtable rjsonHash = Dorbetor.NewJSON.JsonDecode( data) as System.Collections.Hashtable;

						if ( rjsonHash.Contains("err") && !string.IsNullOrEmpty( rjsonHash["err"].ToString()))
						{
							isError = true;
						}

						if ( isError == false)
						{
							// Event chapters and the guild bonus are both read from this one
							// reply.
							UpdateChapterEventData( rjsonHash);
							GameContext.instance.UpdateGuildBounusFromJson( rjsonHash);
						}
						else if ( GameContext.instance.sceneControllerScript != null)
						{
							// A reply with an err field offers the same retry or reboot as a
							// transport failure, re-sending this module.
							CommonDialog.GetInstance().SetButton0_CallBack( delegate()
							{
								CommonDialog.GetInstance().SetNextCallBack( delegate()
								{
									isError = false;
									MonoBehaviourSingleton<ServerManager>.GetInstance().Request( mm);
								});
								return -1;
							});
							CommonDialog.GetInstance().SetButton1_CallBack( delegate()
							{
								CommonDialog.GetInstance().SetNextCallBack( delegate()
								{
									GameContext.instance.sceneControllerScript.rebootGame();
								});
								return -1;
							});
							CommonDialog.GetInstance().Show( CommonDialog.TYPE.RETRY);
						}
					}
				}
				return true;
			}
		);
		MonoBehaviourSingleton<ServerManager>.GetInstance().Request( module);
	}

	/// <summary>
	/// イベントチャプタ取得処理
	/// </summary>
	private void CHAPTER_EVENT_INFO_Proc()
	{
		// Needs both a list set by this request and a finished callback; when both hold, events
		// count as loaded and isInit is set true again.
		if ( mQuestStageEventDataList != null && mIsEventRequest == false)
		{
			mIsEventLoad = true;
			isInit = true;
		}
	}

	/// <summary>
	/// Quest情報がロードされているかどうか
	/// </summary>
	public bool isLoadEnd() { return mIsEventLoad == false ? false : mIsLoadEnd; }

	/// <summary>
	/// R() Stage Quest情報更新
	/// </summary>
	public void UpdateQuestData( Hashtable rjsonHash)
	{
		/// Quest一覧情報
		if ( rjsonHash.ContainsKey("quest_info") && mQuestCategoryDataList == null)
		{
			// Builds only when no list exists, so it never overwrites UpdateQuestMaster's data;
			// null entries are skipped, entries whose chapter_type is outside 0 to 2 are logged
			// and skipped, and a later entry of the same type replaces an earlier one.
			ArrayList questInfoList = rjsonHash["quest_info"] as ArrayList;

			mQuestCategoryDataList = new QuestCategoryData[(int)QuestDataList.Category.CategoryMax];

			foreach ( Hashtable rresult in questInfoList)
			{
				if ( rresult == null)
					continue;

				QuestCategoryData rresultData = new QuestCategoryData();
				QuestCategoryData.ConvertFromJson( ref rresultData, rresult);

				if ( rresultData.chapter_type < 0 || rresultData.chapter_type >= (int)QuestDataList.Category.CategoryMax)
				{
					AppDebug.LogError( "Quest:Bad type:" + rresultData.chapter_type);
					continue;
				}
				mQuestCategoryDataList[rresultData.chapter_type] = rresultData;
			}
		}
	}
	/// <summary>
	/// Expands the compact master reply: quest_key_list names the fields and each quest_mst entry
	/// is a value array in that order, so key list ["id","name"] with quest_mst {"5": [5,"x"]}
	/// makes quest "5" the table {id:5, name:"x"}. Chapters are filled the same way from
	/// chapter_key_list and chapter_mst. A reply without quest_info changes nothing and leaves the
	/// state as it is.
	/// </summary>
	public void UpdateQuestMaster( Hashtable rjsonHash)
	{
		if ( rjsonHash.ContainsKey("quest_info"))
		{
			Hashtable chapterHash = rjsonHash["quest_info"] as Hashtable;
			/// Chapter一覧情報
			ArrayList chapters = null;
			ArrayList chapterList = chapterHash["chapter_key_list"] as ArrayList;
			Hashtable chapterMst = chapterHash["chapter_mst"] as Hashtable;
			Hashtable chapterDataList = new Hashtable();

			/// Quest一覧情報
			ArrayList questList = chapterHash["quest_key_list"] as ArrayList;
			Hashtable questMst = chapterHash["quest_mst"] as Hashtable;
			Hashtable questDataList = new Hashtable();

			// Each quest's value array is read up to the length of the key list, so the two must
			// line up by index.
			int maxCount = questList.Count;
			foreach ( string key in questMst.Keys)
			{
				Hashtable quest = new Hashtable();
				ArrayList values = questMst[key] as ArrayList;
				for ( int count = 0; count < maxCount; count++)
				{
					string param = questList[count] as string;
					quest[param] = values[count];
				}
				questDataList[key] = quest;
			}
			ArrayList all_data = chapterHash["all_data"] as ArrayList;
			maxCount = chapterList.Count;
			// Each all_data element is a table keyed by chapter id; its chapter tables are changed
			// in place, so all_data itself becomes the chapter list converted below.
			foreach ( Hashtable values in all_data)
			{
				foreach ( string key in values.Keys)
				{
					Hashtable value = values[key] as Hashtable;

					ArrayList quest = value["quests"] as ArrayList;
					ArrayList chapter = chapterMst[key] as ArrayList;
					// The chapter id key is kept inside the chapter table as chapter_mst_id.
					value["chapter_mst_id"] = key;
					for ( int count = 0; count < maxCount; count++)
					{
						string param = chapterList[count] as string;
						value[param] = chapter[count];
					}
					int cnt = quest.Count;
					for ( int i = 0; i < cnt; i++)
					{
						string q = quest[i] as string;
						// Each quest id string is replaced by its expanded table; an id missing
						// from quest_mst becomes null.
						quest[i] = questDataList[q];
					}
				}
			}

			chapters = all_data;
			/// Quest一覧情報
			mQuestCategoryDataList = new QuestCategoryData[(int)QuestDataList.Category.CategoryMax];

			// Filled the same way as in UpdateQuestData, except that this method always replaces
			// the list.
			foreach ( Hashtable rresult in chapters)
			{
				if ( rresult == null)
					continue;

				QuestCategoryData rresultData = new QuestCategoryData();
				QuestCategoryData.ConvertFromJson( ref rresultData, rresult);

				if ( rresultData.chapter_type < 0 || rresultData.chapter_type >= (int)QuestDataList.Category.CategoryMax)
				{
					AppDebug.LogError( "Quest:Bad type:" + rresultData.chapter_type);
					continue;
				}
				mQuestCategoryDataList[rresultData.chapter_type] = rresultData;
			}
			// Master data is ready, so the user's progress is fetched next.
			mMode.Set( (System.Enum)STATE.QUEST_USER_DATA);
		}
	}

	/// <summary>
	/// R() Stage Quest情報更新
	/// </summary>
	public void UpdateQuestUserData( Hashtable rjsonHash)
	{
		/// Quest一覧情報
		if ( rjsonHash.ContainsKey("quest_info") && mQuestCategoryDataList != null)
		{
			// Progress rows are keyed by mQuestName; when a name repeats, the first row is kept.
			ArrayList questInfoList = rjsonHash["quest_info"] as ArrayList;
			Dictionary<int, QuestAreaData> questHash = new Dictionary<int, QuestAreaData>();

			/// QuestUserData
			for ( int resultCount = 0; resultCount < questInfoList.Count; resultCount++)
			{
				Hashtable result = questInfoList[resultCount] as Hashtable;

				QuestAreaData questAreaData = new QuestAreaData();
				QuestAreaData.ConvertFromJson( result, ref questAreaData);

				if ( questHash.ContainsKey( questAreaData.mQuestName) == false)
				{
					questHash.Add( questAreaData.mQuestName, questAreaData);
				}
			}

			// For each category, user data is copied into the matching master areas, and the
			// chapters having at least one open or new area are collected.
			for ( int Categorys = 0; Categorys < mQuestCategoryDataList.Length; Categorys++)
			{
				QuestCategoryData rresultData = mQuestCategoryDataList[Categorys];
				if ( rresultData == null)
					continue;
				Dictionary<int, int> hash = new Dictionary<int, int>();
				Dictionary<int, int> hash_new = new Dictionary<int, int>();

				foreach ( QuestAreaData mQuestAreaData in rresultData.mQuestAreaData)
				{
					if ( questHash.ContainsKey( mQuestAreaData.mQuestName))
					{
						QuestAreaData copyAreaData = questHash[mQuestAreaData.mQuestName];
						mQuestAreaData.copyUserData( copyAreaData);

						if ( copyAreaData.mIsOpen != 0 && hash.ContainsKey( mQuestAreaData.mChapter) == false)
						{
							hash.Add( mQuestAreaData.mChapter, 1);
						}
						if ( copyAreaData.mIsNew != 0 && hash_new.ContainsKey( mQuestAreaData.mChapter) == false)
						{
							hash_new.Add( mQuestAreaData.mChapter, 1);
						}
					}
				}
				// A stage is matched by its mID against the areas' mChapter: for example an open
				// area with mChapter 4 sets mIsOpen to 1 on stage 4. mIsOpen is only ever raised
				// here, while mIsNew is set to 1 or cleared to 0 on every stage.
				foreach ( QuestStageData stage in rresultData.mQuestStageData)
				{
					if ( hash.ContainsKey( stage.mID))
					{
						stage.mIsOpen = 1;
					}
					if ( hash_new.ContainsKey( stage.mID))
					{
						stage.mIsNew = 1;
					}
					else
					{
						stage.mIsNew = 0;
					}
				}
			}
			GameContext.instance.getMainScreenScript().updateQuestSelectPanelStatus();
			// Quest data now counts as loaded and the event chapter step follows.
			mIsLoadEnd = true;
			mMode.Set( (System.Enum)STATE.CHAPTER_EVENT_INFO);
		}
	}

	/// <summary>
	/// イベントチャプター情報ロード結果
	/// </summary>
	public void UpdateChapterEventData( Hashtable rjsonHash)
	{
		// A fresh object on each reply, so CHAPTER_EVENT_INFO_Proc sees a non-null list only after
		// this request.
		mQuestStageEventDataList = new QuestStageEventDataList();
		QuestStageEventDataList.ConvertFromJson( rjsonHash, ref mQuestStageEventDataList);
	}

	/// <summary>
	/// Reflects the latest request, since each state's Init clears the flag.
	/// </summary>
	public bool IsError() { return isError; }
}
