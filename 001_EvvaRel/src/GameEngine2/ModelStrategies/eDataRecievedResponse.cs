/*
 * Three data-reception outcomes: none with clear, none with leave, or received.
 */
namespace GameEngine2.ModelStrategies
{
	public enum eDataRecievedResponse
	{
		eNoDataRecievedClear,
		eNoDataRecievedLeave,
		eDataRecieved
	}
}
