/*
 * Player life bar that animates two LerpUtil values: life is the current life and baselife is the
 * maximum. mDirectLife holds the newest target and drives one fill sprite at once, while the other
 * fill sprite follows the animated life. setLife sets a 1-second delay when life drops and starts
 * particles, a tween and a sound when it rises. setLifeDirect replaces both the current and
 * maximum targets.
 */
using UnityEngine;

public class PlayerLifeBarScript : MonoBehaviour
{
    private float baseHeight;

    public Util.LerpUtil life = new Util.LerpUtil();

    public Util.LerpUtil baselife = new Util.LerpUtil();

    public UILabel mLabel;

    public int mIlife;

    public float mPer = 1.0f;

    public ParticleSystem mParticleSystem;

    private float mDirectLife;

    private bool mInit = true;

    private float mCount;

    public UISprite mSpriteLife;

    public UISprite mSpriteLifeRed;

    public TweenPosition mEffectTween;

    public TweenAlpha mEffectAlpha;

    // Use this for initialization
    void Awake ()
    {
		baseHeight = this.transform.localScale.y;

        mParticleSystem.Stop();
    }

    void Start()
    {
        init();
    }

    public void init()
    {
        life.val = 1.0f;
        baselife.val = 1.0f;
        mDirectLife = life.val;
        mCount = 0;
        mInit = true;

        particleActive(false);
    }

    // Update is called once per frame
    void Update ()
    {
        // The LerpUtil values only advance once this delay has run out.
        mCount -= Time.deltaTime;

        if (0.0f > mCount) {
            bool b = life.update();
            bool c = baselife.update();

            // Particles stop when life's update returns true.
            if (b) {
                mParticleSystem.Stop();
            }
        }

        float per = 0;
        
        per = life.val / baselife.val;

        mSpriteLife.fillAmount = mDirectLife / baselife.val;

        mSpriteLifeRed.fillAmount = per;

        // Maps the fill fraction onto the bar. A fraction of 1 gives x 305 and 0 gives x -270.
        float parX = (575.0f * per) - 270.0f;
        mParticleSystem.transform.localPosition = new Vector3( parX, 0, 0);

        mIlife = (int)life.val;

        int bl = (int)baselife.val;
        
        // The label shows a maximum of at least 1.
        if (0 >= bl) {
            bl = 1;
        }

        mLabel.text = "" + mIlife + "/" + bl;

        // The label grows by life.per on both axes.
        mLabel.transform.localScale = new Vector3( 1.0f + life.per, 1.0f + life.per, 0.0f );
    }

    public bool setLife(float _life)
    {
        float _l = _life;

        // Negative input is treated as zero.
        if (0.0f > _l) {
            _l = 0.0f;
        }

        life.to = _l;

        bool b = true;

        // A drop returns false and holds the animation for 1 second.
        if (life.val > _l) {
            b = false;  // 無敵時間.
            mCount = 1.0f;
        }else{
            // The first non-dropping call after init only clears this flag, with no effects.
            if (mInit) {    // 最初はなにもしない.
                mInit = false;
            }else if (_l > life.val) {
                mCount = 0.0f;
                mParticleSystem.Play();
                setTween();
            }
        }

        mDirectLife = _l;

        return b;
    }

    /// <summary>
    /// Sets both targets. For example, p = 0 gives life.to 0 and baselife.to 1.
    /// </summary>
    public void setLifeDirect( float p )                     // 外れたときの専用の処理.
    {
        float _l = p;
        
        mDirectLife = _l;
        life.to = _l;
        
        if (0.0f >= _l) {
            life.to = 0;
        }

        if (0.0f >= _l) {
            _l = 1.0f;
        }

        baselife.to = _l;
        
        mParticleSystem.Play();

        setTween();
    }

    private void setTween()
    {
        mEffectTween.ResetToBeginning();
        mEffectTween.PlayForward();

        mEffectAlpha.ResetToBeginning();
        mEffectAlpha.PlayForward();

        GameContext.instance.playSE(AudioDB.Category.Game, 47);   // ゲーム内ダメージSE.
    }

    public void particleActive(bool isActive)
    {
        mParticleSystem.gameObject.SetActive(isActive);
    }

}
