/*
 * Picks which blocker promo to show from a set of promo IDs and their cached time strings. The
 * constructor first resolves each ID to a view model through the event promo configuration, then
 * turns each cached string into the local time the promo may show again. The second step reads the
 * first step's dictionary, so their order matters. Callers then ask for the active blocker, which
 * must be due and have a non-negative Priority, or for the blocker after a given ID in date order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using DorveRo.DI.Utils;
using DorveRo.Promo.Configs;
using DorveRo.Promo.Parsers;
using DorveRo.Promo.ViewModels;
using DorveRo.Promo.Utils;




namespace DorveRo.Promo.Utils
{
    public class PromoBlockerResolver
    {
        #region MEMBERS
        private EventPromoConfiguration _blockerConfig;

        private readonly Dictionary<string, PromoBlockerViewModel> _availablePromos;
        /// <summary>
        /// Maps each promo ID to the time from which it may show again; its keys come from the
        /// constructor's ID array, not from the filtered _availablePromos.
        /// </summary>
        private readonly Dictionary<string, DateTime> _cachedPromoDates;
        #endregion

        /// <summary>
        /// cachedDates.Key holds promo IDs and cachedDates.Value the cached strings at the same
        /// indexes; the value array must be at least as long as the key array.
        /// </summary>
        public PromoBlockerResolver(EventPromoConfiguration config, KeyValuePair<string[], string[]> cachedDates)
        {
            _blockerConfig = config;

            _availablePromos = GenerateAvailablePromosDictionary(cachedDates.Key);
            _cachedPromoDates = GenerateCachedPromosDictionary(cachedDates.Key, cachedDates.Value);
        }

        #region METHODS
        /// <summary>
        /// IDs the configuration returns null for are left out, and a repeated ID overwrites its
        /// earlier entry.
        /// </summary>
        private Dictionary<string, PromoBlockerViewModel> GenerateAvailablePromosDictionary(string[] availableIDs)
        {
            var promos = new Dictionary<string, PromoBlockerViewModel>();

            foreach (var id in availableIDs)
            {
                var promo = _blockerConfig.GetBlockerModel(id);
                if (promo != null)
                {
                    promos[id] = promo;
                }
            }

            return promos;
        }
        
        private Dictionary<string, DateTime> GenerateCachedPromosDictionary(string[] availableIDs, string[] cachedPromoDates)
        {
            var promos = new Dictionary<string, DateTime>();
            for (int i = 0; i < availableIDs.Length; i++ )
            {
                var key = availableIDs[i];
                // Every ID must have a model from the previous pass; an ID the configuration had
                // no model for is absent and this lookup throws KeyNotFoundException.
                var promo = _availablePromos[key];
                var cachedDate = cachedPromoDates[i];

                long date = 0;
                // A parsed number is read as a Windows file time and moved forward by RecursTimes
                // hours, so with RecursTimes 24 a promo cached at noon becomes due at noon the
                // next day. An empty or non-numeric string makes the promo due at once, and a
                // negative number makes FromFileTime throw.
                if (long.TryParse(cachedDate, out date))
                {
                    DateTime temp = DateTime.FromFileTime(date).AddHours(promo.RecursTimes);
                    promos[availableIDs[i]] = temp;
                }
                else
                {
                    promos[availableIDs[i]] = DateTime.Now;
                }
            }

            return promos;
        }

        /// <summary>
        /// Ascending sort, so the smallest Priority comes first; no due-time filter applies here.
        /// </summary>
        public List<PromoBlockerViewModel> GetSortedPriorityBlockerList()
        {
            var availablePromos = _availablePromos.Values.ToList();

            List<PromoBlockerViewModel> availablePromosListByPriority = availablePromos.OrderBy(priority => priority.Priority).ToList();

            return availablePromosListByPriority;
        }

        public List<PromoBlockerViewModel> GetSortedAvailableDateTimeBlockerList()
        {
            List<KeyValuePair<string, DateTime>> cachedPromosListByDateTime = _cachedPromoDates.OrderBy(cachedDate => cachedDate.Value).ToList();
            List<PromoBlockerViewModel> availablePromosListByDateTime = new List<PromoBlockerViewModel>();
            for (int i = 0; i < cachedPromosListByDateTime.Count; i++ )
            {
                var pair = cachedPromosListByDateTime[i];
                var promo = _availablePromos[pair.Key];

                // Keeps only promos whose time has come and whose Priority is zero or above, so a
                // negative Priority keeps a blocker out of GetActiveBlocker.
                if (pair.Value <= DateTime.Now && promo.Priority >= 0)
                {
                    Console.WriteLine(string.Format("ADDING {0} {1} {2}", promo.PromoID, promo.GroupID, promo.Priority));
                    availablePromosListByDateTime.Add(promo);
                }
                else
                {
                    Console.WriteLine(string.Format("NOT ADDING, SKIPPING {0} {1}", promo.PromoID, promo.GroupID));
                }
            }

            // OrderBy is stable, so equal priorities keep their date order. With A due yesterday
            // at Priority 1, B due two days ago at 0 and C due at -1, the result is B then A.
            availablePromosListByDateTime = availablePromosListByDateTime.OrderBy(promo => promo.Priority).ToList();

            return availablePromosListByDateTime;
        }

        public List<PromoBlockerViewModel> GetSortedDateTimeBlockerList()
        {
            List<KeyValuePair<string, DateTime>> cachedPromosListByDateTime = _cachedPromoDates.OrderBy(cachedDate => cachedDate.Value).ToList();
            List<PromoBlockerViewModel> availablePromosListByDateTime = new List<PromoBlockerViewModel>();
            for (int i = 0; i < cachedPromosListByDateTime.Count; i++)
            {
                var pair = cachedPromosListByDateTime[i];
                var promo = _availablePromos[pair.Key];

                availablePromosListByDateTime.Add(promo);
            }

            return availablePromosListByDateTime;
        }

        /// <summary>
        /// Returns the due blocker with the smallest Priority, or null when none is due.
        /// </summary>
        public PromoBlockerViewModel GetActiveBlocker()
        {
            var sortedList = GetSortedAvailableDateTimeBlockerList();
            PromoBlockerViewModel blockerModel = null;
            if (sortedList.Count > 0)
            {
                var model = sortedList.First();
                Console.WriteLine(string.Format("GETTING PROMO {0}", model.PromoID));
                blockerModel = model;
            }
            else
            {
                Console.WriteLine(string.Format("Returning null"));
            }

            return blockerModel;
        }

        /// <summary>
        /// Walks all blockers in date order, due or not, and returns the one after lastID. It wraps
        /// to the first when lastID is last or not found, and returns null only for an empty set.
        /// </summary>
        public PromoBlockerViewModel GetNextBlocker(string lastID)
        {
            var sortedList = GetSortedDateTimeBlockerList();
            if (sortedList.Count > 0)
            {
                for (int i = 0; i < sortedList.Count; i++ )
                {
                    var promo = sortedList[i];

                    if (promo.PromoID == lastID && (i + 1) < sortedList.Count)
                    {
                        return sortedList[i + 1];
                    }
                }

                return sortedList.First();
            }

            return null;
        }
        #endregion
    }
}
