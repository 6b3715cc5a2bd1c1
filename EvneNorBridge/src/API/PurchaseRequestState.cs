/*
 * Outcome of a purchase given to OnPurchaseFinished: purchased, restored, failed or cancelled.
 */
namespace EvneNor.Bridge.API
{
	public enum PurchaseRequestState : int
	{
		Purchased = 0,
		Restored = 1,
		Failed = 2,
		Cancelled = 3
	}
}
