/*
 * View model for a cross promotion that adds per-platform link strings and a Percent value to the
 * shared PromoViewModel fields.
 */
using UnityEngine;

namespace DorveRo.Promo.ViewModels
{
    public class CrossPromoViewModel : PromoViewModel, IPromoViewModel
    {
        public CrossPromoViewModel() : base ()
        {
        }
        
        public string iOSUrl { get; set; }
        public string AndroidURL { get; set; }
        public string AmazonURL { get; set; }

        public float Percent { get; set; }
    }
}
