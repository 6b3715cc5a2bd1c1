/*
 * Keeps weak references to NativeEventHandler wrappers, so a wrapper can be found from its managed
 * handler or its native handle without the cache keeping it alive. Lookup misses and removals
 * share one countdown, and every tenth such call sweeps out entries whose targets were collected;
 * adds never sweep.
 */
using System;
using System.Collections.Generic;


namespace EvneNor.Bridge.Wrapper
{
	internal class NativeEventHandlerCache
	{
		private static List<WeakReference> m_NativeHandlerCache = new List<WeakReference> ();
		/// <summary>
		/// The constant is fixed at compile time, so declaring it below this field does not leave
		/// the countdown at zero.
		/// </summary>
		private static int m_NativeHandlerCacheFlushCountdown = NativeHandlerCacheFlushInterval;
		private const int NativeHandlerCacheFlushInterval = 10;
		
		public static NativeEventHandler<T> FromHandler<T> (T eventHandler) where T : class
		{
			foreach (var weak in m_NativeHandlerCache) {
				// Entries for another T, or already collected, cast to null and are skipped; ==
				// compares references here because T is only constrained to class.
				var handler = weak.Target as NativeEventHandler<T>;
				if (handler != null && handler.Handler == eventHandler) {
					return handler;
				}
			}
			
			FlushCache (false);
			return null;
		}

		public static NativeEventHandler<T> FromNativeHandle<T> (IntPtr nativeHandle) where T : class
		{
			foreach (var weak in m_NativeHandlerCache) {
				var handler = weak.Target as NativeEventHandler<T>;
				if (handler != null && handler.Native == nativeHandle) {
					return handler;
				}
			}
			
			FlushCache (false);
			return null;
		}

		public static void Add<T> (NativeEventHandler<T> handler) where T : class
		{
			m_NativeHandlerCache.Add (new WeakReference (handler));
		}

		public static void Remove<T> (NativeEventHandler<T> handler) where T : class
		{
			for (int i = m_NativeHandlerCache.Count - 1; i >= 0; --i) {
				var weak = m_NativeHandlerCache [i];
				// Only the first match found from the end is removed.
				if ((weak.Target as NativeEventHandler<T>) == handler) {
					m_NativeHandlerCache.RemoveAt (i);
					break;
				}
			}
			
			FlushCache (false);
		}

		public static void Dispose ()
		{
		}

		private static void FlushCache (bool force)
		{
			// Starting from 10, calls one through nine only decrement; the tenth brings it to 0,
			// which falls through to reset and sweep.
			if (!force && --m_NativeHandlerCacheFlushCountdown > 0) {
				return;
			}
			
			m_NativeHandlerCacheFlushCountdown = NativeHandlerCacheFlushInterval;
			
			// Walking backwards means RemoveAt never shifts an entry that has not yet been
			// checked.
			for (int i = m_NativeHandlerCache.Count - 1; i >= 0; --i) {
				if (!m_NativeHandlerCache [i].IsAlive) {
					m_NativeHandlerCache.RemoveAt (i);
				}
			}
		}
	}
}
