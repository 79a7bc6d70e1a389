/*
 * Startup payload that seeds a session: access token and ids, asset locations, shared common data,
 * feature flags, bonus timers, level, jackpot, promo and unlock state. Members are ordered 0 to 26
 * with no gaps. Most are required; EnvironmentName, HeartbeatIntervalSeconds, SendDeviceInfo and
 * UserMessage are not, and the two nullable ones among them show absence as null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using DorveRo.Network.Models.Challenges;
using DorveRo.Network.Models.Identification;

namespace DorveRo.Network.Models
{
    [DataContract]
    public class StartUpInfo
    {
		/// <summary>
		/// AccessToken and AccountId take Order 0 and 1, so they are written first.
		/// </summary>
		[DataMember(Name = "accessToken", IsRequired = true, Order = 0)]
		public string AccessToken
		{
			get; set;
		}

		[DataMember(Name = "accountId", IsRequired = true, Order = 1)]
		public string AccountId
		{
			get; set;
		}

        [DataMember(Name = "accountSupportCode", IsRequired = true, Order = 2)]
		public string AccountSupportCode
		{
			get; set;
		}

        /// <summary>
        /// Typed as Uri rather than string, so callers get a parsed Uri instead of raw text.
        /// </summary>
        [DataMember(Name = "assetManifestUrl", IsRequired = true, Order = 3)]
		public Uri AssetManifestUrl
        {
            get; set;
        }

        [DataMember(Name = "assetRootUrl", IsRequired = true, Order = 4)]
        public Uri AssetRootUrl
        {
            get; set;
        }

        [DataMember(Name = "common", IsRequired = true, Order = 5)]
        public Common Common
        {
            get; set;
        }

        [DataMember(Name = "canHaveVideoAd", IsRequired = true, Order = 6)]
        public bool CanHaveVideoAd
        {
            get; set;
        }
        
		[DataMember(Name = "isPurchaseGiftingEnabled", IsRequired = true, Order = 7)]
        public bool IsPurchaseGiftingEnabled
		{
			get; set;
		}

        [DataMember(Name = "deviceEverUsedWithFacebookAccount", IsRequired = true, Order = 8)]
        public bool DeviceEverUsedWithFacebookAccount
		{
			get; set;
		}
        
		/// <summary>
		/// Optional string, so it is null whenever the server omits it.
		/// </summary>
		[DataMember(Name = "environmentName", IsRequired = false, Order = 9)]
        public string EnvironmentName
        {
            get; set;
        }

        [DataMember(Name = "hasUnclaimedDailyBonusResult", IsRequired = true, Order = 10)]
        public bool HasUnclaimedDailyBonusResult
        {
            get; set;
        }

        [DataMember(Name = "hasUnclaimedPurchaseSpinResult", IsRequired = true, Order = 11)]
        public bool HasUnclaimedPurchaseSpinResult
        {
            get; set;
        }

        /// <summary>
        /// Nullable because the key is optional: null means no interval was sent, which is distinct
        /// from 0 seconds.
        /// </summary>
        [DataMember(Name = "heartbeatIntervalSeconds", IsRequired = false, Order = 12)]
        public int? HeartbeatIntervalSeconds
        {
            get; set;
        }

        /// <summary>
        /// The property keeps the wire name "jackpots2"; a payload keyed "jackpots" would not fill
        /// it.
        /// </summary>
        [DataMember(Name = "jackpots2", IsRequired = true, Order = 13)]
        public JackpotInfo Jackpots2
		{
			get; set;
		}
        
        [DataMember(Name = "journeySummary", IsRequired=true, Order=14)]
        public JourneySummary JourneySummary
		{
			get; set;
		}

		[DataMember(Name = "levelInfo", IsRequired = true, Order = 15)]
        public LevelInfo LevelInfo
        {
            get; set;
        }

        /// <summary>
        /// Required timestamps for the daily wheel, hourly and video bonuses; a missing key is a
        /// deserialization error.
        /// </summary>
        [DataMember(Name = "nextDailyBonusWheelAt", IsRequired = true, Order = 16)]
        public DateTime NextDailyBonusWheelAt
        {
            get; set;
        }

        [DataMember(Name = "nextHourlyBonusCollectAt", IsRequired = true, Order = 17)]
        public DateTime NextHourlyBonusCollectAt
        {
            get; set;
        }

        [DataMember(Name = "nextVideoBonusCollectAt", IsRequired = true, Order = 18)]
        public DateTime NextVideoBonusCollectAt
        {
            get; set;
        }
        
        /// <summary>
        /// Required list; an empty JSON array yields an empty list, not null.
        /// </summary>
        [DataMember(Name = "promos", IsRequired = true, Order = 19)]
        public List<Promo> Promos
		{
			get; set;
		}

        [DataMember(Name = "ratingBonusCollected", IsRequired = true, Order = 20)]
        public bool RatingBonusCollected
        {
            get; set;
        }

        /// <summary>
        /// bool? keeps three states: true, false, or null when the key was omitted.
        /// </summary>
        [DataMember(Name = "sendDeviceInfo", IsRequired = false, Order = 21)]
        public bool? SendDeviceInfo
        {
            get; set;
        }

        [DataMember(Name = "sessionId", IsRequired = true, Order = 22)]
        public string SessionId
        {
            get; set;
        }

        /// <summary>
        /// Required flag kept separate from Unlockables below and from Unlocks.Strip; nothing in
        /// this type reconciles them.
        /// </summary>
        [DataMember(Name = "stripUnlocked", IsRequired = true, Order = 23)]
        public bool StripUnlocked
		{
			get; set; 
		}

		[DataMember(Name = "unlockables", IsRequired = true, Order = 24)]
        public Unlockables Unlockables
        {
            get; set;
        }

        /// <summary>
        /// Optional text; null when absent.
        /// </summary>
        [DataMember(Name = "userMessage", IsRequired = false, Order = 25)]
        public string UserMessage
        {
            get; set;
        }

		[DataMember(Name = "vipValue", IsRequired = true, Order = 26)]
        public decimal VipValue
        {
            get; set;
        }
    }
}
