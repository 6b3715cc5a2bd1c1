/*
 * A sendable, resettable subscription that reports WasSent and notifies any registered
 * ISubscriptionEventHandler.
 */
namespace EvneNor.Bridge.API
{
	public interface ISubscription
	{
		void Send ();
		void Reset ();

		void AddEventHandler (ISubscriptionEventHandler eventHandler);
		void RemoveEventHandler (ISubscriptionEventHandler eventHandler);

		bool WasSent { get; }
	}
}
