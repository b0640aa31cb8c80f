/*
 * Wraps the sibling AudioSource with volume fades driven by coroutines. play starts from silence
 * and raises the volume to maxVolume_; stop lowers it from the current level and halts playback,
 * optionally destroying the object. Each of these first stops any running fade, so a new call
 * replaces the previous one. currentVolume_ tracks the volume the coroutines write, and maxVolume_
 * is the fade-in target.
 */
using System.Collections;
using UnityEngine;

// AudioSourceが必要っていう宣言
[RequireComponent(typeof(AudioSource))]
/// <summary>
/// フェードON/OFF制御付きオーディオコンポーネント.
/// </summary>
public class AudioFadeEffect : MonoBehaviour
{
    /// フェードイン時間（秒）
    private const float FadeInTime = 2.0f;

    /// InvFadeInTime
    private const float InvFadeInTime = 1.0f / FadeInTime;

    /// フェードアウト時間（秒）
    private const float FadeOutTime = 1.5f;

    /// InvFadeOutTime
    private const float InvFadeOutTime = 1.0f / FadeOutTime;

    /// 1フレームの時間（秒）
    private const float FrameTime = 1.0f / 60.0f;

    /// オーディオソース
    private AudioSource audioSource_;

    /// 現在のボリューム
    private float currentVolume_;

    /// ボリューム変化量
    private float duration_;

    /// 最大値（デフォルト値）
    private float maxVolume_;

    /// フェードアウトタイム逆数
    private float invFadeOutTime_;

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        audioSource_ = GetComponent<AudioSource>();
        // The inspector volume becomes both the starting level and the fade-in target until set
        // changes them.
        currentVolume_ = audioSource_.volume;
        duration_ = audioSource_.volume;
        maxVolume_ = audioSource_.volume;
        invFadeOutTime_ = InvFadeOutTime;
    }

    /// <summary>
    /// ボリューム設定
    /// </summary>
    /// <param name="current">Current.</param>
    /// <param name="max">Max.</param>
    public void set(float current, float max)
    {
        currentVolume_ = current;
        maxVolume_ = max;
    }

    /// <summary>
    /// フェードアウト時間設定
    /// </summary>
    public void setFadeOutTime(float fadeOutTime)
    {
        if (fadeOutTime > 0.001f)
        {
            invFadeOutTime_ = 1.0f / fadeOutTime;
        }
    }

    /// <summary>
    /// 再生＋フェードイン
    /// </summary>
    public void play()
    {
        // コルーチン停止
        StopAllCoroutines();
		
		// 値を初期化
		currentVolume_ = 0.0f;
		// Since play always starts from 0, the fade-in spans the full maxVolume_.
		duration_ = maxVolume_ - currentVolume_;
		audioSource_.volume = currentVolume_;
		audioSource_.Play();
		
		StartCoroutine(fadeIn());
    }

    /// <summary>
    /// 再生＋フェードイン
    /// </summary>
    public void play(bool fadeIn)
    {
        if (fadeIn)
        {
            play();
        }
        else
        {
            // currentVolume_ is synced to the source's volume so a later stop fades out from that
            // level.
            currentVolume_ = audioSource_.volume;
            audioSource_.Play();
        }
    }
    
    /// <summary>
    /// 再生しているかチェックする
    /// </summary>
    public bool isPlaying()
    {
        return audioSource_.isPlaying;
    }

    /// <summary>
    /// 停止＋フェードアウト
    /// </summary>
    public void stop()
    {
        stop(false);
    }

    /// <summary>
    /// 停止＋フェードアウト
    /// </summary>
    public void stopOverScene()
    {
        // Detaching and DontDestroyOnLoad keep the object alive through a scene change, so the
        // fade-out can finish before the object destroys itself.
        transform.parent = null;
        DontDestroyOnLoad(gameObject);
        stop(true);
    }

    /// <summary>
    /// 停止＋フェードアウト
    /// </summary>
    public void stop(bool destroy)
    {
        // コルーチン停止
        StopAllCoroutines();

        if (audioSource_.isPlaying)
        {
            duration_ = currentVolume_;
            audioSource_.volume = currentVolume_;
            StartCoroutine(fadeOut(destroy));
        }
        else
        {
            if (destroy)
            {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// フェードイン
    /// </summary>
    private IEnumerator fadeIn()
    {
        // The step assumes 60 frames per second. With maxVolume_ 1.0 it is 1.0 × 0.5 × 1/60 ≈
        // 0.0083, reaching full volume after 120 frames, which is 2 s only at 60 fps. The loop can
        // overshoot, so the final line clamps to maxVolume_.
        float step = duration_ * InvFadeInTime * FrameTime;

        while (currentVolume_ < maxVolume_)
        {
            audioSource_.volume = currentVolume_;
            currentVolume_ += step;
            yield return 0;
        }

        audioSource_.volume = currentVolume_ = maxVolume_;
    }

    /// <summary>
    /// フェードアウト
    /// </summary>
    /// <param name="destroy">終了後にオブジェクトを破棄するか</param>
    private IEnumerator fadeOut(bool destroy)
    {
        if (destroy)
        {
            transform.parent = null;
        }

        // The step is per frame and starts from the level when stop was called. With 0.6 and the
        // default 1.5 s it is 0.6/1.5/60 ≈ 0.0067, so the fade lasts 90 frames.
        float step = duration_ * invFadeOutTime_ * FrameTime;

        while (currentVolume_ > 0.0f)
        {
            audioSource_.volume = currentVolume_;
            currentVolume_ -= step;
            yield return 0;
        }

        audioSource_.volume = currentVolume_ = 0.0f;
        audioSource_.Stop();

        if (destroy)
        {
            Destroy(gameObject);
        }

    }
}
