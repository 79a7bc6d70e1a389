// Stands in for the game server's meta routes (see Program.cs): journeys and challenges
// (ChallengesController, ChallengesModels), quests (QuestsController) and strip friends
// (FriendsNetworkController).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static class MetaRoutes
	{
		const string Api = SessionRoutes.Api;
		public static readonly string[] Journeys = { "Journey_PlanetHunters", "Journey_MagicConvey", "Journey_TinSoldiers" };
		public const int ChallengesPerJourney = 10;
		const int StarsPerChallenge = 3;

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
				if (!Journeys.Contains(name) || id < 1 || id > ChallengesPerJourney || a.Level < Unlockables.StripLevel)
					return Response.Error(400, "Challenge cannot be activated");
				a.ActiveJourney = name;
				a.ActiveChallengeId = id;
				a.ChallengeSpins = 0;
				return Response.Json(new { ActiveJourney = name, ChallengeProgress = Challenge(a, id) });
			});
			router.Add("GET", Api + "quests/QuestStates", r => Response.Json(new object[0]));
			router.Add("GET", Api + "friends/strip", r => Response.Json(Friends(world, r.Account, r.Account.ActiveJourney)));
			router.Add("GET", Api + "friends/StripByJourneyId", r => Response.Json(Friends(world, r.Account, r.Query["journeyId"])));
		}

		static string JourneyName(int id) { return id >= 1 && id <= Journeys.Length ? Journeys[id - 1] : null; }

		static int Stars(Account a, int challengeId)
		{
			int stars;
			return a.ChallengeStars.TryGetValue(challengeId, out stars) ? stars : 0;
		}

		public static int SpinsForStar(int challengeId) { return 10 * challengeId; }

		/// <summary>ChallengeProgress: a challenge asks for spins in any game; each target reached gives a star.</summary>
		public static object Challenge(Account a, int id)
		{
			int target = SpinsForStar(id), done = id == a.ActiveChallengeId ? a.ChallengeSpins : 0;
			return new
			{
				ChallengeId = id,
				Zone = (id - 1) / 5 + 1,
				ZoneLocKey = "ZONE_" + ((id - 1) / 5 + 1),
				CompletedStars = Stars(a, id),
				ChallengeTitleLocKey = "CHALLENGE_SPINS",
				ZoneChallengeIndex = id.ToString(),
				GoalRelationship = "All",
				ChipAward = 1000L * id,
				LoyaltyAward = 2L * id,
				Skippable = false,
				PlayerCanActivate = a.Level >= Unlockables.StripLevel,
				CurrentGoalsForStar = Math.Min(Stars(a, id) + 1, StarsPerChallenge),
				CurrentGoals = new[]
				{
					new { Complete = done >= target, ActionId = "Spin", TargetTextLocKey = "GOAL_SPINS", TargetNum = target, TargetImageCount = 0, PercentComplete = Math.Min(100m, 100m * done / target) },
				},
			};
		}

		/// <summary>Counts a spin toward the active challenge; a reached target gives a star and the challenge's award.</summary>
		public static void CountSpin(World world, Account a)
		{
			if (a.Level < Unlockables.StripLevel || Stars(a, a.ActiveChallengeId) >= StarsPerChallenge) return;
			if (++a.ChallengeSpins < SpinsForStar(a.ActiveChallengeId)) return;
			a.ChallengeSpins = 0;
			a.ChallengeStars[a.ActiveChallengeId] = Stars(a, a.ActiveChallengeId) + 1;
			world.Change(a, Reason.Challenge, 1000m * a.ActiveChallengeId, 0m, 2m * a.ActiveChallengeId);
			if (Stars(a, a.ActiveChallengeId) >= StarsPerChallenge && a.ActiveChallengeId < ChallengesPerJourney)
				a.ActiveChallengeId++;
		}

		static object JourneyState(Account a, string journey)
		{
			return new
			{
				ActiveChallengeId = journey == a.ActiveJourney ? a.ActiveChallengeId : 0,
				Challenges = Enumerable.Range(1, ChallengesPerJourney).Select(id => Challenge(a, id)).ToList(),
				ChallengeTotal = ChallengesPerJourney,
			};
		}

		public static object JourneySummary(Account a)
		{
			int stars = Enumerable.Range(1, ChallengesPerJourney).Sum(id => Stars(a, id));
			return new
			{
				JourneysEnabled = a.Level >= Unlockables.StripLevel,
				a.ActiveJourney,
				AvailableJourneys = Journeys.Select((name, i) => new
				{
					LockDate = DateTime.UtcNow.Date.AddDays(365),
					UnlockDate = DateTime.UtcNow.Date.AddDays(-1),
					UnlockLevel = Unlockables.StripLevel + 10 * i,
					Unlocked = a.Level >= Unlockables.StripLevel + 10 * i,
					Name = name,
				}).ToList(),
				JourneyProgress = new[]
				{
					new
					{
						Journey = a.ActiveJourney,
						BronzeStars = new { Current = Math.Min(stars, ChallengesPerJourney), Max = ChallengesPerJourney },
						SilverStars = new { Current = Math.Max(0, Math.Min(stars - ChallengesPerJourney, ChallengesPerJourney)), Max = ChallengesPerJourney },
						GoldStars = new { Current = Math.Max(0, stars - 2 * ChallengesPerJourney), Max = ChallengesPerJourney },
						NodesUnlocked = new { Current = a.ActiveChallengeId, Max = ChallengesPerJourney },
					},
				},
				ActiveChallenge = a.Level >= Unlockables.StripLevel ? Challenge(a, a.ActiveChallengeId) : null,
			};
		}

		/// <summary>StripFriend: the other players this server knows, on the journey asked for.</summary>
		static List<object> Friends(World world, Account me, string journey)
		{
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
}
