/// <summary>
/// Ground materials; game_params matches each name except unknown against material names.
/// </summary>
public enum material_type {
	unknown = 0,
	peat,
	grass,
	water,
	wood,
	metal,
	ice,
	stone,
	sand
}
