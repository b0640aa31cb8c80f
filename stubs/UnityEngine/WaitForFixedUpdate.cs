// Stand-in for UnityEngine: WaitForFixedUpdate
namespace UnityEngine
{
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}
}
