// Stands in for the game server's bonus routes (see Program.cs): the daily wheel (DailyBonusController,
// DailyBonusSpin), the hourly bonus (HourlyBonusController, HourlyBonusCollectResponse), the video and
// rating bonuses (VideoBonusController, RecurringBonusResult) and coupons (CouponController).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static class BonusRoutes
	{
		const string Api = SessionRoutes.Api;
		static readonly TimeSpan DailyInterval = TimeSpan.FromHours(24);
		static readonly TimeSpan HourlyInterval = TimeSpan.FromHours(1);
		static readonly TimeSpan VideoInterval = TimeSpan.FromMinutes(15);
		const decimal RatingBonus = 5000m;

		/// <summary>
		/// Coupons the server has issued: code to credits, from GAME_SERVER_COUPONS ("CODE=credits,CODE=credits"),
		/// else a few of its own. Each account redeems a code once.
		/// </summary>
		public static readonly Dictionary<string, decimal> Coupons = (Environment.GetEnvironmentVariable("GAME_SERVER_COUPONS") ?? "WELCOME5=5000,SPRING25=25000,BONUS100K=100000")
			.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Split('='))
			.ToDictionary(c => c[0].Trim(), c => decimal.Parse(c[1]), StringComparer.OrdinalIgnoreCase);
		static readonly HashSet<string> Redeemed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public static void Add(Router router, World world)
		{
			router.Add("POST", Api + "dailybonus/spin", r => DailySpin(world, r.Account));
			router.Add("POST", Api + "dailybonus/claim", r =>
			{
				var a = r.Account;
				if (!a.UnclaimedDailyBonus.HasValue) return Response.Error(400, "No daily bonus to claim");
				world.Change(a, Reason.DailyBonus, a.UnclaimedDailyBonus.Value);
				a.UnclaimedDailyBonus = null;
				a.LastDailyClaim = DateTime.UtcNow;
				return Response.Json(world.Common(a));
			});
			router.Add("POST", Api + "hourlybonus/collect", r =>
			{
				var a = r.Account;
				var now = DateTime.UtcNow;
				if (a.NextHourlyBonusAt > now) return Response.Error(400, "Hourly bonus not ready");
				decimal baseCredits = World.HourlyBonus(a), vip = VipBonus(a, baseCredits);
				a.NextHourlyBonusAt = now + HourlyInterval;
				world.Change(a, Reason.HourlyBonus, baseCredits + vip);
				return Response.Json(new
				{
					Common = world.Common(a),
					CreditsCollected = baseCredits + vip,
					BaseCreditsCollected = baseCredits,
					TotalCreditsCollected = baseCredits + vip,
					NextHourlyBonusCollectAt = a.NextHourlyBonusAt,
					VipTierAtTimeOfCollect = World.VipTier(a.VipPoints),
					VipBonusInfo = new { BonusPercent = VipPercent(a), BonusValue = vip },
					VIPEvent = VipRoutes.Event(a),
				});
			});
			router.Add("POST", Api + "hourlybonus/CheatForceCollect", r =>
			{
				r.Account.NextHourlyBonusAt = DateTime.UtcNow;
				return Response.Json(new { });
			});
			router.Add("POST", Api + "bonus/video", r =>
			{
				var a = r.Account;
				var now = DateTime.UtcNow;
				if (a.NextVideoBonusAt > now) return Response.Error(400, "Video bonus not ready");
				a.NextVideoBonusAt = now + VideoInterval;
				world.Change(a, Reason.VideoBonus, World.VideoBonus(a));
				return Response.Json(new { Balances = world.Balances(a), NextCollectAt = a.NextVideoBonusAt });
			});
			router.Add("POST", Api + "bonus/rating", r =>
			{
				var a = r.Account;
				if (!a.RatingBonusCollected)
				{
					a.RatingBonusCollected = true;
					world.Change(a, Reason.RatingBonus, RatingBonus);
				}
				return Response.Json(world.Balances(a));
			});
			router.Add("POST", Api + "coupon/{code}/analytics", r => Coupon(world, r, true));
			router.Add("POST", Api + "coupon/{code}", r => Coupon(world, r, false));
		}

		static float VipPercent(Account a) { return 10f * World.VipTier(a.VipPoints); }

		static decimal VipBonus(Account a, decimal amount) { return Math.Round(amount * (decimal)VipPercent(a) / 100m); }

		/// <summary>
		/// Spins the wheel once per day; the result waits for the claim. A spin while a result is unclaimed
		/// gives that result again (IsPreviousResult). Days in a row count when the last claim is under 48 hours old.
		/// </summary>
		static Response DailySpin(World world, Account a)
		{
			var now = DateTime.UtcNow;
			bool previous = a.UnclaimedDailyBonus.HasValue;
			if (!previous && a.NextDailyBonusAt > now) return Response.Error(400, "Daily bonus not ready");
			// Ten wedges, as the game's wheel (DailyBonusCore) has.
			var wedges = new[] { 1, 2, 3, 4, 5, 6, 8, 10, 15, 25 }.Select(m => new { WedgeType = "Credits", Value = 500m * m * (1 + a.Level / 10) }).ToList();
			int selected = previous ? wedges.FindIndex(w => w.Value == a.UnclaimedDailyBonus.Value) : world.Random.Next(wedges.Count);
			if (!previous)
			{
				a.DaysInARow = now - a.LastDailyClaim < TimeSpan.FromHours(48) ? Math.Min(a.DaysInARow + 1, 7) : 1;
				a.NextDailyBonusAt = now + DailyInterval;
			}
			decimal multiplier = 1m + 0.1m * (a.DaysInARow - 1);
			decimal value = selected >= 0 ? wedges[selected].Value : 0m;
			decimal daysValue = Math.Round(value * (multiplier - 1m));
			decimal vip = VipBonus(a, value + daysValue);
			decimal total = value + daysValue + vip;
			if (previous) { selected = Math.Max(selected, 0); total = a.UnclaimedDailyBonus.Value; }
			a.UnclaimedDailyBonus = total;
			return Response.Json(new
			{
				Common = world.Common(a),
				BonusWheel = new { BroughtToYouBy = "", SelectedWedgeIndex = selected, Wedges = wedges },
				BonusWheelResult = new
				{
					SpinResultType = "Credits",
					SpinResultValue = value,
					a.DaysInARow,
					DaysInARowMultiplier = multiplier,
					DaysInARowValue = daysValue,
					PlayerLevel = a.Level,
					VIPBonusLevel = World.VipTier(a.VipPoints),
					TotalBonus = total,
					VipBonusInfo = new { BonusPercent = VipPercent(a), BonusValue = vip },
					VipTierAtTimeOfSpin = World.VipTier(a.VipPoints),
				},
				IsPreviousResult = previous,
				NextDailyBonusWheelAt = a.NextDailyBonusAt,
			});
		}

		static Response Coupon(World world, Request r, bool analytics)
		{
			decimal credits;
			if (!Coupons.TryGetValue(r.Arg("code"), out credits))
				return Response.Error(400, "Unknown coupon", new { CouponUnknown = true });
			if (!Redeemed.Add(r.Account.Id + ":" + r.Arg("code")))
				return Response.Error(400, "Coupon already redeemed", new { AlreadyRedeemed = true });
			world.Change(r.Account, Reason.Coupon, credits);
			var balances = world.Balances(r.Account);
			if (!analytics) return Response.Json(balances);
			return Response.Json(new { Balance = balances, KontagentType = "coupon", KontagentST1 = r.Arg("code") });
		}
	}
}
