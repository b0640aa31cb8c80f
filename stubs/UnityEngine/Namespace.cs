// Stand-in for UnityEngine: the engine namespace
namespace UnityEngine
{
}
