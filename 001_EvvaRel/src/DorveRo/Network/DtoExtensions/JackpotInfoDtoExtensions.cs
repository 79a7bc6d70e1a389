/*
 * Turns the jackpot section of a parsed JSON response into a fresh JackpotInfo with its game
 * jackpots. UpdateFromDictionary reads the top-level percents, rate and disabled flag.
 * ParseGameJackpots then walks the GameJackpots list, and for each game entry calls
 * ParseSingleJackpots and ParseMultiLevelJackpots on that same entry dictionary. Optional keys
 * fall back to 0, false or null instead of failing, and entries that are not dictionaries are
 * skipped. The receiver is not modified, so callers must use the returned object.
 */
namespace DorveRo.Network.DtoExtensions
{
    using System;
    using System.Collections.Generic;
    using DorveRo.Network.Models;

    public static class JackpotInfoDtoExtensions
    {
        public static JackpotInfo UpdateFromDictionary(this JackpotInfo jackpotInfo, IDictionary<string, object> dictionary)
        {
            // A null dictionary returns the receiver unchanged and logs nothing.
            if (dictionary == null)
            {
                return jackpotInfo;
            }

            // Every field is optional: a missing percent or rate becomes 0, and a missing
            // IsDisabled means enabled. For example, a payload holding only "GameJackpots": []
            // still yields a JackpotInfo with zero bounds and an empty jackpot list.
            jackpotInfo = new JackpotInfo()
            {
                BoundHighPercent = dictionary.ContainsKey("BoundHighPercent") ? JsonParsingExtensions.GetDecimal(dictionary, "BoundHighPercent") : 0,
                BoundLowPercent = dictionary.ContainsKey("BoundLowPercent") ? JsonParsingExtensions.GetDecimal(dictionary, "BoundLowPercent") : 0,
                ClientChangeRate = dictionary.ContainsKey("ClientChangeRate") ? JsonParsingExtensions.GetDecimal(dictionary, "ClientChangeRate") : 0,
                Disabled = dictionary.ContainsKey("IsDisabled") ? JsonParsingExtensions.GetBool(dictionary, "IsDisabled") : false,
                GameJackpots = ParseGameJackpots(dictionary)
            };

            return jackpotInfo;
        }

        private static List<GameJackpot> ParseGameJackpots(IDictionary<string, object> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }

            // A missing key gives null, but a present key whose value yields no enumerable gives
            // an empty list, so "absent" and "empty" stay distinguishable.
            if (dictionary.ContainsKey("GameJackpots"))
            {
                List<GameJackpot> gameJackpots = new List<GameJackpot>();
                var gameJackpotsDictionary = JsonParsingExtensions.GetEnumerable(dictionary, "GameJackpots");
                if (gameJackpotsDictionary != null)
                {
                    foreach (var jackpotDict in gameJackpotsDictionary)
                    {
                        // Entries that are not string-keyed dictionaries are dropped silently, so
                        // the result can be shorter than the server list.
                        var jackpotDictionary = jackpotDict as IDictionary<string, object>;
                        if (jackpotDictionary != null)
                        {
                            // GameId and Disabled default to null and false when absent; the two
                            // nested collections are parsed from this same entry.
                            gameJackpots.Add(new GameJackpot()
                            {
                                GameId = jackpotDictionary.ContainsKey("GameId") ? JsonParsingExtensions.GetString(jackpotDictionary, "GameId") : null,
                                Disabled = jackpotDictionary.ContainsKey("Disabled") ? JsonParsingExtensions.GetBool(jackpotDictionary, "Disabled") : false,
                                CatIfSingle = ParseSingleJackpots(jackpotDict as Dictionary<string, object>),
                                CatsIfMLP = ParseMultiLevelJackpots(jackpotDict as Dictionary<string, object>)
                            });
                        }
                    }
                }
                return gameJackpots;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null both when CatIfSingle is absent and when its value yields no enumerable,
        /// unlike ParseGameJackpots, which returns an empty list in the second case. A present,
        /// enumerable value gives an array, which may be empty.
        /// </summary>
        private static SingleJackpot[] ParseSingleJackpots(IDictionary<string, object> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }
            if (dictionary.ContainsKey("CatIfSingle"))
            {
                List<SingleJackpot> singleJackpots = new List<SingleJackpot>();
                var singleJackpotsDictionary = JsonParsingExtensions.GetEnumerable(dictionary, "CatIfSingle");
                if (singleJackpotsDictionary != null)
                {
                    foreach (var singleJackpotDict in singleJackpotsDictionary)
                    {
                        var singleJackpotDictionary = singleJackpotDict as IDictionary<string, object>;
                        if (singleJackpotDictionary != null)
                        {
                            // MinLineBet defaults to 0 when missing, while Disabled goes through
                            // GetBoolOrDefault instead of a ContainsKey check.
                            singleJackpots.Add(new SingleJackpot()
                            {
                                MinLineBet = singleJackpotDictionary.ContainsKey("MinLineBet") ? JsonParsingExtensions.GetDecimal(singleJackpotDictionary, "MinLineBet") : 0,
                                Disabled = JsonParsingExtensions.GetBoolOrDefault(singleJackpotDictionary, "Disabled")
                            });
                        }
                    }
                    return singleJackpots.ToArray();
                }
            }

            return null;
        }

        /// <summary>
        /// CatsIfMLP is a list of lists, and each outer element becomes one inner MultiLevelJackpot
        /// array. For example, [[{Level:1},{Level:2}],[]] gives a jagged array whose inner lengths
        /// are 2 and 0. Null is returned under the same conditions as in ParseSingleJackpots.
        /// </summary>
        private static MultiLevelJackpot[][] ParseMultiLevelJackpots(IDictionary<string, object> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }

            if (dictionary.ContainsKey("CatsIfMLP"))
            {
                List<MultiLevelJackpot[]> multiLevelJackpots = new List<MultiLevelJackpot[]>();
                var multiLevelJackpotsDictionary = JsonParsingExtensions.GetEnumerable(dictionary, "CatsIfMLP");
                if (multiLevelJackpotsDictionary != null)
                {
                    foreach (var multiLevelJackpotDict in multiLevelJackpotsDictionary)
                    {
                        List<MultiLevelJackpot> multiLevelJackpotList = new List<MultiLevelJackpot>();
                        // Each outer element must be a List<object>; the explicit cast throws
                        // InvalidCastException for any other type, which aborts the whole
                        // JackpotInfo parse.
                        foreach (var multiLevelJackpot in (List<Object>)multiLevelJackpotDict)
                        {
                            var multiLevelJackpotDictionary = multiLevelJackpot as IDictionary<string, object>;
                            if (multiLevelJackpotDictionary != null)
                            {
                                // Missing MinLineBet and Level become 0, and non-dictionary items
                                // inside an inner list are skipped. The inner array is still added
                                // even when empty, which keeps outer positions aligned with the
                                // server list.
                                multiLevelJackpotList.Add(new MultiLevelJackpot()
                                {
                                    MinLineBet = multiLevelJackpotDictionary.ContainsKey("MinLineBet") ? JsonParsingExtensions.GetDecimal(multiLevelJackpotDictionary, "MinLineBet") : 0,
                                    Disabled = JsonParsingExtensions.GetBoolOrDefault(multiLevelJackpotDictionary, "Disabled"),
                                    Level = multiLevelJackpotDictionary.ContainsKey("Level") ? JsonParsingExtensions.GetInt(multiLevelJackpotDictionary, "Level") : 0
                                });
                            }
                        }
                        multiLevelJackpots.Add(multiLevelJackpotList.ToArray());
                    }
                    return multiLevelJackpots.ToArray();
                }
            }

            return null;
        }

        private static List<GameJackpotWinEvent> ParseWinEvents(IDictionary<string, object> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }

            if (dictionary.ContainsKey("WinEvents"))
            {
                List<GameJackpotWinEvent> gameJackpotWinEvents = new List<GameJackpotWinEvent>();
                var gameJackpotWinEventsDictionary = JsonParsingExtensions.GetEnumerable(dictionary, "WinEvents");
                if (gameJackpotWinEventsDictionary != null)
                {
                    foreach (var winEventDict in gameJackpotWinEventsDictionary)
                    {
                        var winEventDictionary = winEventDict as IDictionary<string, object>;
                        if (winEventDictionary != null)
                        {
                            GameJackpotWinEvent gameJackpot = new GameJackpotWinEvent();
                            gameJackpot.FacebookId = JsonParsingExtensions.GetString(winEventDictionary, "FacebookId") == string.Empty ? null : JsonParsingExtensions.GetString(winEventDictionary, "FacebookId");
                            if (winEventDictionary.ContainsKey("EpochTimeM"))
                            {
                                gameJackpot.EpochTimeM = ulong.Parse(JsonParsingExtensions.GetDecimal(winEventDictionary, "EpochTimeM").ToString());
                            }
                            gameJackpot.AmountWon = JsonParsingExtensions.GetDecimal(winEventDictionary, "AmountWon");

                            gameJackpotWinEvents.Add(gameJackpot);
                        }
                    }
                }
                return gameJackpotWinEvents;
            }
            else
            {
                return null;
            }
        }
    }
}
