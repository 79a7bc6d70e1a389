/*
 * Declares bomb kinds, panda poses, an internal two-state flight status and ordered saucer
 * animation steps; NUMBER equals 8, the count of entries before it.
 */
namespace EvvaRel.Games.Panda
{
	public enum BombType
	{
		BOMB1,
		BOMB2,
		BOMB3,
		FREEZE
	}


	public enum PandaPose
	{
		IDLE,
		WIN,
		FIRE,
		FROZEN,
		LOSE
	}

	internal enum FlightState
	{
		IN_PORT,
		IN_FLIGHT
	}

	public enum SaucerAnim
	{
		INTRO,
		IDLEDOWN,
		MOVEUP,
		IDLEUP,
		MOVEUPAGAIN,
		MOVEDOWN,
		IDLEDOWN2,
		OUTROGATORWINS,
		NUMBER
	}
}
