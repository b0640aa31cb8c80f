/*
 * Holds two editable player-settings name strings on a component whose Start does nothing.
 */
using UnityEngine;

public class Unity4ResolutionHelper : MonoBehaviour
{
    public string playerSettingsCompanyName = "Pelnero";
    public string playerSettingsProductName = "YankeeBall";

    // Use this for initialization
    void Start()
    {
    }

}
