/// <summary>
/// The resource kinds a field-bound supplier can hand out; 0 is none of them.
/// </summary>
public enum FieldAttribute
{
	TYPE_TOOLS = 1,
	TYPE_SEEDS,
	TYPE_WOOD,
	TYPE_ROCKS
}
