/// <summary>
/// Island kinds: none as zero, then one and two.
/// </summary>
public enum _island_type {
	ISLAND_NONE = 0,
	ISLAND_ONE,
	ISLAND_TWO
}
