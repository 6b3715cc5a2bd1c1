/*
 * Wraps an opaque native pointer as a request identifier; equality, inequality and hashing compare
 * only that pointer value.
 */
using System;
using System.Runtime.InteropServices;

namespace EvneNor.Bridge.API {
	/// <summary>
	/// Sequential layout with a single IntPtr field makes the struct exactly one pointer in size.
	/// </summary>
	[StructLayout( LayoutKind.Sequential, Pack = 1 )]
	public struct RequestId {
		public static RequestId Empty = Utilities.ConvertValue<RequestId, IntPtr>( IntPtr.Zero );
		private IntPtr Handle;

		public static bool operator !=( RequestId value1, RequestId value2 ) {
			return value1.Handle != value2.Handle;
		}

		public static bool operator ==( RequestId value1, RequestId value2 ) {
			return value1.Handle == value2.Handle;
		}

		public override bool Equals( object obj ) {
			// Null or any other boxed type compares unequal instead of failing the cast below.
			if ( obj == null || this.GetType() != obj.GetType() ) {
				return false;
			}

			var requestId = (RequestId)obj;
			return Handle == requestId.Handle;
		}

		public override int GetHashCode() {
			return Handle.GetHashCode();
		}
	}
}
