/*
 * Wraps the native client for a Unity host. The constructor registers managed callback delegates
 * with the native side. Initialize stores the renderer and starts the native client, while the
 * frame and lifecycle calls forward straight to Natives. Feature objects are created on first
 * access from native handles and then cached. Dispose finalizes the native client only if a
 * renderer is still held, then unregisters the callbacks.
 */
using EvneNor.Bridge.API.Internal;
using System;

namespace EvneNor.Bridge.Wrapper {
	using API;

	internal class Client : IClient, IDisposable {
		public Client() {
			m_Delegates = new Delegates();
			// Callbacks are registered at construction, so they are already in place when
			// InitializeClient runs.
			Natives.SetDelegates( m_Delegates.GetVTable() );
		}

		public bool Initialize( IUnityRenderer renderer, string gameId, string dataDir, string cacheDir, string assetsDir ) {
			// Without a language id, an empty string is passed to the native side.
			return Initialize( renderer, gameId, "", dataDir, cacheDir, assetsDir );
		}

		public bool Initialize( IUnityRenderer renderer, string gameId, string langId, string dataDir, string cacheDir, string assetsDir ) {
			// The renderer is set before native start-up. A non-null renderer marks a running
			// client, so it is cleared on failure and Dispose then skips FinalizeClient.
			m_Delegates.Renderer = renderer;

			if ( !Natives.InitializeClient( gameId, langId, dataDir, cacheDir, assetsDir ) ) {
				m_Delegates.Renderer = null;
				return false;
			}

			return true;
		}

		public void Dispose() {
			if ( m_Delegates != null && m_Delegates.Renderer != null ) {
				Natives.FinalizeClient();
				m_Delegates.Renderer = null;
			}

			NativeEventHandlerCache.Dispose();
			// An empty VTable replaces the callbacks into m_Delegates before that object is
			// disposed below.
			Natives.SetDelegates( new Delegates.VTable() );

			if ( m_Delegates != null ) {
				m_Delegates.Dispose();
				m_Delegates = null;
			}
		}

		public void Update() {
			Natives.Update();
		}

		public void Pause() {
			Natives.Pause();
		}

		public void Resume() {
			Natives.Resume();
		}

		public void BeginScene() {
			// Scene calls go through the delegates, not Natives. They must not be made after
			// Dispose, which sets m_Delegates to null.
			m_Delegates.Display_BeginScene();
		}

		public void EndScene() {
			m_Delegates.Display_EndScene();
		}

		public IUI CreateDashboard() {
			// Each call wraps a fresh handle in a new UI, and a zero handle yields null.
			IntPtr nativeHandle = Natives.CreateDashboard();
			if ( nativeHandle != IntPtr.Zero ) {
				return new UI( nativeHandle );
			}

			return null;
		}

		public IUI CreateMoreGames() {
			IntPtr nativeHandle = Natives.CreateMoreGames();
			if ( nativeHandle != IntPtr.Zero ) {
				return new UI( nativeHandle );
			}

			return null;
		}

		public ISubscription Newsletter {
			get {
				// A zero handle leaves the cache null, so the next read asks the native side
				// again.
				if ( m_Newsletter == null ) {
					IntPtr nativeHandle = Natives.GetNewsletter();
					if ( nativeHandle != IntPtr.Zero ) {
						m_Newsletter = new Subscription( nativeHandle );
					}
				}

				return m_Newsletter;
			}
		}

		public ISubscription TellAFriend {
			get {
				if ( m_TellAFriend == null ) {
					IntPtr nativeHandle = Natives.GetTellAFriend();
					if ( nativeHandle != IntPtr.Zero ) {
						m_TellAFriend = new Subscription( nativeHandle );
					}
				}

				return m_TellAFriend;
			}
		}

		public IRating Rating {
			get {
				if ( m_Rating == null ) {
					IntPtr nativeHandle = Natives.GetRating();
					if ( nativeHandle != IntPtr.Zero ) {
						m_Rating = new Rating( nativeHandle );
					}
				}

				return m_Rating;
			}
		}

		public IReporting Reporting {
			get {
				if ( m_Reporting == null ) {
					IntPtr nativeHandle = Natives.GetReporting();
					if ( nativeHandle != IntPtr.Zero ) {
						m_Reporting = new Reporting( nativeHandle );
					}
				}

				return m_Reporting;
			}
		}

		public IStore Store {
			get {
				if ( m_Store == null ) {
					IntPtr nativeHandle = Natives.GetStore();
					if ( nativeHandle != IntPtr.Zero ) {
						m_Store = new Store( nativeHandle );
					}
				}

				return m_Store;
			}
		}

		public IStoreInfo StoreInfo {
			get {
				if ( m_StoreInfo == null ) {
					IntPtr nativeHandle = Natives.GetStoreInfo();
					if ( nativeHandle != IntPtr.Zero ) {
						m_StoreInfo = new StoreInfo( nativeHandle );
					}
				}

				return m_StoreInfo;
			}
		}

		/// <summary>
		/// These hold the callback delegates and the cached feature wrappers; they stay null until
		/// first successful access.
		/// </summary>
		private Delegates m_Delegates;
		private ISubscription m_Newsletter;
		private ISubscription m_TellAFriend;
		private IRating m_Rating;
		private IReporting m_Reporting;
		private IStore m_Store;
		private IStoreInfo m_StoreInfo;
	}
}
