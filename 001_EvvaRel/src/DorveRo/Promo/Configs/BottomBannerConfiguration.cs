/*
 * Holds banner view models keyed by banner name. A lookup returns null for an unknown name; a null
 * name throws ArgumentNullException from the Dictionary.
 */
using DorveRo.Promo.ViewModels;
using System.Collections.Generic;

namespace DorveRo.Promo.Configs
{
	public class BottomBannerConfiguration
	{
		public BottomBannerConfiguration()
		{
			Available_Banner_View_Models = new Dictionary<string, PromoBannerViewModel>();
		}

		public Dictionary<string, PromoBannerViewModel> Available_Banner_View_Models { get; set; }
		public PromoBannerViewModel GetBannerModel(string bannerName)
		{
			PromoBannerViewModel viewModel;

			if (Available_Banner_View_Models.TryGetValue(bannerName, out viewModel))
				return viewModel;
			else
				return null;
		}
	}
}
