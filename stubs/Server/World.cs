// Stands in for the game server's player store (see Program.cs): accounts made by device sign-up, their
// sign-in (device password or session token), balances with the deltas each change leaves, the level
// ladder, and the Common block (DorveRo.Network.Models.Common) that most answers carry.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GameServer
{
	/// <summary>DorveRo.Network.Models.DeltaReason values the server gives.</summary>
	public enum Reason { ReelSpin = 13, Coupon = 6, DailyBonus = 7, FacebookAssociation = 9, HourlyBonus = 10, LevelUp = 12, RatingBonus = 17, VideoBonus = 18, Challenge = 4, SlotsGamePlay = 22, Quest = 21, Treasure = 24, Adventure = 25 }

	public sealed class Account
	{
		public int Id;
		public string DeviceId;
		public string Password;
		public string Token;
		public string SessionId;
		public string FacebookToken;
		public string Email, EmailPassword;
		public decimal Credits = World.StartingCredits;
		public decimal Experience;
		public decimal Loyalty = World.StartingLoyalty;
		public int Level = 1;
		public decimal VipPoints;
		// A new account's first daily is due at once: a time already past, as the client reads the server's clock
		// from the Date header (whole seconds) and would see "now" as up to a second ahead.
		public DateTime NextDailyBonusAt = DateTime.UtcNow.AddMinutes(-1);
		public DateTime NextHourlyBonusAt = DateTime.UtcNow;
		public DateTime NextVideoBonusAt = DateTime.UtcNow;
		public decimal? UnclaimedDailyBonus;
		public int DaysInARow;
		public DateTime LastDailyClaim = DateTime.MinValue;
		public bool RatingBonusCollected;
		public string ActiveJourney = MetaRoutes.Journeys[0];
		/// <summary>0, the strip's welcome challenge, until the strip's level opens challenge 1.</summary>
		public int ActiveChallengeId;
		public readonly Dictionary<int, int> ChallengeStars = new Dictionary<int, int>();
		public readonly MetaState Meta = new MetaState();
		public readonly List<object> Deltas = new List<object>();
		public bool LeveledUp;
		public readonly List<Dictionary<string, object>> PurchasedRewards = new List<Dictionary<string, object>>();
		public readonly Dictionary<string, GamePlay> Games = new Dictionary<string, GamePlay>(StringComparer.OrdinalIgnoreCase);

		public string SupportCode { get { return "S" + (100000 + Id); } }
	}

	public sealed class World
	{
		public const decimal StartingCredits = 250000m;
		/// <summary>Enough for the cheapest loyalty reward (StoreRoutes), not for every one.</summary>
		public const decimal StartingLoyalty = 500m;
		public const int MaxLevel = 200;

		readonly Dictionary<string, Account> byDevice = new Dictionary<string, Account>();
		/// <summary>Every account made, also those a later sign-up of the same device no longer signs in (a Facebook or email account).</summary>
		readonly List<Account> accounts = new List<Account>();
		readonly Dictionary<string, Account> byToken = new Dictionary<string, Account>();
		public readonly Random Random = new Random();
		int nextId = 1;

		public IEnumerable<Account> Accounts { get { return accounts; } }

		/// <summary>Device sign-up (UsersController.PostDeviceUser): a new account with a new password.</summary>
		public Account Register(string deviceId)
		{
			var account = new Account { Id = nextId++, DeviceId = deviceId, Password = Guid.NewGuid().ToString("N") };
			byDevice[deviceId] = account;
			accounts.Add(account);
			return account;
		}

		/// <summary>
		/// "Basic base64(device-ID:password)" (DeviceAuthenticatonProvider), "Basic base64(email-ADDRESS:password)"
		/// (EmailAuthenticationProvider, once associated), "Token T"
		/// (TokenAuthenticationProvider) or "Facebook T" (FacebookAuthenticationProvider: only a token this server
		/// has associated with an account; there is no sign-in service to check any other). A device this server has not seen (it keeps no state across runs)
		/// is taken as signed up with the password it presents; a known device must present its own. An empty
		/// password (a registration provider before sign-up) signs nobody in.
		/// </summary>
		public Account Authenticate(string header)
		{
			if (string.IsNullOrEmpty(header)) return null;
			if (header.StartsWith("Token "))
			{
				Account byTokenAccount;
				return byToken.TryGetValue(header.Substring(6), out byTokenAccount) ? byTokenAccount : null;
			}
			if (header.StartsWith("Facebook "))
				return accounts.FirstOrDefault(a => a.FacebookToken == header.Substring(9));
			if (!header.StartsWith("Basic ")) return null;
			string pair;
			try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))); }
			catch (FormatException) { return null; }
			int colon = pair.IndexOf(':');
			if (colon < 0 || colon == pair.Length - 1) return null;
			if (pair.StartsWith("email-"))
				return accounts.FirstOrDefault(a => a.Email == pair.Substring(6, colon - 6) && a.EmailPassword == pair.Substring(colon + 1));
			if (!pair.StartsWith("device-")) return null;
			string deviceId = pair.Substring(7, colon - 7), password = pair.Substring(colon + 1);
			Account account;
			if (!byDevice.TryGetValue(deviceId, out account))
			{
				account = Register(deviceId);
				account.Password = password;
			}
			return account.Password == password ? account : null;
		}

		/// <summary>A new session: the access token the client uses from startup on.</summary>
		public void StartSession(Account account)
		{
			if (account.Token != null) byToken.Remove(account.Token);
			account.Token = Guid.NewGuid().ToString("N");
			account.SessionId = Guid.NewGuid().ToString("N");
			byToken[account.Token] = account;
		}

		/// <summary>Total experience at which a level ends.</summary>
		public static decimal ExperienceEnd(int level) { return 500m * level * (level + 1); }

		public static decimal LevelUpCredits(int level) { return 2000m * level; }

		public static decimal LevelUpLoyalty(int level) { return 5m * level; }

		public static int VipTier(decimal points) { return points < 1000m ? 0 : points < 10000m ? 1 : points < 50000m ? 2 : 3; }

		/// <summary>Applies a change to the balances and records its deltas; experience may raise the level.</summary>
		public void Change(Account account, Reason reason, decimal credits, decimal experience = 0m, decimal loyalty = 0m)
		{
			AddDelta(account, reason, 1, credits);
			AddDelta(account, reason, 2, experience);
			AddDelta(account, reason, 3, loyalty);
			account.Credits += credits;
			account.Experience += experience;
			account.Loyalty += loyalty;
			while (account.Level < MaxLevel && account.Experience >= ExperienceEnd(account.Level))
			{
				account.Level++;
				account.LeveledUp = true;
				Change(account, Reason.LevelUp, LevelUpCredits(account.Level - 1), 0m, LevelUpLoyalty(account.Level - 1));
			}
		}

		static void AddDelta(Account account, Reason reason, int currencyType, decimal amount)
		{
			if (amount != 0m)
				account.Deltas.Add(new { Amount = amount, CurrencyType = currencyType, Reason = (int)reason });
		}

		public object Balances(Account account, bool takeDeltas = true)
		{
			var deltas = account.Deltas.ToList();
			if (takeDeltas) account.Deltas.Clear();
			return new { account.Credits, account.Experience, account.Loyalty, Deltas = deltas };
		}

		/// <summary>DorveRo.Network.Models.LevelInfo for the account's level.</summary>
		public object LevelInfo(Account account)
		{
			int tier = VipTier(account.VipPoints);
			return new
			{
				account.Level,
				ExperienceBegin = account.Level == 1 ? 0m : ExperienceEnd(account.Level - 1),
				ExperienceEnd = ExperienceEnd(account.Level),
				CreditsAwardedForCompletion = LevelUpCredits(account.Level),
				LoyaltyAwardedForCompletion = LevelUpLoyalty(account.Level),
				CreditsAwardedForVideoBonus = VideoBonus(account),
				VipTier = tier,
				VipColor = new[] { "none", "silver", "gold", "platinum" }[tier],
			};
		}

		public static decimal VideoBonus(Account account) { return 500m + 50m * account.Level; }

		public static decimal HourlyBonus(Account account) { return 1000m + 100m * account.Level; }

		/// <summary>The Common block: balances with the deltas since the last answer, the meta features' part, and the level-up event if one happened.</summary>
		public Dictionary<string, object> Common(Account account)
		{
			var common = new Dictionary<string, object>
			{
				{ "Balances", Balances(account) },
				{ "IsLoyaltyAvailable", true },
				{ "JourneySummary", MetaRoutes.JourneySummary(account) },
			};
			MetaRoutes.AddTo(common, account);
			// The jackpots as they stand (TriggerCommonDtoEvents.TriggerProgressiveEvents): the meters follow each spin's growth.
			common["Jackpots3"] = JackpotRoutes.Jackpots();
			// What the level has unlocked so far: the client keeps the last Unlocks it got (IsGameUnlocked).
			common["Unlocks"] = new
			{
				Games = GameRoutes.Unlocked(account.Level),
				Autospins = Unlockables.Autospins.Where(a => a.Key <= account.Level).Select(a => a.Value).ToList(),
				LineBets = Unlockables.LineBets.Where(a => a.Key <= account.Level).Select(a => (decimal)a.Value).ToList(),
				Strip = account.Level >= Unlockables.StripLevel,
			};
			if (account.LeveledUp)
			{
				common["LevelUpEvent"] = LevelInfo(account);
				account.LeveledUp = false;
			}
			return common;
		}
	}

	/// <summary>The level ladder of autospin counts and line bets (DorveRo.Network.Models.Unlockables).</summary>
	public static class Unlockables
	{
		public static readonly KeyValuePair<int, int>[] Autospins = { Pair(1, 10), Pair(3, 25), Pair(8, 50), Pair(15, 100) };
		public static readonly KeyValuePair<int, int>[] LineBets = { Pair(1, 100), Pair(2, 200), Pair(5, 500), Pair(10, 1000), Pair(20, 2500), Pair(40, 5000) };
		public const int StripLevel = 5;

		static KeyValuePair<int, int> Pair(int level, int value) { return new KeyValuePair<int, int>(level, value); }

		public static object Of()
		{
			return new
			{
				Autospins = new { LevelsUnlocked = Autospins.Select(a => a.Key), Values = Autospins.Select(a => a.Value) },
				LineBets = new { LevelsUnlocked = LineBets.Select(a => a.Key), Values = LineBets.Select(a => a.Value) },
				StripLevelUnlocked = StripLevel,
			};
		}

		public static long MaxLineBet(int level) { return LineBets.Where(b => b.Key <= level).Max(b => b.Value); }
	}
}
