/*
 * Tells whether a pointer button event is a press (0) or a release (1).
 */
namespace EvneNor.Bridge.API
{
	public enum ButtonState : int
	{
		Press = 0,
		Release = 1
	}
}
