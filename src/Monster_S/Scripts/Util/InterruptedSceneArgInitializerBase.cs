/*
 * Lets a scene receive its JSON argument string through InitArgJson.
 */
using UnityEngine;

public abstract class InterruptedSceneArgInitializerBase : MonoBehaviour
{
	public abstract void InitArgJson(string jsonStr);
}
