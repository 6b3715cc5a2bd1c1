/*
 * Identifies which pointer button, numbered 0 to 2, a pointer event concerns.
 */
namespace EvneNor.Bridge.API
{
	public enum Button : int
	{
		First = 0,
		Second = 1,
		Third = 2
	}
}
