// Stand-in for the game engine: not the engine itself. The project's layers by name: the built-in
// ones the scripts use and the project's own "Gui" layer.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
		{
			{ "Default", 0 },
			{ "Ignore Raycast", 2 },
			{ "Gui", 8 },
		};

		/// <summary>The layer's index, or -1 for a name that is not a layer.</summary>
		public static int NameToLayer(string layerName)
		{
			int layer;
			return layerName != null && s_Layers.TryGetValue(layerName, out layer) ? layer : -1;
		}
	}
}
