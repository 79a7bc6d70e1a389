/*
 * Turns the index-based vectors of a SlotsDataModel into lazily enumerated sequences and builds
 * lookups on top of them. The lookups are case-insensitive searches for game cards, journey cards
 * and key/value parameters, plus a time-window filter over bonus wheels. Each enumerator re-reads
 * the buffer on every pass and gets a fresh wrapper object per element from the model's Get
 * methods, so nothing is cached. Bonus wheel selection turns the caller's time into UTC, parses
 * each wheel's start and end strings, and yields the wedges of the first wheel whose window holds
 * that time.
 */
using System;
using System.Collections.Generic;
using DorveRo.LiteConfig;

namespace DorveRo.LiteConfig
{
    public static class DataModelExtensions
    {
        /// <summary>
        /// Nothing is read until enumeration starts, and an absent vector has length 0, which gives
        /// an empty sequence.
        /// </summary>
        public static IEnumerable<JourneyCardConfig> JourneyCards(this SlotsDataModel data)
        {
            for (int i = 0; i < data.JourneyCardsLength; i++)
            {
                yield return data.GetJourneyCards(i);
            }
        }

        public static IEnumerable<GameCardConfig> GameCards(this SlotsDataModel data)
        {
            for (int i = 0; i < data.GameCardsLength; i++)
            {
                yield return data.GetGameCards(i);
            }
        }

        public static IEnumerable<RevealPurchaseBundle> RevealPurchaseBundleMap(this SlotsDataModel data)
        {
            for (int i = 0; i < data.RevealPurchaseBundleMapLength; i++)
            {
                yield return data.GetRevealPurchaseBundleMap(i);
            }
        }

        public static IEnumerable<LapsedMonetizer> RevealPurchaseLapsedMonetizers(this SlotsDataModel data)
        {
            foreach (var bundle in data.RevealPurchaseBundleMap())
                yield return null;
        }

        /// <summary>
        /// Reads only the first LapsedMonetizer or NonMonetizer entry of the bundle, chosen by
        /// isMonetizer; when that entry is null the sequence is empty.
        /// </summary>
        public static IEnumerable<short> FakeOffers(this RevealPurchaseBundle data, bool isMonetizer)
        {
            if (isMonetizer)
            {
                LapsedMonetizer lapsedMonetizerObj = data.GetLapsedMonetizer(0);
                if (lapsedMonetizerObj != null)
                {
                    for (var j = 0; j < lapsedMonetizerObj.FakeOffersLength; j++)
                        yield return lapsedMonetizerObj.GetFakeOffers(j);
                }
                yield break;
            }
            NonMonetizer nonMonetizerObj = data.GetNonMonetizer(0);
            if (nonMonetizerObj != null)
            {
                for (var j = 0; j < nonMonetizerObj.FakeOffersLength; j++)
                    yield return nonMonetizerObj.GetFakeOffers(j);
            }
        }

        /// <summary>
        /// Linear, case-insensitive scan where the first card whose JourneyId matches wins, so
        /// later duplicates are never returned; null comes back when nothing matches.
        /// </summary>
        public static JourneyCardConfig GetJourneyCard(this SlotsDataModel data, string name)
        {
            foreach (JourneyCardConfig c in data.JourneyCards())
            {
                if (string.Compare(name, c.JourneyId, true) == 0)
                    return c;
            }
            return null;
        }

        public static GameCardConfig GetGameCard(this SlotsDataModel data, string name)
        {
            foreach (GameCardConfig c in data.GameCards())
            {
                if (string.Compare(name, c.GameId, true) == 0)
                    return c;
            }
            return null;
        }

        /// <summary>
        /// Follows the same case-insensitive, first-match rule as the card lookups but returns the
        /// pair's Value string, or null for an unknown key.
        /// </summary>
        public static string GetKeyValueParameter(this SlotsDataModel data, string key)
        {
            for (int i = 0; i < data.KeyValuesLength; ++i)
            {
                KeyValuePair kv = data.GetKeyValues(i);
                if (String.Compare(key, kv.Key, true) == 0)
                    return kv.Value;
            }

            return null;
        }

        public static int GetProgressiveUnlockLevel(this SlotsDataModel data, string gameName)
        {
            var game = data.GetGameCard(gameName);
            // An unknown game name falls back to level 26 rather than failing.
            return game != null ? game.ProgressiveUnlockLevel : 26;
        }

        static IEnumerable<BonusWheel> GetBonusWheelConfigs(this SlotsDataModel data)
        {
            for (var i = 0; i < data.BonusWheelLength; ++i)
            {
                yield return data.GetBonusWheel(i);
            }
        }

        /// <summary>
        /// Expects yyyy-MM-dd, a 'T', HH:mm:ss and exactly one trailing character, which the length
        /// term (Length - indexOfT - 2) drops. A string without 'T' makes Substring throw, and
        /// non-numeric parts make int.Parse throw. The result is stamped UTC without conversion.
        /// </summary>
        private static DateTime? ParseDate(string date)
        {
            if(string.IsNullOrEmpty(date))
            {
                return null;
            }
            
            string[] dateTokens = date.Substring(0, date.IndexOf('T')).Split('-');
            int year = int.Parse(dateTokens[0]);
            int month = int.Parse(dateTokens[1]);
            int day = int.Parse(dateTokens[2]);

            string[] timeTokens = date.Substring(date.IndexOf('T') + 1, date.Length - date.IndexOf('T') - 2).Split(':');
            int hour = int.Parse(timeTokens[0]);
            int minute = int.Parse(timeTokens[1]);
            int second = int.Parse(timeTokens[2]);

            return new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
        }

        /// <summary>
        /// TimeZoneInfo.ConvertTimeToUtc treats both Local and Unspecified values as local time; a
        /// UTC value passes through unchanged.
        /// </summary>
        private static DateTime CheckForUTC(this DateTime toCheckFor)
        {
            if(toCheckFor.Kind != DateTimeKind.Utc)
            {
                toCheckFor = TimeZoneInfo.ConvertTimeToUtc(toCheckFor);
            }
            return toCheckFor;
        }

        static BonusWheel GetAvailableBonusWheel(this SlotsDataModel data, DateTime now)
        {
            now = CheckForUTC(now);
           
            foreach (BonusWheel bonusWheelConfig in data.GetBonusWheelConfigs())
            {
                var start = ParseDate(bonusWheelConfig.StartTime);
                var end = ParseDate(bonusWheelConfig.EndTime);

                // A wheel with a missing or empty start or end is skipped, never treated as
                // open-ended.
                if (!start.HasValue || !end.HasValue) continue;

                // Both bounds are inclusive: with start 10:00:00 and end 12:00:00, a now of
                // exactly 10:00:00 or 12:00:00 still selects the wheel, while 12:00:01 moves on to
                // the next one.
                if (start.HasValue && (now < start.Value)) continue;

                if (end.HasValue && (now > end.Value)) continue;

                // Vector order settles overlaps: when several windows contain now, the earliest
                // wheel in the buffer is returned.
                return bonusWheelConfig;
            }

            return null;
        }

        public static IEnumerable<BonusWheelWedgeData> GetAvailableBonusWheelData(this SlotsDataModel data, DateTime now)
        {
            now = CheckForUTC(now);
            var current = data.GetAvailableBonusWheel(now);

            if (current != null)
            {
                for (var i = 0; i < current.WedgesLength; ++i)
                {
                    yield return current.GetWedges(i);
                }
            }

            yield return null;
        }
    }
}
