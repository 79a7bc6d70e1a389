/*
 * A view state is given an enter and a leave SequenceViewModel through Init, and it exposes Enter
 * and Leave for switching into and out of that state.
 */
namespace GameEngine2
{
	public interface IViewState
	{		
		#region CONSTRUCTION ///////////////////////////////////////////////////
		void Init(SequenceViewModel enterSequence, SequenceViewModel leaveSequence);
		#endregion CONSTRUCTION ////////////////////////////////////////////////
		
		#region METHODS ////////////////////////////////////////////////////////
		void Enter();
		void Leave();
		#endregion METHODS /////////////////////////////////////////////////////
	}
}
