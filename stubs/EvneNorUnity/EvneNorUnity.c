/*
 * Stand-in for the promotion and store SDK's native library (EvneNorUnity), not the SDK: a plain
 * offline library exporting the SkPromo_* functions that EvneNorBridge/src/Wrapper/Natives.cs
 * imports, calling back through the table that the bridge registers with SkPromo_SetDelegates.
 * It initialises; dashboards and more-games screens show nothing and can be dismissed; a purchase
 * finishes Failed, restore finds nothing, product details are not found; Rate marks the rating
 * done; a subscription's Send reports that it will send, then that sending failed. Nothing makes
 * a purchase succeed.
 *
 * Calls: StdCall is the plain C convention on x86-64 and Arm64 Linux. A managed bool crosses as a
 * 4-byte int. Strings cross as NUL-terminated UTF-8 both ways: those passed in belong to the
 * caller for the length of the call only, so what is kept is copied; those handed out belong to
 * this library.
 * Timing: store results wait for SkPromo_Store_DispatchEvents, with the handler given there; UI
 * and subscription events are reported from SkPromo_Update, never inside the call that caused
 * them.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define SK_EXPORT __attribute__((visibility("default")))

typedef struct { int32_t X, Y, W, H; } SkRect;
typedef struct { float M[16]; } SkMatrix4;
typedef struct { int32_t Value; } SkColor;

/* Delegates.VTable: 21 function pointers in this order. A zero entry is never called. */
typedef struct {
	int32_t (*Host_GetWidth)(void);
	int32_t (*Host_GetHeight)(void);
	void (*Display_BeginScene)(void);
	void (*Display_EndScene)(void);
	void (*Display_SetBlendMode)(int32_t mode);
	void *(*Display_CreateImage)(int32_t width, int32_t height, int32_t format, void *data, int32_t size);
	int32_t (*Display_UpdateImage)(void *image, SkRect rect, void *data, int32_t size);
	void (*Display_DestroyImage)(void *image);
	void (*Display_DrawImage)(void *image, SkMatrix4 matrix, SkRect rect, SkColor color);
	void (*Display_DrawPrimitive)(void *image, SkMatrix4 matrix, void *vertices, void *texCoords, void *colors, int32_t vertexCount);
	void (*Display_DrawPrimitiveIndexed)(void *image, SkMatrix4 matrix, void *vertices, void *texCoords, void *colors, int32_t vertexCount, void *indices, int32_t indexCount);
	void (*UI_OnDismiss)(void *handler);
	void (*UI_OnButtonPress)(void *handler, const char *id);
	void (*Subscription_OnWillSend)(void *handler);
	void (*Subscription_OnWasSent)(void *handler);
	void (*Subscription_OnSendFailed)(void *handler, const char *error);
	void (*Subscription_OnSendCancelled)(void *handler);
	void (*Subscription_OnWasReset)(void *handler);
	void (*Store_OnPurchaseFinished)(void *handler, intptr_t requestId, const char *productId, int32_t type, const char *extraMessage);
	int32_t (*Store_OnRestoreProduct)(void *handler, intptr_t requestId, const char *productId, int32_t hasNext, const char *extraMessage);
	int32_t (*Store_OnProductDetails)(void *handler, intptr_t requestId, const char *productId, void *details, int32_t hasNext, const char *extraMessage);
} SkDelegates;

/* PurchaseRequestState */
enum { SK_PURCHASED = 0, SK_RESTORED = 1, SK_FAILED = 2, SK_CANCELLED = 3 };

/* KeyCode, KeyState */
enum { SK_KEY_ESCAPE = 1, SK_KEY_PRESS = 0 };

typedef struct SkUI {
	int32_t Visible;
	int32_t Dismissed;
	/* 1: dismissed, to be reported; 2: due in the Update now running */
	int32_t DismissPending;
	void *Handler;
	struct SkUI *Next;
} SkUI;

enum { SK_SEND_IDLE, SK_SEND_REQUESTED, SK_SEND_WILL_SEND_REPORTED };

typedef struct {
	int32_t SendState;
	int32_t ResetPending;
	void **Handlers;
	int Count;
	int Capacity;
} SkSubscription;

enum { SK_REQUEST_PURCHASE, SK_REQUEST_RESTORE, SK_REQUEST_DETAILS };

typedef struct SkRequest {
	int Kind;
	intptr_t Id;
	char *ProductId;
	struct SkRequest *Next;
} SkRequest;

/* Native event handlers carry nothing: the bridge finds its managed handler by their address. */
typedef struct { int32_t Unused; } SkHandler;

static SkDelegates g_Delegates;
static int32_t g_Initialized;
static SkUI *g_UIs;
static SkSubscription g_Newsletter;
static SkSubscription g_TellAFriend;
static int32_t g_WasRated;
static int32_t g_Rating, g_Reporting, g_Store, g_StoreInfo;
static SkRequest *g_Requests;
static intptr_t g_NextRequestId = 1;

static const char OFFLINE_NOT_PURCHASED[] = "offline: the store cannot be reached, nothing was purchased";
static const char OFFLINE_NOTHING_RESTORED[] = "offline: no purchases to restore";
static const char OFFLINE_NO_DETAILS[] = "offline: product details not found";
static const char OFFLINE_NOT_SENT[] = "offline: sending failed";

static char *CopyString(const char *s)
{
	size_t len = strlen(s) + 1;
	char *copy = malloc(len);
	if (copy)
		memcpy(copy, s, len);
	return copy;
}

static void FreeRequests(void)
{
	while (g_Requests) {
		SkRequest *next = g_Requests->Next;
		free(g_Requests->ProductId);
		free(g_Requests);
		g_Requests = next;
	}
}

SK_EXPORT int32_t SkPromo_SetDelegates(SkDelegates delegates)
{
	g_Delegates = delegates;
	return 1;
}

SK_EXPORT void SkPromo_CopyMemory(void *dest, const void *source, int32_t size)
{
	memmove(dest, source, (size_t)size);
}

/* Length in bytes up to the terminator. */
SK_EXPORT int32_t SkPromo_StrLen(const char *str)
{
	return (int32_t)strlen(str);
}

/* Drops what has not been reported yet. UIs stay until the bridge releases them. */
static void DropPending(void)
{
	FreeRequests();
	g_Newsletter.SendState = SK_SEND_IDLE;
	g_Newsletter.ResetPending = 0;
	g_TellAFriend.SendState = SK_SEND_IDLE;
	g_TellAFriend.ResetPending = 0;
	for (SkUI *ui = g_UIs; ui; ui = ui->Next)
		ui->DismissPending = 0;
}

/*
 * Any non-empty game id initialises, starting with nothing pending; the language and the folders
 * are not needed offline.
 */
SK_EXPORT int32_t SkPromo_Initialize(const char *gameId, const char *langId, const char *dataDir, const char *cacheDir, const char *assetsDir)
{
	(void)langId; (void)dataDir; (void)cacheDir; (void)assetsDir;
	if (!gameId || !gameId[0])
		return 0;
	DropPending();
	g_Initialized = 1;
	return 1;
}

SK_EXPORT void SkPromo_Finalize(void)
{
	g_Initialized = 0;
	DropPending();
}

/* Nothing runs in the background to pause. */
SK_EXPORT void SkPromo_Pause(void)
{
}

SK_EXPORT void SkPromo_Resume(void)
{
}

static SkUI *CreateUI(void)
{
	if (!g_Initialized)
		return NULL;
	SkUI *ui = calloc(1, sizeof(SkUI));
	if (!ui)
		return NULL;
	ui->Visible = 1;
	ui->Next = g_UIs;
	g_UIs = ui;
	return ui;
}

/* Both screens are empty: the offline stand-in has no dashboard and no games to show. */
SK_EXPORT void *SkPromo_CreateDashboard(void)
{
	return CreateUI();
}

SK_EXPORT void *SkPromo_CreateMoreGames(void)
{
	return CreateUI();
}

SK_EXPORT void SkPromo_ReleaseUI(SkUI *ui)
{
	for (SkUI **link = &g_UIs; *link; link = &(*link)->Next) {
		if (*link == ui) {
			*link = ui->Next;
			free(ui);
			return;
		}
	}
}

SK_EXPORT void *SkPromo_GetNewsletter(void)
{
	return g_Initialized ? &g_Newsletter : NULL;
}

SK_EXPORT void *SkPromo_GetTellAFriend(void)
{
	return g_Initialized ? &g_TellAFriend : NULL;
}

SK_EXPORT void *SkPromo_GetRating(void)
{
	return g_Initialized ? &g_Rating : NULL;
}

SK_EXPORT void *SkPromo_GetReporting(void)
{
	return g_Initialized ? &g_Reporting : NULL;
}

SK_EXPORT void *SkPromo_GetStore(void)
{
	return g_Initialized ? &g_Store : NULL;
}

SK_EXPORT void *SkPromo_GetStoreInfo(void)
{
	return g_Initialized ? &g_StoreInfo : NULL;
}

static void *CreateHandler(void)
{
	return calloc(1, sizeof(SkHandler));
}

static void RemoveHandler(SkSubscription *subscription, void *handler)
{
	for (int i = 0; i < subscription->Count; ++i) {
		if (subscription->Handlers[i] == handler) {
			memmove(&subscription->Handlers[i], &subscription->Handlers[i + 1], (size_t)(subscription->Count - i - 1) * sizeof(void *));
			--subscription->Count;
			return;
		}
	}
}

/* A destroyed handler is forgotten wherever it is still set, so no event reaches it later. */
static void DestroyHandler(void *handler)
{
	if (!handler)
		return;
	for (SkUI *ui = g_UIs; ui; ui = ui->Next) {
		if (ui->Handler == handler)
			ui->Handler = NULL;
	}
	RemoveHandler(&g_Newsletter, handler);
	RemoveHandler(&g_TellAFriend, handler);
	free(handler);
}

SK_EXPORT void *SkPromo_UIEventHandler_Create(void)
{
	return CreateHandler();
}

SK_EXPORT void SkPromo_UIEventHandler_Destroy(void *handler)
{
	DestroyHandler(handler);
}

SK_EXPORT void *SkPromo_SubscriptionEventHandler_Create(void)
{
	return CreateHandler();
}

SK_EXPORT void SkPromo_SubscriptionEventHandler_Destroy(void *handler)
{
	DestroyHandler(handler);
}

SK_EXPORT void *SkPromo_StoreEventHandler_Create(void)
{
	return CreateHandler();
}

SK_EXPORT void SkPromo_StoreEventHandler_Destroy(void *handler)
{
	DestroyHandler(handler);
}

/* The screen closes at once; its handler hears OnDismiss on the next Update. */
SK_EXPORT void SkPromo_UI_Dismiss(SkUI *ui)
{
	if (ui->Dismissed)
		return;
	ui->Dismissed = 1;
	ui->Visible = 0;
	ui->DismissPending = 1;
}

/* Nothing is drawn. */
SK_EXPORT int32_t SkPromo_UI_Render(SkUI *ui)
{
	(void)ui;
	return 0;
}

SK_EXPORT void SkPromo_UI_SetVisible(SkUI *ui, int32_t show)
{
	ui->Visible = show ? 1 : 0;
}

SK_EXPORT int32_t SkPromo_UI_IsVisible(SkUI *ui)
{
	return ui->Visible;
}

/* Escape dismisses the screen; no other input has anything to reach. */
SK_EXPORT int32_t SkPromo_UI_OnKey(SkUI *ui, int32_t code, int32_t state)
{
	if (code != SK_KEY_ESCAPE || ui->Dismissed)
		return 0;
	if (state == SK_KEY_PRESS)
		SkPromo_UI_Dismiss(ui);
	return 1;
}

SK_EXPORT int32_t SkPromo_UI_OnChar(SkUI *ui, uint32_t codePoint)
{
	(void)ui; (void)codePoint;
	return 0;
}

SK_EXPORT int32_t SkPromo_UI_OnPointer(SkUI *ui, int32_t x, int32_t y, int32_t button, int32_t state, int32_t src)
{
	(void)ui; (void)x; (void)y; (void)button; (void)state; (void)src;
	return 0;
}

SK_EXPORT int32_t SkPromo_UI_OnPointerMove(SkUI *ui, int32_t x, int32_t y)
{
	(void)ui; (void)x; (void)y;
	return 0;
}

SK_EXPORT void SkPromo_UI_SetEventHandler(SkUI *ui, void *handler)
{
	ui->Handler = handler;
}

SK_EXPORT void *SkPromo_UI_GetEventHandler(SkUI *ui)
{
	return ui->Handler;
}

/* Offline nothing is ever sent: Update reports OnWillSend, and OnSendFailed on the Update after. */
SK_EXPORT void SkPromo_Subscription_Send(SkSubscription *subscription)
{
	if (subscription->SendState == SK_SEND_IDLE)
		subscription->SendState = SK_SEND_REQUESTED;
}

SK_EXPORT int32_t SkPromo_Subscription_WasSent(SkSubscription *subscription)
{
	(void)subscription;
	return 0;
}

/* Drops a send under way; Update reports OnWasReset. */
SK_EXPORT void SkPromo_Subscription_Reset(SkSubscription *subscription)
{
	subscription->SendState = SK_SEND_IDLE;
	subscription->ResetPending = 1;
}

SK_EXPORT void SkPromo_Subscription_AddEventHandler(SkSubscription *subscription, void *handler)
{
	if (subscription->Count == subscription->Capacity) {
		int capacity = subscription->Capacity ? subscription->Capacity * 2 : 4;
		void **handlers = realloc(subscription->Handlers, (size_t)capacity * sizeof(void *));
		if (!handlers)
			return;
		subscription->Handlers = handlers;
		subscription->Capacity = capacity;
	}
	subscription->Handlers[subscription->Count++] = handler;
}

SK_EXPORT void SkPromo_Subscription_RemoveEventHandler(SkSubscription *subscription, void *handler)
{
	RemoveHandler(subscription, handler);
}

SK_EXPORT void SkPromo_Rating_Rate(void *rating)
{
	(void)rating;
	g_WasRated = 1;
}

/* Offline there is no prompt to show. */
SK_EXPORT void SkPromo_Rating_ShowRatePrompt(void *rating)
{
	(void)rating;
}

SK_EXPORT int32_t SkPromo_Rating_WasRated(void *rating)
{
	(void)rating;
	return g_WasRated;
}

SK_EXPORT void SkPromo_Rating_Reset(void *rating)
{
	(void)rating;
	g_WasRated = 0;
}

/* Offline the event goes nowhere. */
SK_EXPORT void SkPromo_Reporting_ReportEvent(void *reporting, const char *data)
{
	(void)reporting; (void)data;
}

/* Queues a request and returns its id, never 0 (0 is RequestId.Empty: the request failed). */
static intptr_t AddRequest(int kind, const char *productId)
{
	if (!g_Initialized)
		return 0;
	SkRequest *request = calloc(1, sizeof(SkRequest));
	if (!request)
		return 0;
	request->Kind = kind;
	request->Id = g_NextRequestId++;
	request->ProductId = productId ? CopyString(productId) : NULL;
	SkRequest **last = &g_Requests;
	while (*last)
		last = &(*last)->Next;
	*last = request;
	return request->Id;
}

SK_EXPORT intptr_t SkPromo_Store_Purchase(void *store, const char *productId)
{
	(void)store;
	if (!productId || !productId[0])
		return 0;
	return AddRequest(SK_REQUEST_PURCHASE, productId);
}

SK_EXPORT intptr_t SkPromo_Store_RestorePurchases(void *store)
{
	(void)store;
	return AddRequest(SK_REQUEST_RESTORE, NULL);
}

SK_EXPORT intptr_t SkPromo_Store_GetProductDetails(void *store, const char *productId)
{
	(void)store;
	if (!productId || !productId[0])
		return 0;
	return AddRequest(SK_REQUEST_DETAILS, productId);
}

/* No count crosses with the array, and no product is found anyway, so it is not read. */
SK_EXPORT intptr_t SkPromo_Store_GetProductDetailsList(void *store, const char **productIds)
{
	(void)store;
	if (!productIds)
		return 0;
	return AddRequest(SK_REQUEST_DETAILS, NULL);
}

/*
 * Answers every queued request through handler, in order: a purchase finishes Failed for its
 * product; restore and product details each end at once with no product (null id, no next).
 * Requests made from inside a callback wait for the next dispatch.
 */
SK_EXPORT void SkPromo_Store_DispatchEvents(void *store, void *handler)
{
	(void)store;
	if (!handler)
		return;
	SkRequest *request = g_Requests;
	g_Requests = NULL;
	while (request) {
		switch (request->Kind) {
		case SK_REQUEST_PURCHASE:
			if (g_Delegates.Store_OnPurchaseFinished)
				g_Delegates.Store_OnPurchaseFinished(handler, request->Id, request->ProductId, SK_FAILED, OFFLINE_NOT_PURCHASED);
			break;
		case SK_REQUEST_RESTORE:
			if (g_Delegates.Store_OnRestoreProduct)
				g_Delegates.Store_OnRestoreProduct(handler, request->Id, NULL, 0, OFFLINE_NOTHING_RESTORED);
			break;
		case SK_REQUEST_DETAILS:
			if (g_Delegates.Store_OnProductDetails)
				g_Delegates.Store_OnProductDetails(handler, request->Id, NULL, NULL, 0, OFFLINE_NO_DETAILS);
			break;
		}
		SkRequest *next = request->Next;
		free(request->ProductId);
		free(request);
		request = next;
	}
}

/* No paywall is active and no price drop is known. */
SK_EXPORT const char *SkPromo_StoreInfo_GetActivePaywallID(void *storeInfo)
{
	(void)storeInfo;
	return "";
}

SK_EXPORT int32_t SkPromo_StoreInfo_GetPriceDrop(void *storeInfo)
{
	(void)storeInfo;
	return 0;
}

/* No product details are ever handed out; these answer as for an empty one. */
SK_EXPORT const char *SkPromo_ProductDetails_GetProductId(void *details)
{
	(void)details;
	return "";
}

SK_EXPORT const char *SkPromo_ProductDetails_GetTitle(void *details)
{
	(void)details;
	return "";
}

SK_EXPORT const char *SkPromo_ProductDetails_GetDescription(void *details)
{
	(void)details;
	return "";
}

SK_EXPORT const char *SkPromo_ProductDetails_GetPriceString(void *details)
{
	(void)details;
	return "";
}

SK_EXPORT const char *SkPromo_ProductDetails_GetCurrencyUnit(void *details)
{
	(void)details;
	return "";
}

SK_EXPORT float SkPromo_ProductDetails_GetPrice(void *details)
{
	(void)details;
	return 0.0f;
}

/* 0: not purchased. */
SK_EXPORT uint64_t SkPromo_ProductDetails_GetPurchaseDate(void *details)
{
	(void)details;
	return 0;
}

SK_EXPORT const char *SkPromo_ProductDetails_GetToken(void *details)
{
	(void)details;
	return "";
}

static int IsRegistered(SkSubscription *subscription, void *handler)
{
	for (int i = 0; i < subscription->Count; ++i) {
		if (subscription->Handlers[i] == handler)
			return 1;
	}
	return 0;
}

enum { SK_EVENT_WAS_RESET, SK_EVENT_WILL_SEND, SK_EVENT_SEND_FAILED };

/*
 * Tells every handler of subscription about one event. The list is copied first, since a callback
 * may add or remove handlers (one removed meanwhile is skipped) or hand over another table.
 */
static void Notify(SkSubscription *subscription, int event)
{
	int count = subscription->Count;
	if (count == 0)
		return;
	void **handlers = malloc((size_t)count * sizeof(void *));
	if (!handlers)
		return;
	memcpy(handlers, subscription->Handlers, (size_t)count * sizeof(void *));
	for (int i = 0; i < count; ++i) {
		if (!IsRegistered(subscription, handlers[i]))
			continue;
		switch (event) {
		case SK_EVENT_WAS_RESET:
			if (g_Delegates.Subscription_OnWasReset)
				g_Delegates.Subscription_OnWasReset(handlers[i]);
			break;
		case SK_EVENT_WILL_SEND:
			if (g_Delegates.Subscription_OnWillSend)
				g_Delegates.Subscription_OnWillSend(handlers[i]);
			break;
		case SK_EVENT_SEND_FAILED:
			if (g_Delegates.Subscription_OnSendFailed)
				g_Delegates.Subscription_OnSendFailed(handlers[i], OFFLINE_NOT_SENT);
			break;
		}
	}
	free(handlers);
}

static void UpdateSubscription(SkSubscription *subscription)
{
	if (subscription->ResetPending) {
		subscription->ResetPending = 0;
		Notify(subscription, SK_EVENT_WAS_RESET);
	}
	if (subscription->SendState == SK_SEND_REQUESTED) {
		subscription->SendState = SK_SEND_WILL_SEND_REPORTED;
		Notify(subscription, SK_EVENT_WILL_SEND);
	} else if (subscription->SendState == SK_SEND_WILL_SEND_REPORTED) {
		subscription->SendState = SK_SEND_IDLE;
		Notify(subscription, SK_EVENT_SEND_FAILED);
	}
}

/*
 * Reports the events due: each dismissed screen's OnDismiss, then each subscription's next step.
 * Screens dismissed during this Update are reported on the next one. The list of screens is
 * searched afresh after each callback, since the callback may release screens.
 */
SK_EXPORT void SkPromo_Update(void)
{
	if (!g_Initialized)
		return;
	for (SkUI *ui = g_UIs; ui; ui = ui->Next) {
		if (ui->DismissPending)
			ui->DismissPending = 2;
	}
	for (;;) {
		SkUI *ui = g_UIs;
		while (ui && ui->DismissPending != 2)
			ui = ui->Next;
		if (!ui)
			break;
		ui->DismissPending = 0;
		if (ui->Handler && g_Delegates.UI_OnDismiss)
			g_Delegates.UI_OnDismiss(ui->Handler);
	}
	UpdateSubscription(&g_Newsletter);
	UpdateSubscription(&g_TellAFriend);
}
