/*
 * Serializable set of per-shot settings: whether the shot is normal or fever, its power, and how
 * many targets it can break ignoring enemy defense.
 */
using UnityEngine;

//  ショット用のパラメータスクリプト
[System.Serializable()]
public class ShotParamScript : MonoBehaviour
{
    public enum ShotStat
    {
        _NORMAL = 0,
        _FEVER,
    }
    public ShotStat mShotStat;
    public int mBallPower = 100;                //  フィーバー中の攻撃力(通常はシビアなので無視して良)
    public int mTargetBreakPower = 1;           //  敵側の防御値無視で壊せるTarget回数
}
