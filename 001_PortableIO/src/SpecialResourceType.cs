/// <summary>
/// Index into the six-slot special cost arrays; slot 2 is not used by name. Tnt is TNT.
/// </summary>
public enum SpecialResourceType
{
	Tool = 0,
	Time = 1,
	Score = 3,
	TNT = 4,
	Oxygen = 5,
	Tnt = TNT,
}
