using Xunit;

namespace Game.Tests.Views
{
	/// <summary>
	/// The VIP dialogs move as VIPController drives them: the target button from no dialog opens
	/// STATUS, back from STATUS goes to BENEFITS, and close leads to state 0, which the controller
	/// takes as closed (it then closes the VIP curtains).
	/// </summary>
	public class VIPDialogStateTests
	{
		[Fact]
		public void Target_back_and_close_walk_status_benefits_and_closed()
		{
			VIPDialogState state = new NoDialogState(0);

			state = state.GoToState(state.GetNextState());
			Assert.IsType<StatusDialogState>(state);
			Assert.Equal((int)VIPDialogTargets.STATUS, state.State);

			state = state.GoToState(state.GetPreviousState());
			Assert.IsType<BenefitsDialogState>(state);
			Assert.Equal((int)VIPDialogTargets.BENEFITS, state.State);

			state = state.GoToState(state.GetClosedState());
			Assert.IsType<NoDialogState>(state);
			Assert.Equal(0, state.State);
		}

		[Fact]
		public void A_move_status_does_not_support_closes_the_dialogs()
		{
			VIPDialogState status = new StatusDialogState((int)VIPDialogTargets.STATUS);

			VIPDialogState next = status.GoToState((int)VIPDialogTargets.LEVEL_UP);

			Assert.IsType<NoDialogState>(next);
			Assert.Equal(0, next.State);
		}
	}
}
