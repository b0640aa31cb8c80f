/*
 * Pause button and pause-menu flow, built as a Util.Mode state machine stepped every frame, with
 * one set of methods for each MODE value. OnClickPause raises a click flag only when pausing is
 * permitted. The WAIT state then opens the menu dialog, remembers the time scale and enters MENU.
 * MENU stops sound and time and wires the dialog buttons. The button callbacks chain further
 * dialogs through CommonDialog's next and closed callbacks. The exit paths restore sound and time
 * scale and go back to WAIT.
 */
using UnityEngine;

public class PauseScript : MonoBehaviour
{
    /// <summary>
    /// Dialog ID of the pause menu. WAIT opens it, and setMenu reopens it.
    /// </summary>
    private int menuID = 134;

    private float mTimeScaleOld = 1.0f; // 一時停止前のタイムスケール.

	public GameControllerScript mGameControllerScript;

	public GameObject mPausePanel;					// 一時停止パネル.

	public UISprite mPuaseSprite;					// ポーズボタンスプライト.

	/// <summary>
	/// While false, OnClickPause ignores clicks and setPermission greys out the button sprite.
	/// </summary>
	private bool mPausePermission;					// ポーズ許可.

	private bool onClick = false;					// ボタン押下.

	/// <summary>
	/// The first permitted click sets this. A second click while it is set force-closes the dialogs
	/// and exits at once.
	/// </summary>
	private bool mIsPause = false;					// ポーズ状態.

	private enum MODE {								// メインモード.
        MODE_WAIT = 0,
		MODE_MENU,									// メニュー表示モード.
		MODE_OPTION,								// オプション表示モード.
		MODE_RETIRE,								// リタイヤ確認モード.
		MODE_REFRECTION,							// オーディオ機能反映.
		MODE_EXIT,									// 終了モード.
		MODE_RETIRE_EXIT,							// リタイア終了モード.
		MODE_,
	};

	private Util.Mode< PauseScript, MODE > m_mode;	

	public GameObject mConfigPanelPrefab;

	private GameObject mConfigPanelObj;

	private PanelConfigScript mPanelConfigScript;

	private float mCount;

	// Use this for initialization
	void Awake ()
	{
		// The mode object is created in Awake, so init and the first Update can rely on it
		// existing.
		m_mode = new Util.Mode<PauseScript, MODE> (this);
		m_mode.Set (MODE.MODE_WAIT);
	}

	public void init()
	{
		m_mode.Set (MODE.MODE_WAIT);
	
		// Pausing stays disabled after init until another script calls setPermission(true).
		setPermission (false);
		mIsPause = false;
	}

	// Update is called once per frame
	void Update ()
	{
		m_mode.Proc ();
	}
	
	public void MODE_WAIT_Init()
	{
		onClick = false;
	}
	
	public void MODE_WAIT_Proc()
	{
		if (onClick) {
			onClick = false;

			CommonDialog.GetInstance().Open( menuID );

            // Saved before MENU sets timeScale to zero. procExit and the retire path restore it.
            mTimeScaleOld = Time.timeScale;

            m_mode.Set(MODE.MODE_MENU);
		}
	}
	
	public void MODE_WAIT_Term()
	{
	}

	private void setMenu()
	{
		// Runs after the current dialog finishes. It reopens the pause menu and re-enters MENU,
		// which wires the menu buttons again.
		CommonDialog.GetInstance ().SetNextCallBack (delegate {
			CommonDialog.GetInstance().Open( menuID );
			
			m_mode.Set(MODE.MODE_MENU);
		});
	}

	public void MODE_MENU_Init()
	{
		CommonDialog.GetInstance ().SetButton0_CallBack (delegate {
			setOptionMenu();
			m_mode.Set(MODE.MODE_OPTION);
			return -1;
		});
		
		CommonDialog.GetInstance ().SetButton1_CallBack (delegate {
			setRetireMenu();
			m_mode.Set(MODE.MODE_RETIRE);
			return -1;
		});

		CommonDialog.GetInstance ().SetButton2_CallBack (delegate {
			setExit();
			return -1;
		});

		CommonDialog.GetInstance ().SetCloseButton_CallBack (delegate {
			setExit();
			return -1;
		});

		// Entering the menu pauses sound, stops time and disables the pause button until an exit
		// path re-enables it.
		GameContext.instance.soundPause( true );

        Time.timeScale = 0.0f;

		setPermission (false);
	}
	
	public void MODE_MENU_Proc()
	{
        // Keeps timeScale at zero every frame while the menu state is active.
        Time.timeScale = 0.0f;
	}
	
	public void MODE_MENU_Term()
	{
	}
	
	public void MODE_OPTION_Init()
	{
	}
	
	private void setOptionMenu()
	{
		CommonDialog.GetInstance ().SetNextCallBack (delegate {
			// Opens the options dialog and attaches a config panel under the dialog's parent
			// panel. The closed callback destroys that panel when the dialog closes.
			CommonDialog.GetInstance().Open( 135 );

			CommonDialog.GetInstance ().SetClosedCallBack (delegate {
				if( mConfigPanelObj != null ){
					GameObject.Destroy( mConfigPanelObj );
					mConfigPanelObj = null;
				}
			});

			// Creates the config panel only if none exists, so reopening options reuses the panel
			// that is already there.
			if (mConfigPanelObj == null) {
					mConfigPanelObj = Instantiate (mConfigPanelPrefab) as GameObject;
					mConfigPanelObj.transform.parent = CommonDialog.GetInstance ().parentPanel.transform;
					mConfigPanelObj.transform.localPosition = new Vector3 (0, 170.0f, 0);
					mConfigPanelObj.transform.localScale = Vector3.one;
					mPanelConfigScript = mConfigPanelObj.GetComponent<PanelConfigScript> ();
					mPanelConfigScript.mUsePNSPanel = false;
			}

			CommonDialog.GetInstance ().SetButton0_CallBack (delegate {
				setMenu();
				return -1;
			});
			
			CommonDialog.GetInstance ().SetButton1_CallBack (delegate {
				
				// The apply button defers the switch to REFRECTION until the current dialog has
				// finished.
				CommonDialog.GetInstance ().SetNextCallBack (delegate {
					m_mode.Set(MODE.MODE_REFRECTION);
				});
				
				return -1;
			});

			CommonDialog.GetInstance ().SetCloseButton_CallBack (delegate {
				setExit();
				return -1;
			});

		});
	}
	
	public void MODE_REFRECTION_Init()
	{
		// REFRECTION waits until this countdown goes negative before opening its dialog.
		mCount = 2.0f;
	}
	
	public void MODE_REFRECTION_Proc()
	{
		mCount -= Time.fixedTime;
		
		// Until the countdown is negative, the method returns and tries again on the next frame.
		if (0.0f > mCount) {
		}else{
			return;
		}
		
		CommonDialog.GetInstance().Open( 114 );
		
		// When this dialog closes, the config panel's settings are saved and the pause menu
		// returns.
		CommonDialog.GetInstance ().SetClosedCallBack (delegate {
			mPanelConfigScript.savePlayerPref();
			setMenu();
		});

		CommonDialog.GetInstance ().SetCloseButton_CallBack (delegate {
			setExit();
			return -1;
		});
	}
	
	public void MODE_RETIRE_Init()
	{
	}
	
	private void setRetireMenu()
	{
		CommonDialog.GetInstance ().SetNextCallBack (delegate {

			// 136 is used in normal game mode and 193 otherwise.
			int menuIdex = 136;

			if( !GameContext.instance.isNormalGameMode() ){
				menuIdex = 193;			// 練習あるは演習中.
			}

			CommonDialog.GetInstance().Open( menuIdex );

			CommonDialog.GetInstance ().SetButton0_CallBack (delegate {
				setMenu();
				return -1;
			});
			
			CommonDialog.GetInstance ().SetButton1_CallBack (delegate {
				
				// Confirming retire restores sound and time scale on close and then calls
				// retireGame. Unlike procExit, this path does not re-enable the pause button.
				CommonDialog.GetInstance ().SetClosedCallBack (delegate {

					GameContext.instance.soundPause( false );
					GameContext.instance.playSE( AudioDB.Category.Common, 3 );

                    Time.timeScale = mTimeScaleOld;

					mGameControllerScript.retireGame();

					m_mode.Set(MODE.MODE_RETIRE_EXIT);

				});
				return -1;
			});

			CommonDialog.GetInstance ().SetCloseButton_CallBack (delegate {
				setExit();
				return -1;
			});

		});
	}

	private void setExit()
	{
		// The exit is deferred until the dialog has actually closed.
		CommonDialog.GetInstance ().SetClosedCallBack (delegate {
			procExit();
		});
	}

	private void procExit()
	{
		GameContext.instance.soundPause( false );

		GameContext.instance.playSE( AudioDB.Category.Common, 3 );

        Time.timeScale = mTimeScaleOld;

		// Re-enables the pause button that MENU disabled.
		setPermission (true);

		m_mode.Set(MODE.MODE_EXIT);
	}

	public void MODE_EXIT_Init()
	{
		mIsPause = false;

		// EXIT only clears the paused flag and passes straight to WAIT.
		m_mode.Set(MODE.MODE_WAIT);
	}

	public void MODE_RETIRE_EXIT_Init()
	{
		m_mode.Set(MODE.MODE_WAIT);
	}

	public void setPermission( bool f )
	{
		mPausePermission = f;

		Color c = Color.white;

		if (!f) {
			// Dark grey marks the button as disabled.
			c = new Color( 0.25f, 0.25f, 0.25f, 1.0f );
		}

		mPuaseSprite.color = c;
	}

	public void OnClickPause()
	{
		if (!mPausePermission) {
			return;
		}

		onClick = true;

		if (!mIsPause) {
			mIsPause = true;

		}else{
			// Clears the pending next and closed callbacks before forcing the dialog closed, so no
			// queued menu transition runs after the forced exit.
			CommonDialog.GetInstance ().SetNextCallBack (null);
			CommonDialog.GetInstance ().SetClosedCallBack (null);
			CommonDialog.GetInstance ().ForceClose ();

			procExit();
		}
	}
}
