/*
 * Plays a quest's opening demo before the quest starts. Start looks up the demo name in the quest
 * area data, builds the bundle path and starts loading, or finishes at once when there is no demo.
 * Update advances mMode each frame, and the methods named after states hold each state's work.
 * Loading polls for the prefab, playing waits for its end flag, and finishing destroys the demo,
 * sends ok to the scene controller and destroys this object.
 */
using UnityEngine;

public class OpeningDemoController : MonoBehaviour
{
	private enum STATE
	{
		INIT = 0,
		LOADING,
		PLAYING,
		FINISH,
	}

	private InterruptedSceneControl		mIrSceneCtrl;
	private AssetBundleManager.AssetBundleLoading	mAssetBundleLoader;
	private Util.Mode<OpeningDemoController,STATE> mMode;
	
	// Use this for initialization
	void Start ()
	{
		mMode = new Util.Mode<OpeningDemoController,STATE>(this);	
		mMode.Set(STATE.INIT);

		int stageid = GameContext.instance.QuestMstID;
		QuestAreaData qd = GameContext.instance.GetQuestAreaData( GameContext.instance.mQuestCategory, stageid );

		string opmovname = qd.mOpDemoName;
		if( opmovname == null ){
			// 再生するデモムービーが無い(クエスト番号がポータルと一致していない)
			// デモ再生をスキップさせる
			mMode.Set(STATE.FINISH);
			// Sound is stopped on both paths, whether the demo is skipped or its load is started.
			GameContext.instance.stopAllSound();
			return;
		}

		// A demo named X loads the bundle QuestOpeningDemo/X.unity3d and the prefab X.prefab.
		string bundlepath = "QuestOpeningDemo/" + opmovname + ".unity3d";
		string prefabName = opmovname + ".prefab";
		StartLoad(bundlepath, prefabName);

		GameContext.instance.stopAllSound();
	}
	
	// Update is called once per frame
	void Update ()
	{
		mMode.Proc();
	}

	public void StartLoad(string assetBundlePath, string prefabName)
	{
		mAssetBundleLoader = new AssetBundleManager.AssetBundleLoading(	
			assetBundlePath,
			prefabName,
			AssetBundleManager.DataType.GENUIN );

		GameObject obj = AssetBundleManager.LoadStart<GameObject>( mAssetBundleLoader );
		// LoadStart can hand back the object at once; labels are then set and play starts without
		// entering LOADING.
		if( obj != null ){
			MonoBehaviourSingleton<TextManager>.GetInstance().SetLabels(obj);
			mIrSceneCtrl = obj.GetComponent<InterruptedSceneControl>();
			if( mIrSceneCtrl != null ){
				AssetBundleManager.Release( mAssetBundleLoader );
				mAssetBundleLoader = null;
				mMode.Set(STATE.PLAYING);
				return;
			}
		}
		mMode.Set(STATE.LOADING);	

	}

	void LOADING_Proc()
	{
		if( mAssetBundleLoader != null ){
			GameObject obj = AssetBundleManager.GetObject<GameObject>( mAssetBundleLoader );
			if( obj != null ){
				MonoBehaviourSingleton<TextManager>.GetInstance().SetLabels(obj);
				mIrSceneCtrl = obj.GetComponent<InterruptedSceneControl>();
				if( mIrSceneCtrl != null ){
					AssetBundleManager.Release( mAssetBundleLoader );
					mAssetBundleLoader = null;
					mMode.Set(STATE.PLAYING);
				}
			}
		}	
		// When no loads remain pending, the demo is skipped and an error is logged.
		if (AssetBundleManager.LoadCount() == 0) {
			Debug.Log( "Error Loading QuestOpeningDemo! Skip." );
			mMode.Set(STATE.FINISH);
		}
	}
	
	void PLAYING_Proc()
    {
        if (mIrSceneCtrl.IsEnd){
            mMode.Set(STATE.FINISH);   // 再生終了
        }
    }
	
	void FINISH_Init() {
		
		// The demo object can be null here when loading was skipped or produced nothing.
		if( mIrSceneCtrl != null ) Destroy(mIrSceneCtrl.gameObject);
		GameContext.instance.sceneControllerScript.sendOkMessage("ok");
		Destroy(gameObject);
	}
}
