/*
 * Holds blocker view models keyed by blocker name. A lookup returns null for an unknown name; a
 * null name throws ArgumentNullException from the Dictionary.
 */
using DorveRo.Promo.ViewModels;
using System.Collections.Generic;

namespace DorveRo.Promo.Configs
{
	public class EventPromoConfiguration
	{
		public EventPromoConfiguration()
		{
			Available_Blocker_View_Models = new Dictionary<string, PromoBlockerViewModel>();
		}

		public Dictionary<string, PromoBlockerViewModel> Available_Blocker_View_Models { get; set; }
		public PromoBlockerViewModel GetBlockerModel(string blockerName)
		{
			PromoBlockerViewModel viewModel;

			if (Available_Blocker_View_Models.TryGetValue(blockerName, out viewModel))
				return viewModel;
			else
				return null;
		}
	}

}
