// Stands in for the game server's VIP routes (see Program.cs): the player's status, the tier ladder and
// the tier bonuses (VIPNetworkController), the VIP points a paid spin earns, and the VIP event (VIPEvent:
// the tier's change since the last event, named as the client's VIPEventEnum) that the status check and
// the hourly bonus carry.
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GameServer
{
	public static class VipRoutes
	{
		const string Api = SessionRoutes.Api;
		static readonly decimal[] VipTierUp = { 1000m, 10000m, 50000m };
		/// <summary>VIP points a paid spin earns per credit wagered: ten spins at the first line bet reach the first tier.</summary>
		const decimal PointsPerCredit = 1m / 20m;

		/// <summary>What the last VIP event told the account: its tier and points then.</summary>
		sealed class Reported { public int Tier; public decimal Points; }
		static readonly ConditionalWeakTable<Account, Reported> reported = new ConditionalWeakTable<Account, Reported>();

		public static void Add(Router router, World world)
		{
			router.Add("GET", Api + "vip/currentstatus", r => Response.Json(VipStatus(r.Account)));
			router.Add("GET", Api + "vip/config", r => Response.Json(new
			{
				TierEntries = Enumerable.Range(0, VipTierUp.Length + 1).Select(t => new
				{
					Tier = t,
					DurationDays = 30,
					RetainAmount = t == 0 ? 0m : VipTierUp[t - 1] / 2,
					TierUpAmount = t < VipTierUp.Length ? VipTierUp[t] : 0m,
				}),
			}));
			router.Add("GET", Api + "vip/tierbonuses", r => Response.Json(new
			{
				TierBonuses = Enumerable.Range(0, VipTierUp.Length + 1).Select(t => new
				{
					Tier = t,
					DailyBonusMultiplier = 1m + 0.1m * t,
					HourlyBonusMultiplier = 1m + 0.1m * t,
					PurchaseBundleMultiplier = 1m + 0.1m * t,
					HasPrioritySupport = t >= 2,
					HasPersonalHost = t >= 3,
					TierColor = new[] { "none", "silver", "gold", "platinum" }[t],
				}),
			}));
			router.Add("POST", Api + "vip/checkendofstatus", r => Response.Json(Event(r.Account)));
		}

		public static void CountSpin(Account a, decimal wager)
		{
			a.VipPoints += wager * PointsPerCredit;
		}

		/// <summary>
		/// VIPEvent: "Up" or "Down" when the tier changed since the last event the account was told, else
		/// "NoChange"; VipPointsDelta is the points earned since then.
		/// </summary>
		public static object Event(Account a)
		{
			var last = reported.GetValue(a, _ => new Reported());
			int tier = World.VipTier(a.VipPoints);
			string type = tier > last.Tier ? "Up" : tier < last.Tier ? "Down" : "NoChange";
			decimal delta = a.VipPoints - last.Points;
			last.Tier = tier;
			last.Points = a.VipPoints;
			return new { EventType = type, VipPointsDelta = delta, CurrentStatus = VipStatus(a) };
		}

		static object VipStatus(Account a)
		{
			int tier = World.VipTier(a.VipPoints);
			var start = DateTime.UtcNow.Date.AddDays(-(DateTime.UtcNow.Day - 1));
			return new
			{
				Tier = tier,
				DurationDays = 30,
				StartTime = start,
				EndTime = start.AddDays(30),
				RetainAmount = tier == 0 ? 0m : VipTierUp[tier - 1] / 2,
				TierUpAmount = tier < VipTierUp.Length ? VipTierUp[tier] : 0m,
				CurrentAmount = a.VipPoints,
			};
		}
	}
}
