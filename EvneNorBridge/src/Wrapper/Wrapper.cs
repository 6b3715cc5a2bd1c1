/*
 * Adapts the raw native handles from Natives to the interfaces in EvneNor.Bridge.API: each wrapper
 * keeps one IntPtr and forwards every member to the matching Natives call, except ProductDetails,
 * which copies all values out of its handle once. Event handlers take a separate path:
 * NativeEventHandler creates a native handler handle, pairs it with the managed handler and
 * registers the pair in NativeEventHandlerCache so it can be found from either side. Subscription
 * and UI handlers are locked with a GCHandle until removed or replaced, while a store handler
 * lives for one DispatchEvents call.
 */
using EvneNor.Bridge.API;
using System;
using System.Runtime.InteropServices;

namespace EvneNor.Bridge.Wrapper
{
    /// <summary>
    /// Every member is a direct call on the stored handle, so WasRated is read from the native side
    /// on each access and never cached.
    /// </summary>
    internal class Rating : IRating
    {
        System.IntPtr m_Native = System.IntPtr.Zero;
        
        internal Rating(System.IntPtr native)
        {
            m_Native = native;
        }
        
        public void Rate()
        {
            Natives.Rating_Rate(m_Native);
        }

        public void ShowRatePrompt()
        {
            Natives.Rating_ShowRatePrompt(m_Native);
        }

        public void Reset()
        {
            Natives.Rating_Reset(m_Native);
        }

        public bool WasRated
        {
            get {
                return Natives.Rating_WasRated(m_Native);
            }
        }
    }
    
    /// <summary>
    /// Snapshot of a native product details handle: every value is read once in the constructor and
    /// the handle is not kept, so later native changes do not show here and the object does not
    /// depend on the handle afterwards.
    /// </summary>
    internal class ProductDetails : IProductDetails
    {
        internal ProductDetails(System.IntPtr native)
        {
            ProductId = Natives.ProductDetails_GetProductId(native);
            Title = Natives.ProductDetails_GetTitle(native);
            Description = Natives.ProductDetails_GetDescription(native);
            PriceString = Natives.ProductDetails_GetPriceString(native);
            CurrencyUnit = Natives.ProductDetails_GetCurrencyUnit(native);
            Price = Natives.ProductDetails_GetPrice(native);
            // A raw value of zero leaves PurchaseDate null; any other value counts as seconds
            // after the Unix epoch in UTC, so 86400 becomes one day after the epoch, and a value
            // beyond the DateTime range makes AddSeconds throw ArgumentOutOfRangeException,
            // failing the constructor.
            var pd = Natives.ProductDetails_GetPurchaseDate(native);
            if (pd != 0)
            {
                var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                PurchaseDate = epoch.AddSeconds(pd);
            }
            
            Token = Natives.ProductDetails_GetToken(native);
        }
        
        /// <summary>
        /// The unique product id
        /// </summary>
        public string ProductId { get; private set; }
        
        /// <summary>
        /// Product title in a human readable format
        /// </summary>
        public string Title { get; private set; }
        
        /// <summary>
        /// Product description in a human readable format
        /// </summary>
        public string Description { get; private set; }
        
        /// <summary>
        /// The formatted price (base price + currency)
        /// </summary>
        public string PriceString { get; private set; }
        
        /// <summary>
        /// Unit of the currency
        /// </summary>
        public string CurrencyUnit { get; private set; }
        
        /// <summary>
        /// The base price
        /// </summary>
        public Single Price { get; private set; }
        
        /// <summary>
        /// The date of purchase. Null if no purchase was done
        /// </summary>
        public DateTime? PurchaseDate { get; private set; }
        
        /// <summary>
        /// String representation of a piece of information that the user can send to identify the purchase
        /// </summary>
        public string Token { get; private set; }
    }
    
    /// <summary>
    /// Request methods return the RequestId from the native call directly; no request state is kept
    /// on the managed side.
    /// </summary>
    internal class Store : IStore
    {
        System.IntPtr m_Native = System.IntPtr.Zero;

        internal Store(System.IntPtr native)
        {
            m_Native = native;
        }

        public RequestId Purchase(string productId)
        {
            return Natives.Store_Purchase(m_Native, productId);
        }

        public RequestId RestorePurchases()
        {
            return Natives.Store_RestorePurchases(m_Native);
        }

        public RequestId GetProductDetails(String productId)
        {
            return Natives.Store_GetProductDetails(m_Native, productId);
        }

        public RequestId GetProductDetails(string[] productIds)
        {
            return Natives.Store_GetProductDetails(m_Native, productIds);
        }

        public void DispatchEvents(IStoreEventHandler handler)
        {
            // The wrapper lives only for this call: the local variable keeps it reachable until
            // Dispose runs after the native call, so it needs no Lock, and Dispose then destroys
            // the native handler and takes it out of the cache.
            StoreEventHandler eventHandler = new StoreEventHandler(handler);
            Natives.Store_DispatchEvents(m_Native, eventHandler.Native);
            eventHandler.Dispose();
        }
    }

    /// <summary>
    /// Both properties query the native side on every read; ActivePaywallID builds a new managed
    /// string each time.
    /// </summary>
    internal class StoreInfo : IStoreInfo
    {
        System.IntPtr m_Native = System.IntPtr.Zero;

        internal StoreInfo(System.IntPtr native)
        {
            m_Native = native;
        }

        public string ActivePaywallID
        {
            get {
                return Natives.StoreInfo_GetActivePaywallID(m_Native);
            }
        }

        public System.Int32 PriceDrop
        {
            get {
                return Natives.StoreInfo_GetPriceDrop(m_Native);
            }
        }
    }

    internal class Reporting : IReporting
    {
        System.IntPtr m_Native = System.IntPtr.Zero;

        internal Reporting(System.IntPtr native)
        {
            m_Native = native;
        }

        /// <summary>
        /// data is passed through as-is, with no formatting or validation in this layer.
        /// </summary>
        public void ReportEvent(string data)
        {
            Natives.Reporting_ReportEvent(m_Native, data);
        }
    }

    internal class Subscription : ISubscription
    {
        System.IntPtr m_Native = System.IntPtr.Zero;
        
        internal Subscription(System.IntPtr native)
        {
            m_Native = native;
        }
        
        public void Send()
        {
            Natives.Subscription_Send(m_Native);
        }

        public void Reset()
        {
            Natives.Subscription_Reset(m_Native);
        }

        public void AddEventHandler(ISubscriptionEventHandler eventHandler)
        {
            // Each call creates a new wrapper and native handler, even when the same managed
            // handler is added twice; no field here holds the wrapper afterwards, so the GCHandle
            // from Lock is what keeps it from being collected and finalized, which would destroy
            // the native handle.
            var sei = new SubscriptionEventHandler(eventHandler);
            sei.Lock();
            Natives.Subscription_AddEventHandler(m_Native, sei.Native);
        }

        public void RemoveEventHandler(ISubscriptionEventHandler eventHandler)
        {
            // The wrapper is looked up in NativeEventHandlerCache by its managed handler; if none
            // is found, for example for a handler that was never added, nothing happens.
            var sei = NativeEventHandler<ISubscriptionEventHandler>.FromHandler(eventHandler);
            if (sei != null)
            {
                // Detaching from the subscription comes before Dispose destroys the native handle,
                // so the subscription never holds a destroyed handle; Unlock frees the GCHandle so
                // the wrapper can be collected.
                Natives.Subscription_RemoveEventHandler(m_Native, sei.Native);
                sei.Unlock();
                sei.Dispose();
            }
        }

        public bool WasSent
        {
            get
            {
                return Natives.Subscription_WasSent(m_Native);
            }
        }
    }

    /// <summary>
    /// Base for wrappers that pair a managed handler of type T with a native handler handle. The
    /// handle is created in the constructor through the subclass's AllocateHandle and destroyed
    /// once by Dispose, from an explicit call or the finalizer, and the instance is registered with
    /// NativeEventHandlerCache when constructed and unregistered on Dispose.
    /// </summary>
    internal abstract class NativeEventHandler<T> : System.IDisposable where T:class
    {
        /// <summary>
        /// Allocated by Lock; while allocated it keeps this instance reachable from a GC root, so
        /// the finalizer cannot run.
        /// </summary>
        private System.Runtime.InteropServices.GCHandle m_Handle;
        private bool m_Disposed = false;
        
        protected abstract System.IntPtr AllocateHandle();
        protected abstract void FreeHandle(System.IntPtr nativeHandle);
        
        public static NativeEventHandler<T> FromHandler(T eventHandler)
        {
            return NativeEventHandlerCache.FromHandler<T>(eventHandler);
        }
        
        public static NativeEventHandler<T> FromNativeHandle(System.IntPtr nativeHandle)
        {
            return NativeEventHandlerCache.FromNativeHandle<T>(nativeHandle);
        }
        
        public NativeEventHandler(T eventHandler)
        {
            // AllocateHandle is virtual and runs from the base constructor before any subclass
            // constructor body, so overrides must not rely on subclass fields; the shown overrides
            // only call a Natives factory.
            m_NativeHandler = this.AllocateHandle();
            m_EventHandler = eventHandler;
            // Registration comes last, after both fields are set, so a cache lookup finds a
            // wrapper whose Native and Handler are already filled in.
            NativeEventHandlerCache.Add(this);
        }

        /// <summary>
        /// Runs only for wrappers that were never disposed and are no longer locked; it goes
        /// through the same Dispose path, freeing the native handle.
        /// </summary>
        ~NativeEventHandler()
        {
            Dispose();
        }

        public void Dispose()
        {
            // The flag turns repeat calls, such as an explicit Dispose followed later by the
            // finalizer, into no-ops.
            if (m_Disposed)
                return;
            
            m_Disposed = true;
            if (m_NativeHandler != System.IntPtr.Zero)
            {
                this.FreeHandle(m_NativeHandler);
                // The field is zeroed so Native reports zero once the handle has been destroyed.
                m_NativeHandler = System.IntPtr.Zero;
            }   
            NativeEventHandlerCache.Remove(this);
        }

        public System.Runtime.InteropServices.GCHandle Lock()
        {
            // Lock is idempotent: a second call returns the existing handle instead of allocating
            // another.
            if (!m_Handle.IsAllocated)
                m_Handle = System.Runtime.InteropServices.GCHandle.Alloc(this);
            return m_Handle;
        }
        
        public void Unlock()
        {
            if (!m_Handle.IsAllocated)
                return;
            
            // Free clears the field's handle in place, so IsAllocated becomes false and a second
            // Unlock returns early.
            m_Handle.Free();
        }
        
        /// <summary>
        /// Returns a copy of the struct; calling Free on that copy would not clear m_Handle, which
        /// Lock and Unlock check.
        /// </summary>
        public System.Runtime.InteropServices.GCHandle GetHandle()
        {
            return m_Handle;
        }

        T m_EventHandler = default(T);

        public T Handler { get { return m_EventHandler; } }

        System.IntPtr m_NativeHandler = System.IntPtr.Zero;

        public System.IntPtr Native { get { return m_NativeHandler; } }
    }

    /// <summary>
    /// Each subclass only supplies the matching Create and Destroy natives; lifetime, cache
    /// registration and locking all come from the base class.
    /// </summary>
    internal class StoreEventHandler: NativeEventHandler<IStoreEventHandler>
    {
        public StoreEventHandler(IStoreEventHandler eventHandler):
            base(eventHandler)
        {

        }

        protected override System.IntPtr AllocateHandle()
        {
            return Natives.StoreEventHandler_Create();
        }

        protected override void FreeHandle(System.IntPtr nativeHandle)
        {
            Natives.StoreEventHandler_Destroy(nativeHandle);
        }
    }

    internal class UIEventHandler: NativeEventHandler<IUIEventHandler>
    {
        public UIEventHandler(IUIEventHandler eventHandler):
            base(eventHandler)
        {
            
        }

        protected override System.IntPtr AllocateHandle()
        {
            return Natives.UIEventHandler_Create();
        }

        protected override void FreeHandle(System.IntPtr nativeHandle)
        {
            Natives.UIEventHandler_Destroy(nativeHandle);
        }
    }

    internal class SubscriptionEventHandler : NativeEventHandler<ISubscriptionEventHandler>
    {
        public SubscriptionEventHandler(ISubscriptionEventHandler eventHandler):
            base(eventHandler)
        {

        }
        
        protected override System.IntPtr AllocateHandle()
        {
            return Natives.SubscriptionEventHandler_Create();
        }
        
        protected override void FreeHandle(System.IntPtr nativeHandle)
        {
            Natives.SubscriptionEventHandler_Destroy(nativeHandle);
        }
    }
    
    /// <summary>
    /// Owns a native UI handle and at most one UIEventHandler; Dispose releases both, and the
    /// handler field changes only through the EventHandler setter.
    /// </summary>
    internal class UI : IUI, System.IDisposable
    {
        UIEventHandler m_EventHandler;
        System.IntPtr m_NativeUI = System.IntPtr.Zero;
        
        public UI(System.IntPtr nativeUI)
        {
            m_NativeUI = nativeUI;
        }
        
        public void Dispose()
        {
            // The UI is released before its handler is destroyed, so the native UI never refers to
            // a destroyed handler.
            if (System.IntPtr.Zero != m_NativeUI)
            {
                Natives.ReleaseUI(m_NativeUI);
                m_NativeUI = System.IntPtr.Zero;
            }
            if (m_EventHandler != null)
            {
                m_EventHandler.Unlock();
                m_EventHandler.Dispose();
                m_EventHandler = null;
            }
        }

        public void Dismiss()
        {
            Natives.UI_Dismiss(m_NativeUI);
        }

        public System.Int32 Render()
        {
            return Natives.UI_Render(m_NativeUI);
        }

        public void SetVisible(bool show)
        {
            Natives.UI_SetVisible(m_NativeUI, show);
        }

        public bool IsVisible
        {
            get
            {
                // IsVisible is the only member that checks for a zero handle, so after Dispose it
                // returns false without a native call; the other members still forward the zero
                // handle.
                return m_NativeUI != System.IntPtr.Zero && Natives.UI_IsVisible(m_NativeUI);
            }
        }

        public bool OnKey(KeyCode code, KeyState state)
        {
            return Natives.UI_OnKey(m_NativeUI, code, state);
        }

        public bool OnChar(System.UInt32 codePoint)
        {
            return Natives.UI_OnChar(m_NativeUI, codePoint);
        }

        public bool OnPointer(System.Int32 x, System.Int32 y, Button button, ButtonState state, PointerSource src)
        {
            return Natives.UI_OnPointer(m_NativeUI, x, y, button, state, src);
        }

        public bool OnPointerMove(System.Int32 x, System.Int32 y)
        {
            return Natives.UI_OnPointerMove(m_NativeUI, x, y);
        }

        public IUIEventHandler EventHandler 
        {
            get 
            {
                // The getter returns the managed handler given to the setter, not its wrapper, and
                // reads it from the field without a native call.
                if (m_EventHandler != null)
                    return m_EventHandler.Handler;

                return null;
            }     
            set 
            {
                // Unlock previous handler (may be NULL)
                if (value != null)
                {
                    // The new wrapper is created and locked before it is installed, and the
                    // previous one is unlocked and disposed only after UI_SetEventHandler points
                    // the native UI at the new handle, so the UI never refers to a destroyed
                    // handler.
                    UIEventHandler handler = new UIEventHandler(value);
                    handler.Lock();
                    UIEventHandler previous = m_EventHandler;
                    m_EventHandler = handler;
                    Natives.UI_SetEventHandler(m_NativeUI, handler.Native);
                    if (previous != null)
                    {
                        previous.Unlock();
                        previous.Dispose();
                    }
                }
                else if (m_EventHandler != null)
                {
                    // Setting null detaches the native side with IntPtr.Zero before destroying the
                    // handler; setting null when no handler is set changes nothing.
                    Natives.UI_SetEventHandler(m_NativeUI, System.IntPtr.Zero);
                    m_EventHandler.Unlock();
                    m_EventHandler.Dispose();
                    m_EventHandler = null;
                }
            }       
        }
    }
}
