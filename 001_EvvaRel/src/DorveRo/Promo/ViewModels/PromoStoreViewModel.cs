/*
 * Store promo view model that adds a subtitle to the shared promo fields.
 */
using UnityEngine;


namespace DorveRo.Promo.ViewModels
{
    public class PromoStoreViewModel : PromoViewModel, IPromoViewModel
    {
        public PromoStoreViewModel() : base ()
        {
        }

        public string SubtitleText { get; set; }
    }
}
