// Stand-in for Photon: ExitGames.Client.Photon, named only in a `using` line (ClickWaitScript uses nothing from it)
namespace ExitGames.Client.Photon
{
	// a namespace reaches other assemblies only through a type in it
	internal static class NamespaceMarker
	{
	}
}
