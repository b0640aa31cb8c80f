/*
 * Shows one deck card's image using two state machines: mMode tracks setup (INIT, RELOAD,
 * DISP_EXEC) and mLoadMode tracks the texture load. Initialize or Realod passes in card data and
 * restarts setup. LOAD_WAIT polls the card's asset bundle loader until a texture is ready, caches
 * it on the card data and applies it. With no parent control, no image is loaded. OnClickProfile
 * opens the profile view only once setup has reached display.
 */
using UnityEngine;

public class DeckMemberComponent : MonoBehaviour {
	enum STATE {
		STATE_INIT,
		STATE_RELOAD,
		STATE_DISP_EXEC,
	}

	enum LOAD_STATE {
		LOAD_INVALID,
		LOAD_INIT,
		LOAD_WAIT,
		LOAD_END,
	}

	public UITexture image;
	public DeckSelectCardData cardData;
	public MonoBehaviour parentControl;
	private bool mInit = false;

	private Util.Mode<DeckMemberComponent, STATE> mMode;
	private Util.Mode<DeckMemberComponent, LOAD_STATE> mLoadMode;

	void Awake() {
		mMode = new Util.Mode<DeckMemberComponent, STATE>(this);
		mMode.Set(STATE.STATE_INIT);

		mLoadMode = new Util.Mode<DeckMemberComponent, LOAD_STATE>(this);
	}

	// Use this for initialization
	void Start() {
	}

	// Update is called once per frame
	void Update() {
		mMode.Proc();
		mLoadMode.Proc();
	}


	private void STATE_INIT_Init() {
		if (parentControl == null) {
			mMode.Set(STATE.STATE_DISP_EXEC);
		} else {
			mLoadMode.Set(LOAD_STATE.LOAD_INIT);
		}
	}

	private void STATE_RELOAD_Init() {
		mLoadMode.Set(LOAD_STATE.LOAD_INIT);
	}

	private void LOAD_INIT_Init() {
		// Disabled cards skip loading and keep whatever image is already there; in both cases
		// setup moves on to display.
		if (cardData.card.EnableCard == false) {
			mLoadMode.Set(LOAD_STATE.LOAD_END);
		} else {
			mLoadMode.Set(LOAD_STATE.LOAD_WAIT);
		}
		mMode.Set(STATE.STATE_DISP_EXEC);
	}

	private void LOAD_WAIT_Proc() {
		// Waits each frame until a loader has been assigned to the card data.
		if (cardData.abls == null) {
			return;
		}

		if (!mInit) {
			// The material is cloned once so that changing this image's texture does not affect
			// other widgets sharing the original; mInit records that the clone exists.
			image.material = new Material(image.material);
			mInit = true;
		}


		// A texture already cached on the card data is reused without going through the bundle
		// manager.
		if (cardData.imageTex == null) {
			if (!AssetBundleManager.HasExec(cardData.abls)) {
				AppDebug.LogWarning("not regist:" + cardData.abls.assetName);
			}
			if (!AssetBundleManager.IsLoaded(cardData.abls)) {
				GameContext.instance.AssetErrCheck<Texture2D>(cardData.abls);
				return;
			}
			Texture2D tex = AssetBundleManager.GetObject<Texture2D>(cardData.abls);
			cardData.imageTex = tex;
		}
		AppDebug.Log(cardData.card.mImage + "<->" + cardData.imageTex.name + ":" + cardData.abls.assetName);
		image.mainTexture = cardData.imageTex;
		image.MarkAsChanged();
		image.SetDirty();
		image.gameObject.SetActive(true);
		mLoadMode.Set(LOAD_STATE.LOAD_END);
	}

	public void Initialize(MonoBehaviour parent, ref DeckSelectCardData _cardData) {
		parentControl = parent;
		cardData = _cardData;

		name = _cardData.card.mUniqueID;
		if (mInit) {
			// When already in RELOAD, the entry step is called directly instead of setting the
			// same state again.
			if (mMode.Get() == (int)STATE.STATE_RELOAD) {
				STATE_RELOAD_Init();
			} else {
				mMode.Set(STATE.STATE_RELOAD);
			}
		} else if (mMode != null) {
			mMode.Set(STATE.STATE_INIT);
		}
	}

	public void Realod(ref DeckSelectCardData _cardData) {
		cardData = _cardData;
		name = _cardData.card.mUniqueID;

		if (mInit) {
			if (mMode.Get() == (int)STATE.STATE_RELOAD) {
				STATE_RELOAD_Init();
			} else {
				mMode.Set(STATE.STATE_RELOAD);
			}
		} else if (mMode.Get() == (int)STATE.STATE_INIT) {
			STATE_INIT_Init();
		} else {
			mMode.Set(STATE.STATE_INIT);
		}

	}

	public void OnClickProfile() {

		// STATE_INIT and STATE_RELOAD are 0 and 1, so clicks are ignored until setup reaches
		// STATE_DISP_EXEC.
		if (mMode.Get() <= (int)STATE.STATE_RELOAD) {
			return;
		}

		UIButtonMessage_bis active_button_message = GetComponent<UIButtonMessage_bis>();
		if (active_button_message != null) {
			active_button_message.init();
		}

		AppDebug.Log("profile click");

		// Only enabled user cards open the profile, with its lock button turned off.
		if (cardData.card.EnableCard) {
			if (cardData.card.EnableUserCard) {
				GameObject profilePref = ProfileController.CreatePrefs();
				profilePref.GetComponentInChildren<ProfileController>().SetCardData(cardData.card);
				profilePref.GetComponentInChildren<ProfileController>().LockButtonActive(false);
			}
		}
	}

}
