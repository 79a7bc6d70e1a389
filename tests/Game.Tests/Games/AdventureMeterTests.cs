using System;
using Xunit;
using Program = Game.Tests.Views.TimedBonusJobTests.Program;

namespace Game.Tests.Games
{
	/// <summary>
	/// The adventure's meter in a game view (issue 36): spun through the view's spin button, the meter counts the
	/// node the server counts, and once a node is collected, the next one.
	/// </summary>
	[Collection("EngineLoop")]
	public class AdventureMeterTests
	{
		/// <summary>Frames (each at least 1/60 s) a wait in a started program may take: generous, it ends once its condition holds.</summary>
		const int Limit = 10800;

		[Fact]
		public void After_the_first_node_is_collected_the_meter_counts_the_next_node_as_the_server_does()
		{
			Program.FromHome(program =>
			{
				dynamic slots = LobbyGamesTests.OpenGame(program, "Maskedballnights");
				dynamic adventures = program.Instance("SlotsMetaControllers").AdventureController;
				dynamic button = slots.spinButton.GetComponent(program.T("ScalingButton"));
				int spinsEnded = 0;
				var spinComplete = program.T("SlotsEventManager").GetEvent("SpinComplete");
				spinComplete.AddEventHandler(null, (Delegate)Program.Callback(spinComplete.EventHandlerType, r => spinsEnded++));

				// Spins at the first bet (the node's least line bet, 100): the first node asks for 5, the next for 10.
				int collected = 0;
				dynamic node = null;
				for (int spins = 1; spins <= 7; spins++)
				{
					Assert.True(program.Until(() => program.Dialog == null && button.IsAcceptingInput, Limit), "the spin button takes no tap");
					Program.Tap(button);
					// The spin to its end; the dialogs it brings up (a level-up, the adventure's) taken as they come.
					while (spinsEnded < spins || program.Until(() => program.Dialog != null, 120))
					{
						Assert.True(program.Until(() => program.Dialog != null ? !program.Dialog.isAnimating : spinsEnded == spins, Limit), "spin " + spins + " did not end");
						if (program.Dialog != null && Take(program, program.Dialog))
							collected = spins;
					}
					node = program.Instance("GameManager").GetMetaData().GetState("SlotsState").LastSpinResult.Common.AdventureCommon.PossibleNodeProgress;
				}

				// Free spins that the reels land count too, so a node may be collected before the fifth spin, or two in seven.
				Assert.NotEqual(0, collected);
				Assert.True((long)node.GoalTarget >= 10, "the server's node: " + node.GoalTarget);
				dynamic meter = adventures.AdventureAccumulator;
				Assert.Equal((int)(long)node.GoalTarget, (int)meter.AccumulationTotal);
				Assert.InRange((int)meter.CurrentAccumulation, 0, (int)(long)node.GoalAccrued);
			});
		}

		/// <summary>
		/// Takes a dialog as a player does: the adventure's with its close button once shown (a node's collection effect
		/// first ends on its clip's animation event, AdventureCollection.TriggerAlphaLerp), another with its OK. True
		/// where a node was collected.
		/// </summary>
		internal static bool Take(Program program, dynamic dialog)
		{
			if (!program.Is(dialog, "AdventureQuestProgressDialog"))
			{
				dialog.OnOk();
				Assert.True(program.Until(() => program.Dialog != dialog, Limit), "a dialog stays up after its OK");
				return false;
			}
			dynamic close = Program.Get(dialog, "_closeButton"), collection = null;
			program.Until(() => (collection = program.Find("AdventureCollection")) != null || close.gameObject.activeInHierarchy, Limit);
			// The effect is gone once it has ended (a destroyed object is null).
			bool collecting = collection != null;
			if (collecting)
				collection.TriggerAlphaLerp();
			Assert.True(program.Until(() => close.gameObject.activeInHierarchy && close.IsAcceptingInput, Limit), "the adventure's close button takes no tap");
			Program.Tap(close);
			Assert.True(program.Until(() => program.Dialog != dialog, Limit), "the adventure's dialog stays up");
			return collecting;
		}
	}
}
