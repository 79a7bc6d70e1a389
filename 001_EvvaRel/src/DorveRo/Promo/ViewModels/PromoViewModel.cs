/*
 * Base class shared by the banner, blocker, store and cross promo view models;
 * PromoDateTimeRetriever joins PromoID and GroupID with an underscore to form the player prefs
 * key.
 */
using UnityEngine;


namespace DorveRo.Promo.ViewModels
{
    public class PromoViewModel : IPromoViewModel
    {
        public PromoViewModel()
        {
        }

        public string PromoID {get; set;}
        public string GroupID {get; set;}
        public string BundleID { get; set; }
        public bool IsLeanplum { get; set; }
        public float TimeUpdatedSinceStart { get; set; }
    }
}
