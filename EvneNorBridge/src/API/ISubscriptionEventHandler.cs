/*
 * Callbacks for a subscription's send cycle: before sending, success, failure with error,
 * cancellation, reset.
 */
namespace EvneNor.Bridge.API
{
	public interface ISubscriptionEventHandler
	{
		void OnWillSend ();
		void OnWasSent ();
		void OnSendFailed (string error);
		void OnSendCancelled ();
		void OnWasReset ();
	}
}
