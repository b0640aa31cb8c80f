using System;
using UnityEngine;

public class MypageBanner : MonoBehaviour
{
	private enum STATE
	{
		INIT,
		WAIT,
		EXEC
	}

	public MypageControl controller;

	public UILabel commentText;

	public UITexture texture;

	public MypageControl.MypageBannerData bannerData;

	private MenuButtonScript menuScript;

	private AssetBundleManager.AssetBundleLoading loading;

	public Color disableColor = Color.gray;

	private PanelState._Stat jump_stat;

	private string requestKey;

	private Util.Mode<MypageBanner, MypageBanner.STATE> mMode;

	/// <summary>
	/// When false, Active shows the texture but leaves the collider off, so the banner cannot be
	/// clicked.
	/// </summary>
	private bool force_enable_jump = true;

	private void Start()
	{
		this.mMode = new Util.Mode<MypageBanner, MypageBanner.STATE>(this);
		this.texture.enabled = false;
		base.collider.enabled = false;
		// The attached menu button is cleared and disabled, so clicks go through BtnClick instead.
		this.menuScript = base.GetComponent<MenuButtonScript>();
		if (this.menuScript != null)
		{
			this.menuScript.mPanelButtonState.mStat = PanelState._Stat._null;
			this.menuScript.enabled = false;
		}
	}

	private void Update()
	{
		this.mMode.Proc();
	}

	private void INIT_Proc()
	{
		// Waits each frame until bannerData has been assigned.
		if (this.mMode.Get() == MypageBanner.STATE.INIT && this.bannerData != null)
		{
			this.Init();
		}
	}

	private void WAIT_Proc()
	{
		// Polls the bundle load. Once the texture exists it is shown, the load is released, and
		// the state moves to EXEC.
		if (this.loading != null)
		{
			Texture2D loadedTexture = AssetBundleManager.GetObject<Texture2D>(this.loading);
			if (loadedTexture != null)
			{
				this.Active(loadedTexture);
				AssetBundleManager.Release(this.loading);
				this.loading = null;
				this.mMode.Set(MypageBanner.STATE.EXEC);
			}
		}
	}

	private void EXEC_Proc()
	{
		if (this.bannerData != null && !this.bannerData.IsVisible)
		{
			this.TimeUp();
		}
	}

	private void OnDestroy()
	{
		// Aborts a direct download still in flight and releases any unfinished bundle load.
		if (MonoBehaviourSingleton<ServerManager>.IsInstance() && this.requestKey != null)
		{
			MonoBehaviourSingleton<ServerManager>.GetInstance().Abort(this.requestKey);
		}
		if (this.loading != null)
		{
			AssetBundleManager.Release(this.loading);
			this.loading = null;
		}
	}

	private void Init()
	{
		// The state moves to WAIT before anything else, so this runs once even when the banner is
		// invalid and hidden.
		this.mMode.Set(MypageBanner.STATE.WAIT);
		if (!this.bannerData.IsValid)
		{
			base.gameObject.SetActive(false);
			return;
		}
		if (this.commentText != null)
		{
			this.commentText.text = this.bannerData.Comment;
		}
		string url = GameContext.instance.mSystemData.ContentsUrl + this.bannerData.Url;
		// Only a jump URL without an http, https or info scheme is read as a panel state name, and
		// only when a menu button exists. A name that fails to parse is logged and jump_stat is
		// left unchanged.
		if (this.bannerData.JumpUrl != null && !this.bannerData.JumpUrl.Contains("http://") && !this.bannerData.JumpUrl.Contains("https://") && !this.bannerData.JumpUrl.Contains("info://") && this.menuScript != null)
		{
			try
			{
				this.jump_stat = (PanelState._Stat)Enum.Parse(typeof(PanelState._Stat), this.bannerData.JumpUrl, true);
			}
			catch (Exception ex)
			{
				AppDebug.LogError(ex.ToString());
			}
		}
		if (this.bannerData.TextureName != null && this.bannerData.TextureName.Length > 0)
		{
			this.loading = new AssetBundleManager.AssetBundleLoading(url, this.bannerData.TextureName);
			Texture2D tex = AssetBundleManager.LoadStart<Texture2D>(this.loading);
			// A texture that is already available is shown at once. The state still stays in WAIT,
			// where WAIT_Proc releases the load and moves to EXEC.
			if (tex != null)
			{
				this.Active(tex);
			}
		}
		else
		{
			ContentsModule contentsModule = new ContentsModule(url);
			contentsModule.SetCallBackOnLoadEnd(delegate(IServerModule mm)
			{
				ContentsModule contentsModule2 = mm as ContentsModule;
				if (contentsModule2 != null)
				{
					if (contentsModule2.Request.texture != null)
					{
						this.Active(contentsModule2.Request.texture);
					}
					else
					{
						if (contentsModule2.Exception != null)
						{
							contentsModule2.LogError("not find banner:" + contentsModule2.Exception.ToString());
						}
						this.texture.gameObject.SetActive(false);
					}
				}
				// Success or failure, the request key is cleared and the state moves to EXEC once
				// the download ends.
				this.requestKey = null;
				this.mMode.Set(MypageBanner.STATE.EXEC);
				return true;
			});
			this.requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request(contentsModule);
		}
	}

	private void Active(Texture2D tex)
	{
		this.texture.mainTexture = tex;
		this.texture.gameObject.SetActive(true);
		this.texture.enabled = true;
		base.collider.enabled = this.force_enable_jump;
	}

	public void BtnClick()
	{
		if (this.bannerData != null)
		{
			if (this.bannerData.JumpUrl.Contains("http://") || this.bannerData.JumpUrl.Contains("https://"))
			{
				Application.OpenURL(this.bannerData.JumpUrl);
			}
			else if (this.bannerData.JumpUrl.Contains("info://"))
			{
				if (this.controller == null)
				{
					this.controller = UnityEngine.Object.FindObjectOfType<MypageControl>();
				}
				if (this.controller != null)
				{
					this.controller.OnInfoBtnClick();
				}
			}
			else if (this.jump_stat != PanelState._Stat._null)
			{
				GameContext.instance.getMainScreenScript().jumpPanel(this.jump_stat);
			}
		}
	}

	private void TimeUp()
	{
		base.collider.enabled = false;
		base.gameObject.SetActive(false);
	}

	public void SetForceJumpEnable(bool e)
	{
		this.force_enable_jump = e;
	}
}
