/*
 * Runs a news ticker bar. refreshData parses <news> blocks from GameContext.instance.ticker_string
 * into ADlinerList entries. setString picks the next entry whose date window and daily window
 * contain the current time and that still has display count left. Update eases the text in and,
 * once ScrollWait sets isScroll, scrolls it left; when it has moved far enough off screen, Update
 * calls setString again. When nothing can be shown, NodispWait retries after noDispWaitSecond. The
 * bar is visible only while the main screen's current and next state are both the my-page state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// One ticker entry. The defaults give windows that are open at all times, and a count of -1 means
/// unlimited showings.
/// </summary>
[System.Serializable]
public class ADlinerList
{
	public System.DateTime startDate;
	public System.DateTime endDate;
	public System.DateTime startDateEvery;
	public System.DateTime endDateEvery;
	public string comment;
	public int count;
	
	public ADlinerList()
	{
		startDate = new System.DateTime(2000, 1, 1);
		endDate = new System.DateTime(9999, 1, 1);
		startDateEvery = startDate;
		endDateEvery = endDate;
		comment = string.Empty;
		count = -1;
	}
}


public class ADLinerScript : MonoBehaviour
{		
	public GameObject barObj;
	public GameObject objTxt;
	public UILabel sprTxt;
	public UILabel starTxt;
	
	public float scrollStartSecond = 5.0f;	//	画面が左へスクロールするまでの時間
	public float noDispWaitSecond = 60.0f;	//	該当するお知らせが無ければこの秒数が経過すると、次のお知らせをチェックする
	public float mLength = 1.0f;	//	スクロール時間
	
	/// <summary>
	/// When non-empty, setString shows this text instead of choosing from the parsed list.
	/// </summary>
	public string mExtTxt = string.Empty;
	
	/// <summary>
	/// Index where the next search for a showable entry starts. It wraps modulo the list size.
	/// </summary>
	private int StringID;
	private Vector3 txtPos;
	private Vector3 DefaultTxtPos;
	/// <summary>
	/// Horizontal offset that decays toward 0 by 20% each frame. It starts at 960 for each new
	/// text, so the text eases in from the right.
	/// </summary>
	private float txtBias;
	/// <summary>
	/// Scroll speed in units per second. It also adds 2 × SP to the off-screen width check.
	/// </summary>
	private float SP = 100.0f;
	private bool isScroll;
	private bool isError;
	private bool isLoadEnd;
	private bool isDisp = true;
	
	private Vector3 mPos;
	
	private float mStarScale;
	
	private List<ADlinerList> _TitleStringList = new List<ADlinerList>();
	private string headTxt;
	private string endTxt;
	private int headLen;
	private string mf;
	private string me;	//	hh:mm形式のみ使用する
	
	private bool mIsDisp;
	
	void Awake()
	{
		// The bar starts 1200 units to the right. While shown, Update moves mPos.x 40% of the way
		// to 0 each frame, for example 1200, 720, 432.
		mPos = new Vector3(1200.0f, 0.0f, 0.0f);
		barObj.transform.localPosition = mPos;
		starTxt.gameObject.transform.localPosition = mPos;
		
		mStarScale = starTxt.fontSize;
		
		headTxt = "<news>";
		endTxt = "</news>";
		headLen = headTxt.Length;
		mf = "yyyy/MM/dd HH:mm";
		me = "HH:mm";
		
	}
	
	void Start()
	{
	}
	
	/// <summary>
	/// Each enable restarts at the first entry and hides the bar until Update decides it should
	/// show.
	/// </summary>
	void OnEnable()
	{
		StringID = 0;
		mIsDisp = false;
		barObj.SetActive(mIsDisp);

	}
	
	void Update()
	{
		// Nothing moves until refreshData has run.
		if (!isLoadEnd)	{	return;	}
		if (isError)	{	return;	}
		
		// For example, txtBias goes 960, 768, 614.4 over three frames.
		txtBias += (0.0f - txtBias) * 0.2f;
		Vector3 txtV = Vector3.zero;
		float chkWidth = sprTxt.printedSize.x;
		if (isScroll)	//	左へスクロールさせる
		{
			txtPos.x -= Time.deltaTime * SP;
			chkWidth += SP * 2f;	//	出来るだけゆっくりスクロールさせたいが予想出来ない(最大行幅より文字列が長くなる)ので、テキスト幅分スクロール後画面外へ行くようにしておく
			if (txtPos.x < -(chkWidth))	{	setString();	}	//	画面から大きく消え去った	
		}
		// Before scrolling, text narrower than 640 stays at DefaultTxtPos. Once isScroll adds 200
		// to the width, a 500-wide text checks as 700 and follows txtPos leftward.
		if (640.0f > chkWidth)
		{
			txtV = DefaultTxtPos;
		}
		else
		{
			txtV = txtPos;
		}
		txtV.x += txtBias + mStarScale;
		objTxt.transform.localPosition = txtV;
		starTxt.gameObject.transform.localPosition = txtV;
		
		bool disp = isDisp;	//	データが無い時は非表示
		PanelState._Stat nowStat = GameContext.instance.getMainScreenScript().getCurrentStat();
		PanelState._Stat nextStat = GameContext.instance.getMainScreenScript().getStat();
		if (nowStat != PanelState._Stat._MyPage
            || nextStat != PanelState._Stat._MyPage)
		{
			disp = false;	//	マイページ以外では非表示
		}
		// SetActive is called only when visibility changes.
		if (disp != mIsDisp)
		{
			mIsDisp = disp;
			barObj.SetActive(mIsDisp);	//	アクティブフラグを切り替える
		}
		if (mIsDisp)//	表示中なら位置を更新
		{
			mPos.x += (0.0f - mPos.x) * 0.4f;
			barObj.transform.localPosition = mPos;
			
		}
	}
	

	
	/// <summary>
	/// Entries are appended without clearing _TitleStringList, so a second call keeps the entries
	/// from the first.
	/// </summary>
	public void refreshData()
	{
		isLoadEnd = true;
		string str = GameContext.instance.ticker_string;
		System.DateTime _nowTime = DOCMTimeUtil.getLocalNow();

		while (true)
		{
			// Each pass takes the first <news> and the first </news>. A missing or misordered tag
			// stops parsing but keeps the entries already added.
			int Header = str.IndexOf(headTxt);
			int End = str.IndexOf(endTxt);
			
			if (Header == -1 && End == -1)
			{
				break;
			}
			else if (Header == -1 && End != -1)
			{
				Debug.Log("</news>タグ欠け");
				break;
			}
			else if (Header != -1 && End == -1)
			{
				Debug.Log("<news>タグ欠け");
				break;
			}
			else if (Header > End)
			{
				Debug.Log("多分<news>タグ欠け");
				break;
			}

			string split_txt = str.Substring(Header + headLen, End - Header - headLen);
			ADlinerList list = new ADlinerList();

			string _start = subString(split_txt, "<start>", "</start>");
			string _end = subString(split_txt, "<end>", "</end>");
			string _txt = subString(split_txt, "<txt>", "</txt>");
			string _every = subString(split_txt, "<every>", "</every>");
			string _count = subString(split_txt, "<count>", "</count>");

			if (_txt != string.Empty)
			{	//	文言が存在するときのみtext配列に積む
				if (_end != string.Empty)
				{
					System.DateTime out_dt;
					bool end_result = System.DateTime.TryParseExact(_end, mf,
					                                                System.Globalization.DateTimeFormatInfo.InvariantInfo,
					                                                System.Globalization.DateTimeStyles.None,
					                                                out out_dt);
					if (end_result)
					{
						list.endDate = out_dt;
					}
					else
					{
						// An unparsable <end> becomes a date in the past, so the endDate > now
						// check below drops the entry.
						list.endDate = new System.DateTime(2000, 1, 1);
					}

				}
				
				//	前もって毎日の刻み日付は日付と同じ初期化しておく
				list.endDateEvery = list.endDate;
				list.startDateEvery = list.startDate;
				
				if (list.endDate > _nowTime)
				{
					bool flg = false;
					if (_start != string.Empty)
					{
						//開始日時
						System.DateTime out_dt;
						bool result = System.DateTime.TryParseExact(_start, mf,
						                                            System.Globalization.DateTimeFormatInfo.InvariantInfo,
						                                            System.Globalization.DateTimeStyles.None,
						                                            out out_dt);
						if (result)
						{
							list.startDate = out_dt;
						}
						else	//	parse失敗時は表示対象外にする
						{
							flg = true;
							list.startDate = new System.DateTime(9999, 1, 1);
						}
						
					}
						
					//	前もって毎日の刻み日時は初期化しておく
					list.endDateEvery = list.endDate;
					list.startDateEvery = list.startDate;
					if (_every != string.Empty)
					{
						//每日_Time
						//時,分を抽出
						string _token_start = subString(_every, string.Empty, "-");
						System.DateTime start_out;
						// Parsing with a time-only format fills in the current date. For example,
						// 10:00-12:00 becomes today's 10:00 to 12:00, and the entry stays unshown
						// after that until it is parsed again.
						bool start_time = System.DateTime.TryParseExact(_token_start, me,
					    	                                             System.Globalization.DateTimeFormatInfo.InvariantInfo,
					        	                                         System.Globalization.DateTimeStyles.None,
					            	                                     out start_out);
						if (start_time)	{	list.startDateEvery = start_out;	}

						string _token_end = subString(_every, "-", string.Empty);
						System.DateTime end_out;
						bool end_time = System.DateTime.TryParseExact(_token_end, me,
						                                              System.Globalization.DateTimeFormatInfo.InvariantInfo,
						                                              System.Globalization.DateTimeStyles.None,
						                                              out end_out);
						if (end_time)
						{
							if (start_out > end_out)	{	end_out = end_out.AddHours(24);	}	//	例外管理として越境対応、23:00-3:00などデータ生成側への処理
							list.endDateEvery = end_out;
						}
					}
					//CSVでcountが未指定なら-1になる
					if (_count != string.Empty)
					{
						// A non-numeric <count> makes int.Parse throw.
						list.count = int.Parse(_count);
					}
					if (list.endDate > list.startDate && flg == false)
					{	//	startDate > endDateの場合は何もしないadd時に取り除く
						//	startDateはsetString時にチェックする
						list.comment = "  " + _txt;
						_TitleStringList.Add(list);
					}
				}
			}

			str = str.Substring(End + headLen);
		}
		
		
		
		setString();
	}
	
	//	テキスト中から指定された文字列に挟まれた文字列を取り出す
	private string subString(string txt, string headTxt, string endTxt)
	{
		string str = string.Empty;
		int strLen = headTxt.Length;
		int Header = -1;
		int End = -1;
		// An empty head or end tag leaves that side open, so the slice runs from the start of txt
		// or to its end. If neither tag is found, the result is empty.
		if(headTxt != string.Empty)	{	Header = txt.IndexOf(headTxt);	}
		if (endTxt != string.Empty)	{	End = txt.IndexOf(endTxt);	}
		
		if (Header == -1 && End == -1)
		{	//	タグ消す必要ない　<txt>ほげ</txt>以外のケース
		}
		else if (Header == -1 && End != -1)
		{
			Debug.Log(headTxt + "タグ欠け[" + txt + "]");
			str = txt.Substring(0, End);
		}
		else if (Header != -1 && End == -1)
		{
			Debug.Log(endTxt + "タグ欠け[" + txt + "]");
			str = txt.Substring(Header + strLen);
		}
		else
		{
			str = txt.Substring(Header + strLen, End - Header - strLen);
		}
		return str;
	}
	
	/// <summary>
	/// Resets the scroll state, then searches round-robin from StringID for a showable entry. With
	/// 3 entries and StringID 2, it checks 2, 0, 1. A match decrements a positive count and moves
	/// StringID past it. An empty list finds nothing and starts NodispWait.
	/// </summary>
	private void setString()
	{
		isDisp = false;
		isScroll = false;
		txtBias = 960.0f;
		txtPos = Vector3.zero;
		DefaultTxtPos = txtPos;
		
		if (mExtTxt == string.Empty)
		{
			//	登録アセット数だけループ
			int size = _TitleStringList.Count;
			System.DateTime _nowTime = DOCMTimeUtil.getLocalNow();
			
			for (int i = 0; i < size; ++i)
			{
				int id = StringID + i;
				id = id % _TitleStringList.Count;
				int cnt = _TitleStringList[id].count;//残り表示回数を保存
				//	表示回数が-1か1以上なら表示対象となる
				if (cnt > 0 || cnt == -1)
				{
					if (_nowTime >= _TitleStringList[id].startDate && _nowTime >= _TitleStringList[id].startDateEvery && _TitleStringList[id].endDate > _nowTime && _TitleStringList[id].endDateEvery > _nowTime)
					{
						sprTxt.text = _TitleStringList[id].comment;
						if (cnt > 0)	{	_TitleStringList[id].count--;	}
						
						
						StringID = id + 1;
						StringID %= _TitleStringList.Count;
						isDisp = true;
						
						
						Update();	//	位置情報反映
						break;
					}
				}
			}
		}
		else
		{
			StringID = 0;
			sprTxt.text = "  " + mExtTxt;
			
			isDisp = true;
			// Stopping by name works because both coroutines are started by name below.
			StopCoroutine("ScrollWait");
			StopCoroutine("NodispWait");
			Update();
		}
		
		if (isDisp)
		{	//	表示対象が見つかった　一定時間見せておく
			StartCoroutine("ScrollWait");
		}
		else
		{	//	表示対象が無かった　一定時間待つ
			StartCoroutine("NodispWait");
		}
		
	}
	
	/// <summary>
	/// Holds the text still for scrollStartSecond before scrolling starts.
	/// </summary>
	public IEnumerator ScrollWait()
	{
		yield return new WaitForSeconds(scrollStartSecond);
		isScroll = true;
		yield return 0;
	}
	
	/// <summary>
	/// Each call to setString that finds nothing starts another wait, so the retries continue every
	/// noDispWaitSecond.
	/// </summary>
	public IEnumerator NodispWait()
	{
		yield return new WaitForSeconds(noDispWaitSecond);
		setString();
		yield return 0;
	}
	
	
	/// <summary>
	/// An empty txt makes this call choose from the parsed list again.
	/// </summary>
	public void setExtString(string txt)
	{
		mExtTxt = txt;
		setString();
		
	}
}
