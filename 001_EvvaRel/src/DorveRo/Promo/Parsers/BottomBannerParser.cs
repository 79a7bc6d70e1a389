/*
 * Turns bottom banner data from four sources into a configuration of banner view models keyed by
 * promo id: a JSON array, a dictionary of already parsed objects, a Leanplum campaign record, or
 * the binary config model. Every source except a present Leanplum record goes through a
 * CreateViewModel overload, which picks one group for the banner by matching the promo id,
 * stripped of its Banner suffix, against each group's id and bundle id. The two GetSelectedGroup
 * overloads apply the same rule to the two group types. Empty JSON or dictionary input gives an
 * empty configuration, while parse failures are logged and rethrown to the caller.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DorveRo.LiteConfig;
using DorveRo.Promo.Configs;
using DorveRo.Promo.ViewModels;
using DorveRo.Segmentation;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace DorveRo.Promo.Parsers
{
    public class BottomBannerParser : IBottomBannerParser
    {
        /// <summary>
        /// Matches a literal Banner followed by letters or digits up to the end of the string, e.g.
        /// in SpringSaleBanner01 it matches Banner01, so the id reduces to SpringSale.
        /// </summary>
        const string _idCapturePattern = @"(?:Banner)([A-Za-z0-9]*$)";

        /// <summary>
        /// Built once per parser and reused by both GetSelectedGroup overloads.
        /// </summary>
        readonly Regex _regex;

        public BottomBannerParser()
        {
            _regex = new Regex(_idCapturePattern);
        }

        public BottomBannerConfiguration CreateConfigurationFromJson(string json)
        {
            var toReturn = new BottomBannerConfiguration();

            if (string.IsNullOrEmpty(json))
            {
                Console.WriteLine("WARNING :: JSON was empty, returning empty config");
                return toReturn;
            }

            try
            {
                // JArray.Parse rejects any text whose top level is not an array, and that
                // exception is caught below and rethrown; the array is then serialized back to
                // text for typed deserialization into BottomBannerModel entries.
                var jsonArray = JArray.Parse(json);

                var dataModels = JsonConvert.DeserializeObject<List<BottomBannerModel>>(jsonArray.ToString());

                for (var i = 0; i < dataModels.Count; i++)
                {
                    var currentModel = dataModels[i];

                    // Each entry is stored under its own PromoId, so the configuration is looked
                    // up by promo id rather than by position.
                    toReturn.Available_Banner_View_Models[currentModel.PromoId] = CreateViewModel(currentModel);
                }

                return toReturn;
            }
            catch (Exception e)
            {
                Console.WriteLine("EXCEPTION :: The Bottom Banner json was malformed or there was an error parsing the data");
                throw e;
            }
        }

        public BottomBannerConfiguration CreateConfigurationFromDictionary(Dictionary<string, object> parsedDictionary)
        {
            var toReturn = new BottomBannerConfiguration();

            if (parsedDictionary == null || parsedDictionary.Count < 1)
            {
                Console.WriteLine("WARNING :: Dictionary was empty, returning empty config");
                return toReturn;
            }

            try
            {
                foreach (var item in parsedDictionary)
                {
                    Console.WriteLine("KEY ::>> {0} OBJECT COUNT :: >> {1}", item.Key, item.Value);
                }

                // Only the BottomBanner key is read; when it is absent the loop is skipped and an
                // empty configuration is returned. Its value is expected to be a list of objects,
                // each handed to the model's FromJson.
                if (parsedDictionary.TryGetValue("BottomBanner", out var bottomBannerList))
                {
                    Console.WriteLine("NOTIFICATION :: Parsed Dictionary has the correct key for BottomBanner");

                    var dataList = bottomBannerList as List<object>;

                    foreach (var objectItem in dataList)
                    {
                        var newDataModel = new BottomBannerModel();
                        newDataModel.FromJson(objectItem);
                        Console.WriteLine("Extracted data and applied it to the appropriate datamodel");
                        var newViewModel = CreateViewModel(newDataModel);
                        // Keyed by the view model's PromoID, which CreateViewModel copies from the
                        // data model.
                        toReturn.Available_Banner_View_Models[newViewModel.PromoID] = newViewModel;
                        Console.WriteLine("Added as new model to config");
                    }
                }

                return toReturn;
            }
            catch (Exception e)
            {
                Console.WriteLine("EXCEPTION :: The Bottom Banner dictionary was malformed or there was an error parsing the data");
                throw e;
            }
        }

        public BottomBannerConfiguration CreateConfigurationFromLeanplumData(PromosConfig configModel, LeanplumPromoBannerData data)
        {
            var toReturn = new BottomBannerConfiguration();

            // Without campaign data the banners come from the binary config, the same loop as
            // CreateConfigurationFromDataModel but outside any try block.
            if (data == null)
            {
                for (int i = 0; i < configModel.BottomBannersLength; i++)
                {
                    var currentModel = configModel.GetBottomBanners(i);
                    toReturn.Available_Banner_View_Models[currentModel.PromoId] = CreateViewModel(currentModel);
                }

                return toReturn;
            }

            try
            {
                // With campaign data the result holds exactly one banner, built directly from the
                // campaign fields with no group matching; the banner id fills both PromoID and
                // GroupID.
                var viewModel = new PromoBannerViewModel();

                viewModel.PromoID = data.bannerId;
                viewModel.GroupID = data.bannerId;
                viewModel.WWWImageLinkOrData = data.bannerImage;
                viewModel.RecursTimes = data.recurs;
                viewModel.Priority = data.bannerPriority;

                // The bundle is a fixed path, so every campaign banner uses the same bundle
                // regardless of its id.
                viewModel.BundleID = "_promos/_banner/genericbonuswheel";

                viewModel.IsLeanplum = true;
                // Time.time is Unity's seconds since the game started, recording when this banner
                // was built.
                viewModel.TimeUpdatedSinceStart = Time.time;

                toReturn.Available_Banner_View_Models[viewModel.PromoID] = viewModel;
                return toReturn;
            }
            catch (Exception e)
            {
                Console.WriteLine("EXCEPTION :: The Bottom Banner dictionary was malformed or there was an error parsing the data");
                throw e;
            }
        }

        public BottomBannerConfiguration CreateConfigurationFromDataModel(PromosConfig model)
        {
            var toReturn = new BottomBannerConfiguration();

            try
            {
                // A null model throws on this read; the exception is logged and rethrown like the
                // other parse paths.
                int arrayLength = model.BottomBannersLength;

                for (int i = 0; i < arrayLength; i++)
                {
                    var currentModel = model.GetBottomBanners(i);
                    toReturn.Available_Banner_View_Models[currentModel.PromoId] = CreateViewModel(currentModel);
                }

                return toReturn;
            }
            catch (Exception e)
            {
                Console.WriteLine("EXCEPTION :: The Bottom Banner binary data was malformed");
                throw e;
            }
        }

        private PromoBannerViewModel CreateViewModel(BottomBannerModel currentModel)
        {
            var toReturn = new PromoBannerViewModel();

            toReturn.PromoID = currentModel.PromoId;

            // May return null when no group matches, leaving GroupID and BundleID unset.
            var group = GetSelectedGroup(currentModel.Groups, toReturn.PromoID);

            toReturn.GroupID = group?.GroupId;
            toReturn.BundleID = group?.BundleId;

            return toReturn;
        }

        private PromoBannerViewModel CreateViewModel(BottomBanner configModel)
        {
            var toReturn = new PromoBannerViewModel();
            toReturn.PromoID = configModel.PromoId;
            // The binary model exposes groups only by index, so they are first copied into an
            // array for matching.
            var groupArray = GetGroups(configModel);
            var group = GetSelectedGroup(groupArray, configModel.PromoId);
            toReturn.GroupID = group?.GroupId;
            toReturn.BundleID = group?.BundleId;
            return toReturn;
        }

        /// <summary>
        /// Returns the first group whose id, bundle id, or both contain the stripped, lowercased
        /// promo name; the toReturn == null checks keep that first match. Example: promo
        /// SpringSaleBanner01 with groups SpringSale_A and Other_B picks SpringSale_A. A promo id
        /// that is only Banner plus letters or digits strips to an empty string, which every group
        /// id contains, so the first group is taken. Null promo ids, group ids or bundle ids throw,
        /// as does a null groups array.
        /// </summary>
        BottomBannerGroup GetSelectedGroup(BottomBannerGroup[] groups, string promo)
        {
            BottomBannerGroup toReturn = null;

            // Lowercasing both sides makes the match case-insensitive.
            var regexPromoName = _regex.Replace(promo, string.Empty);
            regexPromoName = regexPromoName.ToLower();

            foreach (var group in groups)
            {
                string groupID = group.GroupId.ToLower();
                string bundleId = group.BundleId.ToLower();

                if (groupID.Contains(regexPromoName) && bundleId.Contains(regexPromoName) && toReturn == null)
                {
                    toReturn = group;
                    continue;
                }

                if (groupID.Contains(regexPromoName) && !bundleId.Contains(regexPromoName) && toReturn == null)
                {
                    toReturn = group;
                    Console.WriteLine("WARNING :: BUNDLE ID {0} DOES NOT CONFORM TO PROMO ID {1}", group.BundleId, promo);
                    continue;
                }

                if (!groupID.Contains(regexPromoName) && bundleId.Contains(regexPromoName) && toReturn == null)
                {
                    toReturn = group;
                    Console.WriteLine("WARNING :: GROUP ID {0} DOES NOT CONFORM TO PROMO ID {1}", group.GroupId, promo);
                    continue;
                }
                Console.WriteLine("WARNING :: NO MATCHES");
            }

            return toReturn;
        }

        /// <summary>
        /// Copies each indexed group into a plain array of GroupsLength entries so GetSelectedGroup
        /// can iterate it; a banner with no groups gives an empty array and thus a null group.
        /// </summary>
        DorveRo.LiteConfig.BottomBannerGroup[] GetGroups(BottomBanner model)
        {
            var returnArray = new DorveRo.LiteConfig.BottomBannerGroup[model.GroupsLength];

            for (int i = 0; i < returnArray.Length; i++)
            {
                var group = model.GetGroups(i);
                returnArray.SetValue(group, i);
            }

            return returnArray;
        }

        /// <summary>
        /// Same selection rule as the other overload, applied to the binary config's group type.
        /// </summary>
        DorveRo.LiteConfig.BottomBannerGroup GetSelectedGroup(DorveRo.LiteConfig.BottomBannerGroup[] groups, string promo)
        {
            DorveRo.LiteConfig.BottomBannerGroup toReturn = null;
            var regexPromoName = _regex.Replace(promo, string.Empty);

            regexPromoName = regexPromoName.ToLower();

            foreach (var group in groups)
            {
                string groupID = group.GroupId.ToLower();
                string bundleId = group.BundleId.ToLower();

                if (groupID.Contains(regexPromoName) && bundleId.Contains(regexPromoName) && toReturn == null)
                {
                    toReturn = group;
                    continue;
                }

                if (groupID.Contains(regexPromoName) && !bundleId.Contains(regexPromoName) && toReturn == null)
                {
                    toReturn = group;
                    Console.WriteLine("WARNING :: BUNDLE ID {0} DOES NOT CONFORM TO PROMO ID {1}", group.BundleId, promo);
                    continue;
                }

                if (!groupID.Contains(regexPromoName) && bundleId.Contains(regexPromoName) && toReturn == null)
                {
                    toReturn = group;
                    Console.WriteLine("WARNING :: GROUP ID {0} DOES NOT CONFORM TO PROMO ID {1}", group.GroupId, promo);
                    continue;
                }

                Console.WriteLine("WARNING :: NO MATCHES");
            }

            return toReturn;
        }
    }
}
