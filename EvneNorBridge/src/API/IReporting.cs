/*
 * Sends one reporting event, given as a single data string.
 */
namespace EvneNor.Bridge.API
{
	public interface IReporting
	{
		void ReportEvent (string data);
	}
}
