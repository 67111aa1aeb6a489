namespace CYEAISquadHelper
{
	/// <summary>
	/// What the computer opponent sent a squad to do. NONE, the default, is a plain move order as
	/// a human player gives it. The task goes with the squad (and the part that splits off it) to
	/// the end of its path; the opponent reads it back to count who is already on the way where.
	/// </summary>
	public enum TASK
	{
		NONE,
		// Take a free or enemy tile.
		TAKE_TILE,
		// Take the building on a tile; it recruits for the side that holds it.
		TAKE_BUILDING,
		// Take a resource tile; a squad standing on it gathers the resource.
		TAKE_RESOURCE,
		// Fight the enemy squads on a tile.
		ATTACK,
		// Reinforce a squad or building of the army that an enemy stronger than it stands by.
		DEFEND,
		// Join a bigger squad of the army to attack together later.
		GATHER
	}
}
