/*
 * Runs the quest opening sequence as PlayMaker state callbacks. The opening state shows a title
 * object, and the navigator state creates the info panel and reads the quest's navigator messages.
 * Each entry into the message state shows the next message, and sends end once none remain. The
 * close state destroys the panel and sends ok.
 */
using UnityEngine;


public class QuestOpeningScript : PlayMakerCustom.ActionBase {
	public GameObject mTitleTitleObj;
	public GameObject mTitleInfoObj;
	
	private GameObject mTitleTitle = null;
	private GameObject mTitleInfo = null;
	private NavioScript mNavioScript = null;

	// Use this for initialization
	
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}


	public void Opening_Enter(){
		mTitleTitle = Instantiate(mTitleTitleObj) as GameObject;
		// Spawned title and info objects are placed under the game controller's effect holder.
		mTitleTitle.transform.parent = GameContext.instance.getGameControllerScript().mEffectHolder.transform;
	}
	public void Opening_Update(){
	}
	public void Opening_Exit(){
		if( mTitleTitle){
			Destroy(mTitleTitle);
			mTitleTitle = null;
		}
	}


	int mCommentID = 0;
	public void Navio_Enter()
	{
		mTitleInfo = Instantiate(mTitleInfoObj) as GameObject;
		mTitleInfo.transform.parent = GameContext.instance.getGameControllerScript().mEffectHolder.transform;
		
		mNavioScript = mTitleInfo.GetComponent<NavioScript>();

		int stageid = GameContext.instance.QuestMstID;
		QuestAreaData qd = GameContext.instance.GetQuestAreaData( GameContext.instance.mQuestCategory, stageid );

		if( qd != null ){
			comment = new string[qd.mNaviMessage.Length];
			comment = qd.mNaviMessage;
		}
	}

	public void Navio_Update()
	{
	}

	public void Navio_Exit()
	{
	}

	private string[] comment;
	public void MssDisp_Enter()
	{
		if( comment == null ) {
			// comment データなし、終了させる
			send("end");
		}
		else if (mCommentID >= comment.Length) {
			// comment 表示終了させる
			send("end");
		}else {
			mNavioScript.mLabel.text = comment[mCommentID];
			mNavioScript.mAnim.Stop();
			mNavioScript.mAnim.Play("NavioFukidashi");
			// mCommentID persists between entries, so each entry into the message state advances
			// by one message.
			mCommentID ++;
		}
	}

	public void MssDisp_Update()
	{
	}

	public void MssDisp_Exit()
	{
	}
	
	public void Close_Update()
	{
		if(mTitleInfo) {
			Destroy(mTitleInfo);
			mTitleInfo = null;
		}
		// ok is sent on every Close update, while the panel is destroyed only once.
		send("ok");
	}
}
