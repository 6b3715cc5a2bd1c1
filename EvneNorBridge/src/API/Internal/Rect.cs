/*
 * Four ints X, Y, W and H, packed to exactly sixteen bytes.
 */
using System.Runtime.InteropServices;


namespace EvneNor.Bridge.API.Internal
{
	[StructLayout(LayoutKind.Sequential, Pack=1, Size=16)]
	public struct Rect
	{
		public int X;
		public int Y;
		public int W;
		public int H;
	}
}
