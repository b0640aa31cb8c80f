// Stand-in for the Mirebex app libraries: namespaces the game names only in `using` lines
namespace Mirebex.Lib.AppFramework
{
	// a namespace reaches other assemblies only through a type in it
	internal static class NamespaceMarker
	{
	}
}

namespace Mirebex.Lib.AppDevKit
{
	internal static class NamespaceMarker
	{
	}
}
