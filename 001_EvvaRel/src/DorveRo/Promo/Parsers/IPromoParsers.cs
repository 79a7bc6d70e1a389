/*
 * Declares parsers that turn promo configuration into banner, cross-promo, event and timed
 * configurations. Each parser accepts a PromosConfig model. Three of them also read JSON or
 * combine the model with extra blocker, banner or store data, and only the banner and event
 * parsers accept a parsed dictionary.
 */
using System.Collections.Generic;
using DorveRo.LiteConfig;
using DorveRo.Promo.Configs;
using DorveRo.Segmentation;

namespace DorveRo.Promo.Parsers
{
	public interface IBottomBannerParser
	{
		BottomBannerConfiguration CreateConfigurationFromJson(string json);
		BottomBannerConfiguration CreateConfigurationFromDictionary(Dictionary<string, object> parsedDictionary);
		BottomBannerConfiguration CreateConfigurationFromDataModel(PromosConfig model);
		BottomBannerConfiguration CreateConfigurationFromLeanplumData(PromosConfig configModel, LeanplumPromoBannerData data);
	}

	/// <summary>
	/// Cross promos are built only from the config model, unlike the other three parsers.
	/// </summary>
	public interface ICrossPromoParser
	{
		CrossPromoConfiguration CreateConfigurationFromDataModel(PromosConfig model);
	}

	public interface IEventPromoParser
	{
		EventPromoConfiguration CreateConfigurationFromJson(string json);
		EventPromoConfiguration CreateConfigurationFromDictionary(Dictionary<string, object> parsedDictionary);
		EventPromoConfiguration CreateConfigurationFromDataModel(PromosConfig model);
		EventPromoConfiguration CreateConfigurationFromLeanplumData(PromosConfig configModel, List<LeanplumPromoBlockerData> data);
	}

	/// <summary>
	/// Timed parsing has no dictionary entry point: it reads JSON, the model, or the model plus
	/// store data.
	/// </summary>
	public interface ITimedPromoParser
	{
		TimedPromoConfiguration CreateConfigurationFromJson(string json);
		TimedPromoConfiguration CreateConfigurationFromDataModel(PromosConfig model);
		TimedPromoConfiguration CreateConfigurationFromLeanplumData(PromosConfig configModel, LeanplumPromoStoreData data);
	}
}
