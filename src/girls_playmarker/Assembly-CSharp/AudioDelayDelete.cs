using UnityEngine;

/// <summary>
/// 音声遅延破棄
/// </summary>
public class AudioDelayDelete : MonoBehaviour
{
    /// 破棄時間
    private const float DelayTime = 4.0f;

    /// 経過時間
    private float time_ = 0.0f;

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
        // Time.deltaTime is scaled, so the 4 second delay follows the game's time scale.
        time_ += Time.deltaTime;

        if (time_ >= DelayTime)
        {
            Destroy(gameObject);
        }
    }
}
