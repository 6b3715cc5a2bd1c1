/*
 * Exposes the active paywall ID and a PriceDrop number as read-only store info.
 */
namespace EvneNor.Bridge.API
{
	public interface IStoreInfo
	{
		string ActivePaywallID { get; }
		int PriceDrop { get; }
	}
}
