/*
 * Runs the main members' card skills during a stage. Game events call a Start method, which passes
 * a trigger flag to makeSkill: matching battle skills go to SkillBattleProc, and every other match
 * is rolled with calcProbability and queued in mSkillList. Update plays the queue one skill at a
 * time. setSkillList messages the head's proc method, which builds a SkillProcScript under
 * mHolder; that object later calls callFunction, which messages the effect method named by the
 * skill. When the object reports isEnd, it is destroyed and the head is removed. Turn-limited
 * effects go through mCountDownSkill.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SkillManagerScript : MonoBehaviour {
	/// <summary>
	/// The proc object of the skill now playing. Null means none is playing, which lets updateSkill
	/// start the queue head.
	/// </summary>
	private SkillProcScript mSkillProcScript;							//スキル演出スクリプトの格納に使用
	private GameControllerScript mGameControllerScript;					// ゲームコントローラー
	/// <summary>
	/// Queue of skills waiting to play; index 0 is the one playing or about to play.
	/// </summary>
	public	List<_Card.Skill> mSkillList = new List<_Card.Skill>();		//スキルリスト
	/// <summary>
	/// Watchers whose proc is called every frame from updateSkill.
	/// </summary>
	public	List<extraSkillSetUpBase> mExtraSkillSetUpBase = new List<extraSkillSetUpBase>();		//スキルリスト

	public CountDownSkill mCountDownSkill = new CountDownSkill();
	public _Member.SkillAdditiveCoin mSkillAdditiveCoin = new _Member.SkillAdditiveCoin();
	

	public GameObject mHolder=null;				// スキルのキャラクターホルダー
	public SkillBattleProc mSkillBattleProc;	// 戦闘時スキル
	/// <summary>
	/// Set here so SkillBattleProc can call back before any peg hit arrives.
	/// </summary>
	void Awake() {
		mSkillBattleProc.mSkillManagerScript=this;
	}
	
	void Start () {
		mGameControllerScript = GameContext.instance.getGameControllerScript();
	}
	
	void Update () {
		updateSkill();
		mSkillBattleProc.update();
	}

	/// <summary>
	/// close has just destroyed mHolder, so a fresh holder is always built here and handed to the
	/// cut-in script before that script is initialised.
	/// </summary>
	public void init(){
		close();

		isEnd=false;
		if(null==mHolder){
			mHolder=new GameObject();
			mHolder.name="SkillHolder";
			mHolder.transform.parent=transform;
			mHolder.transform.localPosition=Vector3.zero;
			mHolder.transform.localScale=Vector3.one;
			mCutInSmallScript.mHolder=mHolder.transform;
		}
		
		mSkillBattleProc.init();
		mCountDownSkill.init(this);
		mCutInSmallScript.init();
	}

	/// <summary>
	/// Destroying mHolder also destroys any proc object under it, which is why mSkillProcScript is
	/// dropped along with the queue.
	/// </summary>
	public void close(){

		if(mHolder!=null){
			Destroy(mHolder);
			mHolder=null;
		}

		mSkillList.Clear();
		mExtraSkillSetUpBase.Clear();
		mSkillProcScript=null;

		mSkillBattleProc.close();
		mCountDownSkill.close();
	}
	


	public void textureLoad(){
		mCutInSmallScript.textureLoad();
	}

	/// <summary>
	/// Skipping is allowed only after the cut-in textures have loaded. SkillProcScript checks this
	/// only while the mouse button is held.
	/// </summary>
	public bool canSkip(){
		bool r=false;
		
		// テクスチャの読み込みが終わっていたら返す
		if(mCutInSmallScript.mSkillEffectCutinScript.mIsTextureLoadEnd){
			r=true;
		}
		
		return r;
	}

	/// <summary>
	/// Becomes true once updateSkill sees an empty queue. init and makeSkill clear it, so
	/// isSkillEnd stays false until at least one Update after a makeSkill call, even if nothing was
	/// queued.
	/// </summary>
	private bool isEnd;

	/// <summary>
	/// While mSkillProcScript is null, the head is passed to setSkillList again each frame. The
	/// queue moves on only after a proc method has assigned it and it later reports isEnd.
	/// </summary>
	private void updateSkill() {
		// 毎フレーム、スキルリストを監視し「演出中」でないかを確認する
		int count = mSkillList.Count ;

		// スキルが存在する場合
		if( count > 0 ) {
			// 演出中でなければ、先頭のスキルを再生
			if( mSkillProcScript==null ) {
				setSkillList(mSkillList[0]);
			}
			else {
				// スキルの再生が終わったら、演出オブジェクトを削除する
				if( mSkillProcScript.isEnd() ) {
					Destroy(mSkillProcScript.gameObject);
					mSkillProcScript = null;

					// The head is removed only here, after its proc ends, so a skill stays at
					// index 0 for its whole playback and isSkillActive keeps returning true.
					mSkillList.RemoveAt(0);
					mCutInSmallScript.closeBigComment();
				}
			}
		}else{
			isEnd=true;
		}

		// 特殊変化系スキルのtouch待ち
		foreach(extraSkillSetUpBase v in mExtraSkillSetUpBase){
			v.proc();
		}

	}

	public Texture2D[] texture2D {
		set{
		mCutInSmallScript.texture2D=value;
		}
		get{
			return mCutInSmallScript.texture2D;
		}
	}

	
	/// <summary>
	/// mProc is a bit set, so a skill with several trigger flags is picked up by each matching
	/// call. Each matched skill gets its member's index in mMainMember, which the cut-in and face
	/// flash use later.
	/// </summary>
	private void makeSkill(_Card.Skill.PROC proc){
		// メインメンバーのスキルデータをチェックしてリスト登録する。
		for(int i=0,e=GameContext.instance.mMemberData.mMainMember.Length; i<e; ++i) {
			_Card.CardData cd =GameContext.instance.mMemberData.mMainMember[i].mCardData;
			
			// 設定されているスキルの数
			int skill_count = cd.mSkillData.mSkill.Length;
			for( int j=0; j<skill_count; j++ ) {
				_Card.Skill  s = new _Card.Skill();
				s=cd.mSkillData.mSkill[j];
				s.mMemberID=i;
				if((s.mProc&proc)!=0){
					// Battle skills skip the roll here, because SkillBattleProc rolls them each
					// time they fire. Each call registers them again.
					if(proc==_Card.Skill.PROC.PROC_BATTLE){
						mSkillBattleProc.setUp(s);
					}else{
						// 確立検定
						int probability=s.mProbability;
						bool bResult=calcProbability(probability,null);
						
						if(bResult){
							mSkillList.Add(s);
						}							
					}
				}
			}
		}
		
		isEnd=false;
	}

	// スキル数の取得
	public int makeSkillCount(_Card.Skill.PROC proc){
		// Counts the same matches as makeSkill, without rolling or registering anything.
		int r=0;
		// メインメンバーのスキルデータをチェックしてリスト登録する。
		for(int i=0,e=GameContext.instance.mMemberData.mMainMember.Length; i<e; ++i) {
			_Card.CardData cd =GameContext.instance.mMemberData.mMainMember[i].mCardData;
			
			// 設定されているスキルの数
			int skill_count = cd.mSkillData.mSkill.Length;
			for( int j=0; j<skill_count; j++ ) {
				_Card.Skill  s = new _Card.Skill();
				s=cd.mSkillData.mSkill[j];
				if((s.mProc&proc)!=0){
					++r;
				}
			}
		}
		return r;
	}

	// スキルの発動状態確認
	public bool isSkillActive(){
		bool r=false;
		int count = mSkillList.Count ;

		// スキルが存在する場合
		if( count > 0 ) {
			r=true;
		}
		return r;
	}

	
	/// <summary>
	/// Uses SendMessage on this GameObject, so the skNNN method below with the same name runs. An
	/// unknown name is ignored because no receiver is required.
	/// </summary>
	public void callFunction(_Card.Skill skill){
		string FuncName=skill.mSkillFunction;
		SendMessage(FuncName,skill,SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// An empty mSkillProc falls back to DefaultSkillProc. The big comment and face flash use the
	/// member index set by makeSkill.
	/// </summary>
	public void setSkillList(_Card.Skill skill){

		string ProcName=skill.mSkillProc;
		if(ProcName==string.Empty){
			ProcName="DefaultSkillProc";
		}
		SendMessage(ProcName,skill,SendMessageOptions.DontRequireReceiver);

		mCutInSmallScript.setBigComment(skill,skill.mMemberID);
		// 顔カットイン演出
		mGameControllerScript.setFaceFlash(skill.mMemberID);
	}

	public CutInSmallScript mCutInSmallScript;
	/// <summary>
	/// The in-battle variant shows only the small comment and the face flash; the caller runs the
	/// effect itself.
	/// </summary>
	public void setBattleSkillList(_Card.Skill skill){
		// コメント演出
		mCutInSmallScript.setSmallComment(skill,skill.mMemberID);
		// 顔カットイン演出
		mGameControllerScript.setFaceFlash(skill.mMemberID);
	}

	/// <summary>
	/// probability is out of 10000. Random.value times 10000 is truncated to a value from 0 to
	/// 10000, and the skill passes when probability is at least that value. So 2500 passes about a
	/// quarter of the time, 10000 always passes, and 0 or less never does. Before the tutorial
	/// ends, tutorial indices 1, 2 and 5 force a failure.
	/// </summary>
	public bool calcProbability(int probability,_Card.Skill skill=null){
		bool bResult=false;
		
		if(probability>0){
			float r=(UnityEngine.Random.value)*10000;
			if(probability>=(int)r){
				bResult=true;
			}
		}
		
		bool bTutorial=GameContext.instance.mPlayerData.TutorialEnd;
		if(!bTutorial){
			int TutorialIndex=GameContext.instance.mPlayerData.TutorialIndex;
			switch(TutorialIndex){
			case 1:
			case 2:
			case 5:
				bResult=false;
				break;
			default:
				break;
			}
		}
		
		
		return bResult;
	}


	// デフォルトのスキルプロセス
	public void DefaultSkillProc(_Card.Skill skill){
		// Reached through setSkillList's SendMessage; needs the mHolder built by init.
		GameObject oProc=new GameObject();
		oProc.name="DummySkillProc";
		mSkillProcScript=oProc.AddComponent<SkillProcScript>();
		if(mSkillProcScript){
			oProc.transform.parent=mHolder.transform;
			oProc.transform.localPosition=Vector3.zero;
			oProc.transform.localScale=Vector3.one;
			mSkillProcScript.setSkill(skill,this);
		}
	}

	// 特殊セットアップ
	public void exSkillSetup(_Card.Skill skill){
		// Same as DefaultSkillProc, but uses exSkillSetup, whose activeSkill dispatches on the
		// skill's proc parameter instead of calling the effect directly.
		GameObject oProc=new GameObject();
		oProc.name="exSkillSetup";
		mSkillProcScript=oProc.AddComponent<exSkillSetup>();
		if(mSkillProcScript){
			oProc.transform.parent=mHolder.transform;
			oProc.transform.localPosition=Vector3.zero;
			oProc.transform.localScale=Vector3.one;
			mSkillProcScript.setSkill(skill,this);
		}
	}


	// ステージ開始時の独自スキル設定
	public void StartGame(){
		// Start skills are queued, and battle skills are registered for peg hits.
		makeSkill(_Card.Skill.PROC.PROC_START);
		makeSkill(_Card.Skill.PROC.PROC_BATTLE);
	}

	// スキル再開の時
	public void ResumeGame(){
		// Only battle skills are registered again; start skills do not repeat.
		makeSkill(_Card.Skill.PROC.PROC_BATTLE);
	}

	// 釘に当たった時
	public void StartBattlingSkill(TargetControllerScript._PIN _Pin){
		// Peg-hit skills are skipped in the last battle.
		if(!GameContext.instance.isLastBattle){
			update_BreakPeg(_Pin);
		}
	}

	// 釘を全て倒した時
	public void StartBreakOut(){
		// The coin counter is initialised right away, before any queued defeat skill plays,
		// because queued effects run later from the proc object's timer. sk022 then adds to it.
		if(!GameContext.instance.isLastBattle){
			makeSkill(_Card.Skill.PROC.PROC_DEFEAT);
		}
		mSkillAdditiveCoin.init();
	}
	// 釘を全て倒した時
	public void ExitBreakOut(){
		mSkillAdditiveCoin.init();
	}

	

	// ボスエンカウント時
	public void StartBossEncountSkill(){
		makeSkill(_Card.Skill.PROC.PROC_BOSSENCOUNT);
	}

	// ラストチャンスのスキル
	public void StartLastAttackSkill(){
		makeSkill(_Card.Skill.PROC.PROC_LASTCHANCE);
	}
	// ラストチャンスで失敗した場合のスキル
	public void StartFailedSkill(){
		makeSkill(_Card.Skill.PROC.PROC_LASTFAILED);
	}


	// ボス攻撃開始時
	public void StartDefenceSkill(){
		if(!GameContext.instance.isLastBattle){
			makeSkill(_Card.Skill.PROC.PROC_DEFENCE);
		}
	}
	
	// ボス攻撃クリティカル時
	public void StartCriticalDefenceSkill(){
		if(!GameContext.instance.isLastBattle){
			makeSkill(_Card.Skill.PROC.PROC_CRITICAL);
		}
	}
	// ボス受けダメージ時
	public void StartDamageSkill(){
		if(!GameContext.instance.isLastBattle){
			makeSkill(_Card.Skill.PROC.PROC_DAMAGED);
		}
	}
	// フィーバー時
	public void StartFeverSkill(){
		makeSkill(_Card.Skill.PROC.PROC_FEVER);
	}

	// スキルの完了チェック
	public bool isSkillEnd(){
		// See isEnd for when this becomes true.
		return isEnd;
	}

	// カウントダウンスキルの処理
	public void TurnSkillDec(){
		// Call once per turn.
		mCountDownSkill.TurnSkillDec();
	}
	public void TurnSkillReset(){
		mCountDownSkill.TurnSkillReset();
	}
	

	// フルコンボスキルの読み込み
	public void StartFullComboSkill(){
		if(!GameContext.instance.isLastBattle){
			makeSkill(_Card.Skill.PROC.PROC_FULLCOMBO);
		}
	}

	// 釘破壊時の句
	public void update_BreakPeg(TargetControllerScript._PIN _Pin){
		mSkillBattleProc.update_BreakPeg(_Pin);
	}





	// リーダー発動スキル
	public void sk000(_Card.Skill skill){
		mGameControllerScript.setMemberEffectParticle(skill.mMemberID);
	}
	
	// 最大HP増加
	public void sk001(_Card.Skill skill){
		skLifeMaxUp(skill);
	}
	
	
	// スキルダメージアップ
	public void sk002(_Card.Skill skill){
		skPowUp(skill);
	}
	
	// スキル防御アップ
	public void sk003(_Card.Skill skill){
		skDefUp(skill);
	}
	
	// 釘破壊ゲージ一発倍増
	public void sk004(_Card.Skill skill){
		float rate=skill.mVal_Rate_Param;
		GameContext.instance.mMemberData._skillCorrectionValueOneShot +=rate;
		mGameControllerScript.setMemberEffectParticle(skill.mMemberID);
	}
	
	// 相手の防御力分身を打ち消す
	public void sk005(_Card.Skill skill){
		mGameControllerScript.setMemberEffectParticle(skill.mMemberID);
	}
	
	// 必殺ゲージを増やす
	public void sk006(_Card.Skill skill){
		float damage=skill.mValParam;
		mGameControllerScript.addExDamageEffect(damage);
		mGameControllerScript.setMemberEffectParticle(skill.mMemberID);
	}
	
	// ダメージ半減
	public void sk007(_Card.Skill skill){
		mGameControllerScript.setMemberEffectParticle(skill.mMemberID);
	}
	
	// Xターン 対戦モード時 チェイン継続時間アップ
	public void sk008(_Card.Skill skill){
		// Turn-limited skills hand themselves to mCountDownSkill, which messages skNNNTurnEff each
		// turn and skNNNTurnEffReset on reset.
		mCountDownSkill.set(skill);
	}
	/// <summary>
	/// Multiplies onto the current rate, so two applications of 0.8 give 0.64 unless the rate is
	/// reset between them.
	/// </summary>
	public void sk008TurnEff(_Card.Skill skill){
		float rate=skill.mVal_Rate_Param;
		GameContext.instance.mMemberData._SkillCountDownRate=GameContext.instance.mMemberData._SkillCountDownRate*rate;
	}
	public void sk008TurnEffReset(){
		GameContext.instance.mMemberData.resetCountDownRate();
	}
	
	// 時限スキル Xターン の割合回避
	public void sk009(_Card.Skill skill){
		// mVal_Rate_Param is the share avoided: 0.3 multiplies the damage correction by 0.7.
		float rate=1.0f-skill.mVal_Rate_Param;
		GameContext.instance.mMemberData._skillCorrectionDefB*=rate;
		mGameControllerScript.setMemberEffectParticle(skill.mMemberID);
	}
	
	// 時限スキル 発動時のメインメンバーの死亡回避
	public void sk010(_Card.Skill skill){
		// いまんとこ空っぽです
	}
	
	// XXX パーセントの確立で体力が回復
	public void sk011(_Card.Skill skill){
		skLifeRecov(skill);
	}
	
	// XXX パーセントの確立でフィーバーゲージ増加
	public void sk012(_Card.Skill skill){
		float val=skill.mVal_Rate_Param;
		mGameControllerScript.addFever(val);
		mGameControllerScript.setEffectParticle(EffectManagerScript.Particle.FEVER_GAUGE);
		mGameControllerScript.mPlayerScript.setFeverScaleAction();
	}
	
	// 時限スキル 該当キャラがちゅどんを確立により バーストゲージ増加
	public void sk013(_Card.Skill skill){
		// いまんとこ空っぽです
	}
	
	// Xターン 対戦モード 釘ヒット範囲アップ
	public void sk014(_Card.Skill skill){
		mCountDownSkill.set(skill);
	}
	public void sk014TurnEff(_Card.Skill skill){
		float rate=skill.mVal_Rate_Param;
		GameContext.instance.mMemberData._SkillTargetScale*=rate;
		// Keeps the scale at 1 or more: a rate of 0.8 on a scale of 1 is clamped back to 1.
		if(1.0f>=GameContext.instance.mMemberData._SkillTargetScale){
			GameContext.instance.mMemberData._SkillTargetScale=1.0f;
		}
		mGameControllerScript.setMemberEffectParticle(skill.mMemberID);
	}
	public void sk014TurnEffReset(){
		GameContext.instance.mMemberData.resetTargetScale();
	}
	
	// Xターン 対戦モード 往復速度速アップ
	public void sk015(_Card.Skill skill){
		mCountDownSkill.set(skill);
	}
	public void sk015TurnEff(_Card.Skill skill){
		float rate=skill.mVal_Rate_Param;
		GameContext.instance.mMemberData._SkillSwingPowerRate*=rate;
		mGameControllerScript.setEffectParticle(EffectManagerScript.Particle.GUN_POINT);
	}
	public void sk015TurnEffReset(){
		GameContext.instance.mMemberData.resetSwingPowerRate();
	}

	// Xターン 対戦モード 一発分の発射弾数UP
	public void sk016(_Card.Skill skill){
		mCountDownSkill.set(skill);
	}
	/// <summary>
	/// Adds mValParam truncated to an int, so 2.9 adds 2.
	/// </summary>
	public void sk016TurnEff(_Card.Skill skill){
		// スキルプラス値の設定
		GameContext.instance.mMemberData._SkillCanShotPlus+=(int)skill.mValParam;
		mGameControllerScript.setEffectParticle(EffectManagerScript.Particle.BALL_POINT);
	}
	public void sk016TurnEffReset(){
		GameContext.instance.mMemberData.resetCanShotPlus();
	}

	
	// 隔週スキルごはんの効果を1.2倍
	public void sk017(_Card.Skill skill){
		// いまんとこ空っぽです
	}
	
	public void sk018(_Card.Skill skill){
		mGameControllerScript.mBottomPartsCtrlScript.setUpMode();
	}


	// テクノカット連続発動
	public void sk019(_Card.Skill skill){
		mCountDownSkill.set(skill);
	}
	public void sk019TurnEff(_Card.Skill skill){
		float rate=skill.mVal_Rate_Param;
		GameContext.instance.mMemberData._SkillSwingPowerRate*=rate;
		mGameControllerScript.setEffectParticle(EffectManagerScript.Particle.BALL_POINT);
	}
	public void sk019TurnEffReset(){
		GameContext.instance.mMemberData.resetSwingPowerRate();
	}
	
	// 強カウンター
	public void sk020(_Card.Skill skill){
		// いまんとこ空っぽです
	}
	
	// スコアアップ
	public void sk021(_Card.Skill skill){
		skScoreUp(skill);
	}

	// 撃破時になけなしのコインゲット
	public void sk022(_Card.Skill skill){
		// Coins build up in mSkillAdditiveCoin; the particle shows only in battle mode.
		int addPlus=(int)skill.mValParam;
		mSkillAdditiveCoin.add(addPlus);

		StageID.MODE type=GameContext.instance.getGameMode();
		if(type==StageID.MODE.BATTLE){
			mGameControllerScript.setEffectParticle(EffectManagerScript.Particle.ZENI_POINT);
		}
	}

	// ステージ始動時HP加算	
	public void sk023(_Card.Skill skill){
		// Same as skLifeMaxUp, but keyed by mValType instead of mValAttr. The correction must be
		// added before calcPlayerLife recomputes life, and the base life display is refreshed
		// last.
		float rate=skill.mVal_Rate_Param;
		_Card.CardParam.TYPE type=skill.mValType;
		// 体力補正値の設定
		GameContext.instance.mMemberData.addHitpointCorrection(type,rate);
		GameContext.instance.mMemberData.calcPlayerLife();
		GameContext.instance.getGameControllerScript().reflectionBaseLife();
	}
	
	// ステージ始動時攻撃アップ	
	public void sk024(_Card.Skill skill){
		// Correction keyed by mValType; unlike the life skills, no recalculation follows here.
		float rate=skill.mVal_Rate_Param;
		_Card.CardParam.TYPE type=skill.mValType;
		// 攻撃補正値の設定
		GameContext.instance.mMemberData.addAtkCorrection(type,rate);
	}
	
	// ステージ始動時防御アップ
	public void sk025(_Card.Skill skill){
		float rate=skill.mVal_Rate_Param;
		_Card.CardParam.TYPE type=skill.mValType;
		// 防御補正値の設定
		GameContext.instance.mMemberData.addDefCorrection(type,rate);
	}




	public void setCutIn(int id){
		mCutInSmallScript.PauseBall(id);
	}

	// スコア増加
	public void skScoreUp(_Card.Skill skill){
		// mValParam is truncated to an int before it is added.
		int num=(int)skill.mValParam;
		//加算
		mGameControllerScript.addScore(num);
		mGameControllerScript.setEffectParticle(EffectManagerScript.Particle.SCORE_POINT);
	}
	// 体力回復
	public void skLifeRecov(_Card.Skill skill){
		// Adds the raw mValParam to current life, then refreshes the life display.
		float num=skill.mValParam;
		GameContext.instance.mPlayerStat.Life+=num;
		mGameControllerScript.reflectionLife();
	}
	// ライフ最大値アップ
	public void skLifeMaxUp(_Card.Skill skill){
		float rate=skill.mVal_Rate_Param;
		_Card.CardParam.ATTR param=skill.mValAttr;
		// 体力補正値の設定
		GameContext.instance.mMemberData.addHitpointCorrection(param,rate);
		GameContext.instance.mMemberData.calcPlayerLife();
		GameContext.instance.getGameControllerScript().reflectionBaseLife();
	}
	// パワーアップ
	public void skPowUp(_Card.Skill skill){
		float rate=skill.mVal_Rate_Param;
		_Card.CardParam.ATTR param=skill.mValAttr;
		// 攻撃補正値の設定
		GameContext.instance.mMemberData.addAtkCorrection(param,rate);
	}
	// ディフェンスアップ
	public void skDefUp(_Card.Skill skill){
		float rate=skill.mVal_Rate_Param;
		_Card.CardParam.ATTR param=skill.mValAttr;
		// 防御補正値の設定
		GameContext.instance.mMemberData.addDefCorrection(param,rate);
	}


	/// <summary>
	/// Placeholder skills that only show a test label.
	/// </summary>
	public void sk031(_Card.Skill skill){ debugSkill("テスト"); }
	public void sk032(_Card.Skill skill){ debugSkill("テスト"); }
	public void sk033(_Card.Skill skill){ debugSkill("テスト"); }
	public void sk034(_Card.Skill skill){ debugSkill("テスト"); }
	public void sk035(_Card.Skill skill){ debugSkill("テスト"); }
	public void sk036(_Card.Skill skill){ debugSkill("テスト"); }
	public void sk037(_Card.Skill skill){ debugSkill("テスト"); }
	public void sk038(_Card.Skill skill){ debugSkill("テスト"); }
	public void sk039(_Card.Skill skill){ debugSkill("テスト"); }
	public void sk040(_Card.Skill skill){ debugSkill("テスト"); }

		// スキルデバッグ用
	private void debugSkill(string txt){
		// Loads the prefab from Resources on each call and places the label at the effect holder's
		// origin.
		GameObject effect = Resources.Load("Effect/DebugSkillPrefab") as GameObject;
		GameObject ss = Instantiate(effect) as GameObject;
		ss.transform.parent = mGameControllerScript.mEffectHolder.transform;
		ss.transform.localPosition = Vector3.zero ;

		UILabel label=ss.GetComponent<UILabel>();
		label.text=txt;
	}

	
}
