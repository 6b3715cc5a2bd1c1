/*
 * A color packed into one int, with the struct fixed at exactly four bytes.
 */
using System.Runtime.InteropServices;


namespace EvneNor.Bridge.API.Internal
{
	[StructLayout(LayoutKind.Sequential, Pack=1, Size=4)]
	public struct Color
	{
		public int Value;
	}
}
