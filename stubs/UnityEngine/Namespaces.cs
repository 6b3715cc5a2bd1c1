// Stand-in for the game engine: not the engine itself. Two of the engine's namespaces that scripts
// name in `using` lines but take nothing from; each holds only a hidden marker so that it exists.
namespace UnityEngine.EventSystems
{
	static class NamespaceMarker {}
}

namespace UnityEngine.UI
{
	static class NamespaceMarker {}
}
