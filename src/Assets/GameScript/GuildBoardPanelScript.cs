/*
 * Draws one guild board post. SetData fills the labels, picks the colour and layout by comparing
 * the post's PublicId with the player's, and starts loading the post's image as an asset bundle.
 * Update polls that load each frame and shows the texture when it is ready. DeleteClick passes the
 * stored post back to the parent panel.
 */
using UnityEngine;

public class GuildBoardPanelScript : MonoBehaviour
{
	public UISprite		baseSprite;
	public UILabel		nameLabel;
	public UILabel		commentLabel;
	public UILabel		dateLabel;
	
	public Color		otherColor		= Color.yellow;
	public Color		mineColor		= Color.yellow;
	
	public GameObject	buttonRoot;
	public UITexture	imageTexture;

	private MonoBehaviour									parent;
	private AssetBundleManager.AssetBundleLoading			abls;
	private GuildBoardData									guildBoardData;
	
	private Vector3 chara_pos_mine = new Vector3(70,-128,0);
	private Vector3 chara_pos_other = new Vector3(488,-128,0);
	private Vector3 comment_pos_mine = new Vector3(340, -136, 0);
	private Vector3 comment_pos_other = new Vector3(218, -136, 0);

	private void Awake()
	{
		buttonRoot.SetActive(false);
		dateLabel.text = string.Empty;
		nameLabel.text = string.Empty;
		commentLabel.text = string.Empty;
	}
	
	/// <summary>
	/// Does nothing until SetData starts a load. Clearing abls after Release means each handle is
	/// released once, whether the load succeeded or failed.
	/// </summary>
	private void Update()
	{
		if(abls != null)
		{
			if(AssetBundleManager.IsLoaded(abls))
			{
				Texture2D texture = AssetBundleManager.GetObject<Texture2D>(abls);
				if(texture != null)
				{
					imageTexture.mainTexture = texture;
				}
				AssetBundleManager.Release(abls);
				abls = null;
			}
			else if(abls.isError)
			{
				AssetBundleManager.Release(abls);
				abls = null;
			}
		}
	}
	/// <summary>
	/// GuildBoard.DeleteList destroys panels on every refresh, so a load that is still running is
	/// released here.
	/// </summary>
	private void OnDestroy()
	{
		if(abls != null)
		{
			AssetBundleManager.Release(abls);
			abls = null;
		}
	}
	
	public void SetData(MonoBehaviour _parent, GuildBoardData data)
	{
		parent 							= _parent;
		guildBoardData					= data;
		dateLabel.text = data.PostTime;
		nameLabel.text = data.Name;
		commentLabel.text = data.Message;
		if(GameContext.instance.mPlayerData.PublicId == data.PublicId)
		{
			buttonRoot.SetActive(true);
			baseSprite.color = mineColor;
			imageTexture.transform.localPosition = chara_pos_mine;
			commentLabel.transform.parent.localPosition = comment_pos_mine;
		}
		else
		{
			buttonRoot.SetActive(false);
			baseSprite.color = otherColor;
			imageTexture.transform.localPosition = chara_pos_other;
			commentLabel.transform.parent.localPosition = comment_pos_other;
		}
		
		// データが削除できるフラグを持っていたら削除ボタンを表示する
		if(data.EnableDelete)
		{
			// EnableDelete can only turn the buttons on, so it also shows them on other players'
			// posts.
			buttonRoot.SetActive(true);
		}
		// 画像を読み込む
		abls = _Card.CardData.GetSmallCardAssetLoader(data.Image);
		AssetBundleManager.LoadStart<Texture2D>(abls);
	}

	public void DeleteClick(){
		if(parent != null)
		{
			// GuildBoard.DeleteClick(GuildBoardData) receives this, stores the post and opens the
			// confirm dialog. DontRequireReceiver means a parent without that method raises no
			// error.
			parent.SendMessage("DeleteClick",guildBoardData,SendMessageOptions.DontRequireReceiver);
		}
	}
}
