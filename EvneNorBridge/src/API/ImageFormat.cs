/*
 * Image pixel formats; Count is not a format but their number, six.
 */
namespace EvneNor.Bridge.API
{
	public enum ImageFormat : int
	{
		RGBA8888,
		DXT1,
		DXT3,
		DXT5,
		PVRTC2,
		PVRTC4,
		Count
	}
}
