/*
 * Checks that a parsed JSON dictionary holds every key a DTO needs before the DTO is built,
 * logging one Unity error for each missing key.
 */
namespace DorveRo.Network.DtoExtensions
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using UnityEngine;
    using System.Linq;

    public static class DtoUtils
    {
        public static bool IsDictionaryValid(IDictionary<string, object> dictionary, List<string> mandatoryKeys, Type dtoType)
        {
            // A null dictionary fails without logging any key.
            if (dictionary == null)
                return false;

            var missingMandatoryKeys = mandatoryKeys.Where((string entry) =>
            {
                return !dictionary.ContainsKey(entry);
            });

            foreach (var key in missingMandatoryKeys)
            {
                UnityEngine.Debug.LogError(String.Format("Dictionary for creating Dto Type {0} is missing key {1}", dtoType, key));
            }

            // The missing-key query is lazy and is evaluated again here; the result is true only
            // when no mandatory key is absent, and an empty key list passes.
            return missingMandatoryKeys.Count() == 0;
        }
    }
}
