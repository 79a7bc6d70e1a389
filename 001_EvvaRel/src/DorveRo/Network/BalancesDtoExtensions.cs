/*
 * Rebuilds a Balances object from a parsed response dictionary and sums its currency deltas.
 * UpdateFromDictionary never changes the instance it is called on: it returns a new Balances, or
 * null for a null dictionary, so callers must use the return value. ParseDeltas turns each entry
 * of the "Deltas" list into a Delta, and GetDeltaTotal later filters those deltas by currency and
 * reason.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorveRo.Network
{

    using DorveRo.Network.Models;

    public static class BalancesDtoExtensions
    {
        /// <summary>
        /// Adds up only the deltas that match both the currency and the reason. With no matches the
        /// total is 0, as it is when Deltas is null, which ParseDeltas can return.
        /// </summary>
        public static decimal GetDeltaTotal(this Balances balances, DeltaCurrencyType currencyType, DeltaReason reason)
        {
            var total = new decimal(0);
            if (balances.Deltas == null)
            {
                return total;
            }
            foreach (var delta in balances.Deltas)
            {
                if (delta.Reason == reason && delta.CurrencyType == currencyType)
                {
                    total += delta.Amount;
                }
            }

            return total;
        }

        public static Balances UpdateFromDictionary(this Balances balances, IDictionary<string, object> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }

            // Reassigning the parameter only replaces the local reference; the caller's object
            // keeps its old values.
            balances = new Balances
            {
                Credits = dictionary.GetDecimal("Credits"),
                Experience = dictionary.GetDecimal("Experience"),
                Loyalty = dictionary.GetDecimal("Loyalty"),
                Deltas = ParseDeltas(dictionary)
            };

            return balances;
        }

        private static List<Balances.Delta> ParseDeltas(IDictionary<string, object> dictionary)
        {
            // A missing "Deltas" key gives null rather than an empty list, and GetDeltaTotal
            // treats that null as a total of 0. An empty array under the key gives an empty list.
            if (dictionary.ContainsKey("Deltas"))
            {
                var deltas = new List<Balances.Delta>();
                // Each entry is converted with AsObjectDictionary before its Amount, CurrencyType
                // and Reason are read.
                var balances = dictionary.GetEnumerable("Deltas")
                    .Select(entry => entry.AsObjectDictionary());
                foreach (IDictionary<string, object> item in balances)
                {
                    deltas.Add(new Balances.Delta
                    {
                        Amount = item.GetDecimal("Amount"),
                        CurrencyType = item.GetEnumOrDefault<DeltaCurrencyType>("CurrencyType"),
                        Reason = item.GetEnumOrDefault<DeltaReason>("Reason")
                    });
                }
                return deltas;
            }
            return null;
        }
    }
}
