/*
 * Downloads an event banner image from the contents server and shows it on a UITexture. load hides
 * the texture, resets both flags, and sends a request through ServerManager, keeping its key. The
 * completion callback either shows the texture, or hides the banner object and sets isLoadErr; in
 * both cases it sets isLoadEnd. release aborts the request only while its key is still held and a
 * ServerManager instance exists.
 */
using UnityEngine;

/*-----------------------------------------------------------
 * @brief  : イベントバナーのロードのクラス
-----------------------------------------------------------*/
[System.Serializable]
public class EventBannerLoader
{

/*-----------------------------------------------------------
 * @brief  : パブリック
-----------------------------------------------------------*/
	// ロード終了.
	public bool isLoadEnd = false;
	// エラー出ましたよ
	public bool isLoadErr = false;
	// バナーテクスチャ
	public UITexture mBannerTexture;
	
/*-----------------------------------------------------------
 * @brief  : プライベート
-----------------------------------------------------------*/
	private string requestKey;

/*-----------------------------------------------------------
 * @brief  : テクスチャ読み込み開始
-----------------------------------------------------------*/
	public void load( string fileName )
	{
		// 非表示にする
		mBannerTexture.enabled = false;
		isLoadEnd = false;
		isLoadErr = false;
		
		// The file name is appended directly to the configured contents URL.
		string fullurl = GameContext.instance.mSystemData.ContentsUrl + fileName;
		ContentsModule module = new ContentsModule( fullurl );
		
		module.SetCallBackOnLoadEnd(module_OnLoadEnd);
		requestKey = MonoBehaviourSingleton<ServerManager>.GetInstance().Request( module );
	}

	// 通常通信コールバック.
	private bool module_OnLoadEnd(IServerModule _module)
	{
		ContentsModule module = _module as ContentsModule;
		if (module != null) {
			// Success needs a texture, no request error text and no exception; anything else is
			// logged and hides the banner object.
			if (module.Request.texture != null 
				&& string.IsNullOrEmpty( module.Request.error )
				&& module.Exception == null )
			{
				Active( module.Request.texture );
				
			}else{
				// 例外表示.
				if (module.Exception != null) {
					module.LogError( "not find banner:"+module.Exception.ToString());
				}
				if (!string.IsNullOrEmpty( module.Request.error )) {
					module.LogError( "not find banner status:"+module.Request.error );
				}
				
				mBannerTexture.gameObject.SetActive( false );
				isLoadErr = true;
			}
		}
		// Clearing the key marks the request as finished, so release will not abort it.
		requestKey = null;
		isLoadEnd = true;
		
		return true;
	}
	// アクティブ
	private void Active( Texture2D tex )
	{
		mBannerTexture.mainTexture = tex;
		mBannerTexture.gameObject.SetActive( true );
		mBannerTexture.enabled = true;
	}

	public void release()
	{
		if(MonoBehaviourSingleton<ServerManager>.IsInstance() && requestKey != null) {
			MonoBehaviourSingleton<ServerManager>.GetInstance().Abort(requestKey);
		}		
	}
}
