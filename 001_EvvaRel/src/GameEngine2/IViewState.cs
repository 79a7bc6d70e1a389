/*
 * View state contract that takes enter and leave sequence models and exposes Enter and Leave.
 */
namespace GameEngine2
{
	public interface IViewState
	{
		void Init(SequenceViewModel enterSequence, SequenceViewModel leaveSequence);
		void Enter();
		void Leave();
	}
}
