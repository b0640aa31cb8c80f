// Stand-in for the game server: the HTTP front, the routing by path and the answers, in the client's wire format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace GameServer
{
	public partial class GameServer
	{
		public delegate object Handler(Request request);

		// One decoded call: the endpoint, the decrypted table and the account its session names.
		public class Request
		{
			public string Path;
			public Hashtable Data = new Hashtable();
			public Account User;
			public string BaseUrl;
			// the query of a page's address (what a page's GET form sends)
			public System.Collections.Specialized.NameValueCollection Query;
			// the path after the endpoint, as sent, and the fields of a POST body
			public string Rest = string.Empty;
			public Hashtable Form = new Hashtable();
		}

		public const string ASSET_PATH = "ab/";
		public const string CONTENTS_PATH = "contents/";

		private static readonly TimeSpan JST = TimeSpan.FromHours(9);
		// A 1x1 PNG: the art of the banners and the other contents files.
		private static readonly byte[] BLANK_PNG = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

		private Master mMaster;
		private HttpListener mListener;
		private Dictionary<string, Handler> mHandlers = new Dictionary<string, Handler>();
		private Dictionary<string, Handler> mPages = new Dictionary<string, Handler>();
		private Dictionary<int, Account> mAccounts = new Dictionary<int, Account>();
		private Dictionary<string, int> mByUuid = new Dictionary<string, int>();
		private Dictionary<string, int> mBySid = new Dictionary<string, int>();
		private object mLock = new object();
		private int mNextUserId = 1;
		private Pages mPageMaker;

		// the players' records, for a look from outside the wire (tests)
		public List<Account> Accounts
		{
			get
			{
				lock (mLock)
				{
					return new List<Account>(mAccounts.Values);
				}
			}
		}

		public bool Maintenance;
		public int Port;
		// The game version the server expects; a client of another version is asked to update.
		public string GameVersion = Ralnezo.ServerConnector.GAME_VERSION;

		public GameServer(Master master, int port)
		{
			mMaster = master;
			Port = port;
			mPageMaker = new Pages(this, master);
			mHandlers["connect/"] = Connect;
			mHandlers["createAccount/"] = CreateAccount;
			mHandlers["login/"] = Login;
			mHandlers["appVersion/"] = AppVersion;
			mHandlers["master1/"] = Master1;
			mHandlers["card/getCardMasterInfo/"] = CardMaster;
			mHandlers["createUser/"] = Session(CreateUser);
			mHandlers["user_card_data/"] = Session(UserCardData);
			mHandlers["user_deck_data/"] = Session(UserDeckData);
			mHandlers["user_item_data/"] = Session(UserItemData);
			mHandlers["game/resumecheck/"] = Session(ResumeCheck);
			mHandlers["game/convert/"] = Convert_;
			mHandlers["updateAssetBundle/"] = UpdateAssetBundle;
			mHandlers["setNameAndLocalRegion/"] = Session(SetName);
			mHandlers["takeOver/setting/"] = Session(TakeOverSetting);
			mHandlers["takeOver/submit/"] = Session(TakeOverSubmit);
			mHandlers["quest/getMasterInfo/"] = QuestMaster;
			mHandlers["quest/getDataInfo/"] = QuestUserData;
			mHandlers["quest/getInfo/"] = Session(QuestInfo);
			mHandlers["quest/getEventInfo/"] = Session(QuestEventInfo);
			mHandlers["reportOnce/"] = Session(ReportOnce);
			mHandlers["report/"] = Session(Report);
			mHandlers["reportBackground/"] = Session(ReportBackground);
			mHandlers["myPage/"] = Session(MyPage);
			mHandlers["interruptScene/end/"] = Session(InterruptSceneEnd);
			mPages["help/acceptable_policy/"] = mPageMaker.AcceptablePolicy;
			mPages["maintenance/disp/"] = mPageMaker.MaintenancePage;
			mPages["gameversion/Update/"] = mPageMaker.GameVersionUpdate;
			mPages["infoTop/"] = mPageMaker.InfoTop;
			mPages["infoLogin/"] = mPageMaker.InfoLogin;
			mPages["loginBounus/"] = mPageMaker.LoginBonus;
			mPages["store/"] = mPageMaker.Store;
			RegisterQuest();
			RegisterBattle();
			RegisterShop();
			RegisterGuild();
			RegisterCard();
			RegisterSocial();
			RegisterTutorial();
			RegisterWeb();
		}

		// each area of the game adds its endpoints in a file of its own (GameServer.<Area>.cs)
		partial void RegisterQuest();
		partial void RegisterBattle();
		partial void RegisterShop();
		partial void RegisterGuild();
		partial void RegisterCard();
		partial void RegisterSocial();
		partial void RegisterTutorial();
		partial void RegisterWeb();

		public void Start()
		{
			mListener = new HttpListener();
			mListener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			mListener.Start();
			Thread thread = new Thread(Loop);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			if (mListener != null)
			{
				mListener.Close();
				mListener = null;
			}
		}

		private void Loop()
		{
			while (mListener != null && mListener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = mListener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		private void Serve(HttpListenerContext context)
		{
			int status = 200;
			string path = context.Request.Url.AbsolutePath.TrimStart('/');
			try
			{
				byte[] body;
				string type;
				lock (mLock)
				{
					status = Answer(context.Request, path, out body, out type);
				}
				context.Response.StatusCode = status;
				context.Response.ContentType = type;
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
			}
			catch (Exception e)
			{
				status = 500;
				Console.Error.WriteLine("GameServer: " + path + ": " + e);
				try
				{
					context.Response.StatusCode = 500;
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				try
				{
					context.Response.Close();
				}
				catch (Exception)
				{
				}
			}
			Console.WriteLine(status + " " + Shorten(path));
		}

		private static string Shorten(string path)
		{
			return path.Length > 80 ? path.Substring(0, 80) + "..." : path;
		}

		// Finds the endpoint of the path and writes its answer; the HTTP status.
		private int Answer(HttpListenerRequest http, string path, out byte[] body, out string type)
		{
			string baseUrl = "http://" + http.Url.Authority + "/";
			type = "text/plain; charset=utf-8";
			body = new byte[0];
			if (path.StartsWith("admin/maintenance/", StringComparison.Ordinal))
			{
				string mode = path.Substring("admin/maintenance/".Length).Trim('/');
				if (mode == "on" || mode == "off")
				{
					Maintenance = mode == "on";
				}
				body = Encoding.UTF8.GetBytes("maintenance " + (Maintenance ? "on" : "off"));
				return 200;
			}
			if (path.StartsWith("admin/gameversion/", StringComparison.Ordinal))
			{
				string version = Uri.UnescapeDataString(path.Substring("admin/gameversion/".Length).Trim('/'));
				if (version.Length > 0)
				{
					GameVersion = version;
				}
				body = Encoding.UTF8.GetBytes("gameversion " + GameVersion);
				return 200;
			}
			if (path.StartsWith(ASSET_PATH, StringComparison.Ordinal))
			{
				return AssetFile(path.Substring(ASSET_PATH.Length), out body, out type);
			}
			if (path.StartsWith(CONTENTS_PATH, StringComparison.Ordinal))
			{
				type = "image/png";
				body = BLANK_PNG;
				return 200;
			}
			string key;
			Handler page = Find(mPages, path, out key);
			if (page != null)
			{
				if (Maintenance && key != "maintenance/disp/")
				{
					return 503;
				}
				Request pr = Decode(key, path, baseUrl);
				pr.Query = http.QueryString;
				type = "text/html; charset=utf-8";
				body = Encoding.UTF8.GetBytes((string)page(pr));
				return 200;
			}
			Handler handler = Find(mHandlers, path, out key);
			if (handler == null)
			{
				return 404;
			}
			if (Maintenance)
			{
				return 503;
			}
			Request request = Decode(key, path, baseUrl);
			ReadForm(http, request.Form);
			Hashtable reply = handler(request) as Hashtable;
			body = Encoding.UTF8.GetBytes(Encode(reply));
			return 200;
		}

		// an endpoint for a logged-in player: a call whose session names no account gets err 2
		private Handler Session(Handler handler)
		{
			return r => r.User == null ? Error("2") : handler(r);
		}

		private static Handler Find(Dictionary<string, Handler> table, string path, out string key)
		{
			key = null;
			foreach (string k in table.Keys)
			{
				if (path.StartsWith(k, StringComparison.Ordinal) && (key == null || k.Length > key.Length))
				{
					key = k;
				}
			}
			return key == null ? null : table[key];
		}

		private Request Decode(string key, string path, string baseUrl)
		{
			Request request = new Request();
			request.Path = key;
			request.BaseUrl = baseUrl;
			string rest = path.Substring(key.Length).Trim('/');
			request.Rest = rest;
			if (rest.Length > 0)
			{
				object data = Dorbetor.NewJSON.JsonDecode(Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, Uri.UnescapeDataString(rest)));
				Hashtable table = data as Hashtable;
				ArrayList list = data as ArrayList;
				if (table == null && list != null)
				{
					// JsonConverter.ToJson(object[]) sends the objects as a list: the first table holds the session
					foreach (object item in list)
					{
						if (item is Hashtable)
						{
							table = (Hashtable)item;
							break;
						}
					}
				}
				if (table != null)
				{
					request.Data = table;
				}
			}
			string sid = Text(request.Data, "sid");
			int id;
			if (sid != null && mBySid.TryGetValue(sid, out id))
			{
				request.User = mAccounts[id];
			}
			return request;
		}

		// the fields of a url-encoded POST body
		private static void ReadForm(HttpListenerRequest http, Hashtable form)
		{
			if (!http.HasEntityBody)
			{
				return;
			}
			string body;
			using (StreamReader reader = new StreamReader(http.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				form[name] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
		}

		public static string Encode(Hashtable reply)
		{
			return Ralnezo.Security.encrypt(Ralnezo.Security.Mode.X_OR, Dorbetor.NewJSON.JsonEncode(reply ?? new Hashtable()));
		}

		private int AssetFile(string name, out byte[] body, out string type)
		{
			type = "application/octet-stream";
			body = new byte[0];
			if (name.StartsWith("asset_android.txt", StringComparison.Ordinal) || name.StartsWith("asset_pc.txt", StringComparison.Ordinal))
			{
				StringBuilder list = new StringBuilder();
				foreach (ArrayList row in mMaster.List("asset_bundles"))
				{
					list.Append(row[0]).Append(',').Append(Master.ToInt(row[1])).Append('\n');
				}
				type = "text/plain; charset=utf-8";
				body = Encoding.UTF8.GetBytes(list.ToString());
				return 200;
			}
			if (name.EndsWith(".unity3d", StringComparison.Ordinal))
			{
				// a blank placeholder bundle
				body = Encoding.ASCII.GetBytes("UnityFS\0placeholder\0" + name);
				return 200;
			}
			return 404;
		}

		// ---- helpers ----

		public static string Text(Hashtable h, string key)
		{
			return h != null && h.ContainsKey(key) && h[key] != null ? Convert.ToString(h[key], CultureInfo.InvariantCulture) : null;
		}

		public static string S(int n)
		{
			return n.ToString(CultureInfo.InvariantCulture);
		}

		public static string JstText(DateTime utc)
		{
			return (utc + JST).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		public static string JstDay(DateTime utc)
		{
			return (utc + JST).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		}

		private static Hashtable Error(string code)
		{
			Hashtable h = new Hashtable();
			h["err"] = code;
			return h;
		}

		private static string NewToken()
		{
			return Guid.NewGuid().ToString("N");
		}

		public Master Master { get { return mMaster; } }

		// ---- account ----

		private object Connect(Request r)
		{
			Hashtable h = new Hashtable();
			h["url"] = r.BaseUrl;
			h["maintenance_now"] = false;
			h["gv"] = GameVersion;
			return h;
		}

		private object CreateAccount(Request r)
		{
			Account a = new Account();
			a.UserId = mNextUserId++;
			a.Uuid = NewToken();
			a.Sid = NewToken();
			a.PublicId = (100000000 + a.UserId * 7919).ToString(CultureInfo.InvariantCulture);
			a.TakeOverId = "T" + a.PublicId;
			mAccounts[a.UserId] = a;
			mByUuid[a.Uuid] = a.UserId;
			mBySid[a.Sid] = a.UserId;
			Hashtable h = new Hashtable();
			h["uuid"] = a.Uuid;
			h["sid"] = a.Sid;
			return h;
		}

		private object Login(Request r)
		{
			string uuid = Text(r.Data, "uuid");
			int id;
			if (uuid == null || !mByUuid.TryGetValue(uuid, out id))
			{
				return Error("1");
			}
			Account a = mAccounts[id];
			a.LastLogin = DateTime.UtcNow;
			if (a.Sid != null)
			{
				mBySid.Remove(a.Sid);
			}
			a.Sid = NewToken();
			mBySid[a.Sid] = a.UserId;
			Hashtable h = new Hashtable();
			h["sid"] = a.Sid;
			return h;
		}

		// The account's first data: starting cards, deck and items, once.
		private void Prepare(Account a)
		{
			if (a.Created)
			{
				return;
			}
			Hashtable start = mMaster.Start;
			a.Created = true;
			a.StaminaMax = Master.ToInt(start["stamina_max"]);
			a.Stamina = a.StaminaMax;
			a.DeckMaxNum = Master.ToInt(start["deck_max_num"]);
			a.MaxDeckCost = Master.ToInt(start["max_deck_cost"]);
			a.MaxSubDeckNum = Master.ToInt(start["max_sub_deck_num"]);
			a.MaxGangBox = Master.ToInt(start["max_gang_box"]);
			a.BookmarkMax = Master.ToInt(start["bookmark_num_max"]);
			a.UserDataVersion = mMaster.GameInt("user_data_version");
			foreach (object id in (ArrayList)start["cards"])
			{
				a.AddCard(id.ToString(), mMaster);
			}
			for (int d = 0; d < a.DeckMaxNum; d++)
			{
				string[] deck = new string[50];
				for (int i = 0; i < deck.Length; i++)
				{
					deck[i] = "0";
				}
				if (d == 0)
				{
					for (int i = 0; i < a.Cards.Count && i < 5; i++)
					{
						deck[i] = a.Cards[i].Id.ToString(CultureInfo.InvariantCulture);
					}
				}
				a.Decks.Add(deck);
			}
			foreach (ArrayList row in (ArrayList)start["assets"])
			{
				a.AddAsset(Master.ToInt(row[0]), Master.ToInt(row[1]), Master.ToInt(row[2]), mMaster);
			}
		}

		// ---- the answers' blocks ----

		public Hashtable SystemData(Request r)
		{
			DateTime now = DateTime.UtcNow;
			Hashtable h = new Hashtable();
			h["gv"] = GameVersion;
			h["revision"] = mMaster.GameText("revision");
			h["serverTimeSpan"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			h["serverTime"] = JstText(now);
			h["stamina_recovery_time"] = mMaster.GameInt("stamina_recovery_time");
			h["curl"] = r.BaseUrl + CONTENTS_PATH;
			h["aurl"] = r.BaseUrl + ASSET_PATH;
			h["abv"] = mMaster.GameInt("asset_version");
			h["abcv"] = mMaster.GameInt("asset_clear_version");
			h["pabc"] = 0;
			h["update_minutes_1"] = mMaster.GameInt("update_minutes_1");
			h["maintenance_now"] = Maintenance;
			h["panel_flags"] = new ArrayList();
			return h;
		}

		public Hashtable UserData(Account a)
		{
			int recovery = mMaster.GameInt("stamina_recovery_time");
			int stamina = a.CurrentStamina(recovery);
			Hashtable u = new Hashtable();
			u["sid"] = a.Sid;
			u["public_id"] = a.PublicId;
			u["name"] = a.Name;
			u["comment"] = a.Comment;
			u["lv"] = S(mMaster.LevelForExp(a.Exp));
			u["exp"] = S(a.Exp);
			u["gp"] = S(MoneyOf(a));
			u["local_region_id"] = S(a.RegionId < 0 ? 0 : a.RegionId);
			u["local_region_name"] = a.RegionId < 0 ? string.Empty : mMaster.RegionName(a.RegionId);
			u["stamina"] = S(stamina);
			u["stamina_max"] = S(a.StaminaMax);
			u["stamina_last_date"] = JstText(a.StaminaDate);
			u["current_deck"] = S(a.CurrentDeck);
			u["deck_max_num"] = S(a.DeckMaxNum);
			u["max_deck_cost"] = S(a.MaxDeckCost);
			u["max_sub_deck_num"] = S(a.MaxSubDeckNum);
			u["max_gang_box"] = S(a.MaxGangBox);
			u["tutorial_end"] = S(a.TutorialEnd);
			u["tutorial_index"] = S(a.TutorialIndex);
			u["tutorial_end_index"] = S(a.TutorialEndIndex);
			u["tutorial_gacha_end"] = S(a.TutorialGachaEnd);
			u["tutorial_scene_list"] = new ArrayList();
			u["battle_point"] = S(a.BattlePoint);
			u["battle_grade"] = S(a.BattleGrade);
			u["battle_grade_name"] = mMaster.GradeName(a.BattleGrade);
			u["battle_win_num"] = S(a.BattleWin);
			u["battle_entry_count"] = S(a.BattleEntry);
			u["battle_resume"] = a.CurrentFight != null ? "1" : "0";
			u["quest_resume"] = a.QuestInPlay != null ? "1" : "0";
			u["team_id"] = "0";
			u["bookmark_num"] = S(a.Bookmarks.Count);
			u["bookmark_num_max"] = S(a.BookmarkMax);
			u["take_over_id"] = a.TakeOverId ?? string.Empty;
			u["take_over_limit_date"] = a.TakeOverPassword == null ? string.Empty : JstText(a.TakeOverLimit);
			u["purchase_enable"] = "1";
			u["ban"] = "0";
			u["ban_message"] = string.Empty;
			u["user_data_version"] = S(a.UserDataVersion);
			u["user_data_version_up"] = a.UserDataVersion < mMaster.GameInt("user_data_version") ? "1" : "0";
			u["delete_save_data"] = S(a.DeleteSaveData);
			AddGuildUserData(a, u);
			return u;
		}

		// the guild's fields of user_data (GameServer.Guild.cs)
		partial void AddGuildUserData(Account a, Hashtable u);

		public Hashtable CardDataBlock(Account a)
		{
			ArrayList list = new ArrayList();
			foreach (Account.Card c in a.Cards)
			{
				ArrayList skills = new ArrayList();
				foreach (int[] s in c.Skills)
				{
					skills.Add(new ArrayList { s[0], s[1] });
				}
				list.Add(new ArrayList { c.Id.ToString(CultureInfo.InvariantCulture), c.MstId, c.Kizuna, c.Exp, c.Protected ? 1 : 0, skills });
			}
			Hashtable h = new Hashtable();
			h["card_data_list"] = list;
			return h;
		}

		public ArrayList DeckBlock(Account a)
		{
			ArrayList decks = new ArrayList();
			foreach (string[] d in a.Decks)
			{
				decks.Add(new ArrayList(d));
			}
			return decks;
		}

		public ArrayList AssetBlock(Account a)
		{
			ArrayList list = new ArrayList();
			foreach (Hashtable mst in mMaster.List("asset_mst_data"))
			{
				int type = Master.ToInt(mst["asset_type_id"]);
				int group = Master.ToInt(mst["count_group"]);
				Hashtable h = new Hashtable();
				h["asset_type_id"] = S(type);
				h["count_group"] = S(group);
				h["asset_count"] = S(a.AssetCount(type, group));
				list.Add(h);
			}
			return list;
		}

		private void AddAllUserData(Hashtable h, Account a)
		{
			h["user_data"] = UserData(a);
			h["card_data_s"] = CardDataBlock(a);
			h["deck_data"] = DeckBlock(a);
			h["asset_data"] = AssetBlock(a);
		}

		// The VS ranking's top: the first rows of the week's standings (RankingRows).
		private ArrayList RankingTop(List<ArrayList> rows)
		{
			return new ArrayList(rows.GetRange(0, Math.Min(rows.Count, mMaster.GameInt("ranking_size"))));
		}

		private string LeaderImage(Account a)
		{
			string id = a.Decks[Math.Min(a.CurrentDeck, a.Decks.Count - 1)][0];
			foreach (Account.Card c in a.Cards)
			{
				if (c.Id.ToString(CultureInfo.InvariantCulture) == id)
				{
					Hashtable mst = mMaster.Card(c.MstId);
					return mst == null ? string.Empty : mst["image"].ToString();
				}
			}
			return string.Empty;
		}

		// ---- boot ----

		private object AppVersion(Request r)
		{
			Hashtable h = SystemData(r);
			h["text_data"] = Master.Copy(mMaster.Game["text_data"]);
			h["battle_ranking_current_top"] = RankingTop(RankingRows(r.User, -1));
			h["abtom"] = mMaster.GameInt("abtom");
			return h;
		}

		private object Master1(Request r)
		{
			Hashtable h = new Hashtable();
			int version = mMaster.GameInt("master1_version");
			h["master1_version"] = version;
			if (Master.ToInt(r.Data["master1_version"]) != version)
			{
				h["user_lv_mst"] = Master.Copy(mMaster.List("user_lv_mst"));
				h["local_region_mst"] = Master.Copy(mMaster.List("local_region_mst"));
				h["asset_mst_data"] = Master.Copy(mMaster.List("asset_mst_data"));
				h["battle_grade_mst"] = Master.Copy(mMaster.List("battle_grade_mst"));
			}
			return h;
		}

		private object CardMaster(Request r)
		{
			Hashtable h = new Hashtable();
			int version = mMaster.GameInt("card_master_version");
			h["card_master_version"] = version;
			if (Master.ToInt(r.Data["card_master_version"]) == version)
			{
				return h;
			}
			h["key_list"] = Master.Copy(mMaster.List("card_keys"));
			h["card_mst_list"] = Master.Copy(mMaster.Table("cards"));
			h["skill_key_list"] = Master.Copy(mMaster.List("skill_keys"));
			h["skill_mst_list"] = Master.Copy(mMaster.Table("skills"));
			// one row of skill parameters per skill and level: "id_lv"
			ArrayList paramKeys = new ArrayList { "probability", "lv" };
			Hashtable paramList = new Hashtable();
			foreach (DictionaryEntry e in mMaster.Table("skill_params"))
			{
				Hashtable p = (Hashtable)e.Value;
				int baseValue = Master.ToInt(p["probability"]);
				int step = Master.ToInt(p["step"]);
				for (int lv = 1; lv <= 10; lv++)
				{
					paramList[e.Key + "_" + S(lv)] = new ArrayList { S(baseValue + step * (lv - 1)), S(lv) };
				}
			}
			h["skill_param_key_list"] = paramKeys;
			h["skill_param_list"] = paramList;
			return h;
		}

		private object CreateUser(Request r)
		{
			Prepare(r.User);
			Hashtable h = new Hashtable();
			AddAllUserData(h, r.User);
			return h;
		}

		private object UserCardData(Request r)
		{
			Hashtable h = new Hashtable();
			h["card_data_s"] = CardDataBlock(r.User);
			return h;
		}

		private object UserDeckData(Request r)
		{
			Hashtable h = new Hashtable();
			h["deck_data"] = DeckBlock(r.User);
			return h;
		}

		private object UserItemData(Request r)
		{
			Hashtable h = new Hashtable();
			h["asset_data"] = AssetBlock(r.User);
			return h;
		}

		private object ResumeCheck(Request r)
		{
			r.User.DeleteSaveData = 0;
			Hashtable h = new Hashtable();
			h["user_data"] = UserData(r.User);
			return h;
		}

		// Brings the account's data up to the server's user-data version.
		private object Convert_(Request r)
		{
			Hashtable h = SystemData(r);
			if (r.User == null)
			{
				h["err"] = "2";
				return h;
			}
			r.User.UserDataVersion = mMaster.GameInt("user_data_version");
			h["user_data"] = UserData(r.User);
			return h;
		}

		private object UpdateAssetBundle(Request r)
		{
			Hashtable h = new Hashtable();
			int have = Master.ToInt(r.Data["abv"]);
			foreach (ArrayList row in mMaster.List("asset_bundles"))
			{
				h[row[0].ToString()] = S(Master.ToInt(row[1]));
			}
			h["abv"] = S(Math.Max(have, mMaster.GameInt("asset_version")));
			return h;
		}

		private object SetName(Request r)
		{
			string name = Text(r.Data, "name");
			int region = Master.ToInt(r.Data["localRegionId"]);
			if (string.IsNullOrEmpty(name) || name.Trim().Length == 0 || name.Length > 10 || mMaster.RegionName(region) == null)
			{
				return Error("3");
			}
			r.User.Name = name.Trim();
			r.User.RegionId = region;
			Hashtable h = new Hashtable();
			h["name"] = r.User.Name;
			h["local_region_id"] = S(region);
			h["local_region_name"] = mMaster.RegionName(region);
			h["user_data"] = UserData(r.User);
			return h;
		}

		private object TakeOverSetting(Request r)
		{
			string password = Text(r.Data, "take_over_password");
			if (string.IsNullOrEmpty(password))
			{
				return Error("5");
			}
			r.User.TakeOverPassword = password;
			r.User.TakeOverLimit = DateTime.UtcNow.AddDays(mMaster.GameInt("take_over_days"));
			Hashtable h = new Hashtable();
			h["user_data"] = UserData(r.User);
			return h;
		}

		// Moves the account named by the take-over id to the device that asks (its uuid and a new session).
		private object TakeOverSubmit(Request r)
		{
			string toId = Text(r.Data, "take_over_id");
			string password = Text(r.Data, "take_over_password");
			Account target = null;
			foreach (Account a in mAccounts.Values)
			{
				if (a.TakeOverId != null && a.TakeOverId == toId)
				{
					target = a;
				}
			}
			if (target == null)
			{
				return Error("4");
			}
			if (target.TakeOverPassword == null || target.TakeOverLimit < DateTime.UtcNow)
			{
				return Error("14");
			}
			if (target.TakeOverPassword != password)
			{
				return Error("5");
			}
			Account device = r.User;
			if (target != device)
			{
				mByUuid.Remove(target.Uuid);
				mBySid.Remove(device.Sid);
				if (target.Sid != null)
				{
					mBySid.Remove(target.Sid);
				}
				mByUuid[device.Uuid] = target.UserId;
				target.Uuid = device.Uuid;
				device.Uuid = null;
				device.Sid = null;
			}
			target.TakeOverPassword = null;
			target.Sid = NewToken();
			mBySid[target.Sid] = target.UserId;
			Hashtable h = SystemData(r);
			h["sid"] = target.Sid;
			AddAllUserData(h, target);
			return h;
		}

		// ---- quests ----

		private object QuestMaster(Request r)
		{
			Hashtable h = new Hashtable();
			int version = mMaster.GameInt("quest_master_version");
			h["quest_master_version"] = version;
			if (Master.ToInt(r.Data["quest_master_version"]) == version)
			{
				return h;
			}
			Hashtable info = new Hashtable();
			info["chapter_key_list"] = Master.Copy(mMaster.List("chapter_keys"));
			info["chapter_mst"] = Master.Copy(mMaster.Table("chapters"));
			info["quest_key_list"] = Master.Copy(mMaster.List("quest_keys"));
			info["quest_mst"] = Master.Copy(mMaster.Table("quests"));
			ArrayList all = new ArrayList();
			foreach (Hashtable category in mMaster.List("quest_categories"))
			{
				Hashtable c = new Hashtable();
				foreach (DictionaryEntry chapter in category)
				{
					Hashtable value = new Hashtable();
					value["quests"] = Master.Copy(chapter.Value);
					c[chapter.Key] = value;
				}
				all.Add(c);
			}
			info["all_data"] = all;
			h["quest_info"] = info;
			return h;
		}

		// The player's progress on a quest: open when it is the first or the one before it is cleared.
		private Hashtable QuestProgress(Account a, string questId, string chapterId, string previous)
		{
			bool open = previous == null || a.ClearedQuests.Contains(previous);
			bool clear = a.ClearedQuests.Contains(questId);
			Hashtable q = new Hashtable();
			q["quest_mst_id"] = questId;
			q["chapter_mst_id"] = chapterId;
			q["is_open"] = open ? "1" : "0";
			q["is_new"] = open && !clear ? "1" : "0";
			q["is_clear"] = clear;
			q["is_ball_clear"] = clear;
			q["is_score_clear"] = clear;
			return q;
		}

		private object QuestUserData(Request r)
		{
			if (r.User == null)
			{
				return Error("2");
			}
			ArrayList list = new ArrayList();
			foreach (Hashtable category in mMaster.List("quest_categories"))
			{
				foreach (DictionaryEntry chapter in category)
				{
					string previous = null;
					foreach (object id in (ArrayList)chapter.Value)
					{
						list.Add(QuestProgress(r.User, id.ToString(), chapter.Key.ToString(), previous));
						previous = id.ToString();
					}
				}
			}
			Hashtable h = new Hashtable();
			h["quest_info"] = list;
			return h;
		}

		// The quests in full, by category, with the player's progress on each.
		private object QuestInfo(Request r)
		{
			ArrayList categories = new ArrayList();
			foreach (Hashtable category in mMaster.List("quest_categories"))
			{
				Hashtable c = new Hashtable();
				foreach (DictionaryEntry chapter in category)
				{
					Hashtable value = Master.Row(mMaster.List("chapter_keys"), mMaster.Table("chapters")[chapter.Key] as ArrayList);
					value["chapter_mst_id"] = chapter.Key;
					ArrayList quests = new ArrayList();
					string previous = null;
					foreach (object id in (ArrayList)chapter.Value)
					{
						Hashtable q = mMaster.Quest(id.ToString());
						foreach (DictionaryEntry e in QuestProgress(r.User, id.ToString(), chapter.Key.ToString(), previous))
						{
							q[e.Key] = e.Value;
						}
						quests.Add(q);
						previous = id.ToString();
					}
					value["quests"] = quests;
					c[chapter.Key] = value;
				}
				categories.Add(c);
			}
			Hashtable h = new Hashtable();
			h["quest_info"] = categories;
			return h;
		}

		private object QuestEventInfo(Request r)
		{
			Hashtable h = new Hashtable();
			h["chapter_event"] = Master.Copy(mMaster.List("chapter_events"));
			return h;
		}

		// ---- reports ----

		public bool LoginBonusDue(Account a)
		{
			return a.TutorialEnd != 0 && a.LastBonusDay != JstDay(DateTime.UtcNow);
		}

		public int LatestNews()
		{
			int latest = 0;
			foreach (Hashtable n in mMaster.List("news"))
			{
				latest = Math.Max(latest, Master.ToInt(n["id"]));
			}
			return latest;
		}

		public int UnreadNews(Account a)
		{
			int count = 0;
			foreach (Hashtable n in mMaster.List("news"))
			{
				if (Master.ToInt(n["id"]) > a.NewsSeen)
				{
					count++;
				}
			}
			return count;
		}

		public Hashtable MyPageData(Account a)
		{
			Hashtable m = new Hashtable();
			m["ifn"] = S(UnreadNews(a));
			GivePresents(a);
			m["psn"] = S(a.Presents.Count);
			m["tbn"] = new ArrayList();
			m["bns"] = Master.Copy(mMaster.List("banners"));
			return m;
		}

		private Hashtable ReportBlock(Account a)
		{
			Hashtable h = new Hashtable();
			h["ticker"] = mMaster.GameText("ticker");
			Hashtable badge = new Hashtable();
			badge["guild_bbs"] = "0";
			badge["album_bonus"] = "0";
			h["menu_badge_num"] = badge;
			h["loginbounus_access"] = LoginBonusDue(a);
			h["irc"] = InterruptScenes(a);
			return h;
		}

		// The scenes of the master data that the player has not seen and may see now; each reports its end to its own address.
		private ArrayList InterruptScenes(Account a)
		{
			ArrayList list = new ArrayList();
			foreach (Hashtable row in mMaster.List("interrupt_scenes"))
			{
				string id = row["id"].ToString();
				if (a.ScenesSeen.Contains(id) || a.TutorialEnd == 0 || mMaster.LevelForExp(a.Exp) < Master.ToInt(row["min_lv"]))
				{
					continue;
				}
				Hashtable end = new Hashtable();
				end["sid"] = a.Sid;
				end["scene_id"] = id;
				ArrayList data = new ArrayList();
				ArrayList messages = row["messages"] as ArrayList;
				ArrayList cards = row["cards"] as ArrayList;
				for (int i = 0; i < cards.Count; i++)
				{
					Hashtable card = mMaster.Card(cards[i].ToString());
					Hashtable chara = new Hashtable();
					chara["charaName"] = card["name"];
					chara["charaImage"] = card["image"];
					chara["message"] = messages[i];
					chara["rarity"] = card["rarity"];
					chara["attribute"] = card["attribute"];
					data.Add(chara);
				}
				Hashtable arg = new Hashtable();
				arg["data"] = data;
				Hashtable scene = new Hashtable();
				scene["abn"] = row["abn"];
				scene["pfn"] = row["pfn"];
				scene["et"] = row["end"];
				scene["pm"] = "interruptScene/end/" + Encode(end);
				scene["arg"] = Dorbetor.NewJSON.JsonEncode(arg);
				list.Add(scene);
			}
			return list;
		}

		private object InterruptSceneEnd(Request r)
		{
			// a scheduled scene or an event's story, seen to its end
			string id = Text(r.Data, "scene_id");
			if (!string.IsNullOrEmpty(id))
			{
				r.User.ScenesSeen.Add(id);
			}
			return new Hashtable();
		}

		private object ReportOnce(Request r)
		{
			Hashtable h = ReportBlock(r.User);
			h["user_data"] = UserData(r.User);
			h["mypage_data"] = MyPageData(r.User);
			h["latestnews_access"] = r.User.NewsSeen < LatestNews();
			Hashtable helped = new Hashtable();
			helped["quest_helped_num"] = "0";
			helped["quest_helped_zeni"] = "0";
			h["quest_helped_reward"] = helped;
			return h;
		}

		private object Report(Request r)
		{
			return ReportBlock(r.User);
		}

		private object ReportBackground(Request r)
		{
			Hashtable h = ReportBlock(r.User);
			h["its_access"] = false;
			h["mypage_data"] = MyPageData(r.User);
			return h;
		}

		private object MyPage(Request r)
		{
			Hashtable h = new Hashtable();
			h["mypage_data"] = MyPageData(r.User);
			h["battle_ranking_current_top"] = RankingTop(RankingRows(r.User, -1));
			return h;
		}

		// Gives today's login bonus once a day; the row given, or null when it was given already.
		public Hashtable GiveLoginBonus(Account a)
		{
			if (!LoginBonusDue(a))
			{
				return null;
			}
			ArrayList rows = mMaster.List("login_bonus");
			Hashtable row = rows[a.BonusDays % rows.Count] as Hashtable;
			a.BonusDays++;
			a.LastBonusDay = JstDay(DateTime.UtcNow);
			a.AddAsset(Master.ToInt(row["asset_type_id"]), Master.ToInt(row["count_group"]), Master.ToInt(row["count"]), mMaster);
			return row;
		}
	}
}
