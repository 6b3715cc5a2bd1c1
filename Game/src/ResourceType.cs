/// <summary>
/// Index into the five-slot resource arrays (costs, gains, ResourceManager's stock), in the
/// order Tool, Seed, Wood, Rock, Cash. The upper-case names are the same four resources.
/// </summary>
public enum ResourceType
{
	Tool,
	Seed,
	Wood,
	Rock,
	Cash,
	TOOL = Tool,
	SEED = Seed,
	WOOD = Wood,
	ROCK = Rock,
}
