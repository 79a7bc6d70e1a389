/*
 * Startup payload for a session, extending StartupInfoBase. It carries account and session ids,
 * asset URLs as Uri, common data, feature flags, next times for the daily, hourly and video
 * bonuses, and jackpot, journey, level, promo, unlock and treasure data. It also holds a user
 * message and a VIP value.
 */
#pragma warning disable 1591

using DorveRo.Network.Models.Challenges;
using System;
using System.Collections.Generic;

namespace DorveRo.Network.Models
{
    public class StartUpInfo : StartupInfoBase
    {
        public StartUpInfo()
        { }

        public string AccountId { get; set; }

        public string AccountSupportCode { get; set; }

        public AdventureStartupDTO AdventureStartup { get; set; }

        /// <summary>
        /// Typed as Uri, so the values are parsed addresses rather than raw strings.
        /// </summary>
        public Uri AssetManifestUrl { get; set; }

        public Uri AssetRootUrl { get; set; }

        public Common Common { get; set; }

        public bool CanHaveVideoAd { get; set; }

        public bool IsPurchaseGiftingEnabled { get; set; }

        public bool DeviceEverUsedWithFacebookAccount { get; set; }

        public string EnvironmentName { get; set; }

        public bool HasUnclaimedDailyBonusResult { get; set; }

        public bool HasUnclaimedPurchaseSpinResult { get; set; }

        /// <summary>
        /// Nullable, unlike the next-collect DateTime fields below, which hold DateTime.MinValue
        /// when unset.
        /// </summary>
        public Nullable<System.DateTime> ExperienceMultiplierUntil { get; set; }

        // Jackpot 3.0
        public JackpotInfo Jackpots3 { get; set; }

        public JourneySummary JourneySummary { get; set; }

        public LevelInfo LevelInfo { get; set; }

        public DateTime NextDailyBonusWheelAt { get; set; }

        public DateTime NextHourlyBonusCollectAt { get; set; }

        public DateTime NextVideoBonusCollectAt { get; set; }

        /// <summary>
        /// The empty constructor leaves this and every other reference-typed member null.
        /// </summary>
        public List<Promo> Promos { get; set; }

        public bool RatingBonusCollected { get; set; }

        public string SessionId { get; set; }

        public bool StripUnlocked { get; set; }

        public Unlockables Unlockables { get; set; }

        public string UserMessage { get; set; }

        public decimal VipValue { get; set; }

        public TreasureStartupInfo TreasureStartupInfo { get; set; }

        public bool IsInVip { get; set; }
    }
}

#pragma warning restore 1591
