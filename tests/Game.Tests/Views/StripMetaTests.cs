using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Challenges;
using DorveRo.Network.Models.Quests;
using Xunit;
using Program = Game.Tests.Views.TimedBonusJobTests.Program;

namespace Game.Tests.Views
{
	/// <summary>
	/// The strip and its meta features as a new player reaches them from home: the locked strip card's
	/// tooltip, the strip's unlock at level 5 onto the server's journey, a challenge's goal and completion, the
	/// quest, the adventure and the treasure hunt; then the rules of the strip state they rest on.
	/// </summary>
	[Collection("EngineLoop")]
	public class StripMetaTests
	{
		/// <summary>
		/// A spin as a slot game's spin controller makes it: the popups held while it plays, its Common handled,
		/// then the held ones shown (SlotsSpinController.DrainSuppressionQueue), each taken with its OK (but a
		/// level-up dialog that offers a journey, where keepJourney, and a completed challenge's next one, where
		/// keepNewChallenge: left in front). In Atw unless a game is named: the level and the quest are played in
		/// Maskedballnights, which has no bonus round to land and leave unplayed, and which no test here opens.
		/// </summary>
		static dynamic Spin(Program program, long lineBet, bool keepJourney = false, bool keepNewChallenge = false, string game = "Atw")
		{
			Type events = program.T("EventManager");
			events.GetMethod("OnSuppressPopup").Invoke(null, new object[] { true });
			if (program.Instance("GameManagerBase").GetMetaData() == null)
				program.Enter("Atw");
			dynamic result = null;
			Type spinDone = program.T("DotNetMobileServer").GetMethod("Slots_Spin").GetParameters()[3].ParameterType;
			program.Instance("DotNetMobileServer").Slots_Spin(game, lineBet, 20, (dynamic)Program.Callback(spinDone, r => result = r), (Action)(() => Assert.Fail("spin refused")), "");
			Assert.True(program.Until(() => result != null), "no spin result");
			program.T("TriggerCommonDtoEvents").GetMethod("TriggerAllEvents").Invoke(null, new object[] { result.Common });
			events.GetMethod("OnSuppressPopup").Invoke(null, new object[] { false });
			for (int i = 0; i < 8 && program.Until(() => program.Dialog != null, 90); i++)
			{
				// The dialog in front once it has animated in: one the queue shows over a dialog still animating in
				// covers it, and the covered one's intro stops until it is in front again.
				dynamic dialog = null;
				Assert.True(program.Until(() => (dialog = program.Dialog) == null || !dialog.isAnimating), "dialog still animating in");
				if (dialog == null)
					continue;
				if (keepJourney && program.Is(dialog, "SlotsLevelUpDialog") && program.Until(() => Program.Get(dialog, "journeyUnlockAwardObject").activeSelf, 300))
					return result;
				// The completed challenge's dialog names the next challenge; the next one's, shown after it, none.
				if (keepNewChallenge && program.Is(dialog, "StripChallengeDialog") && dialog.nextChallenge == null)
					return result;
				program.Ok(dialog);
				program.Until(() => false, 30);
			}
			return result;
		}

		/// <summary>Spins at the level's line bet until the server's level-up reaches the level.</summary>
		static void PlayTo(Program program, int level, bool keepJourney = false)
		{
			int at = 1;
			for (int spins = 0; at < level; spins++)
			{
				Assert.True(spins < 120, "level " + level + " not reached");
				dynamic common = Spin(program, at >= 5 ? 500 : at >= 2 ? 200 : 100, keepJourney, game: "Maskedballnights").Common;
				if (common.LevelUpEvent != null)
					at = common.LevelUpEvent.Level;
			}
		}

		static void AtLevel5OnTheJourney(Program program)
		{
			PlayTo(program, 5, true);
			dynamic dialog = program.Dialog;
			Assert.True(program.Is(dialog, "SlotsLevelUpDialog"), "no level-up dialog at level 5");
			dynamic card = Program.Get(dialog, "journeyCard");
			Assert.True(program.Until(() => card.IsLaunchable(), 600), "journey card not ready");
			dialog.JourneyCardPressed(Program.Get(dialog, "journeyCardObject").GetComponent(program.T("ScalingButton")));
			Assert.True(program.Until(() => program.Find("StripSubView") != null && !program.Find("MainController").IsTransitioning(), 1800), "no strip");
		}

		/// <summary>
		/// Level 5 as the player takes it: the level-up dialog with OK, then the strip's unlock with OK, which opens the
		/// strip on its own journey (_journeys/mystrip); its welcome pop-ups closed as they come, up to the first
		/// challenge's dialog, given back once it is laid out and scaled in.
		/// </summary>
		static dynamic AtLevel5OnItsOwnJourney(Program program)
		{
			PlayTo(program, 5);
			dynamic dialog = null;
			Assert.True(program.Until(() => program.Is(dialog = program.Dialog, "Dialog") && ((string)dialog.name).StartsWith("PreStripTransitionDialog"), 900), "no strip unlocked dialog");
			program.Ok(dialog);
			dynamic main = program.Find("MainController");
			Assert.True(program.Until(() => program.Find("StripSubView") != null && !main.IsTransitioning(), 1800), "no strip");
			for (int i = 0; i < 4 && program.Until(() => (dialog = program.Dialog) != null, 900) && !program.Is(dialog, "StripChallengeDialogController"); i++)
			{
				program.Until(() => false, 60);
				dialog.OnClose(false);
			}
			Assert.True(program.Is(dialog, "StripChallengeDialogController"), "no first challenge's dialog: " + dialog);
			Assert.True(program.Until(() => Program.Get(dialog, "awardsSectionController") != null && Program.Get(dialog, "bodyTransform").localScale.x == 1f, 900), "the first challenge's dialog did not come in");
			return dialog;
		}

		[Fact]
		public void The_locked_strip_card_shows_its_tooltip_at_level_1()
		{
			Program.FromHome(program =>
			{
				dynamic card = program.Find("StripCard");
				Assert.True(card.IsLocked());

				program.Find("HomeView").ShowStripView(card.GetComponent(program.T("ScalingButton")));

				dynamic tooltip = Program.Get(card, "tooltip");
				Assert.True(tooltip.showing);
				Assert.Equal("KEEP PLAYING TO UNLOCK", (string)tooltip.text.text);
			});
		}

		[Fact]
		public void At_level_5_the_strip_unlocks_and_its_journey_card_opens_the_strip_on_the_servers_journey()
		{
			Program.FromHome(program =>
			{
				AtLevel5OnTheJourney(program);

				Assert.True(program.Instance("PlayerProgressManager").stripIsUnlocked);
				dynamic journeys = program.Instance("MetaControllers").JourneyController;
				Assert.Equal("_journeys/journey_planethunters", (string)journeys.getCurrentJourney());
				Assert.Equal("Journey_PlanetHunters", (string)journeys.getCurrentJourneyData().ServerId);
				var nodes = (IEnumerable<dynamic>)Program.Get(program.Find("StripSubView"), "challengeGameObjectLookup").Keys;
				Assert.Equal(Enumerable.Range(1, 10).Select(i => "c" + i), nodes.Select(n => (string)n).OrderBy(n => int.Parse(n.Substring(1))));
			});
		}

		[Fact]
		public void At_level_5_taken_with_OK_the_strip_opens_on_its_own_journey_by_the_servers_id_with_the_pin_on_the_challenge()
		{
			Program.FromHome(program =>
			{
				dynamic dialog = AtLevel5OnItsOwnJourney(program);
				dialog.OnClose(false);
				dynamic main = program.Find("MainController"), strip = program.Find("StripSubView");

				dynamic journeys = program.Instance("MetaControllers").JourneyController;
				Assert.Equal("_journeys/mystrip", (string)journeys.getCurrentJourney());
				Assert.Equal("DynamicChallenge", (string)journeys.getCurrentJourneyData().ServerId);
				// The pin lands on the first challenge.
				Assert.True(program.Until(() => (int)Program.Get(strip, "mePinChallengeNodeLocation") == 1, 600), "no pin on c1: at " + Program.Get(strip, "mePinChallengeNodeLocation") + " active=" + journeys.getActiveJourney() + " current=" + program.Instance("PlayerProgressManager").currentChallengeId + " dialog=" + program.Dialog + " sub=" + main.GetSubview() + " pin=" + Program.Get(strip, "mePin").activeSelf);
				Assert.True((bool)program.T("AssetBundleManager").GetMethod("DoesBundleExist").Invoke(null, new object[] { "_menus/_journeys/mystrip" }));
				// A challenge activated on it goes to the server under that id, which the client's JourneyId parses.
				dynamic activated = null;
				Type done = program.T("DotNetMobileServer").GetMethod("Strip_ActivateChallenge").GetParameters()[1].ParameterType;
				program.Instance("DotNetMobileServer").Strip_ActivateChallenge(1, (dynamic)Program.Callback(done, c => activated = c), (Action)(() => Assert.Fail("activation refused")));
				Assert.True(program.Until(() => activated != null), "no activation answer");
				Assert.Equal(1, (int)activated.ChallengeId);
			});
		}

		[Fact]
		public void A_challenge_spun_in_its_game_moves_its_goal_and_once_complete_offers_the_next_game_and_moves_the_pin()
		{
			Program.FromHome(program =>
			{
				dynamic first = AtLevel5OnItsOwnJourney(program);
				dynamic progress = program.Instance("PlayerProgressManager");
				dynamic main = program.Find("MainController"), strip = null;
				// The challenge taken up on the strip with its dialog's action opens its game (Atw, downloaded first), where
				// the player spins.
				Program.Get(first, "awardsSectionController").ActionButtonPressed();
				Assert.True(program.Until(() => program.Is(main.GetSubview(), "EvvaRel.Games.Atw.AtwSlotsSubView") && !main.IsTransitioning(), 1800), "the challenge's game did not open: " + main.GetSubview());

				Spin(program, 500);
				Assert.Equal(0.1m, (decimal)progress.GetMetaForChallengeId(1).CurrentGoals[0].PercentComplete);
				dynamic result = null;
				for (int i = 2; i <= 10; i++)
					result = Spin(program, 500, keepNewChallenge: i == 10);

				Assert.Equal(1, (int)result.Common.ChallengeCompletedEvent.ChallengeProgress.CompletedStars);
				Assert.Equal(2, (int)progress.currentChallengeId);
				dynamic next = progress.GetMetaForChallengeId(2);
				Assert.Equal(new[] { "Beanstalk", "Evmelor2" }, ((IEnumerable<dynamic>)next.CurrentGoals).Select(g => (string)g.ActionId));
				// The next challenge's dialog, its action taken as the player takes it: back to the strip on its own journey
				// (_journeys/mystrip, whose server id DynamicChallenge names no bundle), the pin on c2.
				dynamic dialog = program.Dialog;
				Assert.True(program.Is(dialog, "StripChallengeDialog") && dialog.nextChallenge == null, "no next challenge's dialog: " + dialog);
				// Its buttons are there once it is laid out and scaled in (its intro runs after the layout, isAnimating stays false).
				Assert.True(program.Until(() => Program.Get(dialog, "awardsSectionController") != null && Program.Get(dialog, "bodyTransform").localScale.x == 1f, 600), "the next challenge's dialog did not come in");
				Program.Get(dialog, "awardsSectionController").ActionButtonPressed();
				Assert.True(program.Until(() => (strip = program.Find("StripSubView")) != null && !main.IsTransitioning(), 1800), "no strip");
				Assert.Equal("_journeys/mystrip", (string)program.Instance("MetaControllers").JourneyController.getCurrentJourney());
				Assert.True(program.Until(() => (int)Program.Get(strip, "mePinChallengeNodeLocation") == 2, 600), "the pin did not move to c2");
			});
		}

		[Fact]
		public void From_level_5_the_home_JOURNEYS_card_opens_the_journey_view_whose_card_opens_its_journeys_strip()
		{
			Program.FromHome(program =>
			{
				AtLevel5OnItsOwnJourney(program).OnClose(false);
				dynamic main = program.Find("MainController"), home = null, card = null, view = null;
				program.T("EventManager").GetMethod("OnTransitionToHome").Invoke(null, null);
				Assert.True(program.Until(() => program.Is(home = main.GetSubview(), "HomeView") && !main.IsTransitioning(), 1800), "not home");
				// Its handler as a tap gives it: the first downloads the strip and the card's journey, the next opens the view.
				Assert.True(program.Until(() => (card = program.Find("SlotsMainJourneyCard")) != null && card.IsClickable(), 900), "no JOURNEYS card");
				dynamic button = card.GetComponent(program.T("ScalingButton"));
				home.ShowJourneyView(button);
				Assert.True(program.Until(() => card.IsReady(), 1800), "the JOURNEYS card did not download");
				home.ShowJourneyView(button);
				Assert.True(program.Until(() => program.Is(view = main.GetSubview(), "SlotsJourneyView") && !main.IsTransitioning() && Program.Get(view, "m_cardsActive"), 1800), "no journey view: " + main.GetSubview());

				// A card for each journey in the server's config, each set up once the one before it is prepared.
				var cards = ((IEnumerable<dynamic>)Program.Get(view, "m_cardList")).ToList();
				Assert.True(program.Until(() => cards.All(b => b.GetComponent(program.T("SlotsJourneyCard")).GetJourneyName() != null), 1200), "the journey cards were not set up");
				Assert.Equal(new[] { "journey_planethunters", "journey_magicconvey", "journey_tinsoldiers" }, cards.Select(b => (string)b.GetComponent(program.T("SlotsJourneyCard")).GetJourneyName()));
				dynamic first = cards[0].GetComponent(program.T("SlotsJourneyCard"));
				Assert.True(program.Until(() => first.IsLaunchable(), 1200), "the first journey's card is not ready");
				view.CardPressed(cards[0]);
				Assert.True(program.Until(() => program.Find("StripSubView") != null && !main.IsTransitioning(), 1800), "no strip");
				Assert.Equal("_journeys/journey_planethunters", (string)program.Instance("MetaControllers").JourneyController.getCurrentJourney());
			});
		}

		[Fact]
		public void The_quest_progresses_with_spins_and_shows_its_progress_dialog()
		{
			Program.FromHome(program =>
			{
				PlayTo(program, 10);
				dynamic quests = program.Instance("SlotsMetaControllers").SlotsQuestController;
				dynamic quest = quests.GetCurrentQuest();
				int before = quest.QuestProgress.SymbolCount;
				Spin(program, 500, game: "Maskedballnights");
				Assert.True(quest.QuestProgress.SymbolCount > before);

				// A game view opened now builds the quest's meter at the server's progress: the symbols collected
				// with no meter in view are shown, none left to fly in on its next spin.
				Games.LobbyGamesTests.OpenGame(program, "Atw");
				Assert.True(program.Until(() => quests.QuestAccumulator != null, 1200), "no quest meter");
				Assert.Equal(0, (int)quest.SymbolAccumulator.SymbolsCollectedThisSpin);

				// What a game view does as it builds, then the quest accumulator's tap.
				quest.LoadAssetsForView();
				Assert.True(program.Until(() => quest.UIConfig != null, 1200), "no quest UI config");
				quests.ShowProgressDialog("");
				Assert.True(program.Until(() => program.Is(program.Dialog, "RepeatableSymbolQuestProgressDialog"), 600));
			});
		}

		[Fact]
		public void The_adventure_and_the_treasure_hunt_start_from_the_servers_data_and_reach_their_dialogs()
		{
			Program.FromHome(program =>
			{
				dynamic adventure = program.Instance("SlotsMetaControllers").AdventureController.CurrentAdventure;
				Assert.Equal("Voyage_1", (string)adventure.AdventureId);
				adventure.LoadAssetsForView();
				Assert.True(program.Until(() => adventure.AssetsReadyForView, 1200), "no adventure assets");
				adventure.ShowIntroductionDialog();
				Assert.True(program.Until(() => program.Is(program.Dialog, "AdventureQuestProgressDialog"), 600));
				program.Instance("DialogManager").DismissAllDialogs();

				PlayTo(program, 10);
				dynamic hunt = program.Instance("SlotsMetaControllers").SlotsTreasureHuntController;
				Assert.True(hunt.IsCurrentTreasureHuntActive());
				hunt.StartCoroutine(hunt.PrepareTreasureHuntForView());
				Assert.True(program.Until(() => hunt.treasureHunt.Prepared, 1200), "treasure hunt not prepared");
				hunt.ShowIntroductionDialog(false);
				Assert.True(program.Until(() => program.Is(program.Dialog, "TreasureHuntInfoDialog"), 600));
			});
		}

		[Fact]
		public void A_treasure_trigger_that_comes_before_the_view_prepared_the_hunt_is_skipped_and_no_effect_plays()
		{
			var hunt = new UnityEngine.GameObject("TreasureHunt").AddComponent<TreasureHuntController>();
			try
			{
				hunt.SetCurrentTrigger(new TreasureHuntTrigger { Wager = 50m, Multiplier = 4 }, new Balances());

				Assert.Null(hunt.Trigger);
				System.Collections.IEnumerator effect = hunt.PlayTreasureHuntTriggerEffect();
				Assert.Null(Record.Exception(() => { while (effect.MoveNext()) { } }));
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(hunt.gameObject);
			}
		}

		static ChallengeProgress Challenge(int id, int zone, int stars, params decimal[] goals)
		{
			return new ChallengeProgress
			{
				ChallengeId = id, Zone = zone, CompletedStars = stars, GoalRelationship = "OR",
				CurrentGoals = goals.Select((done, i) => new GoalProgress { ActionId = "Game" + i, PercentComplete = done }).ToList(),
			};
		}

		[Fact]
		public void Progress_moves_each_goal_of_the_challenge_it_names_and_no_other()
		{
			PlayerProgressManager manager = PlayerProgressManager.GetInstance();
			manager.ProcessNewStripState(new JourneyStateResponse { ActiveChallengeId = 1, ChallengeTotal = 10, Challenges = new List<ChallengeProgress> { Challenge(1, 1, 0, 0m, 0m), Challenge(2, 1, 0, 0m, 0m) } });

			EventManager.OnChallengeProgress(Challenge(1, 1, 0, 0.3m, 0.1m));

			Assert.Equal(new[] { 0.3m, 0.1m }, manager.currentStripState.Challenges[0].CurrentGoals.Select(g => g.PercentComplete));
			Assert.Equal(new[] { 0m, 0m }, manager.currentStripState.Challenges[1].CurrentGoals.Select(g => g.PercentComplete));
		}

		// A repeatable quest's state whose milestone i has accrued done[i] of a goal of 5 * (i + 1).
		static PlayerQuestState RepeatableQuestState(string id, params int[] done)
		{
			return new PlayerQuestState
			{
				QuestId = id, QuestType = PlayerQuestType.Repeatable, EndTime = DateTime.UtcNow.AddDays(7),
				Milestones = done.Select((accrued, i) => new PlayerQuestState.PlayerMilestoneState { MilestoneId = "M" + i, GoalAccrued = accrued, GoalTarget = 5 * (i + 1) }).ToList(),
			};
		}

		static MysteryBoxNode MysteryBox(int n, int collected)
		{
			return new MysteryBoxNode { Id = "Gems_MysteryBox" + n, Name = "MysteryBox" + n, TimesCollected = collected };
		}

		[Fact]
		public void A_quests_current_milestone_is_the_first_short_of_its_target_and_the_box_opened_since_is_its_reward()
		{
			var quest = new RepeatableSymbolQuest(RepeatableQuestState("Gems_1", 5, 3, 0));

			quest.SetupMysteryBoxes(new List<MysteryBoxNode> { MysteryBox(1, 0), MysteryBox(2, 0), MysteryBox(3, 0) });
			quest.SetupMysteryBoxes(new List<MysteryBoxNode> { MysteryBox(2, 1) });

			Assert.Equal(1, quest.QuestProgress.CurrentMilestone());
			Assert.False(quest.IsQuestComplete());
			Assert.Equal("Gems_MysteryBox2", quest.justRecievedReward.Id);
			Assert.Equal(1, quest.mysteryBoxes["Gems_MysteryBox2"].TimesCollected);
		}

		[Fact]
		public void A_later_box_list_with_a_box_not_seen_before_takes_that_box_as_the_reward()
		{
			var quest = new RepeatableSymbolQuest(RepeatableQuestState("Gems_1", 5, 3));

			quest.SetupMysteryBoxes(new List<MysteryBoxNode> { MysteryBox(1, 1) });
			quest.SetupMysteryBoxes(new List<MysteryBoxNode> { MysteryBox(1, 1), MysteryBox(2, 1) });

			Assert.Equal("Gems_MysteryBox2", quest.justRecievedReward.Id);
			Assert.Equal(2, quest.mysteryBoxes.Count);
		}

		[Fact]
		public void The_quest_tracking_takes_a_next_quest_with_fewer_milestones()
		{
			var tracker = new global::DorveRo.Utilities.QuestAnalyticsTracker(RepeatableQuestState("Gems_1", 5, 10, 3), null);

			Assert.Null(Record.Exception(() => tracker.UpdateState(RepeatableQuestState("Stars_1", 0, 0))));
		}
	}
}
