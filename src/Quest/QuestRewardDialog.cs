/*
 * Shows one reward: it loads an item or card thumbnail, slides the framed roots in from the left,
 * waits for GoNext, then slides them out to the right and raises IsEnd. The static _instance and
 * IsOpen track the current dialog, and CreateInstance ends any earlier one first. Update adds to
 * mCount and advances mMode each frame. The per-state _Init, _Proc and _Term methods are not
 * called directly anywhere in this class. Until SetImage is called the dialog stays in INVLALID.
 */
using UnityEngine;

public class QuestRewardDialog : MonoBehaviour
{
	private	static  QuestRewardDialog	_instance = null;
	
	private	enum	MODE
	{
		INVLALID		,//	無効	
		LOAD			,//	ロード
		FRAME_IN		,//	額が張り出てくる
		DISP			,//	ミッション表示	クリックまで
		FRAME_OUT		,//	額が引っ込む
		END				,//	終了
	}

	[SerializeField] private	UISprite		mNum;
	[SerializeField] private	Transform		mImage;		//　ロード完了まで描画しない
	[SerializeField] private	Transform[]		mRoot;		//　ロード完了まで描画しない
	[SerializeField] private	UILabel			mLabel;		//	ここで指定

	private	Gacha.TextureLoader 	mThumbnailLoader;
	private	Util.Mode		<QuestRewardDialog, MODE>	mMode;

	private	bool			mGoNext;		//	クリックして		
	private	bool			mIsEnd;			//	もう使わない

	private	string			mBkImageName;	//	再度ロードしなおすためのバックアップ
	private	bool			mBkIsItem;		//	再度ロードしなおすためのバックアップ
	
	/// <summary>
	/// Slide length in mCount units. At 60 frames per second mCount grows by about 1 per frame, so
	/// 6.0 is roughly 0.1 seconds.
	/// </summary>
	private	float	mTransitionTime	=	6.0f;
	private	float	mCount			=	0.0f;

	//------------------------------------------------
	public	static QuestRewardDialog CreateInstance(GameObject prefs)
	{
		//　前のやつがいたら消す
		if( _instance != null )	{	_instance.EndDialog();	}
		
		// The passed object is used as given. TextManager fills its labels, and its
		// QuestRewardDialog component becomes the new _instance.
		GameObject	child = prefs;
		MonoBehaviourSingleton<TextManager>.GetInstance().SetLabels(child);
		_instance = child.GetComponent<QuestRewardDialog>();
		
		mIsOpen = true;
		return	_instance;
	}

	public	static	QuestRewardDialog	GetInstance()
	{
		return	_instance;
	}

	// Use this for initialization
	void Awake()
	{
		mMode = new Util.Mode<QuestRewardDialog,MODE>(this);
		mMode.Set(MODE.INVLALID);
	}
	//------------------------------------------------
	void		Start()
	{
		if (GameContext.Exists())
		{
			Camera cam = this.GetComponentInChildren <Camera>();
			GameContext.instance.FitScreen(this.GetComponent <UIRoot>(), cam, cam.transform.GetChild(0));
		}
	}
	//------------------------------------------------
	public	void	SetImage( string  imageName, bool isItem = true )
	{
		// The name and kind are kept so SetImageRetry can rebuild the same loader. isItem chooses
		// between the item thumbnail and the small card image.
		mBkImageName	=	imageName;
		mBkIsItem		=	isItem;
		mThumbnailLoader = new Gacha.TextureLoader();
		if( isItem )
		{
			mThumbnailLoader.SetABL(Item.ItemAssetMstData.GetItemThumbnailLoader(imageName));
		}
		else
		{
			mThumbnailLoader.SetABL(_Card.CardData.GetSmallCardAssetLoader(imageName));
		}
		mMode.Set(MODE.LOAD);
	}
	//---------------------
	public	void	SetImageRetry()
	{
		// Only the loader is rebuilt and the mode stays LOAD. LOAD_Proc skipped work while
		// mThumbnailLoader was null, so it resumes polling on the next frame.
		mThumbnailLoader = new Gacha.TextureLoader();
		if( mBkIsItem )
		{
			mThumbnailLoader.SetABL(Item.ItemAssetMstData.GetItemThumbnailLoader( mBkImageName ));
		}
		else
		{
			mThumbnailLoader.SetABL(_Card.CardData.GetSmallCardAssetLoader( mBkImageName ));
		}
	}
	//------------------------------------------------
	public	void	SetNum( int num )
	{
		mNum.spriteName = "reward_figure_" + num;
	}
	//------------------------------------------------
	public	void	SetMessage( string message )
	{
		mLabel.text = message;
	}
	// Update is called once per frame
	void Update()
	{
		// Converts elapsed milliseconds into 16.667 ms frame units, so a 16.667 ms frame adds 1.0
		// and a 33.3 ms frame adds 2.0, and the slides follow real time.
		mCount	+= Time.deltaTime * 1000.0f / 16.667f;
		mMode.Proc();
	}
	public void GoNext()
	{
		mGoNext = true;
	}
	//------------------------------------------------
	private	void	SetRootPosX( float x )
	{
		UnityEngine.Vector3 vec;
		for(int i = 0; i < mRoot.Length; i++)
		{
			vec = mRoot[i].localPosition;
			vec.x = x;

			mRoot[i].localPosition = vec;
		}
	}
	//------------------------------------------------
	private	void	LOAD_Init()
	{
		//	自前でロードする
		SetRootPosX(-1024.0f);
		mIsEnd = false;
		// 画像ロード完了まで隠しておく
		for(int i = 0; i < mRoot.Length; i++)
		{
			mRoot[i].gameObject.SetActive( false );
		}
	}
	//------------------------------------------------
	private	void	LOAD_Proc()
	{
		if( mThumbnailLoader == null )	{	return;	}
		mThumbnailLoader.Update();
		// On error a retry/cancel dialog opens. Retry rebuilds the loader and cancel calls
		// rebootGame. Each button only schedules its action through SetNextCallBack.
		if( mThumbnailLoader.IsError() )
		{
			CommonDialog.GetInstance().SetButton0_CallBack(delegate()
			{
				CommonDialog.GetInstance().SetNextCallBack(delegate()
				{
					SetImageRetry();
					return;
				});
				return -1;
			});
			
			CommonDialog.GetInstance().SetButton1_CallBack(delegate()
			{
				CommonDialog.GetInstance().SetNextCallBack(delegate()
				{
					GuestPanel.GetInstance().Close();
					GameContext.instance.sceneControllerScript.rebootGame();
					return;
				});
				return -1;
			});
			
			CommonDialog.GetInstance().Show(CommonDialog.DIALOG_TYPE.RETRY_CANCEL);
			// Cleared so the error dialog is raised once instead of every frame.
			mThumbnailLoader = null;
			return;
		}
		if( mThumbnailLoader.GetTexture() != null )
		{
			Texture2D texture = mThumbnailLoader.GetTexture();
			UITexture uiTexture = mImage.GetComponent <UITexture>();
			uiTexture.mainTexture = texture;
			mThumbnailLoader = null;
			mMode.Set(MODE.FRAME_IN);
		}
	}
	//------------------------------------------------
	private	void	LOAD_Term()
	{
		//	描画する
		for(int i = 0; i < mRoot.Length; i++)
		{
			mRoot[i].gameObject.SetActive( true );
		}
	}
	//------------------------------------------------
	private	void	FRAME_IN_Init()
	{
		mCount		=	0.0f;
		GameContext.instance.playSE(AudioDB.Category.Game, 22);
	}
	//------------------------------------------------
	private	void	FRAME_IN_Proc()
	{
		// rate is clamped to 0..1, so x moves from -1024 to 0. For example, mCount 3 gives rate
		// 0.5 and x -512.
		float	rate	=	mCount / mTransitionTime;
		if(rate > 1.0f)
		{
			rate	= 1.0f;
		}

		SetRootPosX( -1024.0f * (1.0f - rate));

		if( mCount >= mTransitionTime )
		{
			mMode.Set(MODE.DISP);
		}

	}
	//------------------------------------------------
	private	void	FRAME_IN_Term()
	{
		SetRootPosX( -1024.0f );
	}
	//------------------------------------------------
	private	void	DISP_Init()
	{
		// Clearing mGoNext means only a GoNext that arrives after this point moves the dialog on.
		SetRootPosX( 0.0f );
		mCount		=	0.0f;
		mGoNext		=	false;
		GameContext.instance.playSE(AudioDB.Category.Game, 56);
	}
	//------------------------------------------------
	private	void	DISP_Proc()
	{
		//	クリックしたら
		if( mGoNext )
		{
			mMode.Set(MODE.FRAME_OUT);
		}
	}
	//------------------------------------------------
	private	void	DISP_Term()
	{
	}
	//------------------------------------------------
	private	void	FRAME_OUT_Init()
	{
		mCount		=	0.0f;
	}
	//------------------------------------------------
	private	void	FRAME_OUT_Proc()
	{
		float	rate	=	mCount / mTransitionTime;
		if(rate > 1.0f)
		{
			rate	= 1.0f;
		}

		// This mirrors the slide-in: x goes from 0 to 1024, and rate 0.5 gives 512.
		SetRootPosX( 1024.0f * (rate) );
		
		if( mCount >= mTransitionTime )
		{
			mMode.Set(MODE.END);
		}
	}
	//------------------------------------------------
	private	void	FRAME_OUT_Term()
	{
		SetRootPosX( 1024.0f );
	}
	//------------------------------------------------
	private	void	END_Init()
	{
		mCount		=	0.0f;
		// IsEnd turns true here. Nothing in this class destroys the dialog on END; that is left to
		// EndDialog or a later CreateInstance.
		mIsEnd		=	true;
	}
	//------------------------------------------------
	private	void	END_Proc()
	{
	}
	//------------------------------------------------
	private	void	END_Term()
	{
	}
	//------------------------------------------------
	public bool IsEnd ()
	{
		return mIsEnd;
	}
	//------------------------------------------------
	public void EndDialog ()
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null. In that
		// case Destroy is skipped, but the static state is still reset.
		if (this != null)
		{
			GameObject.Destroy (gameObject);
		}
		
		mIsOpen = false;
		_instance = null;
	}

	public	static	bool	IsOpen
	{
		get
		{
			return mIsOpen;
		}
		
	}
	
	static	bool	mIsOpen = false;
}
