/// <summary>
/// An object that sets its texts (and fonts) for the current language when asked.
/// </summary>
public interface ILocalizable
{
	void Localize();
}
