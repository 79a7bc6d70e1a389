// Stands in for the game server's double XP (see Program.cs): a double XP event runs every day (the startup
// promo PackagePurchaseExperienceMultiplier in group ExperienceMultiplierEnabled, until the day's end), and an
// account's first hour from its first startup has the multiplier on (StartUpInfo.ExperienceMultiplierUntil),
// during which a paid spin earns twice its experience.
using System;
using System.Runtime.CompilerServices;

namespace GameServer
{
	public static class DoubleXp
	{
		public static readonly TimeSpan Welcome = TimeSpan.FromHours(1);
		/// <summary>Experience a paid spin earns per credit wagered, without the multiplier.</summary>
		const decimal ExperiencePerCredit = 1m / 10m;

		sealed class Until { public DateTime Value; }
		static readonly ConditionalWeakTable<Account, Until> until = new ConditionalWeakTable<Account, Until>();

		/// <summary>The end of the account's multiplier, set at its first startup.</summary>
		public static DateTime MultiplierUntil(Account a)
		{
			return until.GetValue(a, _ => new Until { Value = DateTime.UtcNow + Welcome }).Value;
		}

		public static object[] StartupPromos()
		{
			return new object[] { new { Id = "PackagePurchaseExperienceMultiplier", Group = "ExperienceMultiplierEnabled", Until = DateTime.UtcNow.Date.AddDays(1) } };
		}

		public static decimal SpinExperience(Account a, decimal wager)
		{
			return wager * ExperiencePerCredit * (DateTime.UtcNow < MultiplierUntil(a) ? 2m : 1m);
		}
	}
}
