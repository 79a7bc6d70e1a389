/*
 * Bundles the blocker, banner and store configurations so they travel as one constructor argument;
 * the setters are protected, so only this class or a subclass can replace them.
 */
using UnityEngine;

using DorveRo.DI.Utils;
using DorveRo.Promo.Configs;

namespace DorveRo.Promo.Utils
{
    public class PromoConfigFacade
    {
        public PromoConfigFacade(EventPromoConfiguration blockers, BottomBannerConfiguration banners, TimedPromoConfiguration stores)
        {
            this.Blockers = blockers;
            this.Banners = banners;
            this.Stores = stores;
        }

        public EventPromoConfiguration Blockers { get; protected set; }
        public BottomBannerConfiguration Banners { get; protected set; }
        public TimedPromoConfiguration Stores { get; protected set; }
    }
}
