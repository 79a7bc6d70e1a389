/*
 * Banner view model that adds RecursTimes, Priority and an image link or data string to the shared
 * promo fields.
 */
using UnityEngine;


namespace DorveRo.Promo.ViewModels
{
    public class PromoBannerViewModel : PromoViewModel, IPromoViewModel
    {
        public PromoBannerViewModel() : base ()
        {
        }

        public double RecursTimes { get; set; }
        public double Priority { get; set; }
        public string WWWImageLinkOrData { get; set; }
    }
}
