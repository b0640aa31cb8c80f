/*
 * Loads one texture from an asset bundle. Start begins the load, and Update must be polled until
 * it finishes. GetTexture returns null until then, and a failed load leaves it unchanged.
 */
using UnityEngine;

public class TexLoader {

	public AssetBundleManager.AssetBundleLoading mLoader;
	public Texture2D mTexture;

	 public TexLoader(){
		mLoader = null;
		mTexture =  null;
	}

	public void Update(){
		if (mLoader != null){
			if (AssetBundleManager.IsLoaded(mLoader))
			{
				mTexture =  AssetBundleManager.GetObject<Texture2D>(mLoader);
				AssetBundleManager.Release(mLoader);
				mLoader =  null;
			}
			else if (mLoader.isError)
			{
				AssetBundleManager.Release(mLoader);
				mLoader =  null;
			}
		}

	}

	public void Start(string path, string  name){
		// Example: path "ui/" and name "icon" load asset "icon.tga" from bundle "ui/icon.unity3d".
		mLoader = new AssetBundleManager.AssetBundleLoading(path+name+".unity3d", name+".tga");
		AssetBundleManager.LoadStart<GameObject>(mLoader);
	}

	public Texture2D GetTexture(){
		return mTexture;
	}
}
