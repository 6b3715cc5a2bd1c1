/*
 * Receives a panel's dismissal and the string id of a pressed button.
 */
namespace EvneNor.Bridge.API
{
	public interface IUIEventHandler
	{
		void OnDismiss ();
		void OnButtonPressed (string id);
	}
}
