/*
 * Builds a TimedPromoConfiguration whose Available_Store_Models maps promo ids to
 * PromoStoreViewModels. The source is a JSON array, a PromosConfig model, or a single Leanplum
 * store record. JSON and config entries go through CreateViewModel, which takes the group id,
 * bundle id and subtitle from one group chosen by GetSelectedGroup. The shared regex strips a
 * 'Pricing' tail from the promo id before bundle ids are compared against it. When Leanplum data
 * is present it replaces the defaults entirely instead of being merged with them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DorveRo.LiteConfig;
using DorveRo.Network;
using DorveRo.Promo.Configs;
using DorveRo.Promo.ViewModels;

namespace DorveRo.Promo.Parsers
{
    using TimedPromotion = DorveRo.LiteConfig.TimedPromotion;

    public class TimedPromoParser : ITimedPromoParser
    {
        /// <summary>
        /// Removes the literal 'Pricing' plus the letters and digits after it up to the end of the
        /// id, so 'SalePricing2' becomes 'Sale'. Ids without that tail are unchanged.
        /// </summary>
        private const string _idCapturePattern = "(?:Pricing)([A-Za-z0-9]*$)";

        private Regex _regex;

        public TimedPromoParser()
        {
            _regex = new Regex(_idCapturePattern);
        }

        #region INITIALIZERS

        /// <summary>
        /// A null or empty string gives an empty configuration. A payload that is not an array, or
        /// that cannot be deserialized, is logged and rethrown.
        /// </summary>
        public TimedPromoConfiguration CreateConfigurationFromJson(string json)
        {
            TimedPromoConfiguration createdConfig = new TimedPromoConfiguration();
            if (string.IsNullOrEmpty(json))
            {
                Console.WriteLine("WARNING :: JSON was empty, returning empty config");
                return createdConfig;
            }

            try
            {
                JArray jsonObject = JArray.Parse(json);
                List<TimedPromoModel> deserializedPromosAry = JsonConvert.DeserializeObject<List<TimedPromoModel>>(jsonObject.ToString());

                for (int i = 0; i < deserializedPromosAry.Count; i++)
                {
                    TimedPromoModel currentModel = deserializedPromosAry[i];
                    PromoStoreViewModel freshVM = CreateViewModel(currentModel);
                    createdConfig.Available_Store_Models[currentModel.PromoId] = freshVM;
                    Console.WriteLine("Added Promo Store Model {0} to the config", currentModel.PromoId);
                }

                return createdConfig;
            }
            catch (Exception e)
            {
                Console.WriteLine("EXCEPTION :: The Timed Promos json was malformed or there was an error parsing the data");
                throw e;
            }
        }

        /// <summary>
        /// Only the id, group id, bundle id and subtitle are filled; with no selected group the
        /// last three are empty strings.
        /// </summary>
        private PromoStoreViewModel CreateViewModel(TimedPromoModel currentModel)
        {
            PromoStoreViewModel vm = new PromoStoreViewModel();

            vm.PromoID = currentModel.PromoId;

            TimedPromoGroup selectedGroup = GetSelectedGroup(currentModel.Groups, vm.PromoID);

            vm.GroupID = selectedGroup == null ? string.Empty : selectedGroup.GroupId;
            vm.BundleID = selectedGroup == null ? string.Empty : selectedGroup.BundleId;
            vm.SubtitleText =  selectedGroup == null ? string.Empty : selectedGroup.SubTitleText;
           return vm;
        }

        /// <summary>
        /// When data is null, the result holds every timed promotion from configModel. Otherwise
        /// configModel is never read, and the result holds just the one model built from the
        /// Leanplum record.
        /// </summary>
        public TimedPromoConfiguration CreateConfigurationFromLeanplumData(PromosConfig configModel, Segmentation.LeanplumPromoStoreData data)
        {
            TimedPromoConfiguration createdConfig = new TimedPromoConfiguration();

            #region LOAD IN DEFAULT DATA TO CONFIG
            if (data == null)
            {
                for (int i = 0; i < configModel.TimedPromotionsLength; i++)
                {
                    TimedPromotion currentModel = configModel.GetTimedPromotions(i);
                    PromoStoreViewModel freshVM = CreateViewModel(currentModel);
                    createdConfig.Available_Store_Models[currentModel.PromoId] = freshVM;
                }

                return createdConfig;
            }
            #endregion

            #region CREATE NEW MODEL BY LEANPLUM DATA

            PromoStoreViewModel configModelLP = new PromoStoreViewModel();

            configModelLP.PromoID = data.promoId;
            // The pricing id is stored in GroupID as text.
            configModelLP.GroupID = data.pricingId.ToString();
            configModelLP.BundleID = data.bundleId;
            configModelLP.SubtitleText = data.subtitle;
            configModelLP.IsLeanplum = true;
            // Unity's seconds since game start, recording when this record was turned into a
            // model.
            configModelLP.TimeUpdatedSinceStart = UnityEngine.Time.time;

            createdConfig.Available_Store_Models[configModelLP.PromoID] = configModelLP;

            #endregion

            return createdConfig;
        }

        /// <summary>
        /// For any non-empty array this returns the first group. While returnedGroup is null, the
        /// two non-else branches together cover every case, so the Contains check only decides
        /// which message is logged. An empty array returns null; a null array or null promo id
        /// throws.
        /// </summary>
        private TimedPromoGroup GetSelectedGroup(TimedPromoGroup[] groups, string promo)
        {
            TimedPromoGroup returnedGroup = null;

            string tempPattern = _regex.Replace(promo, string.Empty);
            tempPattern = tempPattern.ToLower();
            foreach (TimedPromoGroup group in groups)
            {
                string bId = group.BundleId.ToLower();
                
                if (bId.Contains(tempPattern) && returnedGroup == null)
                {
                    returnedGroup = group;
                    Console.WriteLine("LOOKING :: BUNDLE ID {0} CONFORMS TO PROMO ID {1}", group.BundleId, promo);
                }
                else if (!bId.Contains(tempPattern) && returnedGroup == null)
                {
                    returnedGroup = group;
                    Console.WriteLine("WARNING :: BUNDLE ID {0} DOES NOT CONFORM TO PROMO ID {1}", group.BundleId, promo);
                }
                else
                {
                    Console.WriteLine("WARNING :: NO MATCHES");
                }
            }
            // Logs the chosen group in its ToString form, which is empty when nothing was chosen.
            Console.WriteLine("RETURNING\n{0}", returnedGroup);
            return returnedGroup;
        }

        /// <summary>
        /// Builds one model per timed promotion, with no Leanplum step.
        /// </summary>
        public TimedPromoConfiguration CreateConfigurationFromDataModel(PromosConfig model)
        {
            TimedPromoConfiguration createdConfig = new TimedPromoConfiguration();
            for (int i = 0, il = model.TimedPromotionsLength; i < il; i++)
            {
                TimedPromotion currentModel = model.GetTimedPromotions(i);
                PromoStoreViewModel freshVM = CreateViewModel(currentModel);
                createdConfig.Available_Store_Models[currentModel.PromoId] = freshVM;
            }

            return createdConfig;
        }

        private PromoStoreViewModel CreateViewModel(TimedPromotion configModel)
        {
            PromoStoreViewModel vm = new PromoStoreViewModel();

            vm.PromoID = configModel.PromoId;

            PromotionGroup[] promoGroups = GetGroups(configModel);
            PromotionGroup selectedPromoGroup = GetSelectedGroup(promoGroups, configModel.PromoId);

            vm.GroupID = selectedPromoGroup == null ? string.Empty : selectedPromoGroup.GroupId;
            vm.BundleID = selectedPromoGroup == null ? string.Empty : selectedPromoGroup.BundleId;
            vm.SubtitleText = selectedPromoGroup == null ? string.Empty : selectedPromoGroup.SubtitleText;      

            return vm;
        }

        /// <summary>
        /// Copies the promotion's indexed groups into an array so they can be enumerated.
        /// </summary>
        private PromotionGroup[] GetGroups(TimedPromotion model)
        {
            PromotionGroup[] groups = new PromotionGroup[model.GroupsLength];

            for (int j = 0; j < groups.Length; j++)
            {
                PromotionGroup group = model.GetGroups(j);
                groups.SetValue(group, j);
            }

            return groups;
        }

        /// <summary>
        /// Applies the same first-group rule as the TimedPromoGroup overload to the config model's
        /// groups; the stem comparison only changes the log message.
        /// </summary>
        private PromotionGroup GetSelectedGroup(PromotionGroup[] groups, string promo)
        {
            PromotionGroup returnedGroup = null;

            string tempPattern = _regex.Replace(promo, string.Empty);
            tempPattern = tempPattern.ToLower();

            foreach (PromotionGroup group in groups)
            {
                string bId = group.BundleId.ToLower();

                if (bId.Contains(tempPattern) && returnedGroup == null)
                {
                    returnedGroup = group;
                    Console.WriteLine("LOOKING :: BUNDLE ID {0} CONFORMS TO PROMO ID {1}", group.BundleId, promo);
                }
                else if (!bId.Contains(tempPattern) && returnedGroup == null)
                {
                    returnedGroup = group;
                    Console.WriteLine("WARNING :: BUNDLE ID {0} DOES NOT CONFORM TO PROMO ID {1}", group.BundleId, promo);
                }
                else
                {
                    Console.WriteLine("WARNING :: NO MATCHES");
                }
            }

            return returnedGroup;
        }

        #endregion
    }
}
