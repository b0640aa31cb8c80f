// Stand-in for MiniJSON and Boomlagoon.JSON: named only in `using` lines (GachaController, GachaWebView, ItemUseDialog and its controller use nothing from them)
namespace MiniJSON
{
	// a namespace reaches other assemblies only through a type in it
	internal static class NamespaceMarker
	{
	}
}

namespace Boomlagoon.JSON
{
	/// <summary>
	/// Unlike Boomlagoon.JSON, this namespace holds no JSON types.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
