/*
 * Base battle top screen: shows the player's grade, the points and wins still needed for the next
 * grade, the selected deck's total power, five leader card images and a rotating hint banner. The
 * selected deck index lives in GameContext.mBattleSelectDeckIndex, so it outlives this object. The
 * arrow handlers step it within 0 to DeckMaxNum-1 and keep the arrow buttons in step. Card images
 * load asynchronously: DeckImage starts loaders, Update polls them each frame via updateCharaIcon,
 * and DeleteImage releases pending loaders and restores originaltexture. The hint banner cycles
 * through states driven by the mode object, a two-second timer and HintLabelStartFinished.
 */
using UnityEngine;

public class BattleTopControlBaseVer103 : MonoBehaviour
{
	// ステータス
	enum _STATE
	{
		STATE_INVALID,
		STATE_HINT_IN,
		STATE_HINT_DISP,
		STATE_HINT_OUT,
	}
	
    public UILabel battleGradeLabel;
    public UILabel nextBattlePointAndWinLabel;
    public UILabel nowRankingLabel;
    public UILabel hintLabel;
	public TweenPosition startTeewn;
	public UILabel deckLabel;
	public ButtonToggleComponent leftOnButton;
	public ButtonToggleComponent rightOnButton;
	public TotalPowerComponent mTotalPower;
	public Texture2D originaltexture;
	
	// キャラ画像の読み込み用
	AssetBundleManager.AssetBundleLoading[] chara_loadings = new AssetBundleManager.AssetBundleLoading[5];

	/// <summary>
	/// Each entry pairs with chara_loadings at the same index, where a non-null loader marks that
	/// slot's image as still loading.
	/// </summary>
	public UITexture[] player_image_textures = new UITexture[5];

	// ヒントテキスト格納用
	string[] hintTextList = {
			"勝てば相手リーダー属性の強化素材が手に入る！",
			"ポイントを稼いでランキング１位になろう！",
			};
	int hint_text_current = 0;									// 表示中のヒントのインデックス

	// ヒントテキスト各プロパティ
	System.DateTime	rec_hint_entory_time;						// ヒントテキストを表示したタイミング

	// STATE
	private Util.Mode<BattleTopControlBaseVer103, _STATE> _mMode;

    /// <summary>
    /// シーンループ (Unity MonoBehaviour)
    /// </summary>
    public virtual void Start()
    {		
		_mMode = new Util.Mode<BattleTopControlBaseVer103, _STATE>(this);		
		_mMode.Set(_STATE.STATE_INVALID);
		hintLabel.gameObject.SetActive(false);
				
		int playerPoint = GameContext.instance.mPlayerData.BattlePoint;
		
		mTotalPower.SetNum(playerPoint);
		
		// 次の昇進ポイント、勝利数をだす
		BattleGradeMaster.BattleGrade 	GradeData = GameContext.instance.mBattleGradeMaster.GetData(GameContext.instance.mPlayerData.BattleGrade);
		battleGradeLabel.text = GradeData.GradeName;
		
		// 昇進までに必要な数
		int needBattlePoint = GradeData.NextPoint - playerPoint;
		// Both shortfalls are clamped at zero, so NextPoint 1500 with 1620 points shows 0pt.
		if( needBattlePoint < 0 ) needBattlePoint = 0;
		
		// 必要な勝利数
		int needBattleWinNum = GradeData.NextWin - GameContext.instance.mPlayerData.BattleWinNum;
		if( needBattleWinNum < 0 ) needBattleWinNum = 0;
		
		// NGUI colour codes print the numbers in yellow and the separators in white.
		nextBattlePointAndWinLabel.text = "[FFFF00]" + needBattlePoint.ToString() + "pt  [FFFFFF]/  [FFFF00]" + needBattleWinNum.ToString() + "勝";
		
		// -1 marks no deck chosen yet, so the player's current deck is used.
		if( GameContext.instance.mBattleSelectDeckIndex == -1 )
		{
			GameContext.instance.mBattleSelectDeckIndex = GameContext.instance.mPlayerData.CurrentDeck;
		}

		DeckImage(GameContext.instance.mBattleSelectDeckIndex);
		ButtonOnOffCheck(GameContext.instance.mBattleSelectDeckIndex);		
    }

	protected void DeckImage(int deck_index)
	{
		// 戦力数の表示更新
		_Card.DeckStatus		deckStatus = _Card.DeckStatus.Get(deck_index);
		mTotalPower.SetNum(deckStatus.totalPower);

		// キャラクター画像の表示
		_Card.CardData[]	cards = GameContext.instance.GetDeckMainCardData(deck_index);

		// メインカードが複数いた場合を考え“０”が入っているかをチェック
		if( cards != null && cards.Length > 0 && cards[0] != null)
		{
			// The label counts decks from 1, so index 0 of 3 decks reads スカッド1/3.
			deckLabel.text = "スカッド" + ((deck_index) + 1).ToString() + "/" + GameContext.instance.mPlayerData.DeckMaxNum.ToString();

			// cards needs five entries here, one per image slot; slots whose card is not enabled
			// keep their current texture.
			for(int i = 0; i < 5 ; ++i)
			{
                if(cards[i].EnableCard && cards[i].EnableUserCard)
                {
				    chara_loadings[i] = _Card.CardData.GetSmallCardAssetLoader(cards[i].mImage);
				    UnityEngine.Texture2D tex = AssetBundleManager.LoadStart<UnityEngine.Texture2D>(chara_loadings[i]);
				    // A texture returned at once is used and its loader released; otherwise the
				    // loader stays in chara_loadings for updateCharaIcon to finish.
				    if( null != tex )
				    {
					    player_image_textures[i].mainTexture = tex;
					    AssetBundleManager.Release(chara_loadings[i]);
					    chara_loadings[i] = null;
				    }
                }
			}
		}
	}

	/// <summary>
	/// ボタンコンポーネントのON、OFFのチェック
	/// </summary>
	/// <param name="deck_index">Deck index.</param>
	private void ButtonOnOffCheck(int deck_index)
	{

		// Left is enabled for any index above 0 and right for any index below DeckMaxNum-1. With 3
		// decks, index 0 gives left off and right on, and index 2 gives left on and right off; a
		// single deck disables both.
		if(deck_index <= 0)
		{
			leftOnButton.SetEnable(false);
			
			if(GameContext.instance.mPlayerData.DeckMaxNum > 1)
			{
				rightOnButton.SetEnable(true);
			}
			else
			{
				rightOnButton.SetEnable(false);
			}
		}
		else
		{
			leftOnButton.SetEnable(true);
			
			if(GameContext.instance.mPlayerData.DeckMaxNum - 1 > deck_index)
			{
				rightOnButton.SetEnable(true);
			}
			else
			{
				rightOnButton.SetEnable(false);
			}
		}
	}

	// 更新処理
    public virtual void Update()
    {
		// ステート管理更新
		_mMode.Proc();
		
		// キャラクター画像の読み込み状況のチェック
		updateCharaIcon();
    }
	
	/// <summary>========================================
	/// ステート無効
	/// </summary>
	/// <remarks></remarks>
	public void STATE_INVALID_Proc()
	{
		// With hints available, the first one is set and shown at once, skipping the slide-in; an
		// empty list keeps the screen in STATE_INVALID and keeps setHinttext from taking a
		// remainder by zero.
		if(0 < hintTextList.Length)
		{
			setHinttext();
			
			_mMode.Set(_STATE.STATE_HINT_DISP);
		}
	}
	
	// ヒント表示読込
	public void STATE_HINT_IN_Init()
	{
		setHinttext();
			
		// Slides the banner in from x = 640 to 0 after the next hint text is set.
		startTeewn.from = new Vector3(640, 0, 0);
		startTeewn.to = new Vector3(0, 0, 0);
		startTeewn.ResetToBeginning();
		startTeewn.PlayForward();	
	}

	// ヒント表示中	
	public void STATE_HINT_DISP_Init()
	{
		rec_hint_entory_time = DOCMTimeUtil.getLocalNow();
		hintLabel.gameObject.SetActive(true);
	}

	public void STATE_HINT_DISP_Proc()
	{
		// ２秒経過したらヒント表示終了
		if( (DOCMTimeUtil.getLocalNow() - rec_hint_entory_time).TotalSeconds > 2.0 )
		{
			// Measured from the stamp taken in STATE_HINT_DISP_Init; after more than two seconds
			// the banner slides out to -640.
			_mMode.Set(_STATE.STATE_HINT_OUT);
		}
	}

	// ヒント表示終了
	public void STATE_HINT_OUT_Init()
	{
		startTeewn.from = new Vector3(0, 0, 0);
		startTeewn.to = new Vector3(-640, 0, 0);
		startTeewn.ResetToBeginning();
		startTeewn.PlayForward();
	}

	public virtual void OnDestroy() 
	{
		DeleteImage();

		for(int i = 0; i < 5; ++i)
		{
			player_image_textures[i] = null;
		}
	}
	
	protected void DeleteImage()
	{
		for(int i = 0; i < 5; ++i)
		{
			// Loaders are released only while an AssetBundleManager instance exists.
			if( MonoBehaviourSingleton<AssetBundleManager>.IsInstance() && null != chara_loadings[i])
			{
    			AssetBundleManager.Release(chara_loadings[i]);
    			chara_loadings[i] = null;
			}
			
			// 画像を初期状態に戻す(メモリリークする為初期画像を表示する）
			if( null != player_image_textures[i])
			{
				player_image_textures[i].mainTexture = originaltexture;
			}
		}
	}
	
	/// <summary>
	/// ヒントテキストを順に表示
	/// </summary>
	private void setHinttext()
	{
		hintLabel.text = hintTextList[hint_text_current];
		// Advances round-robin, so with two hints the index goes 0, 1, 0.
		hint_text_current = (hint_text_current + 1) % hintTextList.Length;
	}
	
 	/// <summary>
 	/// キャラクター画像の読み込み状況の更新
 	/// </summary>
	private void updateCharaIcon()
	{		
		for(int i = 0; i < 5; ++i)
		{
			if( null != chara_loadings[i])
			{
				// A loaded bundle with no texture yet keeps its slot and is checked again next
				// frame; a failed load is logged and dropped, leaving the previous texture.
				if( AssetBundleManager.IsLoaded(chara_loadings[i]) )
				{
					Texture2D tex = AssetBundleManager.GetObject<Texture2D>(chara_loadings[i]);
					if( tex != null )
					{
						player_image_textures[i].mainTexture = tex;
						AssetBundleManager.Release(chara_loadings[i]);
						chara_loadings[i] = null;
					}
				}
				else if(chara_loadings[i].isError)
				{
					Debug.Log(chara_loadings[i].error_mess);
                    AssetBundleManager.Release(chara_loadings[i]);
                    chara_loadings[i] = null;
				}
			}
		}
	}

	/// <summary>
	/// 現在のランキング順位を設定
	/// </summary>
	/// <param name="ranking">Ranking.</param>
	protected void SetNowRanking(string ranking)
	{
		nowRankingLabel.text = ranking;
	}

    /// <summary>
    /// ヒントラベルの表示（読込を検知）
    /// </summary>
	public void HintLabelStartFinished()
	{
		// From HINT_IN or INVALID this shows the hint; from HINT_DISP or HINT_OUT it starts the
		// next slide-in, which sets the next text. HINT_OUT leads back to HINT_IN only through
		// this method.
		if(_mMode.EnumMode == _STATE.STATE_HINT_IN || _mMode.EnumMode == _STATE.STATE_INVALID)
		{
			_mMode.Set(_STATE.STATE_HINT_DISP);
		}
		else
		{
			_mMode.Set(_STATE.STATE_HINT_IN);
		}
	}
	
	/// <summary>
	/// ヒントテキスト一覧を受け取る
	/// </summary>
	/// <param name="hints">Hints.</param>
	public void SetHintTexts(string[] hints)
	{
		// Replaces the list without resetting hint_text_current.
		hintTextList = hints;
	}

	/// <summary>
	/// 左矢印を押した時の処理
	/// </summary>
	public virtual void OnClickLeft()
	{
		int tmpDeckIndex = GameContext.instance.mBattleSelectDeckIndex;
		
		int deck_index = GameContext.instance.mBattleSelectDeckIndex;
		deck_index--;
		
		// Stepping left stops at deck 0, and images are cleared only when the index really
		// changes.
		if(deck_index < 0)
		{
			deck_index = 0;
		}
		
		if(tmpDeckIndex != deck_index)
		{
			DeleteImage();
		}
		
		// ボタンのスプライト更新
		ButtonOnOffCheck(deck_index);
		
		GameContext.instance.mBattleSelectDeckIndex = deck_index;
	}
	
	/// <summary>
	/// 右矢印を押した時の処理
	/// </summary>
	public virtual void OnClickRight()
	{
		int tmpDeckIndex = GameContext.instance.mBattleSelectDeckIndex;
		
		int deck_index = GameContext.instance.mBattleSelectDeckIndex;
		deck_index++;
		
		// Stepping right stops at DeckMaxNum-1, so with 3 decks index 2 stays 2 and the images are
		// kept.
		if(deck_index >= (GameContext.instance.mPlayerData.DeckMaxNum - 1))
		{
			deck_index = GameContext.instance.mPlayerData.DeckMaxNum - 1;
		}
		
		if(tmpDeckIndex != deck_index)
		{
			DeleteImage();
		}
		
		// ボタンのスプライト更新
		ButtonOnOffCheck(deck_index);
		
		GameContext.instance.mBattleSelectDeckIndex = deck_index;
	}
	
	/// <summary>
	/// バトル選択デッキ番号を返す
	/// </summary>
	/// <value>The index of the deck.</value>
	protected int DeckIndex
	{
		get { return GameContext.instance.mBattleSelectDeckIndex; }
	}
}
