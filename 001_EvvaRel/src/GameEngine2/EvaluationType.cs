/*
 * Enumerates three evaluation kinds: eCall, eWait and eGroup.
 */
namespace GameEngine2
{
	public enum EvaluationType
	{
		eCall,
		eWait,
		eGroup
	}
}
