// Stands in for the game server's meta routes (see Program.cs): journeys and challenges
// (ChallengesController, ChallengesModels), quests (QuestsController) and strip friends
// (FriendsNetworkController); and the meta part of the Common block (ChallengeProgress, ChallengeCompletedEvent,
// QuestStates, MysteryBoxes, AdventureCommon, TreasureTrigger) with the adventure and treasure hunt of StartUpInfo,
// moved on by the spins (CountSpin).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static class MetaRoutes
	{
		const string Api = SessionRoutes.Api;
		public static readonly string[] Journeys = { "Journey_PlanetHunters", "Journey_MagicConvey", "Journey_TinSoldiers" };
		/// <summary>
		/// The strip's own journey: its name in the journey summary, as the client names it by its bundle (_journeys/mystrip),
		/// and its id in requests, the client's JourneyId 0 (its data's ServerId); it plays the active journey's challenges.
		/// </summary>
		const string StripJourney = "MyStrip", StripJourneyId = "DynamicChallenge";
		public const int ChallengesPerJourney = 10;
		const int StarsPerChallenge = 3, ChallengesPerZone = 5;
		/// <summary>The quests, one an account (by its id): a repeatable one with mystery boxes, then single ones.</summary>
		static readonly QuestDef[] Quests =
		{
			new QuestDef("Gems_1", "Repeatable", new[] { 5, 10, 15 }),
			new QuestDef("Stars_1", "Single", new[] { 5, 10, 20 }),
			new QuestDef("Planets_1", "Single", new[] { 10, 20, 30 }),
			new QuestDef("Puzzle_1", "Single", new[] { 2, 4, 6, 8, 10, 12 }),
		};
		/// <summary>The mystery boxes a completed round of the repeatable quest opens, in turn.</summary>
		static readonly string[] MysteryBoxes = { "MysteryBox1", "MysteryBox2", "MysteryBox3" };
		const string AdventureId = "Voyage_1";
		/// <summary>Spins each node of the adventure's stages asks for.</summary>
		static readonly int[][] AdventureStages = { new[] { 5, 10, 15 }, new[] { 20, 25, 30 } };
		const string TreasureEventId = "Pirates";
		/// <summary>The treasure hunt's treasures (multipliers of the wager) and the spins between two finds.</summary>
		static readonly int[] TreasureMultipliers = { 2, 5, 10 };
		const int TreasureLevel = 10, SpinsPerTreasure = 10;
		/// <summary>The level the quests open at (a quest's milestone holds the game's popups until its spin ends).</summary>
		const int QuestLevel = 10;

		/// <summary>
		/// The asset bundles the meta features load by name, beside the journeys': each quest's and the adventure's,
		/// the adventure's shared one and the treasure hunt's.
		/// </summary>
		public static IEnumerable<string> Bundles
		{
			get
			{
				return Quests.Select(q => QuestBundle(q.Id)).Concat(new[] { QuestBundle(AdventureId), "_meta/_adventurequest/adventure", "_meta/_treasurehunt/" + TreasureEventId.ToLowerInvariant() });
			}
		}

		static string QuestBundle(string id) { return "_quests/" + id.Split('_')[0].ToLowerInvariant(); }

		public static void Add(Router router, World world)
		{
			router.Add("GET", Api + "challenges/strip", r => Response.Json(JourneyState(r.Account, r.Account.ActiveJourney)));
			router.Add("GET", Api + "challenges/journey", r => Response.Json(JourneyState(r.Account, r.Query["journey"] ?? r.Account.ActiveJourney)));
			router.Add("GET", Api + "challenges/JourneySummary", r => Response.Json(JourneySummary(r.Account)));
			router.Add("GET", Api + "challenges/Challenge/{id}", r => Response.Json(Challenge(r.Account, int.Parse(r.Arg("id")))));
			router.Add("POST", Api + "challenges/activeJourney", r =>
			{
				var a = r.Account;
				var journey = r.Field("NewJourneyId");
				int id = (int?)r.Field("NewChallengeId") ?? a.ActiveChallengeId;
				string name = journey == null ? a.ActiveJourney : journey.Type == Newtonsoft.Json.Linq.JTokenType.Integer ? JourneyName((int)journey) : (string)journey;
				if (!Journeys.Contains(name) && name != StripJourneyId || id < 1 || id > LastOpen(a) || a.Level < Unlockables.StripLevel)
					return Response.Error(400, "Challenge cannot be activated");
				if (name != StripJourneyId) a.ActiveJourney = name;
				a.ActiveChallengeId = id;
				a.Meta.GoalSpins = new int[2];
				return Response.Json(new { a.ActiveJourney, ChallengeProgress = Challenge(a, id) });
			});
			router.Add("GET", Api + "quests/QuestStates", r => Response.Json(r.Account.Level >= QuestLevel ? QuestStates(r.Account) : new List<object>()));
			router.Add("GET", Api + "friends/strip", r => Response.Json(Friends(world, r.Account, r.Account.ActiveJourney)));
			router.Add("GET", Api + "friends/StripByJourneyId", r => Response.Json(Friends(world, r.Account, r.Query["journeyId"])));
		}

		public static int JourneyUnlockLevel(int journey) { return Unlockables.StripLevel + 10 * journey; }

		/// <summary>The journeys' lobby cards in config.bin (JourneyCardConfig): id, name, unlock level, order.</summary>
		public static FlatBuffers.Offset<DorveRo.LiteConfig.JourneyCardConfig>[] JourneyCards(FlatBuffers.FlatBufferBuilder builder)
		{
			return Journeys.Select((name, i) => DorveRo.LiteConfig.JourneyCardConfig.CreateJourneyCardConfig(builder, builder.CreateString(name),
				builder.CreateString(name.Substring(name.IndexOf('_') + 1)), DorveRo.LiteConfig.Availability.Available, JourneyUnlockLevel(i), i)).ToArray();
		}

		static string JourneyName(int id) { return id == 0 ? StripJourneyId : id >= 1 && id <= Journeys.Length ? Journeys[id - 1] : null; }

		static int Stars(Account a, int challengeId)
		{
			int stars;
			return a.ChallengeStars.TryGetValue(challengeId, out stars) ? stars : 0;
		}

		public static int SpinsForStar(int challengeId) { return 10 * challengeId; }

		/// <summary>The two games a challenge may be played in (its goals, either one earns the star): the games open at the strip's level, in turn.</summary>
		public static GameDef[] ChallengeGames(int challengeId)
		{
			var games = GameRoutes.Games.Where(g => g.UnlockLevel <= Unlockables.StripLevel).ToArray();
			return new[] { games[(challengeId - 1) % games.Length], games[challengeId % games.Length] };
		}

		/// <summary>The last challenge open on the strip: the one after the last with a star.</summary>
		static int LastOpen(Account a)
		{
			int id = 1;
			while (id < ChallengesPerJourney && Stars(a, id) > 0) id++;
			return id;
		}

		/// <summary>
		/// ChallengeProgress (fractions of each goal done; justDone, the goal a star was just earned by). Challenge 0,
		/// the strip's welcome challenge (zone 0), asks for the strip's level; the strip's challenges ask for spins in
		/// one of their two games, each target reached a star.
		/// </summary>
		public static object Challenge(Account a, int id, int justDone = -1)
		{
			if (id == 0)
			{
				decimal part = a.Level >= Unlockables.StripLevel ? 1m : Math.Min(1m, a.Experience / World.ExperienceEnd(Unlockables.StripLevel - 1));
				return ChallengeOf(a, 0, "CHALLENGE_REACH_LEVEL", a.Level >= Unlockables.StripLevel ? 1 : 0,
					new object[] { new { Complete = part >= 1m, ActionId = "Level", TargetTextLocKey = "GOAL_LEVEL", TargetNum = Unlockables.StripLevel, TargetImage = "Experience", TargetImageCount = 0, PercentComplete = part } });
			}
			int target = SpinsForStar(id);
			return ChallengeOf(a, id, "CHALLENGE_SPINS", Stars(a, id), ChallengeGames(id).Select((g, k) =>
			{
				int done = justDone == k ? target : id == a.ActiveChallengeId ? a.Meta.GoalSpins[k] : 0;
				return (object)new { Complete = done >= target, ActionId = g.Keys[0], TargetTextLocKey = "GOAL_SPINS", TargetNum = target, TargetImage = "Spins", TargetImageCount = 0, PercentComplete = Math.Min(1m, (decimal)done / target) };
			}).ToArray());
		}

		static object ChallengeOf(Account a, int id, string title, int stars, object[] goals)
		{
			int zone = id == 0 ? 0 : (id - 1) / ChallengesPerZone + 1;
			return new
			{
				ChallengeId = id,
				Zone = zone,
				ZoneLocKey = "ZONE_" + zone,
				CompletedStars = stars,
				ChallengeTitleLocKey = title,
				ZoneChallengeIndex = id.ToString(),
				GoalRelationship = "OR",
				ChipAward = 1000L * id,
				LoyaltyAward = 2L * id,
				Skippable = false,
				PlayerCanActivate = a.Level >= Unlockables.StripLevel && id <= LastOpen(a),
				CurrentGoalsForStar = Math.Min(stars + 1, StarsPerChallenge),
				CurrentGoals = goals,
			};
		}

		/// <summary>
		/// Counts a spin in a game toward the meta features: the active challenge when it is played in that game (a
		/// reached target gives a star and the challenge's award, and opens the next challenge), the quest, the
		/// adventure's node and the treasure hunt.
		/// </summary>
		public static void CountSpin(World world, Account a, GameDef game, long lineBet, long wager, long won)
		{
			CountQuest(world, a, won);
			CountAdventure(world, a, lineBet);
			CountTreasure(world, a, wager);
			int id = a.ActiveChallengeId, goal = id < 1 ? -1 : Array.IndexOf(ChallengeGames(id), game);
			if (goal < 0 || a.Level < Unlockables.StripLevel || Stars(a, id) >= StarsPerChallenge) return;
			a.Meta.ChallengeMoved = true;
			if (++a.Meta.GoalSpins[goal] < SpinsForStar(id)) return;
			a.ChallengeStars[id] = Stars(a, id) + 1;
			a.Meta.ChallengeCompleted = new { ChallengeProgress = Challenge(a, id, goal) };
			a.Meta.GoalSpins = new int[2];
			world.Change(a, Reason.Challenge, 1000m * id, 0m, 2m * id);
			if (id < ChallengesPerJourney) a.ActiveChallengeId = id + 1;
		}

		/// <summary>
		/// The strip's state: every challenge of the zones open so far (the client shows each dot of a zone it lists); the
		/// strip's own journey plays the active journey's challenges.
		/// </summary>
		static object JourneyState(Account a, string journey)
		{
			return new
			{
				ActiveChallengeId = journey == a.ActiveJourney || journey == StripJourneyId ? a.ActiveChallengeId : 0,
				Challenges = Enumerable.Range(1, ((LastOpen(a) - 1) / ChallengesPerZone + 1) * ChallengesPerZone).Select(id => Challenge(a, id)).ToList(),
				ChallengeTotal = ChallengesPerJourney,
			};
		}

		static object JourneyUnlock(Account a, string name, int level)
		{
			return new { LockDate = DateTime.UtcNow.Date.AddDays(365), UnlockDate = DateTime.UtcNow.Date.AddDays(-1), UnlockLevel = level, Unlocked = a.Level >= level, Name = name };
		}

		/// <summary>
		/// The journeys (AvailableJourneys, each with its unlock) and their progress, the strip's own journey (the MyStrip
		/// card's _journeys/mystrip, which plays the active journey's challenges) listed last.
		/// </summary>
		public static object JourneySummary(Account a)
		{
			int stars = Enumerable.Range(1, ChallengesPerJourney).Sum(id => Stars(a, id));
			return new
			{
				JourneysEnabled = a.Level >= Unlockables.StripLevel,
				a.ActiveJourney,
				AvailableJourneys = Journeys.Select((name, i) => JourneyUnlock(a, name, JourneyUnlockLevel(i))).Concat(new[] { JourneyUnlock(a, StripJourney, Unlockables.StripLevel) }).ToList(),
				JourneyProgress = new[] { a.ActiveJourney, StripJourney }.Select(journey => new
				{
					Journey = journey,
					BronzeStars = new { Current = Math.Min(stars, ChallengesPerJourney), Max = ChallengesPerJourney },
					SilverStars = new { Current = Math.Max(0, Math.Min(stars - ChallengesPerJourney, ChallengesPerJourney)), Max = ChallengesPerJourney },
					GoldStars = new { Current = Math.Max(0, stars - 2 * ChallengesPerJourney), Max = ChallengesPerJourney },
					NodesUnlocked = new { Current = LastOpen(a), Max = ChallengesPerJourney },
				}).ToList(),
				ActiveChallenge = Challenge(a, a.ActiveChallengeId),
			};
		}

		/// <summary>
		/// The meta part of a Common block: the quest states (from the quests' level on), with the mystery boxes in
		/// a session's first answer that has the quest; and what the
		/// account's play left since the last answer: the active challenge's progress, a completed challenge (the
		/// welcome challenge completes at the strip's level and opens challenge 1), an opened mystery box, the
		/// adventure's progress and a found treasure.
		/// </summary>
		public static void AddTo(Dictionary<string, object> common, Account a)
		{
			var meta = a.Meta;
			if (a.ActiveChallengeId == 0 && a.Level >= Unlockables.StripLevel)
			{
				meta.ChallengeCompleted = new { ChallengeProgress = Challenge(a, 0) };
				a.ActiveChallengeId = 1;
			}
			if (meta.ChallengeCompleted != null) common["ChallengeCompletedEvent"] = meta.ChallengeCompleted;
			if (meta.ChallengeCompleted != null || meta.ChallengeMoved) common["ChallengeProgress"] = Challenge(a, a.ActiveChallengeId);
			var quest = QuestOf(a);
			bool questOpening = a.Level >= QuestLevel && meta.QuestSession != a.SessionId;
			if (a.Level >= QuestLevel) common["QuestStates"] = QuestStates(a);
			if (quest.Type == "Repeatable" && (questOpening || meta.OpenedBox != null))
				common["MysteryBoxes"] = MysteryBoxes.Where(b => questOpening || b == meta.OpenedBox).Select(b => new
				{
					QuestId = quest.Id,
					Id = quest.Id.Split('_')[0] + "_" + b,
					TimesCollected = meta.BoxesOpened.Count(o => o == b),
					Award = BoxAward(b),
					AwardType = "Credits",
					Name = b,
				}).ToList();
			if (meta.AdventureCommon != null) common["AdventureCommon"] = meta.AdventureCommon;
			if (meta.TreasureTrigger != null) common["TreasureTrigger"] = meta.TreasureTrigger;
			if (a.Level >= QuestLevel) meta.QuestSession = a.SessionId;
			meta.ChallengeCompleted = meta.AdventureCommon = meta.TreasureTrigger = null;
			meta.ChallengeMoved = false;
			meta.OpenedBox = null;
		}

		static QuestDef QuestOf(Account a) { return Quests[(a.Id - 1) % Quests.Length]; }

		static decimal BoxAward(string box) { return 5000m * (Array.IndexOf(MysteryBoxes, box) + 1); }

		/// <summary>PlayerQuestState list: the account's quest, its milestones in turn (symbols collected toward each).</summary>
		static List<object> QuestStates(Account a)
		{
			var quest = QuestOf(a);
			var accrued = a.Meta.QuestSymbols;
			bool complete = accrued >= quest.Targets.Sum();
			return new List<object>
			{
				new
				{
					QuestId = quest.Id,
					NumericId = Array.IndexOf(Quests, quest) + 1,
					State = complete && quest.Type == "Single" ? "Completed" : "Active",
					QuestType = quest.Type,
					Recurrence = a.Meta.QuestRounds,
					Milestones = quest.Targets.Select((target, i) => new
					{
						MilestoneId = quest.Id + "_M" + (i + 1),
						ProgressIndication = "B_Symbols",
						GoalAccrued = Math.Max(0, Math.Min(target, accrued - quest.Targets.Take(i).Sum())),
						GoalTarget = target,
						PrizeType = "Chips",
						PrizeAmount = MilestonePrize(i),
					}).ToList(),
					EndTime = DateTime.UtcNow.Date.AddDays(7),
				},
			};
		}

		static decimal MilestonePrize(int milestone) { return 2000m * (milestone + 1); }

		/// <summary>
		/// A spin collects the quest's symbol: one, and one more when it wins. A reached milestone pays its prize; the
		/// repeatable quest's last one also opens the next mystery box, and the spin after it starts a new round.
		/// </summary>
		static void CountQuest(World world, Account a, long won)
		{
			if (a.Level < QuestLevel) return;
			var quest = QuestOf(a);
			var meta = a.Meta;
			int total = quest.Targets.Sum();
			if (meta.QuestSymbols >= total)
			{
				if (quest.Type == "Single") return;
				meta.QuestSymbols = 0;
				meta.QuestRounds++;
			}
			int before = meta.QuestSymbols;
			meta.QuestSymbols = Math.Min(total, before + (won > 0 ? 2 : 1));
			for (int i = 0, end = 0; i < quest.Targets.Length; i++)
			{
				end += quest.Targets[i];
				if (before < end && meta.QuestSymbols >= end) world.Change(a, Reason.Quest, MilestonePrize(i));
			}
			if (quest.Type == "Repeatable" && meta.QuestSymbols >= total)
			{
				meta.OpenedBox = MysteryBoxes[meta.BoxesOpened.Count % MysteryBoxes.Length];
				meta.BoxesOpened.Add(meta.OpenedBox);
				world.Change(a, Reason.Quest, BoxAward(meta.OpenedBox));
			}
		}

		/// <summary>AdventureStartupDTO: the account's adventure, from the start.</summary>
		public static object AdventureStartup(Account a)
		{
			return new { PossibleAdventureState = AdventureState(a) };
		}

		/// <summary>AdventureStateDTO: where the account stands in the adventure, the node being played and its progress.</summary>
		static object AdventureState(Account a)
		{
			var meta = a.Meta;
			bool complete = meta.AdventureStage >= AdventureStages.Length;
			return new
			{
				Id = AdventureId,
				EndDateTime = DateTime.UtcNow.Date.AddDays(7),
				Complete = complete,
				PossibleStageState = complete ? null : new
				{
					StageCount = AdventureStages.Length,
					CurrentStageIndex = meta.AdventureStage,
					StageNodeCount = AdventureStages[meta.AdventureStage].Length,
					CurrentNodeIndex = meta.AdventureNode,
					CurrentNodeState = new
					{
						Id = AdventureId + "_S" + (meta.AdventureStage + 1) + "N" + (meta.AdventureNode + 1),
						GoalType = "Spins",
						MinimumPaylineWager = AdventureMinimumLineBet,
						NodeProgress = NodeProgress(a),
					},
				},
			};
		}

		const int AdventureMinimumLineBet = 100;

		static object NodeProgress(Account a)
		{
			int target = AdventureStages[a.Meta.AdventureStage][a.Meta.AdventureNode];
			return new { GoalTarget = (long)target, GoalAccrued = (long)Math.Min(a.Meta.AdventureSpins, target), Complete = a.Meta.AdventureSpins >= target };
		}

		/// <summary>
		/// A spin at the node's least line bet moves the adventure's node (AdventureCommon.PossibleNodeProgress); a
		/// reached node pays its credits and moves on to the next node or stage (PossibleCollect).
		/// </summary>
		static void CountAdventure(World world, Account a, long lineBet)
		{
			var meta = a.Meta;
			if (meta.AdventureStage >= AdventureStages.Length || lineBet < AdventureMinimumLineBet) return;
			meta.AdventureSpins++;
			var progress = NodeProgress(a);
			object collect = null;
			if (meta.AdventureSpins >= AdventureStages[meta.AdventureStage][meta.AdventureNode])
			{
				long credits = 2500L * (meta.AdventureStage + 1) * (meta.AdventureNode + 1);
				world.Change(a, Reason.Adventure, credits);
				meta.AdventureSpins = 0;
				if (++meta.AdventureNode >= AdventureStages[meta.AdventureStage].Length) { meta.AdventureNode = 0; meta.AdventureStage++; }
				collect = new { CreditsCollected = credits, NewState = AdventureState(a), AdventureComplete = meta.AdventureStage >= AdventureStages.Length };
			}
			meta.AdventureCommon = new { PossibleNodeProgress = progress, PossibleCollect = collect };
		}

		/// <summary>TreasureStartupInfo: the treasure hunt running this week, with its treasures.</summary>
		public static object TreasureStartup()
		{
			return new
			{
				EventStart = DateTime.UtcNow.Date.AddDays(-1),
				EventEnd = DateTime.UtcNow.Date.AddDays(7),
				CurrentlyRunningEventID = TreasureEventId,
				FTUE = false,
				Treasures = TreasureMultipliers.Select((m, i) => new { Multiplier = m, TreasureID = TreasureEventId + "_" + (i + 1) }).ToList(),
			};
		}

		/// <summary>From the hunt's level on, every so many spins find a treasure (the next in turn): the wager times its multiplier.</summary>
		static void CountTreasure(World world, Account a, long wager)
		{
			var meta = a.Meta;
			if (a.Level < TreasureLevel || ++meta.TreasureSpins % SpinsPerTreasure != 0) return;
			int multiplier = TreasureMultipliers[(meta.TreasureSpins / SpinsPerTreasure - 1) % TreasureMultipliers.Length];
			world.Change(a, Reason.Treasure, (decimal)wager * multiplier);
			meta.TreasureTrigger = new { Wager = (decimal)wager, Multiplier = multiplier };
		}

		/// <summary>StripFriend: the other players this server knows, on the journey asked for (on the strip's own, on the player's).</summary>
		static List<object> Friends(World world, Account me, string journey)
		{
			if (journey == StripJourneyId) journey = me.ActiveJourney;
			return world.Accounts.Where(a => a != me && a.FacebookToken != null && a.ActiveJourney == journey).Select(a => (object)new
			{
				ChallengeId = a.ActiveChallengeId,
				ChallengeTitleLocKey = "CHALLENGE_SPINS",
				FacebookId = (long)a.Id,
				a.Level,
				StarsCompleted = Stars(a, a.ActiveChallengeId),
				StarsCompletedTotals = Enumerable.Range(1, ChallengesPerJourney).Select(id => Stars(a, id)).ToList(),
				ZoneChallengeIndex = a.ActiveChallengeId.ToString(),
			}).ToList();
		}
	}

	/// <summary>A quest the server offers: its id (the bundle is named by what stands before "_"), kind and milestone targets.</summary>
	public sealed class QuestDef
	{
		public readonly string Id, Type;
		public readonly int[] Targets;
		public QuestDef(string id, string type, int[] targets) { Id = id; Type = type; Targets = targets; }
	}

	/// <summary>An account's meta play: quest symbols and rounds, mystery boxes, the adventure's place, treasure spins, and what the next Common tells.</summary>
	public sealed class MetaState
	{
		public int QuestSymbols, QuestRounds;
		public readonly List<string> BoxesOpened = new List<string>();
		public string OpenedBox, QuestSession;
		public int AdventureStage, AdventureNode, AdventureSpins;
		public int TreasureSpins;
		/// <summary>Spins toward each goal of the active challenge.</summary>
		public int[] GoalSpins = new int[2];
		public bool ChallengeMoved;
		public object ChallengeCompleted, AdventureCommon, TreasureTrigger;
	}
}
