/*
 * Receives store results tagged with their RequestId; restore and detail callbacks arrive one
 * product at a time, with hasNext marking more to follow, and each returns a bool.
 */
namespace EvneNor.Bridge.API
{
	public interface IStoreEventHandler
	{
		void OnPurchaseFinished (RequestId requestId, string productId, PurchaseRequestState type, string extraMessage);
		bool OnRestoreProduct (RequestId requestId, string productId, bool hasNext, string extraMessage);
		bool OnProductDetails (RequestId requestId, string productId, IProductDetails details, bool hasNext, string extraMessage);
	}
}
