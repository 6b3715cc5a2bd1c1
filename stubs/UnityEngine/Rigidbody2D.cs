// Stand-in for the game engine: not the engine itself. A 2D body that keeps its settings; there is
// no physics simulation.
namespace UnityEngine
{
	public sealed class Rigidbody2D : Component
	{
		public bool isKinematic { get; set; }
	}
}
