/*
 * Holds cross-promo view models keyed by name. A lookup returns null when the name is absent; a
 * null name throws ArgumentNullException.
 */
using DorveRo.Promo.ViewModels;
using System.Collections.Generic;

namespace DorveRo.Promo.Configs
{
	public class CrossPromoConfiguration
	{
		public CrossPromoConfiguration()
		{
			Available_Models = new Dictionary<string, CrossPromoViewModel>();
		}

		public Dictionary<string, CrossPromoViewModel> Available_Models { get; set; }
		public CrossPromoViewModel GetCrossPromoModel(string crosspromo)
		{
			CrossPromoViewModel viewModel;

			if (Available_Models.TryGetValue(crosspromo, out viewModel))
				return viewModel;
			else
				return null;
		}
	}
}
