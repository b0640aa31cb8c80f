// Stand-in for UnityEditor: the namespace the game's files name in `using` lines (nothing in it is used outside the editor)
namespace UnityEditor
{
}
