/*
 * Lists blend modes with fixed int values: 0 none, 1 additive, 2 transparent.
 */
namespace EvneNor.Bridge.API
{
	public enum BlendMode : int
	{
		None = 0,
		Additive = 1,
		Transparent = 2
	}
}
