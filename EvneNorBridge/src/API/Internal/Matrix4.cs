/*
 * A 4x4 float matrix as sixteen consecutive fields, M11 through M44, packed to exactly 64 bytes.
 */
using System.Runtime.InteropServices;


namespace EvneNor.Bridge.API.Internal
{
	[StructLayout(LayoutKind.Sequential, Pack=1, Size=64)]
	public struct Matrix4
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;
	}
}
