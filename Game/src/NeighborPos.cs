/// <summary>
/// Where a neighbour lies from a field, for Field.getNeighbor.
/// </summary>
public enum NeighborPos
{
	LeftBottom
}
