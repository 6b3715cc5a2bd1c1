/// <summary>
/// Index into the six-slot special cost arrays: slot 0 is water (not used by name), Tool is the cash
/// given back. Tnt is TNT.
/// </summary>
public enum SpecialResourceType
{
	Time = 1,
	Tool = 2,
	Score = 3,
	TNT = 4,
	Oxygen = 5,
	Tnt = TNT,
}
