/*
 * Four evaluation modes with fixed values 0 to 3: call, wait, continue and group.
 */
namespace GameEngine2
{
	public enum EvaluationType
	{
		eCall = 0,
		eWait = 1,
		eContinue = 2,
		eGroup = 3
	}
}
