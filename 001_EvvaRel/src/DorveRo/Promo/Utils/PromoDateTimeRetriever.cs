/*
 * Reads the cached time strings stored in player prefs for the available promos of one type. For
 * banners, blockers and stores, the constructor builds two index-aligned arrays from the same
 * filtered view models. One holds the promo IDs used as result keys, and the other holds the prefs
 * keys, each formed as PromoID, an underscore and GroupID. GetCachedDateTimeArrayPair splits the
 * stored strings into an ID array and a value array, the shape PromoBlockerResolver's constructor
 * takes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;

using DorveRo.DI.Utils;
using DorveRo.Promo.Configs;
using DorveRo.Promo.ViewModels;

namespace DorveRo.Promo.Utils
{
    public class PromoDateTimeRetriever
    {
        private IPlayerPrefsAdapter _prefs;

        private readonly BottomBannerConfiguration _bannerConfig;
        private readonly EventPromoConfiguration _blockerConfig;
        private readonly TimedPromoConfiguration _storeConfig;

        private readonly string[] _availablePromos;

        private readonly string[] _bannerList;
        private readonly string[] _bannerSearchList;
        private readonly string[] _blockerList;
        private readonly string[] _blockerSearchList;
        private readonly string[] _storeList;
        private readonly string[] _storeSearchList;


        public PromoDateTimeRetriever(IPlayerPrefsAdapter prefs, PromoConfigFacade configs, string[] available)
        {
            _prefs = prefs;

            _bannerConfig = configs.Banners;
            _blockerConfig = configs.Blockers;
            _storeConfig = configs.Stores;

            _availablePromos = available;


            _bannerList = GenerateKeyList<PromoBannerViewModel>(_bannerConfig.Available_Banner_View_Models, _availablePromos);
            _blockerList = GenerateKeyList<PromoBlockerViewModel>(_blockerConfig.Available_Blocker_View_Models, _availablePromos);
            _storeList = GenerateKeyList<PromoStoreViewModel>(_storeConfig.Available_Store_Models, _availablePromos);

            _bannerSearchList = GenerateSearchList<PromoBannerViewModel>(_bannerConfig.Available_Banner_View_Models, _availablePromos);
            _blockerSearchList = GenerateSearchList<PromoBlockerViewModel>(_blockerConfig.Available_Blocker_View_Models, _availablePromos);
            _storeSearchList = GenerateSearchList<PromoStoreViewModel>(_storeConfig.Available_Store_Models, _availablePromos);
        }

        /// <summary>
        /// The array is sized to all configured models but filled only for the available ones, so
        /// its trailing slots stay null. GetCachedDateTimeCollection reads only as many entries as
        /// the search list has, which skips them.
        /// </summary>
        private string[] GenerateKeyList<T>(Dictionary<string, T> promoViewModels, string[] availablePromos) where T : IPromoViewModel
        {
            string[] keys = new string[promoViewModels.Count];
            List<T> promos = promoViewModels
                .Select(promo => promo.Value)
                .Where(promo => availablePromos.Contains(promo.PromoID))
                .ToList();

            for (int i = 0; i < promos.Count; i ++ )
            {
                var promo = promos[i];
                keys.SetValue(promo.PromoID, i);
            }
                
            return keys;
        }

        /// <summary>
        /// Uses the same select and filter over the same dictionary as GenerateKeyList, so entry i
        /// here and there describe the same promo; PromoID A with GroupID 2 gives the search key
        /// A_2.
        /// </summary>
        private string[] GenerateSearchList<T>(Dictionary<string, T> promoViewModels, string[] availablePromos) where T : IPromoViewModel
        {
            List<T> promos = promoViewModels
                .Select(promo => promo.Value)
                .Where(promo => availablePromos.Contains(promo.PromoID))
                .ToList();

            string[] searchList = new string[promos.Count];

            for (int i = 0; i < promos.Count; i++)
            {
                var promo = promos[i];
                var searchString = promo.PromoID + "_" + promo.GroupID;
                searchList.SetValue(searchString, i);
            }

            return searchList;
        }

        public Dictionary<string, string> GetCachedDateTimeCollection(int promoType)
        {
            string[] searchList = null;
            string[] keyList = null;

            // A promoType outside the three cases leaves both lists null, and the loop below then
            // throws NullReferenceException.
            switch ((PromoType)promoType)
            {
                case PromoType.BANNER:
                    keyList = _bannerList;
                    searchList = _bannerSearchList;
                    break;
                case PromoType.BLOCKER:
                    keyList = _blockerList;
                    searchList = _blockerSearchList;
                    break;
                case PromoType.STORE:
                    keyList = _storeList;
                    searchList = _storeSearchList;
                    break;
            }

            Dictionary<string, string> availablePromotions = new Dictionary<string, string>();
            for (int i = 0; i < searchList.Length; i++ )
            {
                var search = searchList[i];
                var key = keyList[i];

                // A promo with nothing stored gets an empty string, which PromoBlockerResolver
                // cannot parse and so treats as due now. When two promos share a PromoID, the
                // later one's value wins.
                if (_prefs.KeyExists(search))
                {
                    availablePromotions[key] = _prefs.GetString(search);
                }
                else
                {
                    availablePromotions[key] = string.Empty;
                }
            }

            return availablePromotions;
        }

        public KeyValuePair<string[], string[]> GetCachedDateTimeArrayPair(int promoType)
        {
            var collection = GetCachedDateTimeCollection(promoType);
            
            // A dictionary's Keys and Values enumerate in matching order, so keys[i] belongs with
            // vals[i].
            string[] keys = collection.Keys.ToArray();
            string[] vals = collection.Values.ToArray();
           
            var returnValue = new KeyValuePair<string[], string[]>(keys, vals);
            return returnValue;
        }
    }
}
