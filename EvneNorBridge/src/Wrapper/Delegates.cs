/*
 * Exposes managed rendering and event-handling methods to native code as a table of function
 * pointers. GetVTable wraps each public callback in a delegate of the matching signature and
 * passes it through Pin, which keeps it alive and turns it into a raw pointer. The pointers fill a
 * 21-slot VTable that is handed to native code. Host_ and Display_ entries forward straight to
 * whatever IUnityRenderer is currently in Renderer. UI_, Subscription_ and Store_ entries turn
 * their first pointer back into a managed handler and call the matching method. Dispose frees
 * every handle collected so far, so it belongs after native code stops calling.
 */
using EvneNor.Bridge.API.Internal;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace EvneNor.Bridge.Wrapper {
	/// <summary>
	/// Bridges native callbacks to the managed renderer and event handlers. The instance must
	/// outlive every native use of the table from GetVTable.
	/// </summary>
	internal class Delegates : IDisposable {
		/// <summary>
		/// Each delegate type pairs with one public method of the same name and one VTable slot,
		/// and GetVTable joins the three; adding a callback means touching all three in step.
		/// </summary>
		public delegate int Host_GetWidthDelegate();

		public delegate int Host_GetHeightDelegate();

		public delegate void Display_BeginSceneDelegate();

		public delegate void Display_EndSceneDelegate();

		public delegate void Display_SetBlendModeDelegate( int mode );

		/// <summary>
		/// These delegate signatures must match the native function types exactly, since native
		/// code calls them through raw function pointers.
		/// </summary>
		public delegate IntPtr Display_CreateImageDelegate( int width, int height, int format, IntPtr data, int size );

		public delegate bool Display_UpdateImageDelegate( IntPtr image, Rect rect, IntPtr data, int size );

		public delegate void Display_DestroyImageDelegate( IntPtr image );

		public delegate void Display_DrawImageDelegate( IntPtr image, Matrix4 matrix, Rect rect, Color color );

		public delegate void Display_DrawPrimitiveDelegate( IntPtr image, Matrix4 matrix, IntPtr vertices, IntPtr texCoords, IntPtr colors, int vertexCount );

		public delegate void Display_DrawPrimitiveIndexedDelegate( IntPtr image, Matrix4 matrix, IntPtr vertices, IntPtr texCoords, IntPtr colors, int vertexCount, IntPtr indices, int indexCount );

		/// <summary>
		/// Event callbacks take the handler as an opaque pointer first; string parameters carry no
		/// MarshalAs attribute, so they use the runtime's default string marshaling.
		/// </summary>
		public delegate void UI_OnDismissDelegate( IntPtr handler );

		public delegate void UI_OnButtonPressDelegate( IntPtr handler, string id );

		public delegate void Subscription_OnWillSendDelegate( IntPtr handler );

		public delegate void Subscription_OnWasSentDelegate( IntPtr handler );

		public delegate void Subscription_OnSendFailedDelegate( IntPtr handler, string error );

		public delegate void Subscription_OnSendCancelledDelegate( IntPtr handler );

		public delegate void Subscription_OnWasResetDelegate( IntPtr handler );

		/// <summary>
		/// type is cast directly to PurchaseRequestState, so its numeric values must match the
		/// native enum.
		/// </summary>
		public delegate void Store_OnPurchaseFinishedDelegate( IntPtr handler, IntPtr requestId, string productId, int type, string extraMessage );

		/// <summary>
		/// bool returns and parameters use default interop marshaling. hasNext arrives as an int,
		/// and any nonzero value means true.
		/// </summary>
		public delegate bool Store_OnRestoreProductDelegate( IntPtr handler, IntPtr requestId, string productId, int hasNext, string extraMessage );

		public delegate bool Store_OnProductDetailsDelegate( IntPtr handler, IntPtr requestId, string productId, IntPtr details, int hasNext, string extraMessage );

		/// <summary>
		/// Size is 21 slots of 4 bytes, 84 bytes, which equals the field total only where IntPtr is
		/// 4 bytes wide. Native code finds each callback by position, so field order here must stay
		/// in step with the native table.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, Pack = 1, Size = ( 21 * 4 ) )]
		public struct VTable {
			public IntPtr Host_GetWidth;
			public IntPtr Host_GetHeight;
			public IntPtr Display_BeginScene;
			public IntPtr Display_EndScene;
			public IntPtr Display_SetBlendMode;
			public IntPtr Display_CreateImage;
			public IntPtr Display_UpdateImage;
			public IntPtr Display_DestroyImage;
			public IntPtr Display_DrawImage;
			public IntPtr Display_DrawPrimitive;
			public IntPtr Display_DrawPrimitiveIndexed;
			public IntPtr UI_OnDismiss;
			public IntPtr UI_OnButtonPress;
			public IntPtr Subscription_OnWillSend;
			public IntPtr Subscription_OnWasSent;
			public IntPtr Subscription_OnSendFailed;
			public IntPtr Subscription_OnSendCancelled;
			public IntPtr Subscription_OnWasReset;
			public IntPtr Store_OnPurchaseFinished;
			public IntPtr Store_OnRestoreProduct;
			public IntPtr Store_OnProductDetails;
		}

		/// <summary>
		/// Callbacks read m_Renderer afresh on each call, so assigning a new renderer takes effect
		/// from the next native callback on, with no need to rebuild the table.
		/// </summary>
		public IUnityRenderer Renderer {
			get { return m_Renderer; }
			set { m_Renderer = value; }
		}

		/// <summary>
		/// Renderer starts out null, so it must be assigned before native code calls any Host_ or
		/// Display_ entry.
		/// </summary>
		public Delegates() {
		}

		/// <summary>
		/// Leaves Renderer as it is. A second call finds an empty list and frees nothing.
		/// </summary>
		public void Dispose() {
			Unpin();
		}

		public int Host_GetWidth() {
			// Renderer callbacks dereference m_Renderer with no check, so native code must draw or
			// query only while a renderer is set.
			return m_Renderer.Width;
		}

		public int Host_GetHeight() {
			return m_Renderer.Height;
		}

		public void Display_BeginScene() {
			m_Renderer.BeginScene();
		}

		public void Display_EndScene() {
			m_Renderer.EndScene();
		}

		public void Display_SetBlendMode( int mode ) {
			m_Renderer.SetBlendMode( mode );
		}

		/// <summary>
		/// These renderer entries are pure pass-through: image handles, data pointers, sizes and
		/// counts reach the renderer unchanged, so their meaning and validity are settled between
		/// the renderer and the native caller.
		/// </summary>
		public IntPtr Display_CreateImage( int width, int height, int format, IntPtr data, int size ) {
			return m_Renderer.CreateImage( width, height, format, data, size );
		}

		public bool Display_UpdateImage( IntPtr image, Rect rect, IntPtr data, int size ) {
			return m_Renderer.UpdateImage( image, rect, data, size );
		}

		public void Display_DestroyImage( IntPtr image ) {
			m_Renderer.DestroyImage( image );
		}

		public void Display_DrawImage( IntPtr image, Matrix4 matrix, Rect rect, Color color ) {
			m_Renderer.DrawImage( image, matrix, rect, color );
		}

		public void Display_DrawPrimitive( IntPtr image, Matrix4 matrix, IntPtr vertices, IntPtr texCoords, IntPtr colors, int vertexCount ) {
			m_Renderer.DrawPrimitive( image, matrix, vertices, texCoords, colors, vertexCount );
		}

		public void Display_DrawPrimitiveIndexed( IntPtr image, Matrix4 matrix, IntPtr vertices, IntPtr texCoords, IntPtr colors, int vertexCount, IntPtr indices, int indexCount ) {
			m_Renderer.DrawPrimitiveIndexed( image, matrix, vertices, texCoords, colors, vertexCount, indices, indexCount );
		}

		public void UI_OnDismiss( IntPtr handler ) {
			// The handler pointer is resolved through NativeEventHandler, so it must be a handle
			// produced for the same handler interface.
			var nativeHandler = NativeEventHandler<API.IUIEventHandler>.FromNativeHandle( handler );
			nativeHandler.Handler.OnDismiss();
		}

		/// <summary>
		/// id is forwarded without any check, so the handler sees exactly what the default string
		/// marshaling produced.
		/// </summary>
		public void UI_OnButtonPress( IntPtr handler, string id ) {
			var nativeHandler = NativeEventHandler<API.IUIEventHandler>.FromNativeHandle( handler );
			nativeHandler.Handler.OnButtonPressed( id );
		}

		/// <summary>
		/// The subscription callbacks share one shape: resolve the handle as an
		/// ISubscriptionEventHandler, then call the single matching method with no arguments beyond
		/// any message.
		/// </summary>
		public void Subscription_OnWillSend( IntPtr handler ) {
			var nativeHandler = NativeEventHandler<API.ISubscriptionEventHandler>.FromNativeHandle( handler );
			nativeHandler.Handler.OnWillSend();
		}

		public void Subscription_OnWasSent( IntPtr handler ) {
			var nativeHandler = NativeEventHandler<API.ISubscriptionEventHandler>.FromNativeHandle( handler );
			nativeHandler.Handler.OnWasSent();
		}

		/// <summary>
		/// error reaches the handler unchanged; nothing here checks it for null or empty.
		/// </summary>
		public void Subscription_OnSendFailed( IntPtr handler, string error ) {
			var nativeHandler = NativeEventHandler<API.ISubscriptionEventHandler>.FromNativeHandle( handler );
			nativeHandler.Handler.OnSendFailed( error );
		}

		public void Subscription_OnSendCancelled( IntPtr handler ) {
			var nativeHandler = NativeEventHandler<API.ISubscriptionEventHandler>.FromNativeHandle( handler );
			nativeHandler.Handler.OnSendCancelled();
		}

		public void Subscription_OnWasReset( IntPtr handler ) {
			var nativeHandler = NativeEventHandler<API.ISubscriptionEventHandler>.FromNativeHandle( handler );
			nativeHandler.Handler.OnWasReset();
		}

		/// <summary>
		/// requestId is converted through Utilities.ConvertValue into an API.RequestId first. A C#
		/// enum cast never checks its range, so a type of 7 reaches the handler as
		/// (PurchaseRequestState)7 even if no such member is defined.
		/// </summary>
		public void Store_OnPurchaseFinished( IntPtr handler, IntPtr requestId, string productId, int type, string extraMessage ) {
			var nativeHandler = NativeEventHandler<API.IStoreEventHandler>.FromNativeHandle( handler );
			nativeHandler.Handler.OnPurchaseFinished( Utilities.ConvertValue<API.RequestId, IntPtr>( requestId ), productId, (API.PurchaseRequestState)type, extraMessage );
		}

		public bool Store_OnRestoreProduct( IntPtr handler, IntPtr requestId, string productId, int hasNext, string extraMessage ) {
			var nativeHandler = NativeEventHandler<API.IStoreEventHandler>.FromNativeHandle( handler );
			// The handler's bool goes back to native code as this callback's return value. For
			// example, hasNext 2 becomes true and 0 becomes false.
			return nativeHandler.Handler.OnRestoreProduct( Utilities.ConvertValue<API.RequestId, IntPtr>( requestId ), productId, hasNext != 0, extraMessage );
		}

		/// <summary>
		/// The details wrapper is built before the handler is resolved, and requestId and hasNext
		/// are converted the same way as in Store_OnRestoreProduct.
		/// </summary>
		public bool Store_OnProductDetails( IntPtr handler, IntPtr requestId, string productId, IntPtr details, int hasNext, string extraMessage ) {
			API.IProductDetails productDetails = null;
			// A zero details pointer is passed to the handler as null product details, not as a
			// wrapper.
			if ( !IsNull( details ) ) {
				productDetails = new ProductDetails( details );
			}

			var nativeHandler = NativeEventHandler<API.IStoreEventHandler>.FromNativeHandle( handler );
			return nativeHandler.Handler.OnProductDetails( Utilities.ConvertValue<API.RequestId, IntPtr>( requestId ), productId, productDetails, hasNext != 0, extraMessage );
		}

		/// <summary>
		/// Compares against IntPtr.Zero, the only value treated as absent.
		/// </summary>
		private bool IsNull( IntPtr ptr ) {
			return ptr == IntPtr.Zero;
		}

		/// <summary>
		/// Each call allocates 21 new GCHandles that are freed only by Dispose, so repeated calls
		/// keep adding handles.
		/// </summary>
		public VTable GetVTable() {
			// Every slot gets a fresh delegate bound to this instance, so all callbacks reach this
			// object's m_Renderer. The struct is returned by value. For example, after two calls
			// m_PinnedFunctions holds 42 handles, and the pointers from both tables stay usable
			// until Dispose.
			return new VTable() {
				Host_GetWidth = Pin( new Host_GetWidthDelegate( Host_GetWidth ) ),
				Host_GetHeight = Pin( new Host_GetHeightDelegate( Host_GetHeight ) ),
				Display_BeginScene = Pin( new Display_BeginSceneDelegate( Display_BeginScene ) ),
				Display_EndScene = Pin( new Display_EndSceneDelegate( Display_EndScene ) ),
				Display_SetBlendMode = Pin( new Display_SetBlendModeDelegate( Display_SetBlendMode ) ),
				Display_CreateImage = Pin( new Display_CreateImageDelegate( Display_CreateImage ) ),
				Display_UpdateImage = Pin( new Display_UpdateImageDelegate( Display_UpdateImage ) ),
				Display_DestroyImage = Pin( new Display_DestroyImageDelegate( Display_DestroyImage ) ),
				Display_DrawImage = Pin( new Display_DrawImageDelegate( Display_DrawImage ) ),
				Display_DrawPrimitive = Pin( new Display_DrawPrimitiveDelegate( Display_DrawPrimitive ) ),
				Display_DrawPrimitiveIndexed = Pin( new Display_DrawPrimitiveIndexedDelegate( Display_DrawPrimitiveIndexed ) ),
				UI_OnDismiss = Pin( new UI_OnDismissDelegate( UI_OnDismiss ) ),
				UI_OnButtonPress = Pin( new UI_OnButtonPressDelegate( UI_OnButtonPress ) ),
				Subscription_OnWillSend = Pin( new Subscription_OnWillSendDelegate( Subscription_OnWillSend ) ),
				Subscription_OnWasSent = Pin( new Subscription_OnWasSentDelegate( Subscription_OnWasSent ) ),
				Subscription_OnSendFailed = Pin( new Subscription_OnSendFailedDelegate( Subscription_OnSendFailed ) ),
				Subscription_OnSendCancelled = Pin( new Subscription_OnSendCancelledDelegate( Subscription_OnSendCancelled ) ),
				Subscription_OnWasReset = Pin( new Subscription_OnWasResetDelegate( Subscription_OnWasReset ) ),
				Store_OnPurchaseFinished = Pin( new Store_OnPurchaseFinishedDelegate( Store_OnPurchaseFinished ) ),
				Store_OnRestoreProduct = Pin( new Store_OnRestoreProductDelegate( Store_OnRestoreProduct ) ),
				Store_OnProductDetails = Pin( new Store_OnProductDetailsDelegate( Store_OnProductDetails ) ),
			};
		}

		/// <summary>
		/// GetFunctionPointerForDelegate returns a pointer native code can call directly; the
		/// GCHandle, not the returned IntPtr, is what decides how long that pointer stays usable.
		/// </summary>
		private IntPtr Pin( Delegate function ) {
			// A normal GCHandle keeps the delegate reachable, and with it the function pointer
			// stays valid. Nothing else here references the delegate once this method returns.
			GCHandle gcHandle = GCHandle.Alloc( function );
			// Storing the handle is what lets Unpin free it later; a handle left out of this list
			// would never be released.
			m_PinnedFunctions.Add( gcHandle );
			return Marshal.GetFunctionPointerForDelegate( function );
		}

		/// <summary>
		/// Frees handles from all GetVTable calls at once; there is no way to release a single
		/// table.
		/// </summary>
		private void Unpin() {
			// Must run only after native code has dropped these pointers, or a later callback
			// would target a collected delegate.
			foreach ( GCHandle gcHandle in m_PinnedFunctions ) {
				gcHandle.Free();
			}

			// Clearing after freeing means a second Dispose finds nothing to free again, and
			// handles pinned by a later GetVTable call start a fresh list.
			m_PinnedFunctions.Clear();
		}

		/// <summary>
		/// Set only through Renderer; every Host_ and Display_ callback dereferences it.
		/// </summary>
		private IUnityRenderer m_Renderer;
		/// <summary>
		/// Holds one entry per Pin call, growing by 21 with each GetVTable call until Unpin empties
		/// it.
		/// </summary>
		private List<GCHandle> m_PinnedFunctions = new List<GCHandle>();
	}
}
