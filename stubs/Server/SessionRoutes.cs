// Stands in for the game server's session routes (see Program.cs): the endpoints index (IndexController,
// Index.Paths), device sign-up (UsersController), account linking (CredentialsController), startup
// (StartupController, StartUpInfo), heartbeat, device info, logout and balances.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class SessionRoutes
	{
		public const string Api = "mobile/api/";
		/// <summary>Heartbeat interval handed out at startup: GAME_SERVER_HEARTBEAT_SECONDS, else 60 (0 turns the client's heartbeat off).</summary>
		static readonly int HeartbeatSeconds = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_HEARTBEAT_SECONDS"), out int seconds) ? seconds : 60;

		public static void Add(Router router, World world)
		{
			router.Add("GET", Api + "index", r => Response.Json(new { Paths = Paths() }), auth: false);
			router.Add("POST", Api + "users/device", r =>
			{
				string deviceId = (string)r.Field("DeviceId") ?? r.Headers["X-Device-ID"];
				if (string.IsNullOrEmpty(deviceId)) return Response.Error(400, "DeviceId missing");
				var account = world.Register(deviceId);
				return Response.Json(new { Id = account.Id.ToString(), account.Password });
			}, auth: false);
			router.Add("PUT", Api + "users/facebook", r =>
			{
				string token = r.Body == null ? null : (string)r.Body;
				if (string.IsNullOrEmpty(token)) return Response.Error(400, "Facebook access token missing");
				var account = r.Account ?? world.Accounts.FirstOrDefault(a => a.FacebookToken == token) ?? world.Register("facebook-" + token);
				account.FacebookToken = token;
				return Response.Json(new { });
			}, auth: false);
			router.Add("GET", Api + "credentials/preview", r =>
			{
				string token = r.Query["facebookAccessToken"];
				var linked = world.Accounts.FirstOrDefault(a => token != null && a.FacebookToken == token);
				object progress = linked == null ? null : new { Balances = world.Balances(linked, false), linked.Level };
				return Response.Json(new
				{
					AnyAccountsAssociated = linked != null,
					CanAssociateAdditionalAccounts = linked == null,
					AnonymousProgress = new { Balances = world.Balances(r.Account, false), r.Account.Level },
					FacebookProgress = progress,
				});
			});
			router.Add("POST", Api + "credentials", r =>
			{
				string token = (string)r.Field("FacebookAccessToken"), email = (string)r.Field("EmailAddress");
				if (!string.IsNullOrEmpty(email))
				{
					string password = (string)r.Field("Password");
					if (string.IsNullOrEmpty(password)) return Response.Error(400, "Password missing");
					if (world.Accounts.Any(a => a != r.Account && a.Email == email))
						return Response.Error(409, "Email already associated with another account");
					r.Account.Email = email;
					r.Account.EmailPassword = password;
					return Response.Json(new { CreditsAwarded = 0m, LoyaltyAwarded = 0m });
				}
				if (string.IsNullOrEmpty(token))
					return Response.Error(400, "Neither a Facebook token nor an email address");
				if (world.Accounts.Any(a => a != r.Account && a.FacebookToken == token))
					return Response.Error(409, "Token already associated with another account");
				bool first = r.Account.FacebookToken == null;
				r.Account.FacebookToken = token;
				decimal award = first ? 10000m : 0m;
				if (award != 0m) world.Change(r.Account, Reason.FacebookAssociation, award);
				return Response.Json(new { CreditsAwarded = award, LoyaltyAwarded = 0m });
			});
			router.Add("GET", Api + "startup", r => Response.Json(Startup(world, r)));
			router.Add("GET", Api + "heartbeat", r => Response.Json(new { }));
			router.Add("PUT", Api + "deviceinfo", r => Response.Json(new { }));
			router.Add("POST", Api + "logout", r =>
			{
				world.StartSession(r.Account);
				return Response.Json(new { });
			});
			router.Add("GET", Api + "balances", r => Response.Json(world.Balances(r.Account)));
		}

		/// <summary>Index.Paths: each controller's base path, relative to the API root; "Games" maps game keys.</summary>
		static JObject Paths()
		{
			var games = new JObject();
			foreach (var game in GameRoutes.Games.Concat(GE2Routes.Games))
				foreach (var key in game.Keys)
					games[key] = "games/" + game.Id;
			return new JObject
			{
				{ "Index", "index" }, { "Users", "users" }, { "Credentials", "credentials" }, { "Startup", "startup" },
				{ "Heartbeat", "heartbeat" }, { "DeviceInfo", "deviceinfo" }, { "Logout", "logout" }, { "Balances", "balances" },
				{ "Friends", "friends" }, { "VideoBonus", "bonus" }, { "Rewards", "rewards" }, { "Progressive3", "progressive3" },
				{ "Purchase", "purchase" }, { "Challenges", "challenges" }, { "Coupon", "coupon" }, { "DailyBonus", "dailybonus" },
				{ "HourlyBonus", "hourlybonus" }, { "Vip", "vip" }, { "Quests", "quests" },
				{ "Games", games },
			};
		}

		/// <summary>StartUpInfo (001_EvvaRel DorveRo.Network.Models) for a device- or token-signed request.</summary>
		static object Startup(World world, Request r)
		{
			var account = r.Account;
			world.StartSession(account);
			var now = DateTime.UtcNow;
			return new
			{
				AccessToken = account.Token,
				HeartbeatIntervalSeconds = HeartbeatSeconds,
				SendDeviceInfo = true,
				AccountId = account.Id.ToString(),
				AccountSupportCode = account.SupportCode,
				AssetRootUrl = r.Root + AssetRoutes.Cdn,
				AssetManifestUrl = r.Root + AssetRoutes.Cdn + AssetRoutes.ManifestPath,
				Common = world.Common(account),
				CanHaveVideoAd = account.NextVideoBonusAt <= now,
				IsPurchaseGiftingEnabled = false,
				DeviceEverUsedWithFacebookAccount = account.FacebookToken != null,
				EnvironmentName = "local",
				HasUnclaimedDailyBonusResult = account.UnclaimedDailyBonus.HasValue,
				HasUnclaimedPurchaseSpinResult = false,
				Jackpots3 = JackpotRoutes.Jackpots(),
				JourneySummary = MetaRoutes.JourneySummary(account),
				LevelInfo = world.LevelInfo(account),
				NextDailyBonusWheelAt = account.NextDailyBonusAt,
				NextHourlyBonusCollectAt = account.NextHourlyBonusAt,
				NextVideoBonusCollectAt = account.NextVideoBonusAt,
				Promos = StoreRoutes.StartupPromos(account).Concat(DoubleXp.StartupPromos()),
				ExperienceMultiplierUntil = DoubleXp.MultiplierUntil(account),
				account.RatingBonusCollected,
				account.SessionId,
				StripUnlocked = account.Level >= Unlockables.StripLevel,
				Unlockables = Unlockables.Of(),
				VipValue = account.VipPoints,
				IsInVip = true,
				AdventureStartup = MetaRoutes.AdventureStartup(account),
				TreasureStartupInfo = MetaRoutes.TreasureStartup(),
			};
		}
	}
}
