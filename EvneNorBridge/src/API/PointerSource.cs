/*
 * Tells whether a pointer event came from a mouse or from touch.
 */
namespace EvneNor.Bridge.API
{
	public enum PointerSource : int
	{
		Mouse,
		Touch
	}
}
