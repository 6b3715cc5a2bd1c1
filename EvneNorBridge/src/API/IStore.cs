/*
 * Each store request returns a RequestId at once; results reach the caller only through
 * DispatchEvents and the handler passed to it.
 */
namespace EvneNor.Bridge.API
{
	public interface IStore
	{
		RequestId Purchase (string productId);
		RequestId RestorePurchases ();
		RequestId GetProductDetails (string productId);
		RequestId GetProductDetails (string[] productIds);
		void DispatchEvents (IStoreEventHandler handler);
	}
}
