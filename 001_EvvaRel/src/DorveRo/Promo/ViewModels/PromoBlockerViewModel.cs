/*
 * Blocker view model that adds display texts, call-to-action values, per-platform download links
 * and an image string to the shared promo fields.
 */
using UnityEngine;


namespace DorveRo.Promo.ViewModels
{
    public class PromoBlockerViewModel : PromoViewModel, IPromoViewModel
    {
        public PromoBlockerViewModel() : base ()
        {
        }
        
        /// <summary>
        /// PromoBlockerResolver orders smaller values first and skips negative ones when choosing
        /// the active blocker.
        /// </summary>
        public double Priority { get; set; }
        /// <summary>
        /// Hours added to the cached time before the blocker is due again.
        /// </summary>
        public double RecursTimes { get; set; }
        public string TitleText { get; set; }
        public string SubtitleText { get; set; }
        public string CallToActionString { get; set; }
        public string CallToActionText { get; set; }
        public string CallToActionId { get; set; }
        public string DownloadIOSUrl { get; set; }
        public string DownloadAndroidUrl { get; set; }
        public string DownloadAmazonUrl { get; set; }
        public string WWWImageLinkOrData { get; set; }
    }
}
