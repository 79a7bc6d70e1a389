/*
 * Keeps the store promo models that the timed promo configuration has for a list of IDs, and
 * cycles through them. IDs without a model are dropped at construction. Both lookups follow the
 * dictionary's enumeration order, since no sort is applied.
 */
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
    public class PromoStoreResolver
    {
        private TimedPromoConfiguration _storeConfig;

        private readonly Dictionary<string, PromoStoreViewModel> _availablePromos;

        public PromoStoreResolver(TimedPromoConfiguration config, string[] promos)
        {
            _storeConfig = config;

            _availablePromos = GenerateAvailablePromosDictionary(promos);
        }

        #region METHODS
        private Dictionary<string, PromoStoreViewModel> GenerateAvailablePromosDictionary(string[] availableIDs)
        {
            var promos = new Dictionary<string, PromoStoreViewModel>();

            foreach (var id in availableIDs)
            {
                var promo = _storeConfig.GetStoreModel(id);
                if (promo != null)
                {
                    promos[id] = promo;
                }
            }

            return promos;
        }

        /// <summary>
        /// Returns the store after lastID, wraps to the first when lastID is last or absent, and
        /// returns null when there are no stores.
        /// </summary>
        public PromoStoreViewModel GetNextStore(string lastID)
        {
            var availableArray = _availablePromos.ToArray();
            if (availableArray.Length > 0)
            {
                for (int i = 0; i < availableArray.Length; i++)
                {
                    var promo = availableArray[i];

                    // Compares the model's PromoID, not the dictionary key.
                    if (promo.Value.PromoID == lastID && (i + 1) < availableArray.Length)
                    {
                        return availableArray[i + 1].Value;
                    }
                }

                return availableArray.First().Value;
            }

            return null;
        }

        /// <summary>
        /// Returns the first entry in enumeration order, the same one GetNextStore wraps to.
        /// </summary>
        public PromoStoreViewModel GetActiveStore()
        {
            if (_availablePromos.Count > 0)
            {
                var promo = _availablePromos.FirstOrDefault();
                return promo.Value;
            }

            return null;
        }
        #endregion
    }
}
