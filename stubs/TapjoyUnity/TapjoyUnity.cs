// Stand-in for the Tapjoy Unity plugin: the game only imports its namespace (TapjoyManager), so it holds no members.
namespace TapjoyUnity
{
	static class NamespaceMarker { }
}
