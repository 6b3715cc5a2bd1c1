/*
 * Controls a rating flow: rate now, show a prompt, reset, and report whether rating happened.
 */
namespace EvneNor.Bridge.API
{
	public interface IRating
	{
		void Rate ();
		void ShowRatePrompt ();
		void Reset ();
		bool WasRated { get; }
	}
}
