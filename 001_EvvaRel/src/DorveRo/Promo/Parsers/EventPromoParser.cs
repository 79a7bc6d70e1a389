/*
 * Turns event blocker promo definitions into an EventPromoConfiguration whose
 * Available_Blocker_View_Models is keyed by promo id. The definitions can come from a JSON array,
 * a loosely typed dictionary, or a PromosConfig model, optionally overlaid with Leanplum
 * segmentation records. Each blocker from the first three sources goes through a CreateViewModel
 * overload. That overload picks one of the blocker's groups with GetSelectedGroup and copies the
 * group's text, bundle and call-to-action fields onto a PromoBlockerViewModel. Group selection
 * uses the shared regex to strip the 'Blocker' tail from the promo id, then looks for the
 * lowercased remainder inside each group's ids. Leanplum records skip group selection and fill
 * their view model directly from the record's fields.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DorveRo.LiteConfig;
using DorveRo.Promo.Configs;
using DorveRo.Promo.ViewModels;

namespace DorveRo.Promo.Parsers
{
    public class EventPromoParser : IEventPromoParser
    {
        /// <summary>
        /// Matches the literal 'Blocker' followed by letters and digits running to the end of the
        /// id. Removing that match leaves the stem used to find groups, so 'SummerBlocker01'
        /// becomes 'Summer'. An id without such a tail is left unchanged.
        /// </summary>
        private const string _idCapturePattern = "(?:Blocker)([A-Za-z0-9]*$)";

        private Regex _regex;

        public EventPromoParser()
        {
            // Built once per parser and used by both GetSelectedGroup overloads.
            _regex = new Regex(_idCapturePattern);
        }

        #region INITIALIZERS

        /// <summary>
        /// A null or empty string returns an empty configuration without parsing. A payload that is
        /// not a top-level array, or that fails to deserialize, throws inside the try, where it is
        /// logged and rethrown.
        /// </summary>
        public EventPromoConfiguration CreateConfigurationFromJson(string json)
        {
            EventPromoConfiguration createdConfig = new EventPromoConfiguration();
            if (string.IsNullOrEmpty(json))
            {
                Console.WriteLine("WARNING :: JSON was empty, returning empty config");
                return createdConfig;
            }

            try
            {
                JArray jsonObject = JArray.Parse(json);
                // The parsed array is written back to text and deserialized into typed models, so
                // JArray.Parse serves only to check that the payload is an array.
                List<EventBlockerModel> deserializedPromosAry = JsonConvert.DeserializeObject<List<EventBlockerModel>>(jsonObject.ToString());

                for (int i = 0; i < deserializedPromosAry.Count; i++)
                {
                    EventBlockerModel currentModel = deserializedPromosAry[i];
                    PromoBlockerViewModel freshVM = CreateViewModel(currentModel);
                    // Each JSON model gets the same group selection as the config-model path and
                    // is stored under its own PromoId.
                    createdConfig.Available_Blocker_View_Models[currentModel.PromoId] = freshVM;
                    Console.WriteLine("Added Promo Blocker Model {0} to the config", currentModel.PromoId);
                }

                return createdConfig;
            }
            catch (Exception e)
            {
                Console.WriteLine("EXCEPTION :: The Event Blockers json was malformed or there was an error parsing the data");
                // Rethrowing after the log means callers get the exception rather than a partly
                // filled configuration.
                throw e;
            }
        }

        /// <summary>
        /// Builds the configuration in two passes: first every blocker in configModel, then every
        /// Leanplum record. A record whose blockerId equals a default promo id is written after
        /// that default, under the same key.
        /// </summary>
        public EventPromoConfiguration CreateConfigurationFromLeanplumData(PromosConfig configModel, List<Segmentation.LeanplumPromoBlockerData> data)
        {
            EventPromoConfiguration createdConfig = new EventPromoConfiguration();

            #region LOAD IN DEFAULT DATA TO CONFIG
            for (int i = 0; i < configModel.EventBlockersLength; i++)
            {
                EventBlocker currentModel = configModel.GetEventBlockers(i);
                PromoBlockerViewModel freshVM = CreateViewModel(currentModel);
                createdConfig.Available_Blocker_View_Models[currentModel.PromoId] = freshVM;
            }
            #endregion

            #region CREATE NEW MODELS BY LEANPLUM DATA
            // Leanplum records bypass group selection; every view-model field is set from the
            // record itself.
            for (int i = 0; i < data.Count; i++)
            {
                PromoBlockerViewModel configModelLP = new PromoBlockerViewModel();

                EventCallToAction cta = EventCallToAction.Dismiss;

                // Matching is exact and case-sensitive. Any other action text, including null,
                // falls to default and stays Dismiss.
                switch (data[i].acceptButtonAction)
                {
                    case "Store":
                        cta = EventCallToAction.Store;

                        break;
                    case "Game":
                        cta = EventCallToAction.Game;

                        break;
                    case "Journey":
                        cta = EventCallToAction.Journey;
        
                        break;
                    case "Download":
                        cta = EventCallToAction.Download;

                        // The download data holds store URLs separated by '|' in the order iOS,
                        // Android, Amazon. For example, 'a|b|c' sets iOS to a, Android to b and
                        // Amazon to c.
                        string[] urls = data[i].acceptButtonData.Split('|');

                        if (urls.Length > 0)
                        {
                            if (urls.Length >= 3)
                            {
                                configModelLP.DownloadIOSUrl = urls[0];
                                configModelLP.DownloadAndroidUrl = urls[1];
                                configModelLP.DownloadAmazonUrl = urls[2];
                            }
                            else
                            {
                                // With fewer than three parts, the first part is used for all
                                // three stores, so 'a|b' gives a everywhere and b is ignored.
                                configModelLP.DownloadIOSUrl = urls[0];
                                configModelLP.DownloadAndroidUrl = urls[0];
                                configModelLP.DownloadAmazonUrl = urls[0];
                            }
                        }

                        break;
                    case "Rewards":
                        cta = EventCallToAction.Rewards;

                        break;
                    default:
                        cta = EventCallToAction.Dismiss;

                        break;
                }

                // The blocker id doubles as the group id. The bundle is a fixed template path, and
                // title and subtitle are left blank.
                configModelLP.PromoID = data[i].blockerId;
                configModelLP.Priority = data[i].blockerPriority;
                configModelLP.GroupID = data[i].blockerId;
                configModelLP.BundleID = "_promos/_blocker/leanplumtemplate";
                configModelLP.RecursTimes = data[i].recurs;
                configModelLP.TitleText = string.Empty;
                configModelLP.SubtitleText = string.Empty;
                // Stored as the enum member's name, e.g. 'Download'.
                configModelLP.CallToActionId = cta.ToString();
                configModelLP.CallToActionText = data[i].acceptButtonText;
                configModelLP.CallToActionString = data[i].acceptButtonData;
                configModelLP.WWWImageLinkOrData = data[i].backgroundImage;
                configModelLP.IsLeanplum = true;
                // Unity's seconds since the game started, recording when this Leanplum model was
                // built.
                configModelLP.TimeUpdatedSinceStart = UnityEngine.Time.time;

                // A record without a blocker id is built but never added to the configuration.
                if (configModelLP.PromoID != null)
                {
                    createdConfig.Available_Blocker_View_Models[configModelLP.PromoID] = configModelLP;
                }
            }
            #endregion

            return createdConfig;
        }

        /// <summary>
        /// Expects the blockers as a list of raw objects under the 'EventBlockers' key; each object
        /// fills an EventBlockerModel through FromJson. A null or empty dictionary, or one without
        /// that key, yields an empty configuration.
        /// </summary>
        public EventPromoConfiguration CreateConfigurationFromDictionary(Dictionary<string, object> parsedDictionary)
        {
            EventPromoConfiguration createdConfig = new EventPromoConfiguration();
            if (parsedDictionary == null || parsedDictionary.Count < 1)
            {
                Console.WriteLine("WARNING :: Dictionary was empty, returning empty config");
                return createdConfig;
            }

            try
            {
                foreach (var val in parsedDictionary)
                {
                    // Logs each key together with its value object.
                    Console.WriteLine("KEY ::>> {0} OBJECT COUNT :: >> {1}", val.Key, val.Value);
                }

                object objectList;
                if (parsedDictionary.TryGetValue("EventBlockers", out objectList))
                {
                    Console.WriteLine("NOTIFICATION :: Parsed Dictionary has the correct key for EventBlockers");

                    // If the value is not a List<object>, the cast gives null and the foreach
                    // below throws; the catch then logs and rethrows that exception.
                    List<object> objList = objectList as List<object>;

                    foreach (object o in objList)
                    {
                        EventBlockerModel currentModel = new EventBlockerModel();
                        currentModel.FromJson(o);

                        Console.WriteLine("Extracted data and applied it to the appropriate datamodel");
                        PromoBlockerViewModel freshVM = CreateViewModel(currentModel);
                        // Keyed by the view model's PromoID, which CreateViewModel copied from the
                        // model's PromoId.
                        createdConfig.Available_Blocker_View_Models[freshVM.PromoID] = freshVM;
                        Console.WriteLine("Added as new model to config");
                    }

                }

                return createdConfig;
            }
            catch (Exception e)
            {
                Console.WriteLine("EXCEPTION :: The Event Blockers dictionary was malformed or there was an error parsing the data");
                throw e;
            }
        }

        /// <summary>
        /// Id and priority come straight from the model. Every other field comes from the selected
        /// group, falling back to empty strings, zero recurrences and a false Leanplum flag when no
        /// group matches. Download URLs are not set on this path.
        /// </summary>
        private PromoBlockerViewModel CreateViewModel(EventBlockerModel currentModel)
        {
            PromoBlockerViewModel vm = new PromoBlockerViewModel();

            vm.PromoID = currentModel.PromoId;
            vm.Priority = currentModel.Priority;

            EventBlockerGroup selectedGroup = GetSelectedGroup(currentModel.Groups, vm.PromoID);

            vm.GroupID = selectedGroup == null ? string.Empty : selectedGroup.GroupId;
            vm.BundleID = selectedGroup == null ? string.Empty : selectedGroup.BundleId;
            vm.RecursTimes = selectedGroup == null ? 0 : selectedGroup.Recurs;
            vm.TitleText = selectedGroup == null ? string.Empty : selectedGroup.TitleText;
            vm.SubtitleText = selectedGroup == null ? string.Empty : selectedGroup.SubtitleText;
            vm.CallToActionId = selectedGroup == null ? string.Empty : selectedGroup.CallToActionId.ToString();
            vm.CallToActionText = selectedGroup == null ? string.Empty : selectedGroup.CallToActionText;
            vm.CallToActionString = selectedGroup == null ? string.Empty : selectedGroup.CallToActionString;
            vm.IsLeanplum = selectedGroup == null ? false : selectedGroup.IsLeanplum;
            return vm;
        }

        /// <summary>
        /// Returns the first group whose lowercased group id or bundle id contains the stem of the
        /// promo id; the three branches differ only in the message they log. A null or empty promo
        /// id, or a null group array, returns null before any matching.
        /// </summary>
        private EventBlockerGroup GetSelectedGroup(EventBlockerGroup[] groups, string promo)
        {
            EventBlockerGroup returnedGroup = null;

            if (string.IsNullOrEmpty(promo) || groups == null)
            {
                return null;
            }

            // Example: 'SummerBlocker01' gives the stem 'summer', which matches a group with id
            // 'Summer_A'. A promo id of exactly 'Blocker' leaves an empty stem, which every id
            // contains, so the first group is chosen.
            string tempPattern = _regex.Replace(promo, string.Empty);



            tempPattern = tempPattern.ToLower();

            foreach (EventBlockerGroup group in groups)
            {

                string grpId = group.GroupId.ToLower();
                string bId = group.BundleId.ToLower();

                // The returnedGroup == null test in each branch keeps the first match. Once a
                // group is chosen, every later group falls to the else branch and logs 'NO
                // MATCHES'.
                if (grpId.Contains(tempPattern) && bId.Contains(tempPattern) && returnedGroup == null)
                {
                    returnedGroup = group;
                    Console.WriteLine("LOOKING :: BUNDLE ID {0} CONFORMS TO PROMO ID {1}", group.BundleId, promo);
                }
                else if (grpId.Contains(tempPattern) && !bId.Contains(tempPattern) && returnedGroup == null)
                {
                    returnedGroup = group;
                    Console.WriteLine("WARNING :: BUNDLE ID {0} DOES NOT CONFORM TO PROMO ID {1}", group.BundleId, promo);
                }
                else if (!grpId.Contains(tempPattern) && bId.Contains(tempPattern) && returnedGroup == null)
                {
                    returnedGroup = group;
                    Console.WriteLine("WARNING :: GROUP ID {0} DOES NOT CONFORM TO PROMO ID {1}", group.GroupId, promo);
                }
                else
                {
                    Console.WriteLine("WARNING :: NO MATCHES");
                }
            }

            return returnedGroup;
        }

        /// <summary>
        /// Performs the same default pass as the Leanplum method, with no overlay afterwards.
        /// </summary>
        public EventPromoConfiguration CreateConfigurationFromDataModel(PromosConfig model)
        {
            EventPromoConfiguration createdConfig = new EventPromoConfiguration();
            for (int i = 0, il = model.EventBlockersLength; i < il; i++)
            {
                EventBlocker currentModel = model.GetEventBlockers(i);
                PromoBlockerViewModel freshVM = CreateViewModel(currentModel);
                createdConfig.Available_Blocker_View_Models[currentModel.PromoId] = freshVM;
            }

            return createdConfig;
        }

        /// <summary>
        /// Like the JSON overload, a promo with no matching group leaves every group-derived field
        /// empty or zero.
        /// </summary>
        private PromoBlockerViewModel CreateViewModel(EventBlocker configModel)
        {
            PromoBlockerViewModel vm = new PromoBlockerViewModel();

            vm.PromoID = configModel.PromoId;

            // The config model exposes its groups through an indexed accessor, so they are copied
            // into an array first.
            EventGroup[] eventBlockers = GetGroups(configModel);
            EventGroup selectedEventBlocker = GetSelectedGroup(eventBlockers, configModel.PromoId);

            vm.Priority = configModel.Priority;
            vm.GroupID = selectedEventBlocker == null ? string.Empty : selectedEventBlocker.GroupId;
            vm.BundleID = selectedEventBlocker == null ? string.Empty : selectedEventBlocker.BundleId;
            // Recurs is converted to double for RecursTimes; with no group the value is 0.
            vm.RecursTimes = selectedEventBlocker == null ? 0 : Convert.ToDouble(selectedEventBlocker.Recurs);
            vm.TitleText = selectedEventBlocker == null ? string.Empty : selectedEventBlocker.TitleText;
            vm.SubtitleText = selectedEventBlocker == null ? string.Empty : selectedEventBlocker.SubtitleText;
            vm.CallToActionId = selectedEventBlocker == null ? string.Empty : selectedEventBlocker.CallToActionId.ToString();
            vm.CallToActionText = selectedEventBlocker == null ? string.Empty : selectedEventBlocker.CallToActionText;
            vm.CallToActionString = selectedEventBlocker == null ? string.Empty : selectedEventBlocker.CallToActionString;
            // Download URLs are read from the blocker itself rather than from the group, so they
            // are copied even when no group matches. IsLeanplum is not set on this path.
            vm.DownloadAmazonUrl = configModel.DownloadAmazonUrl;
            vm.DownloadAndroidUrl = configModel.DownloadAndroidUrl;
            vm.DownloadIOSUrl = configModel.DownloadIOSUrl;

            return vm;
        }

        /// <summary>
        /// Copies the blocker's indexed groups into an array so GetSelectedGroup can enumerate
        /// them. A blocker with no groups gives an empty array and therefore a null selection.
        /// </summary>
        private EventGroup[] GetGroups(EventBlocker model)
        {
            EventGroup[] groups = new EventGroup[model.GroupsLength];

            for (int j = 0; j < groups.Length; j++)
            {
                EventGroup group = model.GetGroups(j);
                groups.SetValue(group, j);
            }

            return groups;
        }

        /// <summary>
        /// Uses the same first-match rule as the EventBlockerGroup overload but has no null or
        /// empty guard. A null promo id makes Regex.Replace throw ArgumentNullException, and a
        /// group that matches on both ids is chosen without a log line.
        /// </summary>
        private EventGroup GetSelectedGroup(EventGroup[] groups, string promo)
        {
            EventGroup returnedGroup = null;

            string tempPattern = _regex.Replace(promo, string.Empty);
            tempPattern = tempPattern.ToLower();

            foreach (EventGroup group in groups)
            {
                string grpId = group.GroupId.ToLower();
                string bId = group.BundleId.ToLower();

                if (grpId.Contains(tempPattern) && bId.Contains(tempPattern) && returnedGroup == null)
                {
                    returnedGroup = group;
                }
                else if (grpId.Contains(tempPattern) && !bId.Contains(tempPattern) && returnedGroup == null)
                {
                    returnedGroup = group;
                    Console.WriteLine("WARNING :: BUNDLE ID {0} DOES NOT CONFORM TO PROMO ID {1}", group.BundleId, promo);
                }
                else if (!grpId.Contains(tempPattern) && bId.Contains(tempPattern) && returnedGroup == null)
                {
                    returnedGroup = group;
                    Console.WriteLine("WARNING :: GROUP ID {0} DOES NOT CONFORM TO PROMO ID {1}", group.GroupId, promo);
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
