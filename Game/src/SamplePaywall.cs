/*
 * Supplies MockStore, an IStore that fakes store replies after a random delay, and PromoPaywall,
 * an IMGUI panel that requests a purchase, a restore or product details for one product id and
 * shows the outcome. PromoPaywall takes its store when enabled and calls DispatchEvents every
 * Update with itself as the IStoreEventHandler, so replies arrive through its three callbacks.
 * MockStore refuses new requests while one is pending, and the paywall disables its buttons while
 * CurrentRequest is set; callbacks that reach a final answer clear it.
 */
using System;
using UnityEngine;
using EvneNor.Bridge;
using EvneNor.Bridge.API;

/// <summary>
/// Mock Store implementation. This can be used for testing in editor mode.
/// </summary>
class MockStore : IStore
{
    /// <summary>
    /// The pending reply as a closure over the request's arguments; null means no request is
    /// pending.
    /// </summary>
    private ReponseDelegate m_Response;
    /// <summary>
    /// Seconds left before the pending reply fires, counted down in DispatchEvents.
    /// </summary>
    private float m_ResponseTimeout;
    private int m_NextRequestId = 1;
    /// <summary>
    /// Non-empty while a request is pending; each request method refuses to start another until
    /// DispatchEvents clears it.
    /// </summary>
    private RequestId m_RequestId = RequestId.Empty;

    public RequestId Purchase(string productId)
    {
        // A null or empty id is refused without starting a request, and the caller sees
        // RequestId.Empty.
        if (m_RequestId != RequestId.Empty || String.IsNullOrEmpty(productId))
        {
            return RequestId.Empty;
        }

        m_RequestId = this.GetNextRequestId();

        m_Response = handler => this.HandlePurchase(handler, productId);
        m_ResponseTimeout = UnityEngine.Random.Range(3f, 5f);

        return m_RequestId;
    }

    public RequestId RestorePurchases()
    {
        if (m_RequestId != RequestId.Empty)
        {
            return RequestId.Empty;
        }

        m_RequestId = this.GetNextRequestId();

        m_Response = this.HandleRestorePurchase;
        m_ResponseTimeout = UnityEngine.Random.Range(1f, 2.5f);

        return m_RequestId;
    }

    public RequestId GetProductDetails(string productId)
    {
        // The single id is wrapped in an array, so a null id is refused by the entry check in the
        // array overload.
        return this.GetProductDetails(new string[] { productId });
    }

    public RequestId GetProductDetails(string[] productIds)
    {
        if (m_RequestId != RequestId.Empty || productIds.Length == 0)
        {
            return RequestId.Empty;
        }

        // One null or empty entry refuses the whole request, for example {"a", ""}.
        foreach (string productId in productIds)
        {
            if (String.IsNullOrEmpty(productId))
            {
                return RequestId.Empty;
            }
        }

        m_RequestId = this.GetNextRequestId();

        m_Response = handler => this.HandleGetProductDetails(handler, productIds);
        m_ResponseTimeout = UnityEngine.Random.Range(3f, 5f);

        return m_RequestId;
    }

    public void DispatchEvents(IStoreEventHandler handler)
    {
        if (m_Response == null)
        {
            return;
        }

        // The countdown uses frame time, so it needs one call per frame; a 3.2-second timeout at
        // 60 fps fires after about 192 calls.
        m_ResponseTimeout -= Time.deltaTime;
        if (m_ResponseTimeout > 0)
        {
            return;
        }

        // Pending state is cleared before the reply runs, so a handler can start a new request
        // from inside the callback without being refused.
        ReponseDelegate response = m_Response;

        m_RequestId = RequestId.Empty;
        m_Response = null;
        m_ResponseTimeout = 0;

        response(handler);
    }

    private void HandlePurchase(IStoreEventHandler handler, string productId)
    {
        handler.OnPurchaseFinished(m_RequestId, productId, PurchaseRequestState.Purchased, null);
    }

    private void HandleRestorePurchase(IStoreEventHandler handler)
    {
        // A single final entry with a null product id and hasNext false restores nothing, which
        // PromoPaywall reports as "Purchase record not found."
        handler.OnRestoreProduct(m_RequestId, null, false, null);
    }

    private void HandleGetProductDetails(IStoreEventHandler handler, string[] productIds)
    {
        var productDetails = new ProductDetails();
        // Iteration stops as soon as the handler returns false; after the first id the details
        // object is null, so the null check skips the assignment and later ids are reported with
        // null details.
        foreach (string productId in productIds)
        {
            if (productDetails != null)
            {
                productDetails.ProductId = productId;
            }

            bool hasNext = handler.OnProductDetails(m_RequestId, productId, productDetails, true, null);

            if (!hasNext)
            {
                return;
            }

            productDetails = null;
        }

        // A null id with hasNext false marks the end of the list and is reached only when the
        // handler kept returning true.
        handler.OnProductDetails(m_RequestId, null, null, false, null);
    }

    private RequestId GetNextRequestId()
    {
        // Post-increment means the first request wraps 1 and the next 2, so the counter gives each
        // request a new number.
        return Utilities.ConvertValue<RequestId, IntPtr>(new IntPtr(m_NextRequestId++));
    }

    class ProductDetails : IProductDetails
    {
        /// <summary>
        /// Every mock product gets these fixed values; only ProductId is set per request, and Token
        /// stays null.
        /// </summary>
        public ProductDetails()
        {
            Title = "Mock title";
            Description = "Mock description";
            PriceString = "6,99€";

            CurrencyUnit = "€";
            Price = 6.99f;

            PurchaseDate = new DateTime(2014, 12, 2, 16, 12, 44, DateTimeKind.Utc);

            Token = null;
        }

        public string CurrencyUnit { get; set; }

        public string Description { get; set; }

        public float Price { get; set; }

        public string PriceString { get; set; }

        public string ProductId { get; set; }

        public DateTime? PurchaseDate { get; set; }

        public string Title { get; set; }

        public string Token { get; set; }
    }

    /// <summary>
    /// The signature of the closures stored in m_Response.
    /// </summary>
    private delegate void ReponseDelegate(IStoreEventHandler handler);
}

/// <summary>
/// Paywall that shows how to make purchases using the <see cref="EvneNorClient"/> SDK.
/// </summary>
public class PromoPaywall : MonoBehaviour, IStoreEventHandler
{
    /// <summary>
    /// Set in the inspector; if it is empty, OnGUI shows an error box instead of the paywall.
    /// </summary>
    public string ProductID;

    private IStore Store;
    /// <summary>
    /// Details from the last successful lookup; while null, every field shows the placeholder text.
    /// </summary>
    private IProductDetails ProductDetails;
    /// <summary>
    /// Non-empty while a reply is awaited, which disables the three request buttons.
    /// </summary>
    private RequestId CurrentRequest = RequestId.Empty;
    private string Status = "(unknown status)";

    private bool HasProductID
    {
        get
        {
            return !string.IsNullOrEmpty(this.ProductID);
        }
    }

    private bool HasStore
    {
        get { return this.Store != null; }
    }

    private bool HasRequest
    {
        get { return this.CurrentRequest != RequestId.Empty; }
    }

    // Use this for initialization.
    public void Start()
    {
    }

    private void OnEnable()
    {
        // Use Store property to get the Bridge store instance.
        this.Store = EvneNorClient.Store;
    }

    private void OnDisable()
    {
        // Without a store, Update stops dispatching and OnGUI shows the unavailable message; a
        // pending CurrentRequest is left as it was.
        this.Store = null;
    }

    private void OnGUI()
    {
        // - standard button layout variables

        int x = 10;
        int y = 10;
        int width = 140;
        // Without a mouse the buttons are twice as tall, 80 instead of 40.
        int height = Input.mousePresent ? 40 : 80;
        int spacing = 10;

        int xstep = width + spacing;
        int ystep = 0;

        // - layout buttons

        if (GUI.Button(new Rect(x, y, width, height), "Back"))
        {
            // Disabling the component triggers OnDisable, which drops the store.
            this.enabled = false;
        }

        // - paywall layout variables

        int pad = 10;
        int pad2 = 2 * pad;

        int fieldWidth = 140;
        // Row height is the label line height plus its vertical margin, rounded to the nearest
        // pixel by adding 0.5 before truncation.
        int fieldHeight = (int)(GUI.skin.label.lineHeight + GUI.skin.label.margin.vertical + 0.5f);

        int detailsLabelWidth = 140;

        // ystep is 0, so the value column starts 140 to the right and rows are exactly fieldHeight
        // apart.
        int detailsLabelxstep = detailsLabelWidth + ystep;
        int detailsLabelystep = fieldHeight + ystep;

        Rect paywallRect = new Rect();
        // Three buttons plus two gaps plus side padding: 140*3 + 10*2 + 10*2 = 460.
        paywallRect.width = width * 3 + spacing * 2 + pad * 2;
        // A provisional height used only to place the status box below the button row; it is
        // replaced once the details box is placed.
        paywallRect.height = height + spacing;

        Rect buttonStatus = new Rect();
        buttonStatus.width = paywallRect.width - pad2;
        buttonStatus.height = fieldHeight + pad2;

        buttonStatus.x = pad;
        buttonStatus.y = paywallRect.height + spacing;

        Rect productDetails = new Rect();
        productDetails.width = paywallRect.width - pad2;
        productDetails.height = fieldHeight * 8 + ystep * (8 - 1) + pad2;

        productDetails.x = pad;
        productDetails.y = buttonStatus.yMax + spacing;
        
        // With a mouse and fieldHeight 20: status at y 60 and 40 high, details at y 110 and 180
        // high, ending at 290, so the panel is 300 high.
        paywallRect.height = productDetails.yMax + spacing;
        
        paywallRect.x = (Screen.width - paywallRect.width) / 2;
        paywallRect.y = (Screen.height - paywallRect.height) / 2;

        // The panel plus 60 pixels of margin fills the screen height; 720 / (300 + 60) gives a
        // scale of 2.
        float paywallRatioScale = Screen.height / (paywallRect.height + pad2 * 3);

        Vector3 paywallPivot = new Vector3((paywallRect.xMax + paywallRect.xMin) * 0.5f, (paywallRect.yMax + paywallRect.yMin) * 0.5f, 0);

        // Translating to the pivot, scaling and translating back scales about the panel centre, so
        // it stays centred; the Back button was drawn before this matrix is assigned.
        GUI.matrix =
            Matrix4x4.TRS(paywallPivot, Quaternion.identity, Vector3.one) *
            Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(paywallRatioScale, paywallRatioScale, 1)) *
            Matrix4x4.TRS(-paywallPivot, Quaternion.identity, Vector3.one)
        ;

        // - layout paywall

        if (this.HasProductID && this.HasStore)
        {
            GUI.BeginGroup(paywallRect, String.Empty, "box");

            x = pad;
            y = pad;

            if (this.HasRequest)
            {
                // With GUI disabled the three buttons ignore clicks while a request is pending.
                GUI.enabled = false;
            }

            if (GUI.Button(new Rect(x, y, width, height), "Purchase\n" + this.ProductID))
            {
                this.Purchase();
            }

            if (GUI.Button(new Rect(x + xstep, y, width, height), "Restore"))
            {
                this.RestorePurchases();
            }

            if (GUI.Button(new Rect(x + xstep * 2, y, width, height), "Get Product Details"))
            {
                this.GetProductDetails();
            }

            if (this.HasRequest)
            {
                GUI.enabled = true;
            }

            GUIStyle lineBoxStyle = new GUIStyle(GUI.skin.box);
            lineBoxStyle.alignment = TextAnchor.MiddleCenter;

            GUI.Label(buttonStatus, this.Status, lineBoxStyle);

            GUI.BeginGroup(productDetails, String.Empty, "box");

            // With the 460-wide panel the details box is 440 wide, leaving 440 - 140 - 30 = 270
            // for values.
            int detailsValueWidth = (int)productDetails.width - detailsLabelWidth - pad * 3;

            string stringPlaceholder = @"(press ""Get Product Details"" to fetch info)";

            string productDetailsProductId = stringPlaceholder;
            string productDetailsTitle = stringPlaceholder;
            string productDetailsDescription = stringPlaceholder;
            string productDetailsPriceString = stringPlaceholder;
            string productDetailsPrice = stringPlaceholder;
            string productDetailsCurrencyUnit = stringPlaceholder;
            string productDetailsPurchaseDate = stringPlaceholder;
            string productDetailsToken = stringPlaceholder;

            if (this.ProductDetails != null)
            {
                productDetailsProductId = this.ProductDetails.ProductId;

                productDetailsTitle = this.ProductDetails.Title != null ? this.ProductDetails.Title : "(not available)";
                productDetailsDescription = this.ProductDetails.Description != null ? this.ProductDetails.Description : "(not available)";

                productDetailsPriceString = this.ProductDetails.PriceString != null ? this.ProductDetails.PriceString : "(not available)";
                // A price of exactly zero is shown as not available.
                productDetailsPrice = this.ProductDetails.Price != 0 ? this.ProductDetails.Price.ToString() : "(not available)";
                productDetailsCurrencyUnit = this.ProductDetails.CurrencyUnit != null ? this.ProductDetails.CurrencyUnit : "(not available)";

                productDetailsPurchaseDate = this.ProductDetails.PurchaseDate != null ? this.ProductDetails.PurchaseDate.ToString() : "(not available)";
                productDetailsToken = this.ProductDetails.Token != null ? this.ProductDetails.Token : "(not available)";
            }

            // we don't want to use scroll views so go through the hassle of hand-layouting our visual fields
            int curx = pad;
            int cury = pad;

            GUI.Label(new Rect(curx, cury, detailsLabelWidth, fieldHeight), "Product ID:");
            GUI.Label(new Rect(curx + detailsLabelxstep, cury, detailsValueWidth, fieldHeight), productDetailsProductId); cury += detailsLabelystep;

            GUI.Label(new Rect(curx, cury, detailsLabelWidth, fieldHeight), "Title:");
            GUI.Label(new Rect(curx + detailsLabelxstep, cury, detailsValueWidth, fieldHeight), productDetailsTitle); cury += detailsLabelystep;

            GUI.Label(new Rect(curx, cury, detailsLabelWidth, fieldHeight), "Description:");
            GUI.Label(new Rect(curx + detailsLabelxstep, cury, detailsValueWidth, fieldHeight), productDetailsDescription); cury += detailsLabelystep;

            GUI.Label(new Rect(curx, cury, detailsLabelWidth, fieldHeight), "Price String:");
            GUI.Label(new Rect(curx + detailsLabelxstep, cury, detailsValueWidth, fieldHeight), productDetailsPriceString); cury += detailsLabelystep;

            GUI.Label(new Rect(curx, cury, detailsLabelWidth, fieldHeight), "Price:");
            GUI.Label(new Rect(curx + detailsLabelxstep, cury, detailsValueWidth, fieldHeight), productDetailsPrice); cury += detailsLabelystep;

            GUI.Label(new Rect(curx, cury, detailsLabelWidth, fieldHeight), "Currency Unit:");
            GUI.Label(new Rect(curx + detailsLabelxstep, cury, detailsValueWidth, fieldHeight), productDetailsCurrencyUnit); cury += detailsLabelystep;

            GUI.Label(new Rect(curx, cury, detailsLabelWidth, fieldHeight), "Purchase Date:");
            GUI.Label(new Rect(curx + detailsLabelxstep, cury, detailsValueWidth, fieldHeight), productDetailsPurchaseDate); cury += detailsLabelystep;

            GUI.Label(new Rect(curx, cury, detailsLabelWidth, fieldHeight), "Token:");
            GUI.Label(new Rect(curx + detailsLabelxstep, cury, detailsValueWidth, fieldHeight), productDetailsToken); cury += detailsLabelystep;

            GUI.EndGroup();

            GUI.EndGroup();
        }
        else if (this.HasStore)
        {
            // product id is not set error message
            GUI.Label(paywallRect, "Product ID was not set.", "box");
        }
        else
        {
            // store is not available message
            GUI.Label(paywallRect, "Store is not available.", "box");
        }
    }

    public void Update()
    {
        if (this.HasStore)
        {
            this.Store.DispatchEvents(this);
        }
    }

    private void Purchase()
    {
        // A refused request returns RequestId.Empty, so the buttons stay enabled and the status
        // shows the failure.
        this.CurrentRequest = this.Store.Purchase(this.ProductID);

        if (this.CurrentRequest != RequestId.Empty)
        {
            this.Status = "Requesting purchase...";
        }
        else
        {
            this.Status = "Purchase request failed.";
        }
    }

    private void RestorePurchases()
    {
        this.CurrentRequest = this.Store.RestorePurchases();

        if (this.CurrentRequest != RequestId.Empty)
        {
            this.Status = "Requesting purchases restore...";
        }
        else
        {
            this.Status = "Purchases restore request failed.";
        }
    }

    private void GetProductDetails()
    {
        this.CurrentRequest = this.Store.GetProductDetails(this.ProductID);

        if (this.CurrentRequest != RequestId.Empty)
        {
            this.Status = "Requesting product details...";
        }
        else
        {
            this.Status = "Product details request failed.";
        }
    }

    public void OnPurchaseFinished(RequestId requestId, string productId, PurchaseRequestState type, string extraMessage)
    {
        this.Status = "Purchase finished with status " + type.ToString();

        if (extraMessage != null)
        {
            this.Status += "\nDetails: " + extraMessage;
        }

        // Any purchase result ends the request and re-enables the buttons.
        this.CurrentRequest = RequestId.Empty;
    }

    public bool OnRestoreProduct(RequestId requestId, string productId, bool hasNext, string extraMessage)
    {
        // A matching id ends the request and returns false to stop further entries; a non-matching
        // entry with more to come returns true, and the last non-matching entry reports not found.
        if (productId != null && productId == this.ProductID)
        {
            this.Status = "Purchase restored.";

            if (extraMessage != null)
            {
                this.Status += "\nDetails: " + extraMessage;
            }

            this.CurrentRequest = RequestId.Empty;

            return false;
        }
        else if (!hasNext)
        {
            this.Status = "Purchase record not found.";

            if (extraMessage != null)
            {
                this.Status += "\nDetails: " + extraMessage;
            }

            this.CurrentRequest = RequestId.Empty;
        }

        return true;
    }

    public bool OnProductDetails(RequestId requestId, string productId, IProductDetails details, bool hasNext, string extraMessage)
    {
        // On a match the details object is kept by reference for OnGUI to display; the return
        // values follow the same pattern as OnRestoreProduct.
        if (productId != null && productId == this.ProductID)
        {
            this.Status = "Found product info.";
            this.CurrentRequest = RequestId.Empty;

            this.ProductDetails = details;

            return false;
        }
        else if (!hasNext)
        {
            this.Status = "Product info not found.";
            this.CurrentRequest = RequestId.Empty;
        }

        return true;
    }
}
