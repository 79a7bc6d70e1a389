/*
 * Chooses which bottom banner to show from the ids marked available and steps through them in
 * turn. The constructor resolves each id in the cached pair's Key array against the banner
 * configuration and keeps only those that resolve. GetActiveBanner gives the starting banner, and
 * GetNextBanner steps on from a previously shown promo id. Both fall back to a blank
 * PromoBannerViewModel when nothing is available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Ninject;
using DorveRo.LiteConfig;
using DorveRo.Promo.Configs;
using DorveRo.Promo.ViewModels;

namespace DorveRo.Promo.Utils
{
    public class PromoBannerResolver
    {
        private BottomBannerConfiguration _bannerconfig;
        private readonly Dictionary<string, PromoBannerViewModel> _availablePromos;

        public PromoBannerResolver(BottomBannerConfiguration config, KeyValuePair<string[], string[]> cachedDates)
        {
            _bannerconfig = config;

            // Only the Key array of cachedDates is read here; its Value is not used.
            _availablePromos = GenerateAvailablePromos(cachedDates.Key); // Available
        }

        /// <summary>
        /// Ids for which the configuration returns null are dropped, and a repeated id ends up as a
        /// single entry.
        /// </summary>
        private Dictionary<string, PromoBannerViewModel> GenerateAvailablePromos(string[] availableIDs)
        {
            Dictionary<string, PromoBannerViewModel> availablePromos = new Dictionary<string, PromoBannerViewModel>();

            foreach (string key in availableIDs)
            {
                PromoBannerViewModel model = _bannerconfig.GetBannerModel(key);
                if (model != null)
                {
                    availablePromos[key] = model;
                }
            }
            return availablePromos;
        }

        public PromoBannerViewModel GetActiveBanner()
        {
            // Both non-empty branches return the first enumerated entry, so one banner and several
            // behave the same.
            if (_availablePromos.Count < 2 && _availablePromos.Count > 0)
            {
                return _availablePromos.First().Value;
            }
            else if (_availablePromos.Count >= 2)
            {
                return _availablePromos.First().Value;
            }
            else
            { 
                return new PromoBannerViewModel();
            }
        }

        /// <summary>
        /// Finds the banner whose PromoID equals lastID and returns the one after it. If lastID is
        /// the last banner or matches none, it wraps to the first. Example with banners A, B, C: B
        /// gives C, C gives A, and an unknown id gives A.
        /// </summary>
        public PromoBannerViewModel GetNextBanner(string lastID)
        {
            if (_availablePromos.Count < 2 && _availablePromos.Count > 0)
            {
                return _availablePromos.First().Value;
            }
            else if (_availablePromos.Count >= 2)
            {
                // The values list follows the same dictionary enumeration that First() uses, so
                // wrapping returns to the start of the same sequence.
                var promos = _availablePromos.Values.ToList();
                for (int i = 0; i < promos.Count; i++)
                {
                    var banner = promos[i];
                    if (banner.PromoID == lastID)
                    {
                        if (i + 1 < promos.Count)
                        {
                            return promos[i + 1];
                        }
                    }
                }

                var firstBanner = _availablePromos.First();
                return firstBanner.Value;
            }
            else
            { 
                return new PromoBannerViewModel();
            }
        }
    }
}
