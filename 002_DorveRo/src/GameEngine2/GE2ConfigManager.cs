/*
 * Loads a game's JSON configuration from the data-driven config bundle, deserializes it into a
 * GameConfiguration, merges in every external configuration file it lists, and passes the result
 * to a callback. LoadConfigJSON starts the coroutine on this manager. The coroutine maps the game
 * name to a config name, downloads the lowercased "<name>.json" asset, and logs and calls the
 * optional failure callback if nothing arrives. External files are loaded one at a time by nested
 * coroutines, and each is merged before the next starts. LoadMetaData separately starts a network
 * request coroutine whose transaction goes to the caller's callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using DorveRo;
using DorveRo.CacheDataManager;
using DorveRo.Network;
using UnityEngine;
using System;

namespace GameEngine2
{
    public class GE2ConfigManager : Manager
    {
        private static GE2ConfigManager instance;

        IEnumerator coLoadConfigJSON(string pathName, System.Action<GameConfiguration> loadedCallback, System.Action failureCallback = null)
        {
            // The argument is replaced by the mapped config name, so names listed under
            // ExternalConfiguration also go through this mapping when the coroutine recurses.
            pathName = CachedDataManager.Instance.GetController<GameListController>().getConfigNameByGameName(pathName);

            TextAsset configFile = null;

            string assetPath = string.Format("{0}.json", pathName.ToLower());

            // Yielding waits for the download to finish. The callback stores only non-null assets,
            // so configFile still being null afterwards is the failure signal.
            yield return GE2GameManager.GetInstance().DownloadHandler.downloadAsset<TextAsset>(
                assetPath,
                GameEngineCommonConfig.BUNDLE_DATA_DRIVEN_CONFIGS,
                (TextAsset asset) => {
                    if (asset != null)
                    {
                        configFile = asset;
                    }
                },
                true
            );

            // On failure loadedCallback is never invoked. Recursive external loads pass no failure
            // callback, so a missing external file is simply skipped.
            if (configFile == null)
            {
                Trace.TraceError("Failed to load json config file: " + pathName);
                if (failureCallback != null)
                {
                    failureCallback();
                }
            }
            else
            {
                // If the text deserializes to null, no merging happens and loadedCallback receives
                // null.
                GameConfiguration loadedConfig = JsonConvert.DeserializeObject<GameConfiguration>(configFile.text);

                if (loadedConfig != null && loadedConfig.ExternalConfiguration != null)
                {
                    GameConfiguration externalLoadedConfig;

                    foreach (string externalConfig in loadedConfig.ExternalConfiguration)
                    {
                        // Reset on every pass so a failed external load cannot reuse the previous
                        // external's configuration.
                        externalLoadedConfig = null;
                        // The nested load resolves its own externals before calling back. For
                        // example, if root lists A and A lists B, then B is merged into A before A
                        // is merged into root.
                        yield return StartCoroutine(coLoadConfigJSON(externalConfig, (GameConfiguration configLoaded) =>
                        {
                            externalLoadedConfig = configLoaded;
                        }));

                        if (externalLoadedConfig != null)
                        {
                            // Merge any transitions into this file
                            if (externalLoadedConfig.Transitions != null)
                            {
                                if (loadedConfig.Transitions == null)
                                {
                                    loadedConfig.Transitions = new Dictionary<string, StageConfig>();
                                }

                                foreach (var transition in externalLoadedConfig.Transitions)
                                {
                                    // Dictionary.Add throws ArgumentException if root or an
                                    // earlier external already has this transition key, unlike
                                    // Stages below, which skip clashing keys.
                                    loadedConfig.Transitions.Add(transition.Key, transition.Value);
                                }
                            }

                            // When root has no Models, it takes the external's Models object as
                            // is. Otherwise each strategy, trigger, override and translation list
                            // is merged separately.
                            if (externalLoadedConfig.Models != null && loadedConfig.Models == null)
                            {
                                loadedConfig.Models = externalLoadedConfig.Models;
                            }
                            else if (externalLoadedConfig.Models != null)
                            {
                                if (externalLoadedConfig.Models.ModelStrategies != null)
                                {
                                    if (loadedConfig.Models.ModelStrategies != null)
                                    {
                                        // AddRange keeps root's entries first and appends the
                                        // external's after them. The else branch instead shares
                                        // the external's list reference.
                                        loadedConfig.Models.ModelStrategies.AddRange(externalLoadedConfig.Models.ModelStrategies);
                                    }
                                    else
                                    {
                                        loadedConfig.Models.ModelStrategies = externalLoadedConfig.Models.ModelStrategies;
                                    }
                                }

                                if (externalLoadedConfig.Models.Triggers != null)
                                {
                                    if (loadedConfig.Models.Triggers != null)
                                    {
                                        loadedConfig.Models.Triggers.AddRange(externalLoadedConfig.Models.Triggers);
                                    }
                                    else
                                    {
                                        loadedConfig.Models.Triggers = externalLoadedConfig.Models.Triggers;
                                    }
                                }

                                if (externalLoadedConfig.Models.Overrides != null)
                                {
                                    if (loadedConfig.Models.Overrides != null)
                                    {
                                        loadedConfig.Models.Overrides.AddRange(externalLoadedConfig.Models.Overrides);
                                    }
                                    else
                                    {
                                        loadedConfig.Models.Overrides = externalLoadedConfig.Models.Overrides;
                                    }
                                }

                                if (externalLoadedConfig.Models.Translations != null)
                                {
                                    if (loadedConfig.Models.Translations != null)
                                    {
                                        loadedConfig.Models.Translations.AddRange(externalLoadedConfig.Models.Translations);
                                    }
                                    else
                                    {
                                        loadedConfig.Models.Translations = externalLoadedConfig.Models.Translations;
                                    }
                                }
                            }

                            if (externalLoadedConfig.Stages != null)
                            {
                                if (loadedConfig.Stages == null)
                                {
                                    loadedConfig.Stages = new Dictionary<string, StageConfig>();
                                }

                                foreach (var stage in externalLoadedConfig.Stages)
                                {
                                    // Root's own stage wins on a key clash, and the first external
                                    // to supply a key wins over later ones. Example: root has
                                    // "Base" and an external has "Base" and "Bonus", so only
                                    // "Bonus" is added.
                                    if (!loadedConfig.Stages.ContainsKey(stage.Key))
                                    {
                                        loadedConfig.Stages.Add(stage.Key, stage.Value);
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached only when the file loaded, including the case where deserialization
                // produced null.
                if (loadedCallback != null)
                {
                    loadedCallback(loadedConfig);
                }
            }

            yield break;
        }

        public static GE2ConfigManager GetInstance()
        {
            return GetInstance<GE2ConfigManager>(ref instance);
        }

        public void LoadMetaData(System.Action<GE2Transaction> loadedCallback)
        {
            StartCoroutine(NetworkController.GetInstance().processRequest("MetaDataNetworkStrategy", "GetMetaData", null, loadedCallback, null));
        }

        public void LoadConfigJSON(string pathName, System.Action<GameConfiguration> loadedCallback)
        {
            // No failure callback is passed, so if the file is missing the caller's loadedCallback
            // is never called.
            StartCoroutine(coLoadConfigJSON(pathName, loadedCallback));
        }
    }

}
