/*
 * Key codes passed to IUI.OnKey: Unknown as 0 and Escape as 1.
 */
namespace EvneNor.Bridge.API
{
	public enum KeyCode : int
	{
		Unknown = 0,
		Escape = 1,
	}
}
