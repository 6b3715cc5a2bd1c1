/*
 * Helpers for native memory: raw copies, byte-level struct reinterpretation, and UTF-8 strings
 * moved to and from NUL-terminated native buffers.
 */
using System;
using System.Runtime.InteropServices;
using EvneNor.Bridge.Wrapper;
using System.Text;


namespace EvneNor.Bridge
{
	public class Utilities
	{
		public static void CopyMemory (IntPtr dest, IntPtr source, int size)
		{
			Natives.CopyMemory (dest, source, size);
		}

		public static T ConvertValue<T, U> (U value)
			where T : struct
			where U : struct
		{
			// The value is boxed and pinned for a stable address, and PtrToStructure reads T from
			// U's bytes, e.g. a 4-byte int read back as a Color.
			GCHandle handle = GCHandle.Alloc (value, GCHandleType.Pinned);
			IntPtr ptr = handle.AddrOfPinnedObject ();
			T result = (T)Marshal.PtrToStructure (ptr, typeof (T));
			handle.Free ();
			return result;
		}

		internal static IntPtr NativeUtf8FromString (string managedString)
		{
			// One extra byte holds the NUL terminator; "é" encodes to 2 bytes, so the buffer holds
			// 3.
			int len = Encoding.UTF8.GetByteCount (managedString);
			byte[] buffer = new byte [len + 1];
			Encoding.UTF8.GetBytes (managedString, 0, managedString.Length, buffer, 0);
			buffer [len] = 0;
				
			// The block comes from AllocHGlobal, so the caller must release it with
			// FreeNativeUtf8.
			IntPtr nativeUtf8 = Marshal.AllocHGlobal (buffer.Length);
			Marshal.Copy (buffer, 0, nativeUtf8, buffer.Length);
			return nativeUtf8;
		}

		internal static string StringFromNativeUtf8 (IntPtr ptr)
		{
			// The length from Natives.StrLen is used as the number of bytes to copy; zero returns
			// an empty string without copying.
			int len = Natives.StrLen (ptr);
			
			if (len == 0) {
				return string.Empty;
			}
			
			byte[] buffer = new byte [len];
			Marshal.Copy (ptr, buffer, 0, len);
			return Encoding.UTF8.GetString (buffer, 0, len);
		}

		internal static void FreeNativeUtf8 (IntPtr utf8string)
		{
			Marshal.FreeHGlobal (utf8string);
		}
	}
}
