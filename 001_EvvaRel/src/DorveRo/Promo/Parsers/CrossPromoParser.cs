/*
 * Builds a cross promo configuration from the binary config model by turning each cross promo
 * dialog entry into a view model keyed by its promo id, copying store links and a percentage from
 * its info data.
 */
using System;
using UnityEngine;
using DorveRo.LiteConfig;
using DorveRo.Promo.Configs;
using DorveRo.Promo.ViewModels;

namespace DorveRo.Promo.Parsers
{
    public class CrossPromoParser : ICrossPromoParser
    {
        public CrossPromoParser() { }

        public CrossPromoConfiguration CreateConfigurationFromDataModel(PromosConfig model)
        {
            var toReturn = new CrossPromoConfiguration();

            // A null model throws on this length read; there is no try block, so the exception
            // reaches the caller.
            int arrayLength = model.CrossPromosLength;
            for (int i = 0; i < arrayLength; i++)
            {
                var configModel = model.GetCrossPromos(i);
                var newModel = CreateViewModel(configModel);
                toReturn.Available_Models[newModel.PromoID] = newModel;
            }

            return toReturn;
        }

        private CrossPromoViewModel CreateViewModel(CrossPromoDialog configModel)
        {
            var toReturn = new CrossPromoViewModel();
            toReturn.PromoID = configModel.PromoId;
            toReturn.BundleID = configModel.BundleId;
            // Uses only the last Info entry, when there is one.
            if (configModel.InfoLength > 0)
            {
                Info info = configModel.GetInfo(configModel.InfoLength - 1);
                toReturn.AmazonURL = info.AmazonURL;
                toReturn.AndroidURL = info.AndroidURL;
                toReturn.iOSUrl = info.IosURL;
                // Convert.ToSingle turns Percent into a float; with no info entries the links and
                // percent keep their defaults.
                toReturn.Percent = Convert.ToSingle(info.Percent);
            }
            return toReturn;
        }
    }
}
