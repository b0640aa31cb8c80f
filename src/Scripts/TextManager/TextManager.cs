 /*
  * Singleton component that brings a text database up through a per-frame state machine. It waits
  * until AssetBundleManager is ready, starts the TextDB load, and polls until the load finishes.
  * It then passes through READ_TEXTDB in one frame and settles in EXECUTE, where TextDB.Update
  * runs every frame. The *_Init, *_Proc and *_Term methods are named after the states. Ready
  * reports true only in EXECUTE. The class also maps recorded font names on labels to the assigned
  * UIFont list.
  */
 using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// テキストマネージャー.
/// </summary>
public class TextManager : MonoBehaviourSingleton<TextManager>
{
	/// <summary>
	/// 使用するフォントリスト
	/// </summary>
	public UIFont[] mFonts = null;
 
	/// <summary>
	/// ステート
	/// </summary>
	private enum STATE
	{
		WAIT_ASSETBUNDLEMANGER,	// アセットバンドルマネージャー待ち.
		CREATE_TEXTDB,			// マスタクラス生成.
		READ_TEXTDB,			// DBの読み込み.
		EXECUTE,				// 実行中.
	}

	/// <summary>
	/// ステート
	/// </summary>
	private Util.Mode<TextManager, STATE> mMode = null;

	/// <summary>
	/// 他のDBクラスから参照できるようにしてある
	/// </summary>
	private TextDB mTextDB = new TextDB();
	public TextDB DB { get { return mTextDB; } }

	/// <summary>
	/// 静的関数=====================================================================================
	/// </summary>
	public static bool Ready() { return MonoBehaviourSingleton<TextManager>.GetInstance().IsRedy(); }

	/// <summary>
	/// 動的関数=====================================================================================
	/// </summary>
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		// The mode is only created here, so before Start runs IsRedy returns false through its
		// null check.
		mMode = new Util.Mode<TextManager, STATE>(this);
		mMode.Set(STATE.WAIT_ASSETBUNDLEMANGER);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		mMode.Proc();
	}

	void WAIT_ASSETBUNDLEMANGER_Init() {}
	void WAIT_ASSETBUNDLEMANGER_Proc()
	{
		if(AssetBundleManager.Ready())
		{
			mMode.Set(STATE.CREATE_TEXTDB);
		}
	}
	void WAIT_ASSETBUNDLEMANGER_Term() {}

	void CREATE_TEXTDB_Init() { mTextDB.LoadStart(); }
	void CREATE_TEXTDB_Proc()
	{
		if(mTextDB.LoadWait())
		{
			mMode.Set(STATE.READ_TEXTDB);
		}
	}
	void CREATE_TEXTDB_Term() {}

	void READ_TEXTDB_Init() {}
	void READ_TEXTDB_Proc()
	{
		// Nothing is read in this state; it moves straight on to EXECUTE on its first Proc.
		mMode.Set(STATE.EXECUTE);
	}
	void READ_TEXTDB_Term() {}

	void EXECUTE_Init() {}
	void EXECUTE_Proc() { mTextDB.Update();}
	void EXECUTE_Term() {}

	private bool IsRedy()
	{
		if(mMode == null) { return false; }
		if(mMode.Get() == STATE.EXECUTE) { return true; }
		return false;
	}

	/// <summary>
	/// フォント情報の取得
	/// </summary>
	public UIFont GetFont(string name)
	{
		UIFont ret = null;
		// Returns the font whose name matches, otherwise the first non-null font, or null. For
		// example, with [null, A, B], "B" returns B and "C" returns A.
		foreach(UIFont font in mFonts)
		{
			if(font == null) { continue; }
			if(ret == null) { ret = font; }
			if(font.name.Equals(name)) 
			{ 
				return font;
			}
		}
		return ret;
	}

	/// <summary>
	/// フォントを指定
	/// </summary>
	public void SetLabels(GameObject go)
	{
		// Passing true includes inactive children.
		UILabel[] labels = go.GetComponentsInChildren<UILabel>(true);
		UILabel_custom[] labels_custom = go.GetComponentsInChildren<UILabel_custom>(true);

		foreach(UILabel label in labels)
		{
			string fnt_name = label.RecordFontName;
			// Only labels that have no bitmap font but do have a recorded name are assigned, so
			// existing fonts are left alone.
			if(label.bitmapFont == null && fnt_name != null)
			{
				Debug.Log(fnt_name);
				label.bitmapFont = GetFont(fnt_name);
			}
		}

		foreach(UILabel_custom label in labels_custom)
		{
			string fnt_name = label.RecordFontName;
			if(label.bitmapFont == null && fnt_name != null)
			{
				Debug.Log(fnt_name);
				label.bitmapFont = GetFont(fnt_name);
			}
		}
	}

	public void InitializeDataBase(Hashtable rjons)
	{
		if(rjons.ContainsKey("text_data"))
		{
			ArrayList text_data = rjons["text_data"] as ArrayList;
			// The group names are replaced only when text_data is a non-empty ArrayList; otherwise
			// the previous names stay.
			if(text_data != null && text_data.Count > 0)
			{
				List<string> data = new List<string>();
				foreach(string value in text_data)
				{
					data.Add(value);
				}
				mTextDB.TextGroupName = data.ToArray();
			}
		}
	}
}
