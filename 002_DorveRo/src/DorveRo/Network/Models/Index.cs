/*
 * Looks up path strings by id in a dictionary whose Games entry holds a JSON object that maps game
 * ids to paths. GetPath reads a top-level entry, while GetGamesPath matches game ids without
 * regard to case by lowercasing both sides.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DorveRo.Network.Models
{
    public class Index
    {
        public Index() { }

        public Dictionary<string, object> Paths { get; set; }

        public string GetPath(string id)
        {
            object path;
            // A missing id throws ArgumentException; a present value that is not a string returns
            // null through the as cast.
            if (Paths.TryGetValue(id, out path))
                return path as string;
            else
                throw new ArgumentException($"Invalid path for id  {id}");
        }

        public string GetGamesPath(string gameId)
        {
            Dictionary<string, object> gameIdsToPathsMapping = new Dictionary<string, object>();
            // Game keys that differ only in case, such as Slots and SLOTS, collide here and Add
            // throws; a missing Games entry throws before the loop.
            foreach (var item in Paths["Games"] as JObject)
                gameIdsToPathsMapping.Add(item.Key.ToLowerInvariant(), item.Value);

            // Example: gameId Poker becomes poker and matches a stored key POKER; an unknown id
            // throws KeyNotFoundException.
            var gameKey = gameId.ToLowerInvariant();
            return JsonParsingExtensions.AsString(gameIdsToPathsMapping[gameKey]);
        }
    }
}
