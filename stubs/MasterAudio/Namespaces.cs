// Stand-in for Master Audio: DarkTonic.MasterAudio, named only in a `using` line (PanelAddStatScript uses nothing from it)
namespace DarkTonic.MasterAudio
{
	// a namespace reaches other assemblies only through a type in it
	internal static class NamespaceMarker
	{
	}
}
