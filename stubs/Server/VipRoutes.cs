// Stands in for the game server's VIP routes (see Program.cs): the player's status, the tier ladder and
// the tier bonuses (VIPNetworkController).
using System;
using System.Linq;

namespace GameServer
{
	public static class VipRoutes
	{
		const string Api = SessionRoutes.Api;
		static readonly decimal[] VipTierUp = { 1000m, 10000m, 50000m };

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
			router.Add("POST", Api + "vip/checkendofstatus", r => Response.Json(new { EventType = "None", VipPointsDelta = 0m, CurrentStatus = VipStatus(r.Account) }));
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
