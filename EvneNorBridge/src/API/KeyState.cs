/*
 * Press or release state of a key event, implicitly numbered 0 and 1.
 */
namespace EvneNor.Bridge.API
{
	public enum KeyState : int
	{
		Press,
		Release
	}
}
