/// <summary>
/// Kind of creature; indexes ResourceManager's ten creature lists and the first ten cost slots.
/// </summary>
public enum HumanResourceType
{
	Worker,
	Waterguy,
	Ghosthunter,
	Securityguard,
	Animalhunter,
	Demoguy,
	Burglar,
	InsectGuy,
	Diver,
	None,
}
