/*
 * Loads the reward dialog prefab from an asset bundle and hands the loaded object to
 * QuestRewardDialog.CreateInstance. This is a plain class, so its owner must call Start and then
 * Update every frame until GetQuestRewardDialog returns non-null.
 */
using UnityEngine;

public class QuestRewardLoader {

	public	AssetBundleManager.AssetBundleLoading mLoader;
	public	GameObject	mQuestRewardDialog;

	public QuestRewardLoader()
	{
		mLoader = null;
		mQuestRewardDialog = null;
	}
	
	// Update is called once per frame
	public void	Update ()
	{
		if( null != mLoader )
		{
			// Both success and failure release the handle and null mLoader, so Update does nothing
			// more until Start runs again.
			if( AssetBundleManager.IsLoaded( mLoader ) )
			{
				GameObject	load = AssetBundleManager.GetObject<GameObject>(mLoader);
				AssetBundleManager.Release( mLoader );
				mLoader = null;

				mQuestRewardDialog = (QuestRewardDialog.CreateInstance( load ) ).gameObject;
			}
			else	if( mLoader.isError )
			{
				AssetBundleManager.Release( mLoader );
				mLoader = null;

				// Retry calls Start to request the same bundle again, and cancel closes the guest
				// panel and calls rebootGame.
				CommonDialog.GetInstance().SetButton0_CallBack(delegate()
				{
					CommonDialog.GetInstance().SetNextCallBack(delegate()
					{
						Start();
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
			}
		}
	}
	//------------------------------------------------
	public	void	Start()
	{
		string bundleName = "QuestReward/";
		string objectName = "QuestRewardPrefs";
		mLoader = new AssetBundleManager.AssetBundleLoading( bundleName + objectName + ".unity3d", objectName + ".prefab" );
		AssetBundleManager.LoadStart<GameObject>( mLoader );
	}
	//------------------------------------------------
	public	GameObject	GetQuestRewardDialog()
	{
		return	mQuestRewardDialog;
	}
}
