/*
 * Declares the native entry points of the EvneNorUnity library and wraps each in a public static
 * method, converting managed types at the boundary where needed. The functions fall into three
 * groups: client lifecycle calls (initialize, per-frame update, pause, resume, finalize),
 * factories that hand out opaque handles for UI screens, feature objects and event handlers, and
 * per-object calls that take such a handle back as their first argument. The wrapper classes in
 * the same namespace store those handles and route every operation through here. Strings cross the
 * boundary either through the default marshaller or, for directory paths and returned text,
 * through Utilities helpers that work with native UTF-8 buffers.
 */
using System;
using System.Runtime.InteropServices;
using EvneNor.Bridge.API;
namespace EvneNor.Bridge.Wrapper
{
    /// <summary>
    /// Static P/Invoke surface over the native "EvneNorUnity" library. Each public method forwards
    /// to one StdCall export; the IntPtr arguments are opaque native objects, and nothing here
    /// checks them for zero.
    /// </summary>
    public class Natives
    {
        #region internal methods

        /// <summary>
        /// No CharSet or MarshalAs attribute is set on any import in this class, so string
        /// parameters use the default Ansi marshalling and bool parameters and results use the
        /// default four-byte Win32 BOOL; matching a native one-byte bool would need an explicit
        /// MarshalAs on that declaration.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern bool SkPromo_SetDelegates(Delegates.VTable delegates);

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_CopyMemory(System.IntPtr dest, System.IntPtr source, int size);

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern int SkPromo_StrLen(System.IntPtr str);

        /// <summary>
        /// Internal entry point that hands the delegate table to the native side; it is the only
        /// wrapper in this class not exposed publicly, so registration happens from inside this
        /// assembly.
        /// </summary>
        internal static void SetDelegates(Delegates.VTable delegates)
        {
            SkPromo_SetDelegates(delegates);
        }

        #endregion

        #region public interface

        /// <summary>
        /// The pointer goes to the native StrLen export unchanged and its int result comes back
        /// as-is; no managed conversion happens on the way.
        /// </summary>
        public static int StrLen(System.IntPtr str)
        {
            return SkPromo_StrLen(str);
        }


        /// <summary>
        /// dest, source and size reach the native side exactly as given, with size as a signed
        /// 32-bit count, so the caller owns both buffers for the duration of the call.
        /// </summary>
        public static void CopyMemory(System.IntPtr dest, System.IntPtr source, System.Int32 size)
        {
            SkPromo_CopyMemory(dest, source, size);
        }

        #endregion

        #region native methods

        /// <summary>
        /// gameId and langId are declared as string and go through the default marshaller, while
        /// the three directories are declared as IntPtr so InitializeClient can build their native
        /// buffers itself through Utilities.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern bool SkPromo_Initialize(string gameId, string langId, System.IntPtr dataDir, System.IntPtr cacheDir, System.IntPtr assetsDir);

        /// <summary>
        /// Convenience overload that forwards an empty langId, so InitializeClient(id, d, c, a) is
        /// the same call as InitializeClient(id, "", d, c, a).
        /// </summary>
        public static bool InitializeClient(string gameId, string dataDir, string cacheDir, string assetsDir)
        {
            return InitializeClient(gameId, "", dataDir, cacheDir, assetsDir);
        }

        public static bool InitializeClient(string gameId, string langId, string dataDir, string cacheDir, string assetsDir)
        {
            // Each directory string is converted with Utilities.NativeUtf8FromString before the
            // call; the resulting pointers are needed only while SkPromo_Initialize runs.
            var nativeDataDir = Utilities.NativeUtf8FromString(dataDir);
            var nativeCacheDir = Utilities.NativeUtf8FromString(cacheDir);
            var nativeAssetsDir = Utilities.NativeUtf8FromString(assetsDir);
            var result = SkPromo_Initialize(gameId, langId, nativeDataDir, nativeCacheDir, nativeAssetsDir);
            // The buffers are released only after the native call returns, in reverse order of
            // allocation; releasing any of them earlier would hand the native side freed memory.
            Utilities.FreeNativeUtf8(nativeAssetsDir);
            Utilities.FreeNativeUtf8(nativeCacheDir);
            Utilities.FreeNativeUtf8(nativeDataDir);
            // The native success flag is returned unchanged; the buffers are already released
            // whatever its value.
            return result;
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_Finalize();

        /// <summary>
        /// The lifecycle wrappers FinalizeClient, Update, Pause and Resume take no arguments and
        /// have no return value, so they give callers no status to check.
        /// </summary>
        public static void FinalizeClient()
        {
            SkPromo_Finalize();
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_Update();

        /// <summary>
        /// Update keeps no state on the managed side; each call is a single forward to the native
        /// export.
        /// </summary>
        public static void Update()
        {
            SkPromo_Update();
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_Pause();

        public static void Pause()
        {
            SkPromo_Pause();
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_Resume();

        public static void Resume()
        {
            SkPromo_Resume();
        }

        /// <summary>
        /// The returned handle belongs to the caller: the UI wrapper in this namespace hands it
        /// back to ReleaseUI when disposed, and CreateMoreGames below follows the same rule.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_CreateDashboard();

        public static System.IntPtr CreateDashboard()
        {
            return SkPromo_CreateDashboard();
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_CreateMoreGames();

        public static System.IntPtr CreateMoreGames()
        {
            return SkPromo_CreateMoreGames();
        }

        /// <summary>
        /// ReleaseUI is the release counterpart for handles from CreateDashboard and
        /// CreateMoreGames; UI.Dispose zeroes its copy right after calling it so the released value
        /// is not passed on again.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_ReleaseUI(System.IntPtr ui);

        public static void ReleaseUI(System.IntPtr ui)
        {
            SkPromo_ReleaseUI(ui);
        }

        /// <summary>
        /// The Get functions below return handles to feature objects (newsletter, tell-a-friend,
        /// rating, reporting, store, store info) for which no release function is declared in this
        /// class, unlike the UI handles from the Create functions.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_GetNewsletter();

        public static System.IntPtr GetNewsletter()
        {
            return SkPromo_GetNewsletter();
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_GetTellAFriend();

        public static System.IntPtr GetTellAFriend()
        {
            return SkPromo_GetTellAFriend();
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_GetRating();

        public static System.IntPtr GetRating()
        {
            return SkPromo_GetRating();
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_GetReporting();

        public static System.IntPtr GetReporting()
        {
            return SkPromo_GetReporting();
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_GetStore();

        public static System.IntPtr GetStore()
        {
            return SkPromo_GetStore();
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_GetStoreInfo();

        public static System.IntPtr GetStoreInfo()
        {
            return SkPromo_GetStoreInfo();
        }

#region NativeEventHandler
        /// <summary>
        /// Each Create and Destroy pair below backs one NativeEventHandler subclass: the base
        /// constructor calls Create through AllocateHandle and Dispose calls Destroy through
        /// FreeHandle, so normal use goes through those classes rather than direct calls.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_UIEventHandler_Create();
        
        public static System.IntPtr UIEventHandler_Create()
        {
            return SkPromo_UIEventHandler_Create();
        }
        
        /// <summary>
        /// Destroy receives the handle value stored in the wrapper; the wrapper zeroes its field
        /// afterwards so the same handle is not destroyed twice through it.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_UIEventHandler_Destroy(System.IntPtr handler);

        public static void UIEventHandler_Destroy(System.IntPtr handler)
        {
            SkPromo_UIEventHandler_Destroy(handler);
        }
        
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_SubscriptionEventHandler_Create();

        public static System.IntPtr SubscriptionEventHandler_Create()
        {
            return SkPromo_SubscriptionEventHandler_Create();
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_SubscriptionEventHandler_Destroy(System.IntPtr handler);

        public static void SubscriptionEventHandler_Destroy(System.IntPtr handler)
        {
            SkPromo_SubscriptionEventHandler_Destroy(handler);
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_StoreEventHandler_Create();

        public static System.IntPtr StoreEventHandler_Create()
        {
            return SkPromo_StoreEventHandler_Create();
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_StoreEventHandler_Destroy(System.IntPtr handler);

        public static void StoreEventHandler_Destroy(System.IntPtr handler)
        {
            SkPromo_StoreEventHandler_Destroy(handler);
        }
#endregion

#region UI
        /// <summary>
        /// Every UI_ function takes the handle from CreateDashboard or CreateMoreGames as its first
        /// argument; only the IsVisible property of the UI wrapper skips the native call when that
        /// handle is zero.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_UI_Dismiss(System.IntPtr ui);

        public static void UI_Dismiss(System.IntPtr ui)
        {
            SkPromo_UI_Dismiss(ui);
        }

        /// <summary>
        /// The Int32 from the native render call is returned as-is; this layer gives it no meaning
        /// of its own.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.Int32 SkPromo_UI_Render(System.IntPtr ui);

        public static System.Int32 UI_Render(System.IntPtr ui)
        {
            return SkPromo_UI_Render(ui);
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_UI_SetVisible(System.IntPtr ui, bool show);

        public static void UI_SetVisible(System.IntPtr ui, bool show)
        {
            SkPromo_UI_SetVisible(ui, show);
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern bool SkPromo_UI_IsVisible(System.IntPtr ui);

        public static bool UI_IsVisible(System.IntPtr ui)
        {
            return SkPromo_UI_IsVisible(ui);
        }

        /// <summary>
        /// The native export takes plain Int32 codes, so KeyCode and KeyState are cast to their
        /// underlying numbers; changing the numeric values of those enums changes what the native
        /// side receives.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern bool SkPromo_UI_OnKey(System.IntPtr ui, System.Int32 Code, System.Int32 State);

        public static bool UI_OnKey(System.IntPtr ui, KeyCode code, KeyState state)
        {
            return SkPromo_UI_OnKey(ui, (System.Int32)code, (System.Int32)state);
        }

        /// <summary>
        /// The character is passed as a UInt32 code point rather than a char, so a character
        /// outside the 16-bit range, for example U+1F600, arrives as one value instead of two
        /// UTF-16 surrogates.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern bool SkPromo_UI_OnChar(System.IntPtr ui, System.UInt32 CodePoint);

        public static bool UI_OnChar(System.IntPtr ui, System.UInt32 codePoint)
        {
            return SkPromo_UI_OnChar(ui, codePoint);
        }

        /// <summary>
        /// Button, ButtonState and PointerSource are cast to Int32 and passed after the
        /// coordinates; the argument order must match the native X, Y, Button, State, Src layout
        /// exactly, since all five are ints and a swap would still compile.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern bool SkPromo_UI_OnPointer(System.IntPtr ui, System.Int32 X, System.Int32 Y, System.Int32 Button, System.Int32 State, System.Int32 Src);

        public static bool UI_OnPointer(System.IntPtr ui, System.Int32 x, System.Int32 y, Button button, ButtonState state, PointerSource src)
        {
            return SkPromo_UI_OnPointer(ui, x, y, (System.Int32)button, (System.Int32)state, (System.Int32)src);
        }

        /// <summary>
        /// Move events carry only coordinates; unlike UI_OnPointer, no button, state or source is
        /// sent.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern bool SkPromo_UI_OnPointerMove(System.IntPtr ui, System.Int32 x, System.Int32 y);

        public static bool UI_OnPointerMove(System.IntPtr ui, System.Int32 x, System.Int32 y)
        {
            return SkPromo_UI_OnPointerMove(ui, x, y);
        }

        /// <summary>
        /// The handler argument is the native handle of a UIEventHandler; the UI wrapper also
        /// passes IntPtr.Zero here to detach the current handler before destroying it.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_UI_SetEventHandler(System.IntPtr ui, System.IntPtr handler);

        public static void UI_SetEventHandler(System.IntPtr ui, System.IntPtr handler)
        {
            SkPromo_UI_SetEventHandler(ui, handler);
        }

        /// <summary>
        /// Returns the native handle currently set; the UI wrapper answers its EventHandler getter
        /// from its own field instead of calling this.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_UI_GetEventHandler(System.IntPtr ui);

        public static System.IntPtr UI_GetEventHandler(System.IntPtr ui)
        {
            return SkPromo_UI_GetEventHandler(ui);
        }
#endregion

#region ISubscription

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_Subscription_Send(System.IntPtr subscription);

        public static void Subscription_Send(System.IntPtr subscription)
        {
            SkPromo_Subscription_Send(subscription);
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern bool SkPromo_Subscription_WasSent(System.IntPtr subscription);

        public static bool Subscription_WasSent(System.IntPtr subscription)
        {
            return SkPromo_Subscription_WasSent(subscription);
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_Subscription_Reset(System.IntPtr subscription);

        public static void Subscription_Reset(System.IntPtr subscription)
        {
            SkPromo_Subscription_Reset(subscription);
        }

        /// <summary>
        /// Add and Remove receive the native handle of a SubscriptionEventHandler; the Subscription
        /// wrapper locks the managed wrapper before adding it and unlocks it only after removing
        /// it, keeping the handle valid in between.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_Subscription_AddEventHandler(System.IntPtr subscription, System.IntPtr handler);

        public static void Subscription_AddEventHandler(System.IntPtr subscription, System.IntPtr handler)
        {
            SkPromo_Subscription_AddEventHandler(subscription, handler);
        }
        
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_Subscription_RemoveEventHandler(System.IntPtr subscription, System.IntPtr handler);

        public static void Subscription_RemoveEventHandler(System.IntPtr subscription, System.IntPtr handler)
        {
            SkPromo_Subscription_RemoveEventHandler(subscription, handler);
        }

#endregion

#region IRating

        /// <summary>
        /// Rate, ShowRatePrompt and Reset return nothing; WasRated is the only call in this group
        /// that reads rating state back.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_Rating_Rate(System.IntPtr rating);

        public static void Rating_Rate(System.IntPtr rating)
        {
            SkPromo_Rating_Rate(rating);
        }
        
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_Rating_ShowRatePrompt(System.IntPtr rating);

        public static void Rating_ShowRatePrompt(System.IntPtr rating)
        {
            SkPromo_Rating_ShowRatePrompt(rating);
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern bool SkPromo_Rating_WasRated(System.IntPtr rating);

        public static bool Rating_WasRated(System.IntPtr rating)
        {
            return SkPromo_Rating_WasRated(rating);
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_Rating_Reset(System.IntPtr rating);

        public static void Rating_Reset(System.IntPtr rating)
        {
            SkPromo_Rating_Reset(rating);
        }
#endregion

#region IReporting
        /// <summary>
        /// data goes through the default string marshaller, not the UTF-8 helper used for directory
        /// paths, so its encoding follows the platform's Ansi mapping.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_Reporting_ReportEvent(System.IntPtr reporting, string data);

        public static void Reporting_ReportEvent(System.IntPtr reporting, string data)
        {
            SkPromo_Reporting_ReportEvent(reporting, data);
        }
#endregion

#region IStore
        /// <summary>
        /// Each store request returns a pointer-sized native value that Utilities.ConvertValue
        /// turns into a RequestId, so callers never see it as a raw IntPtr.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_Store_Purchase(System.IntPtr store, string productId);

        public static RequestId Store_Purchase(System.IntPtr store, string productId)
        {
            return Utilities.ConvertValue<RequestId, System.IntPtr>(SkPromo_Store_Purchase(store, productId));
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_Store_RestorePurchases(System.IntPtr store);

        public static RequestId Store_RestorePurchases(System.IntPtr store)
        {
            return Utilities.ConvertValue<RequestId, System.IntPtr>(SkPromo_Store_RestorePurchases(store));
        }

        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_Store_GetProductDetails(System.IntPtr store, string productId);

        public static RequestId Store_GetProductDetails(System.IntPtr store, string productId)
        {
            return Utilities.ConvertValue<RequestId, System.IntPtr>(SkPromo_Store_GetProductDetails(store, productId));
        }

        /// <summary>
        /// The list variant binds to a separate export, SkPromo_Store_GetProductDetailsList, but is
        /// exposed as an overload of Store_GetProductDetails; the string array uses the default
        /// array marshaller, so each element is converted the same way as a single productId.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_Store_GetProductDetailsList(System.IntPtr store, string[] productIds);

        public static RequestId Store_GetProductDetails(System.IntPtr store, string[] productIds)
        {
            return Utilities.ConvertValue<RequestId, System.IntPtr>(SkPromo_Store_GetProductDetailsList(store, productIds));
        }

        /// <summary>
        /// DispatchEvents takes the handle of a store event handler; the Store wrapper creates one
        /// just for this call and destroys it as soon as the native call returns.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern void SkPromo_Store_DispatchEvents(System.IntPtr store, System.IntPtr handler);

        public static void Store_DispatchEvents(System.IntPtr store, System.IntPtr handler)
        {
            SkPromo_Store_DispatchEvents(store, handler);
        }
#endregion

#region IStoreInfo
        /// <summary>
        /// The native getter returns a pointer to text that Utilities.StringFromNativeUtf8 turns
        /// into a managed string; nothing here frees that pointer, so its memory stays under the
        /// native side's control.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_StoreInfo_GetActivePaywallID(System.IntPtr ptr);

        public static string StoreInfo_GetActivePaywallID(System.IntPtr storeInfo)
        {
            var ptr = SkPromo_StoreInfo_GetActivePaywallID(storeInfo);
            return Utilities.StringFromNativeUtf8(ptr);
        }

        /// <summary>
        /// The price drop value is an Int32 passed through unchanged, with no scaling or range
        /// check in this layer.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.Int32 SkPromo_StoreInfo_GetPriceDrop(System.IntPtr ptr);

        public static System.Int32 StoreInfo_GetPriceDrop(System.IntPtr storeInfo)
        {
            return SkPromo_StoreInfo_GetPriceDrop(storeInfo);
        }
#endregion

#region IProductDetails
        /// <summary>
        /// Every string getter in this region follows the store info pattern: read the returned
        /// pointer with StringFromNativeUtf8 and leave its memory alone. ProductDetails calls all
        /// of them once in its constructor.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_ProductDetails_GetProductId(System.IntPtr ptr);
        
        public static string ProductDetails_GetProductId(System.IntPtr details)
        {
            var ptr = SkPromo_ProductDetails_GetProductId(details);
            return Utilities.StringFromNativeUtf8(ptr);
        }
        
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_ProductDetails_GetTitle(System.IntPtr ptr);
        
        public static string ProductDetails_GetTitle(System.IntPtr details)
        {
            var ptr = SkPromo_ProductDetails_GetTitle(details);
            return Utilities.StringFromNativeUtf8(ptr);
        }
        
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_ProductDetails_GetDescription(System.IntPtr ptr);
        
        public static string ProductDetails_GetDescription(System.IntPtr details)
        {
            var ptr = SkPromo_ProductDetails_GetDescription(details);
            return Utilities.StringFromNativeUtf8(ptr);
        }
        
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_ProductDetails_GetPriceString(System.IntPtr ptr);
        
        public static string ProductDetails_GetPriceString(System.IntPtr details)
        {
            var ptr = SkPromo_ProductDetails_GetPriceString(details);
            return Utilities.StringFromNativeUtf8(ptr);
        }
        
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_ProductDetails_GetCurrencyUnit(System.IntPtr ptr);
        
        public static string ProductDetails_GetCurrencyUnit(System.IntPtr details)
        {
            var ptr = SkPromo_ProductDetails_GetCurrencyUnit(details);
            return Utilities.StringFromNativeUtf8(ptr);
        }
        
        /// <summary>
        /// The price comes back as a 32-bit float, so a value such as 0.99 is held only
        /// approximately; the separate PriceString getter returns the text form.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.Single SkPromo_ProductDetails_GetPrice(System.IntPtr ptr);
        
        public static System.Single ProductDetails_GetPrice(System.IntPtr details)
        {
            return SkPromo_ProductDetails_GetPrice(details);
        }
        
        /// <summary>
        /// The purchase date arrives as a raw UInt64; ProductDetails treats zero as no purchase and
        /// any other value as seconds since the Unix epoch in UTC.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.UInt64 SkPromo_ProductDetails_GetPurchaseDate(System.IntPtr ptr);
        
        public static System.UInt64 ProductDetails_GetPurchaseDate(System.IntPtr details)
        {
            return SkPromo_ProductDetails_GetPurchaseDate(details);
        }
        
        /// <summary>
        /// Same read-only pattern as the other string getters: the native pointer is read into a
        /// new managed string and not freed.
        /// </summary>
        [DllImport("EvneNorUnity", CallingConvention = CallingConvention.StdCall)]
        static extern System.IntPtr SkPromo_ProductDetails_GetToken(System.IntPtr ptr);
        
        public static string ProductDetails_GetToken(System.IntPtr details)
        {
            var ptr = SkPromo_ProductDetails_GetToken(details);
            return Utilities.StringFromNativeUtf8(ptr);
        }
#endregion

        #endregion
    }
}
