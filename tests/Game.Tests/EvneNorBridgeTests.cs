using System.Runtime.InteropServices;
using EvneNor.Bridge;
using EvneNor.Bridge.API;
using EvneNor.Bridge.API.Internal;
using EvneNor.Bridge.Wrapper;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The bridge loading the SDK's stand-in library (stubs/EvneNorUnity): the bridge's own rules.
/// </summary>
public class EvneNorBridgeTests
{
	// Each test makes its own bridge. Its client hands the native side a new callback table, which
	// stays live as the client is never disposed, so a client disposed elsewhere does not leave
	// these tests, or the ones after them, without callbacks.
	static IEvneNorBridge NewBridge()
	{
		Type type = typeof(IEvneNorBridge).Assembly.GetType("EvneNor.Bridge.Generic.EvneNorBridge", true);
		return (IEvneNorBridge)Activator.CreateInstance(type);
	}

	// The stand-in draws nothing, so the client needs no renderer.
	static IClient NewClient()
	{
		IClient client = NewBridge().Client;
		Assert.True(client.Initialize(null, "test-game", DataFolder.Path, DataFolder.Path, DataFolder.Path));
		return client;
	}

	class StoreEvents : IStoreEventHandler
	{
		public List<string> Events = new List<string>();
		public List<RequestId> Ids = new List<RequestId>();

		public void OnPurchaseFinished(RequestId requestId, string productId, PurchaseRequestState type, string extraMessage)
		{
			Ids.Add(requestId);
			Events.Add("purchase " + productId + " " + type);
		}

		public bool OnRestoreProduct(RequestId requestId, string productId, bool hasNext, string extraMessage)
		{
			Ids.Add(requestId);
			Events.Add("restore " + (productId ?? "none") + (hasNext ? " more" : " end"));
			return true;
		}

		public bool OnProductDetails(RequestId requestId, string productId, IProductDetails details, bool hasNext, string extraMessage)
		{
			Ids.Add(requestId);
			Events.Add("details " + (productId ?? "none") + (details == null ? " null" : " found") + (hasNext ? " more" : " end"));
			return true;
		}
	}

	class SubscriptionEvents : ISubscriptionEventHandler
	{
		public List<string> Events = new List<string>();

		public void OnWillSend() { Events.Add("will send"); }
		public void OnWasSent() { Events.Add("sent"); }
		public void OnSendFailed(string error) { Events.Add("failed " + error); }
		public void OnSendCancelled() { Events.Add("cancelled"); }
		public void OnWasReset() { Events.Add("reset"); }
	}

	[Fact]
	public void Utf8StringsCrossBothWays()
	{
		string text = "Vollversion_é€😀";
		IStore store = NewClient().Store;
		store.Purchase(text);
		var events = new StoreEvents();
		store.DispatchEvents(events);
		Assert.Equal("purchase " + text + " Failed", Assert.Single(events.Events));

		// The native side counts and copies bytes, which the bridge's own UTF-8 decoding relies on.
		IntPtr source = Marshal.StringToCoTaskMemUTF8(text);
		int length = Natives.StrLen(source);
		IntPtr copy = Marshal.AllocCoTaskMem(length + 1);
		Utilities.CopyMemory(copy, source, length + 1);
		Assert.Equal(System.Text.Encoding.UTF8.GetByteCount(text), length);
		Assert.Equal(text, Marshal.PtrToStringUTF8(copy));
		Marshal.FreeCoTaskMem(copy);
		Marshal.FreeCoTaskMem(source);
	}

	[Fact]
	public void RequestIdsAreEqualByHandleAndComeBackWithTheirResults()
	{
		IStore store = NewClient().Store;
		RequestId purchase = store.Purchase("full_version");
		RequestId restore = store.RestorePurchases();
		Assert.True(purchase != RequestId.Empty && restore != RequestId.Empty && purchase != restore);
		Assert.Equal(RequestId.Empty, store.Purchase(""));
		Assert.False(RequestId.Empty.Equals(IntPtr.Zero));

		var events = new StoreEvents();
		store.DispatchEvents(events);
		Assert.Equal(new[] { purchase, restore }, events.Ids);
	}

	[Fact]
	public void EventsFindTheHandlerByItsNativeHandleAndRemovalFindsItByTheHandler()
	{
		IClient client = NewClient();
		ISubscription newsletter = client.Newsletter;
		var first = new SubscriptionEvents();
		var second = new SubscriptionEvents();
		newsletter.AddEventHandler(first);
		newsletter.AddEventHandler(second);
		newsletter.Send();
		client.Update();
		newsletter.RemoveEventHandler(first);
		// Gone from the cache now, so a second removal finds nothing and is ignored.
		newsletter.RemoveEventHandler(first);
		client.Update();
		newsletter.RemoveEventHandler(second);

		Assert.Equal(new[] { "will send" }, first.Events);
		Assert.Equal(new[] { "will send", "failed offline: sending failed" }, second.Events);
	}

	[Fact]
	public void DisposingTwiceIsHarmlessAndLeavesNoClient()
	{
		IEvneNorBridge bridge = NewBridge();
		bridge.Dispose();
		Assert.Null(bridge.Client);
		bridge.Dispose();
		Assert.Null(bridge.Client);
		// The disposed client handed the native side an empty table; give it a live one again.
		NewBridge();
	}
}
