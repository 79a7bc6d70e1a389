/*
 * Holds store view models keyed by store name. A lookup returns null when the name is absent; a
 * null name throws ArgumentNullException.
 */
using System.Collections.Generic;
using DorveRo.Promo.ViewModels;


namespace DorveRo.Promo.Configs
{
	public class TimedPromoConfiguration
	{
		public TimedPromoConfiguration()
		{
			Available_Store_Models = new Dictionary<string, PromoStoreViewModel>();
		}

		public Dictionary<string, PromoStoreViewModel> Available_Store_Models { get; set; }
		public PromoStoreViewModel GetStoreModel(string storeName)
		{
			PromoStoreViewModel viewModel;

			if (Available_Store_Models.TryGetValue(storeName, out viewModel))
				return viewModel;

		    return null;
		}

	}
}
