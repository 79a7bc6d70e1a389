using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using Program = Game.Tests.Views.TimedBonusJobTests.Program;

namespace Game.Tests.Games
{
	/// <summary>
	/// The adventure's meter in a game view: spun through the view's spin button, the meter counts the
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
				Func<int> spinsEnded = Open(program, out dynamic adventures, out dynamic button);

				// Spins at the first bet (the node's least line bet, 100): the first node asks for 5, the next for 10.
				int collected = 0;
				dynamic node = null;
				for (int spins = 1; spins <= 7; spins++)
				{
					// A dialog that came up after the last spin's were taken (later than their wait) is taken first, as a player would.
					// Free spins that a spin's scatters land play on by themselves, the button reading SKIP (CMSkipButtonPressed)
					// while a win shows: a skip there stops the free spin before its SpinComplete, which opens the adventure's
					// dialog. Outside them SKIP stays on a trigger's win (its lines cycle until a tap starts the free spins), and
					// is tapped there, as a player would. The button spins once it reads SPIN again (SpinButtonPressed).
					// The waits count from the last spin that ended: free spins (ten a batch, ten more each time one lands the
					// scatters again, a big win's celebration up to a minute) may play on for longer than the limit.
					for (int waits = 0, ended = spinsEnded(); ; waits++)
					{
						if (spinsEnded() != ended)
						{
							ended = spinsEnded();
							waits = 0;
						}
						Assert.True(waits < 2 * Limit / 600, "the spin button takes no tap");
						bool ready = program.Until(() => program.Dialog != null ? !program.Dialog.isAnimating
							: button.IsAcceptingInput && (string)button.messageName == "SpinButtonPressed", 600);
						if (program.Dialog != null)
						{
							if (Take(program, program.Dialog))
								collected = spins - 1;
						}
						else if (ready)
							break;
						else if (button.IsAcceptingInput && !program.Find("MainController").GetSubview().CurrentSpinController.IsFreeSpinMode())
						{
							Program.Tap(button);
							program.Until(() => !button.IsAcceptingInput, Limit);
						}
					}
					int before = spinsEnded();
					Program.Tap(button);
					// The spin to its end (free spins end theirs too); the dialogs it brings up (a level-up, the adventure's) taken as they come.
					while (spinsEnded() == before || program.Until(() => program.Dialog != null, 120))
					{
						Assert.True(program.Until(() => program.Dialog != null ? !program.Dialog.isAnimating : spinsEnded() > before, Limit), "spin " + spins + " did not end");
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
		/// Every paid spin lands Maskedballnights' free spins (the server stand-in's settings): the first spin counts 1 of the
		/// first node's 5 and its free spins, which play on by themselves and move no meter, complete the node. Once the
		/// completion dialog is closed, the meter counts the next node that the server's collection gave.
		/// </summary>
		[Fact]
		public void After_a_node_is_collected_in_free_spins_the_meter_counts_the_next_node()
		{
			string[] settings = { "GAME_SERVER_BONUS_PERCENT", "GAME_SERVER_BONUS_GAME", "GAME_SERVER_BONUS_AIM" };
			string[] values = { "100", "Maskedballnights", "freespins" };
			for (int i = 0; i < settings.Length; i++)
				Environment.SetEnvironmentVariable(settings[i], values[i]);
			try
			{
				Program.FromHome(program =>
				{
					Func<int> spinsEnded = Open(program, out dynamic adventures, out dynamic button);

					// The spin button tapped whenever it takes input (in free spins it skips the win shown), each tap's spin
					// to its end, and the dialogs taken as they come, until the node's completion dialog is closed.
					bool collected = false;
					while (!collected)
					{
						Assert.True(program.Until(() => program.Dialog != null ? !program.Dialog.isAnimating : button.IsAcceptingInput, Limit), "no node collected");
						if (program.Dialog != null)
						{
							collected = Take(program, program.Dialog);
							continue;
						}
						int ended = spinsEnded();
						Program.Tap(button);
						program.Until(() => program.Dialog != null || spinsEnded() > ended, Limit);
					}
					// The close runs the dialog's callback once it has animated out (Dialog.OnAnimateOutComplete), then it is gone.
					Assert.True(program.Until(() => program.Find("AdventureQuestProgressDialog") == null, Limit), "the adventure's dialog is not gone");

					dynamic node = adventures.CurrentAdventure.AdventureProgress.CurrentNodeProgress, meter = adventures.AdventureAccumulator;
					Assert.Equal(10L, (long)node.GoalTarget);
					Assert.Equal(10, (int)meter.AccumulationTotal);
					Assert.InRange((int)meter.CurrentAccumulation, 0, (int)(long)node.GoalAccrued);
				});
			}
			finally
			{
				foreach (string setting in settings)
					Environment.SetEnvironmentVariable(setting, null);
			}
		}

		/// <summary>
		/// The adventure ended longer ago than its UI config's remove time (600 s), the meter's timer banner already faded
		/// (as the fade after the end leaves it): the meter's HUD item is hidden.
		/// </summary>
		[Fact]
		public void Past_the_remove_time_after_the_adventure_ended_the_meter_is_hidden_though_its_banner_has_faded()
		{
			const BindingFlags members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
			// The game's configuration (its animation timings among it), as the scene's SlotsConfigManager gives it.
			ConfigManager.Get<SlotsConfig>();
			SlotsMetaControllers metas = SlotsMetaControllers.GetInstance();
			if (metas.AdventureController == null)
				metas.AdventureController = new AdventureQuestController(null, null, null, null, null);
			AdventureQuest running = metas.AdventureController.CurrentAdventure;
			var ended = new AdventureQuest();
			var config = ScriptableObject.CreateInstance<AdventureQuestUIConfig>();
			config.AccumulatorConfig = new QuestAccumulatorConfig();
			typeof(AdventureQuest).GetProperty("UIConfig").SetValue(ended, config);
			typeof(AdventureQuest).GetProperty("EndDate").SetValue(ended, DateTime.UtcNow.AddSeconds(-700));
			var meter = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/AdventureAccumulator")).GetComponent<AdventureQuestAccumulator>();
			try
			{
				metas.AdventureController.CurrentAdventure = null;
				typeof(AdventureQuestAccumulator).GetField("currentAdventure", members).SetValue(meter, ended);
				HUDItem item = meter.GetComponent<HUDItem>();
				typeof(HUDItem).GetField("shown", members).SetValue(item, true);
				typeof(AdventureQuestAccumulator).GetMethod("setTimerBannerAlpha", members).Invoke(meter, new object[] { 0f });

				typeof(AdventureQuestAccumulator).GetMethod("UpdateTimerBannerVisiblity", members).Invoke(meter, null);

				Assert.False(item.isShown());
			}
			finally
			{
				metas.AdventureController.CurrentAdventure = running;
				UnityEngine.Object.DestroyImmediate(meter.gameObject);
			}
		}

		/// <summary>
		/// Maskedballnights opened from the lobby: its adventure controller and spin button, and the count of the spins that
		/// have ended (SlotsEventManager.SpinComplete).
		/// </summary>
		static Func<int> Open(Program program, out dynamic adventures, out dynamic button)
		{
			dynamic slots = LobbyGamesTests.OpenGame(program, "Maskedballnights");
			adventures = program.Instance("SlotsMetaControllers").AdventureController;
			button = slots.spinButton.GetComponent(program.T("ScalingButton"));
			int spinsEnded = 0;
			var spinComplete = program.T("SlotsEventManager").GetEvent("SpinComplete");
			spinComplete.AddEventHandler(null, (Delegate)Program.Callback(spinComplete.EventHandlerType, r => spinsEnded++));
			return () => spinsEnded;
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
