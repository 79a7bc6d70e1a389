/*
 * Partial GameModel that loads the game's configuration, registers its model strategies, triggers,
 * overrides and translations on a new GE2ComponentModel, and then loads metadata and announces
 * readiness. Initialize comes first: it creates the writable model and the challenges controller,
 * requests the config, and registers event handlers. When the config arrives, ConfigJSONLoaded
 * runs processInternalModels and requests metadata. MetaDataReady then dispatches MODEL_READY and
 * sets isInitilized. GameConfiguration and ComponentModel are assigned in that callback chain.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DorveRo.Network.Controllers;
using DorveRo.Network;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using DorveRo;

namespace GameEngine2
{
	public partial class GameModel
	{
        public WritableModel writableModel;

        /// <summary>
        /// Set only after MODEL_READY has been dispatched, so handlers of that event still read
        /// false.
        /// </summary>
        public bool isInitilized = false;

        public GameModel()
		{ 
		}

        private void ConfigJSONLoaded(GameConfiguration gameConfiguration)
        {
            // Stored before processInternalModels, which reads GameConfiguration.Models; a config
            // without a Models section would throw there.
            GameConfiguration = gameConfiguration;
            processInternalModels();

            GE2ConfigManager.GetInstance().LoadMetaData(MetaDataReady);
            
        }

        /// <summary>
        /// Requests metadata again with a callback that does nothing, so no ready event fires and
        /// isInitilized is unchanged.
        /// </summary>
        public void reinitilizeMetaData()
        {
            GE2ConfigManager.GetInstance().LoadMetaData(MetaDataReadyReinit);
        }

        private void MetaDataReadyReinit(GE2Transaction response)
        {
        }

        private void MetaDataReady(GE2Transaction response)
        {
            GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.MODEL_READY, null);
            isInitilized = true;
        }

        /// <summary>
        /// Creates a new component model on each call, dropping earlier registrations. Entries are
        /// split on single spaces with StringSplitOptions.None, so a double space yields an empty
        /// token that shifts later positions: "Name  path" gives an empty path and the alias
        /// "path".
        /// </summary>
        private void processInternalModels()
        {
            ComponentModel = new GE2ComponentModel();
            if (GameConfiguration.Models.ModelStrategies != null)
            {
                foreach (string model in GameConfiguration.Models.ModelStrategies)
                {
                    // Format is "Name path alias". Missing parts stay empty, so the alias falls
                    // back to the name.
                    string[] modelSet = model.Split(new string[] { " " }, StringSplitOptions.None);
                    string modelName = string.Empty;
                    string modelKey = string.Empty;
                    string modelAlias = string.Empty;
                    if (modelSet.Length > 0) { modelName = modelSet[0]; }
                    if (modelSet.Length > 1) { modelKey = modelSet[1]; }
                    if (modelSet.Length > 2) { modelAlias = modelSet[2]; }

                    ComponentModel.addModel(modelName, modelKey, modelAlias);
                }
            }

            if (GameConfiguration.Models.Triggers != null)
            {
                foreach (string trigger in GameConfiguration.Models.Triggers)
                {
                    // Format is "key path value". A missing path stays null, so the key is used as
                    // the path. A missing value stays null, so the trigger tests presence only.
                    string[] triggerSet = trigger.Split(new string[] { " " }, StringSplitOptions.None);
                    string triggerKey = string.Empty;
                    string triggerComponents = null;
                    string triggerValue = null;
                    if (triggerSet.Length > 0) { triggerKey = triggerSet[0]; }
                    if (triggerSet.Length > 1) { triggerComponents = triggerSet[1]; }
                    if (triggerSet.Length > 2) { triggerValue = triggerSet[2]; }

                    ComponentModel.addTrigger(triggerKey, triggerComponents, triggerValue);
                }
            }

            if (GameConfiguration.Models.Overrides != null)
            {
                foreach (string overrideModel in GameConfiguration.Models.Overrides)
                {
                    // Format is "Model value overrideValue", with missing parts passed as null.
                    string[] overrideSet = overrideModel.Split(new string[] { " " }, StringSplitOptions.None);
                    string overrideKey = string.Empty;
                    string overrideValue = null;
                    string overrideDataValue = null;
                    if (overrideSet.Length > 0) { overrideKey = overrideSet[0]; }
                    if (overrideSet.Length > 1) { overrideValue = overrideSet[1]; }
                    if (overrideSet.Length > 2) { overrideDataValue = overrideSet[2]; }

                    ComponentModel.addOverride(overrideKey, overrideValue, overrideDataValue);
                }
            }

            if (GameConfiguration.Models.Translations != null)
            {
                foreach (string translationModel in GameConfiguration.Models.Translations)
                {
                    // Format is "Base Translated". The translated type is also registered as a
                    // model by addTranslatedModel.
                    string[] translationSet = translationModel.Split(new string[] { " " }, StringSplitOptions.None);
                    string baseModelName = string.Empty;
                    string translatedModelName = null;
                    if (translationSet.Length > 0) { baseModelName = translationSet[0]; }
                    if (translationSet.Length > 1) { translatedModelName = translationSet[1];}

                    ComponentModel.addTranslatedModel(baseModelName, translatedModelName);
                }
            }
        }

        private void Handle_CLEAR_MODEL_DATA(object eventData)
        {
            // The event payload must be a List<string>, or the cast throws InvalidCastException.
            ClearModelData((List<string>)eventData);
        }

        private void Handle_ON_DESTROY(object eventData)
        {
            // Removes every handler this object registered, including the two added in Initialize.
            GE2GameManager.GetInstance().Events.UnRegisterAll(this);
        }

        #region CALLBACKS

        private void ClearModelData(List<string> dataNames)
        {
            return;
        }

        #endregion CALLBACKS

        #region DATA_ACCESS

        public GameConfiguration GameConfiguration { get; private set; }

        public ChallengesController ChallengesController { get; private set; }

        public GE2ComponentModel ComponentModel { get; private set; }

        #endregion DATA_ACCESS

        #region ACTIONS

        /// <summary>
        /// The config load completes through a callback, so ComponentModel and GameConfiguration
        /// are not ready when this returns; MODEL_READY signals that they are.
        /// </summary>
        public void Initialize(string gameName)
        {
            writableModel = new WritableModel();

            ChallengesController = new ChallengesController("challenges/journey");

            GE2ConfigManager.GetInstance().LoadConfigJSON(gameName, ConfigJSONLoaded);

            GE2GameManager.GetInstance().Events.RegisterEvent(GameEvents.CoreEvents.CLEAR_MODEL_DATA, Handle_CLEAR_MODEL_DATA);
            GE2GameManager.GetInstance().Events.RegisterEvent(GameEvents.CoreEvents.ON_DESTROY, Handle_ON_DESTROY);
        }
 
        #endregion ACTIONS
    }

}
