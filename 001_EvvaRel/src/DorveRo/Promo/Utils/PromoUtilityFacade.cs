/*
 * Holds the four promo parsers given at construction and hands them out through read-only
 * properties to code that depends on IPromoUtilityFacade. No parsing happens in this class; it
 * only keeps the references.
 */
using UnityEngine;
using
    
    DorveRo.Promo.Configs;
using DorveRo.Promo.Parsers;

/// <summary>
/// Wrapper keeping the logic for managing promo data parsing.
/// </summary>
namespace DorveRo.Promo.Utils {
    public class PromoUtilityFacade : IPromoUtilityFacade
    {
        private readonly IBottomBannerParser _bannerParser;
        private readonly IEventPromoParser _blockerParser;
        private readonly ICrossPromoParser _crossParser;
        private readonly ITimedPromoParser _storeParser;
        
        /// <summary>
        /// Arguments are stored without null checks, so a null parser comes back from its property
        /// as null.
        /// </summary>
        public PromoUtilityFacade(IBottomBannerParser banner, IEventPromoParser blocker, ICrossPromoParser cross, ITimedPromoParser store)
        {
            _bannerParser = banner;
            _blockerParser = blocker;
            _crossParser = cross;
            _storeParser = store;
        }

        public IBottomBannerParser BannerParser { get { return _bannerParser; } }
        public IEventPromoParser BlockerParser { get { return _blockerParser; } }
        public ICrossPromoParser CrossParser { get { return _crossParser; } }
        public ITimedPromoParser StoreParser { get { return _storeParser; } }
    }
    
}
