/*
 * Forwards the scene's JSON argument to the GachaCmController on the same GameObject, which
 * decodes it and starts loading.
 */
using UnityEngine;

public class InterruptedSceneArgInitializer_GachaCm : InterruptedSceneArgInitializerBase
{
    public override void InitArgJson(string jsonStr)
    {
        Debug.Log("InterruptedSceneArgInitializer_GachaCm::InitArgJson");
        GachaCmController controller = this.GetComponent<GachaCmController>();
        controller.SetJsonData(jsonStr);
    }
}
