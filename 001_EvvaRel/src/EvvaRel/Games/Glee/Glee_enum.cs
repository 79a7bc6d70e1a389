/*
 * Declares animation states, critics prize kinds and projectile types for this game.
 */
namespace EvvaRel.Games.Glee
{
	public enum AnimState
	{
		NONE,
		DANCE,
		FALL
	}

	public enum CriticsPrizeType
	{
		FREESPIN,
		MULTIPLIER,
		CHIPS
	}

	public enum ProjectileType
	{
		WATERMELON,
		CABBAGE,
		TOMATO,
		NONE
	}
}
