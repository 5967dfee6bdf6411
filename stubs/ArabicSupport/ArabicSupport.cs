// Stand-in for the ArabicSupport library: the game only imports its namespace (LineBreakerInternal), so it holds no members.
namespace ArabicSupport
{
	static class NamespaceMarker { }
}
