/*
 * Runs one enemy's on-screen behaviour and life through a Util.Mode state machine. Each mode has
 * matching _Init, _Proc and _Term methods, and they share the countdown mCount, which Update
 * decreases every frame. Public calls switch modes. A defeat runs DEFEAT_WAIT then DEFEAT for
 * normal enemies, or BREAKOUT for bosses, before DEAD_WAIT deactivates the object. After each mode
 * step, the position is rebuilt from mPos plus vibration, slide, the defeat drop and looping idle
 * curves.
 */
using UnityEngine;

public class NormalEnemyScript : MonoBehaviour
{	
	public EnemyParam mEnemyParam = new EnemyParam();
	/// <summary>
	/// Rear enemies draw at depth 99 and front ones at 100, so front enemies sort above.
	/// _FrontDepth also sets both the speed and the limit of the breakout drop.
	/// </summary>
	private const float _RearDepth = 99f;
	private const float _FrontDepth = 100f;
	
	
    public EnemyControllerScript mEnemyControllerScript;
	public Vector3 mRearPos;
	public Vector3 mFrontPos;
    public EnemyStatusDispScript mEnemyStatusDispScript;
    Vector3 mPos;
    public UITexture mTexture;
	public Vector3 mScale = Vector3.one;
    public Material mMaterial;
	public float mSlide;
    /// <summary>
    /// Shared timer in seconds. Each timed mode's Init sets it, and the mode ends once it goes
    /// below zero.
    /// </summary>
    float mCount = 0;
    int mSeCount = 0;
    public Vibration mVibration = new Vibration();
    /// <summary>
    /// A value above zero overrides the base life when initLifegauge builds the gauge; -1 means no
    /// override.
    /// </summary>
    public float mReboneLife = -1;
    public float mBaseLife;
    public float mDefaultLife;
    /// <summary>
    /// Vertical offset that becomes negative as the defeated enemy sinks. It is added to the
    /// position and also passed to the speech bubble.
    /// </summary>
    float mDefeatDown = 0;
    bool mIsDead = false;
	/// <summary>
	/// Latches on the killing hit so later hits skip the gauge until rebone or initEnemy clears it.
	/// </summary>
	bool mIsAlreadyDead = false;
	public bool mIsBoss = false;
	public PlayerScript mPlayerScript;
	bool mIsDeadWait = false;
	/// <summary>
	/// Lets deadFallCheck start the defeat sequence only once per death.
	/// </summary>
	bool isFallStart = false;
	public int mEntryID = 0;
	public TweenColor mTweenColor;
	public AnimationCurve mWaitingScale;
	public AnimationCurve mWaitingXpos;
	public AnimationCurve mWaitingYpos;
	public float mWaitingAnimCount;
	
	
	/// <summary>
	/// Front slot given by goFront; entering DEAD_WAIT hands it back to the controller.
	/// </summary>
	public int mFrontID = -1;
    
    private enum MODE
    {
        MODE_WAIT = 0,
        MODE_ZOOM,
        MODE_DAMAGE,
        MODE_ATTACK,
        MODE_DEFEAT_WAIT,		// 倒されるまでの待ち
        MODE_BREAKOUT,			// 倒された直後フキダシを吹き飛ばす
        MODE_DEFEAT,			// フキダシ再出現してダメージを表示していく
		MODE_DEAD_WAIT,
		MODE_TO_FRONT,	//後ろから前に来る演出
		MODE_ZOOMOUT,
		MODE_RESUME_DEAD,
    }
	Util.Mode<NormalEnemyScript, MODE> m_mode;
	
	void Awake()
	{
		  // The mode object must exist before initEnemy, because initEnemy sets MODE_WAIT.
		  m_mode = new Util.Mode<NormalEnemyScript, MODE>(this);
		mPos = Vector3.zero;
		initEnemy();
	}
	
    // Use this for initialization
    void Start()
    {

    }

	void OnDestroy()
	{
		mTexture = null;
	}

    // Update is called once per frame
    void Update()
    {
        mCount -= Time.deltaTime;
		// Eases mSlide 20% toward zero each frame. From 800 it goes to 640, then 512, so the entry
		// slide settles within a few dozen frames.
		mSlide += (0 - mSlide) * 0.2f;
        m_mode.Proc();
		
		// Runs after the mode step so that this frame's mPos and mScale take effect immediately.
		positionCalc();
    }
	
	void FixedUpdate()
	{
		mVibration.update();
	}
	
	public void MODE_WAIT_Init(){
		mVibration.init();
		mCount = 0;
	}
	
	public void MODE_WAIT_Proc(){
	}
	
	public void MODE_WAIT_Term(){
	}
	
	public void setBossEncount(bool isEncount){
		if(isEncount){
			m_mode.Set(MODE.MODE_ZOOM);
		}else{
			m_mode.Set(MODE.MODE_ZOOMOUT);
		}
			
	}
	
	public void MODE_ZOOM_Init(){
		mCount = 0.5f;
		mTexture.depth = 100;
		// Tints from half grey to white over the same 0.5 s as the move.
		Color c1 = new Color(0.5f,0.5f,0.5f,1f);
		Color c2 = new Color(1f,1f,1f,1f);
		setColor(mCount, c2,c1);
	}
	
	public void MODE_ZOOM_Proc(){
		float count = mCount;
		if(count < 0){
			count = 0f;
			m_mode.Set(MODE.MODE_WAIT);
		}
		
		// per runs from 0 to 1 as mCount falls from 0.5 to 0. For example, mCount 0.25 gives per
		// 0.5, halfway from rear to front. Clamping the count makes the last frame land exactly on
		// the end values before returning to WAIT.
		float per = 1f - 2f*(count);
			
		mPos = Vector3.Lerp(mRearPos, mFrontPos, per);
		Vector3 rS = mEnemyControllerScript.getRearScale();
        Vector3 eS = mEnemyControllerScript.getEncountScale();
		mScale = Vector3.Lerp(rS,eS, per);
	}
	
	public void MODE_ZOOMOUT_Init(){
		mCount = 0.5f;
	}
	
	public void MODE_ZOOMOUT_Proc(){
		float count = mCount;
		if(count < 0){
			count = 0f;
			m_mode.Set(MODE.MODE_WAIT);
		}
		
		// Only the scale changes here, from the encounter scale back to the normal front scale;
		// mPos is left unchanged.
		float per = 1f - 2f*(count);
		
		Vector3 eS = mEnemyControllerScript.getEncountScale();
        Vector3 fS = mEnemyControllerScript.getFrontScale();
		mScale = Vector3.Lerp(eS,fS, per);
	}
	
	public void damageVib(Vector3 pos)
	{
		// Starts a shake with vector (16,8,0) for 0.4 s, passing the hit position.
		mVibration.setVib(new Vector3(8,4,0) * 2, 0.4f,pos);
	}
	
	
	
	public void MODE_DAMAGE_Init(){
		mCount = 0.4f;
	}
	
	public void MODE_DAMAGE_Proc(){
		if(0 > mCount){
			m_mode.Set(MODE.MODE_WAIT);
		}
	}
	
	public void MODE_DAMAGE_Term(){
	}
	
	public void MODE_ATTACK_Init(){

		// Both tweens are optional, so each is checked before replaying from its start.
		if(mTweenPosition){
			mTweenPosition.ResetToBeginning();
			mTweenPosition.PlayForward();
		}
		
		if(mTweenScale){
			mTweenScale.ResetToBeginning();
			mTweenScale.PlayForward();
		}
		
		mCount = 0.5f;
	}
	
	public void MODE_ATTACK_Proc(){
		
		if(0 > mCount){
			m_mode.Set(MODE.MODE_WAIT);
		}
	}
	
	public void MODE_ATTACK_Term(){
	}
	
	void scaleEnd(){
	}
	
	public void MODE_DEFEAT_WAIT_Init(){
		mCount = 0.5f;
		// 倒される音
		if(mIsBoss == false){
			GameContext.instance.playSE(AudioDB.Category.Game, 3);
		}
		
		mPlayerScript.makeBeatOutEffect();
		mVibration.setVib(new Vector3(2,2,0),1.5f);
		
		mEnemyControllerScript.mEnemyBreakoutEffectScript.gameObject.SetActive(true);
		// Starts the breakout effect with this enemy's current texture.
		mEnemyControllerScript.mEnemyBreakoutEffectScript.effectStart(transform, mTexture.mainTexture);
	}
	
	public void MODE_DEFEAT_WAIT_Proc(){
		if(0 > mCount){
			m_mode.Set(MODE.MODE_DEFEAT);
		}
	}
	
	public void MODE_DEFEAT_WAIT_Term(){
	}
	
	public void MODE_BREAKOUT_Init(){
		// Lasts 3.5 s in total. The drop begins after the first 0.5 s and runs at 100 units per
		// second until it reaches -100 one second later; the remaining time waits before
		// DEAD_WAIT.
		mCount = 3.5f;
		mVibration.setVib(new Vector3(2,2,0),3.5f);
		
		// バコーン
		GameContext.instance.playSE(AudioDB.Category.Game,2);
		// 吹き飛ぶときのセリフと吹き出し
		if(GameContext.instance.isNormalGameMode() && mEnemyParam.mPartingShot != string.Empty)
		{
        	mEnemyControllerScript.mFukidashi.setText(mEnemyParam.mPartingShot);
			mEnemyControllerScript.mFukidashi.start();
		}
		
		mEnemyControllerScript.mEnemyBreakoutEffectScript.gameObject.SetActive(true);
		mEnemyControllerScript.mEnemyBreakoutEffectScript.effectStart(transform, mTexture.mainTexture);
	}
	
	public void MODE_BREAKOUT_Proc(){
		if(0 < mCount){
			if(3f > mCount){
                if(mDefeatDown > -_FrontDepth){
                    mDefeatDown -= Time.deltaTime * _FrontDepth;
                }
			}
		}else{
			m_mode.Set(MODE.MODE_DEAD_WAIT);	
		}
        
        mEnemyControllerScript.mFukidashi.setPosition(mDefeatDown);
	}
	
	public void MODE_BREAKOUT_Term(){
	}
	
	public void MODE_DEFEAT_Init(){
		mCount = 3f;
		mVibration.setVib(new Vector3(2,2,0),mCount);
		if(mIsBoss == false){

			// ここで一瞬待ち
			if(mEnemyParam.mPartingShot != string.Empty)
			{
        		mEnemyControllerScript.mFukidashi.setText(mEnemyParam.mPartingShot);
				mEnemyControllerScript.mFukidashi.start();
			}
			// 倒されるときの敵削除
			closeNLife();
		}
	}
	
	public void MODE_DEFEAT_Proc(){
		
		// 下がりきった状態で終わり待ち
		if(mCount >= 1.0f){
			int targetNum = GameContext.instance.getGameControllerScript().mTargetControllerScript.mTargetHolderScript.getTotalTargetNum(0);
			if(0 >= targetNum){
				bool flag = GameContext.instance.getGameControllerScript().mTargetControllerScript.mTargetHolderScript.isItemAlive();
				if(flag == false){
					mCount = 1.0f;
				}
			}
		}
		
        // Below 2 s remaining, the drop moves at 50 units per second and reaches -100 as the timer
        // ends. Bosses neither drop nor leave this mode here, so they stay until another call
        // switches mode.
        if(mCount < 2 && mIsBoss == false){
            if(mDefeatDown > -_FrontDepth){
                mDefeatDown -= Time.deltaTime * 50;
            }
        }
        mEnemyControllerScript.mFukidashi.setPosition(mDefeatDown);
        
		if(0 > mCount && mIsBoss == false){
			m_mode.Set(MODE.MODE_DEAD_WAIT);
		}
	}
	
	public void MODE_DEFEAT_Term(){
	}
	
	public void MODE_DEAD_WAIT_Init()
	{
		// Frees the front slot before fading out.
		clearFrontUseIndex();
		
        // Fades to transparent dark grey over 0.25 s, the same length as the timer.
        Color c = new Color(0.25f,0.25f,0.25f,0f);
		setColor(0.25f, c);
		mCount = 0.25f;
	}
	
	public void MODE_DEAD_WAIT_Proc(){
		// 正面から消える処理
		if(0 > mCount){
			// Marks the enemy as gone for isDeadWait, resets the bubble, deactivates the object
			// and drops the texture. Deactivation stops Update, so this mode does not run again.
			mIsDeadWait = true;
			mEnemyControllerScript.mFukidashi.init();
			gameObject.SetActive(false);
			mTexture.mainTexture = null;
		}
	}
	
	public void MODE_DEAD_WAIT_Term(){
		mEnemyControllerScript.mFukidashi.init();
	}
	
	/// <summary>
	/// Restores a saved dead enemy straight into the hidden, gauge-less end state without playing
	/// any animation.
	/// </summary>
	public void MODE_RESUME_DEAD_Init()
	{
		mIsDeadWait = true;
		mIsDead = true;
		gameObject.SetActive(false);
		mTexture.mainTexture = null;
		closeNLife();
	}
	
	
	public void MODE_TO_FRONT_Init()
	{
		mCount = 0.5f;
		mTexture.depth = 100;
		
		Color c1 = new Color(0.5f,0.5f,0.5f,1f);
		Color c2 = new Color(1f,1f,1f,1f);
		setColor(mCount, c2,c1);
		
		
	}
	
	public void MODE_TO_FRONT_Proc()
	{
	
		float count = mCount;
		if(count < 0){
			count = 0f;
			m_mode.Set(MODE.MODE_WAIT);
		}
		
		// Same timing as MODE_ZOOM, but it ends at the normal front scale rather than the
		// encounter scale.
		float per = 1f - 2f*(count);
		
		mPos = Vector3.Lerp(mRearPos, mFrontPos, per);
		Vector3 rS = mEnemyControllerScript.getRearScale();
        Vector3 fS = mEnemyControllerScript.getFrontScale();
		mScale = Vector3.Lerp(rS,fS, per);
	}
	

	void positionInit()
	{
		mPos = mRearPos;
		mVibration.init();
		if(mIsBoss == false){
			// Non-boss enemies slide in from the side they stand on. An x above 0 starts 800 units
			// to the right, and Update eases this offset back to zero.
			if(mPos.x > 0){
				mSlide = 800;
			}else{
				mSlide = -800;
			}
		}
		// Positions the enemy at once so no frame shows it at its old place.
		transform.localPosition = mPos + mVibration.mVib + new Vector3(mSlide,mDefeatDown, 0);
	}
	
	void positionCalc()
	{
		mWaitingAnimCount += Time.deltaTime;
		// The idle curves are sampled over a 4-second loop using the fractional part of count/4.
		// For example, 9 s gives 0.25.
		float time = mWaitingAnimCount / 4f;
		time -= (int)time;
		float scale = mWaitingScale.Evaluate(time);
		
		float xpos= mWaitingXpos.Evaluate(time);
		float ypos= mWaitingYpos.Evaluate(time);
			
		transform.localPosition = mPos + mVibration.mVib + new Vector3(mSlide  + xpos,mDefeatDown + ypos, 0);
		Vector3 s = mScale;
		// The idle scale multiplies only x and y.
		s.x *= scale;
		s.y *= scale;
		transform.localScale = s;
	}
	
	
	public void ActionInit()
	{
		initEnemy();		
	}
	
	public void initEnemy()
	{
		positionInit();
		mCount = 0;
		mSeCount = 0;
		mDefeatDown = 0;
		mIsDead = false;
		mIsAlreadyDead = false;
		mIsDeadWait = false;
		isFallStart = false;
		
		setDefMotion(false);
		mReboneLife = -1;
		m_mode.Set(MODE.MODE_WAIT);
		
		if(mTweenPosition){
			mTweenPosition.enabled = false;
		}
		
		if(mTweenScale){
			mTweenScale.enabled = false;
		}
		
		// The enemy starts fully transparent; the colour tweens in InitRear and the front modes
		// make it visible.
		mTexture.color = new Color(0f,0f,0f,0f);
	}
	
	public void ActionDefeat()
	{
		m_mode.Set(MODE.MODE_DEFEAT);
	}
	
	public void ActionAttack()
	{
		m_mode.Set(MODE.MODE_ATTACK);
	}
	
	public void ActionDamage()
	{
		m_mode.Set(MODE.MODE_DAMAGE);
	}
		
	
	/// <summary>
	/// Builds the tween's start and end by assigning each colour and capturing it, then replays
	/// from the beginning over sec seconds.
	/// </summary>
	public void setColor(float sec, Color colTo, Color colFrom){
		mTweenColor.color = colFrom;
		mTweenColor.SetStartToCurrentValue();
		mTweenColor.color = colTo;
		mTweenColor.SetEndToCurrentValue();
		mTweenColor.duration = sec;
		mTweenColor.ResetToBeginning();
		mTweenColor.PlayForward();
	}
	
	/// <summary>
	/// Tweens from the colour currently on the tween.
	/// </summary>
	public void setColor(float sec, Color col){
		Color col2 = mTweenColor.color;
		setColor(sec, col, col2);
	}
	
	public void BossDefeat()
	{
		m_mode.Set(MODE.MODE_BREAKOUT);
	}
	
	public void initLifegauge(GameObject obj, Vector3 pos)
	{
        
        mBaseLife = mEnemyParam.mEnemyLife;
        mDefaultLife = mBaseLife;
		
		
		float life = mBaseLife;
		if(mReboneLife > 0){
			life = mReboneLife;
		}
        
		// The gauge is created only once; later calls reuse it and only reset its attribute and
		// life.
		if(mEnemyStatusDispScript == null)
		{
			GameObject o = Instantiate(obj) as GameObject;
			o.transform.parent = transform.parent;
			o.transform.localPosition = pos;
			mEnemyStatusDispScript = o.GetComponent<EnemyStatusDispScript>();	
		}
		mEnemyStatusDispScript.setAttr(mEnemyParam.mAttr);
		
		// With base life 1000 and a saved mReboneLife of 400, this passes 400 and 1000.
		mEnemyStatusDispScript.setTotalLife(life,mBaseLife);
	}
	
	public bool addDamage(float dam, Vector3 pos)
	{
		// The gauge's result becomes mIsDead; a killing hit records this entry on the controller
		// and latches mIsAlreadyDead.
		if(!mIsAlreadyDead && mEnemyStatusDispScript){
			mIsDead = mEnemyStatusDispScript.addDamage(dam);
			if(mIsDead == true){
				mEnemyControllerScript.mDeadNumber = mEntryID;
				isFallStart = false;
				mIsAlreadyDead = true;
			}else{
				m_mode.Set(MODE.MODE_DAMAGE);
			}
		}
		// The shake runs on every hit, including after death or when there is no gauge.
		damageVib(pos);
		return mIsDead;
	}
	
	public void deadFallCheck()
	{
		if(!isFallStart){
			if(mIsDead){
				isFallStart = true;
				m_mode.Set(MODE.MODE_DEFEAT_WAIT);
			}
		}
	}
	
	public void rebone(float reboneLife)
	{
		mIsAlreadyDead = false;
		mIsDead = false;
		mBaseLife = reboneLife;
		
		if(mEnemyStatusDispScript){
			mEnemyStatusDispScript.setTotalLife(mBaseLife, mBaseLife);
		}
		m_mode.Set(MODE.MODE_WAIT);
	}
	
    public bool isDead()
    {
        return mIsDead;
    }
	
	public Vector3 getHeadPos()
	{
		Vector3 v = Vector3.zero;
		v = transform.position;
		// Moves y down by 0.14 times the texture height; for example, a height of 500 gives 70.
		v.y -= (mTexture.height * 1.4f) * 0.1f;
        return v;
	}
    
    public Vector3 getHeadArea()
    {
        Vector3 v = Vector3.zero;
        // A 400 by 500 texture gives (60, 100, 0).
        v.y = mTexture.height * 0.1f * 2;
        v.x = mTexture.width * 0.15f;  
        return v;
    }
	
	public void closeNLife()
	{
		if(mEnemyStatusDispScript){
			Destroy(mEnemyStatusDispScript.gameObject);
			mEnemyStatusDispScript = null;
		}
	}
	
	public void InitRear(Vector3 pos)
	{
		Color c1 = new Color(0.5f,0.5f,0.5f,1f);
		setColor(0.1f, c1);
        mRearPos = pos;
		mTexture.depth = (int)_RearDepth;
		mScale = mEnemyControllerScript.getRearScale();
	}
	
	public void goFront(int id , Vector3 pos)
	{
		mFrontID = id;
		mFrontPos = pos;
		m_mode.Set(MODE.MODE_TO_FRONT);
	}
	
	private void clearFrontUseIndex()
	{
		mEnemyControllerScript.clearFrontUseIndex(mFrontID);
	}
	
	public bool isMoving()
	{
		bool isMoving = false;
		// Get returns an int, so the enum value is cast for the comparison.
		if(m_mode.Get() == (int)MODE.MODE_TO_FRONT){
			isMoving = true;
		}
		return isMoving;
	}
	
	public bool isDeadWait()
	{
		return mIsDeadWait;
	}
	
	public TweenPosition mTweenPosition;
	public TweenScale mTweenScale;
	public TweenPosition mDefTweenPosition;
	public TweenScale mDefTweenScale;
	/// <summary>
	/// initEnemy calls this with false, which turns off the default position and scale tweens.
	/// </summary>
	private void setDefMotion(bool isMove)
	{
		mDefTweenPosition.enabled = isMove;
		mDefTweenScale.enabled = isMove;
	}
	
	public resumeEnemyStat getEnemyStat()
	{
		resumeEnemyStat stat = new resumeEnemyStat();
		if(mEnemyStatusDispScript){
			stat.mTargetLife = mEnemyStatusDispScript.getLife();
			stat.mIsDead = mEnemyStatusDispScript.isDead();
		}else{
			// With no gauge and no death, the full life from the parameters is reported. A dead
			// enemy without a gauge returns the new stat's default values.
			if(!mIsDead){
				stat.mTargetLife = mEnemyParam.mEnemyLife;
				stat.mIsDead = false;
			}
		}
		
		return stat;
	}
	
	public void resumeEnemy(resumeEnemyStat _stat)
	{
		if(mEnemyStatusDispScript){
			// In the last battle the gauge's second argument is forced to 1.
			if(GameContext.instance.isLastBattle){
				mBaseLife = 1;
			}
			
			mEnemyStatusDispScript.setTotalLife(_stat.mTargetLife, mBaseLife);
			
			// Stored so that a later initLifegauge starts the gauge from the saved life.
			mReboneLife = _stat.mTargetLife;

			if(_stat.mIsDead){
				m_mode.Set(MODE.MODE_RESUME_DEAD);
			}
		}
	}
	

}
