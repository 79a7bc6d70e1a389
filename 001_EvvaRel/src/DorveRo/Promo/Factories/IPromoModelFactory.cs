/*
 * Builds promo view models from configuration given as JSON strings, a dictionary, or a model with
 * optional blocker, banner and store data; each part can be updated later. Callers then read
 * models by integer promo type, either the active one or the next after a given ID, or by name.
 */
using System.Collections.Generic;
using DorveRo.LiteConfig;
using DorveRo.Promo.ViewModels;
using DorveRo.Segmentation;

namespace DorveRo.Promo.Factories
{
	public interface IPromoModelFactory
	{
		void Init(string bannerjson, string blockerjson, string storejson);
		void Init(Dictionary<string, object> promoconfig);
		void Init(PromosConfig model, List<LeanplumPromoBlockerData> blockerData = null, LeanplumPromoBannerData bannerData = null, LeanplumPromoStoreData storeData = null);
		void UpdateBlockerConfig(PromosConfig model, List<LeanplumPromoBlockerData> data);
		void UpdateBannerConfig(PromosConfig model, LeanplumPromoBannerData data);
		void UpdateStoreConfig(PromosConfig model, LeanplumPromoStoreData data);
		void UpdateConfig(PromosConfig model);
		PromoViewModel GetActiveModel(int promoType);
		PromoViewModel GetNextModel(int promoType, string lastPromoID);
		CrossPromoViewModel GetCrossPromoModelByName(string name);
		PromoBlockerViewModel GetPromoBlockerModelByName(string name);
	}
}
