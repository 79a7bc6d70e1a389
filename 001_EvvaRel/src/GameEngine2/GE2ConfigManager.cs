/*
 * Loads a game configuration from a JSON text asset in the data-driven config bundle, deserializes
 * it with Json.NET into a GameConfiguration, and then loads every file named in its
 * ExternalConfiguration list and merges each one into the root config before calling the caller's
 * callback. Merging is depth-first: the recursive call merges an external file's own externals
 * into it before it is merged into its parent. LoadConfigJSON starts this coroutine on the
 * singleton, and LoadMetaData separately starts a network request. A failed load logs an error and
 * calls failureCallback. Nested loads pass no failure callback, so a missing external file is
 * logged and skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json;
using DorveRo.Network;

namespace GameEngine2
{
	public class GE2ConfigManager : Manager
	{
		#region Private Methods

		//
		// Singleton instance
		//
		private static GE2ConfigManager instance;
		
		#endregion


		#region Public Methods

		public GE2ConfigManager()
		{
		}
		
		//
		// Load A specific JSON config file using a path.
		//
		private IEnumerator coLoadConfigJSON(string pathName, System.Action<GameConfiguration> loadedCallback, System.Action failureCallback = null)
		{
			TextAsset jsonFile = null;

			// The bundle key is the lowercased path with ".json" appended, so "Games/Slot1"
			// becomes "games/slot1.json".
			string assetPath = string.Format("{0}.json", pathName.ToLower());

			// Waits for the bundle lookup. The callback records only a non-null asset, so jsonFile
			// stays null when the asset is not found.
			yield return AssetBundleManager.GetAssetFromBundle(SlotsConfig.BUNDLE_DATA_DRIVEN_CONFIGS, assetPath,
				(TextAsset asset) =>
				{
					if(asset != null)
					{   
						jsonFile = asset;
					}
				}, true, true, false, true
			);
			

			if(jsonFile == null)
			{
				// JSON LOAD FAILURE
				PSLog.LogError("Failed to load json config file: " + pathName, true, false);

				if(failureCallback != null)
				{
					failureCallback();
				}
			}
			else
			{
				// Invalid JSON makes Json.NET throw out of the coroutine, and then neither
				// callback runs. Text that deserializes to null skips the merge, and
				// loadedCallback receives null.
				GameConfiguration loadedConfig = JsonConvert.DeserializeObject<GameConfiguration>(jsonFile.text);


				// Check if we have more external configirations that need to be loaded
				if(loadedConfig != null)
				{
					if(loadedConfig.ExternalConfiguration != null)
					{
						// Load each external config - then merge with this config
						GameConfiguration externalLoadedConfig;

						foreach(string externalConfig in loadedConfig.ExternalConfiguration)
						{
							// The reset is required so that a failed external load is not mistaken
							// for the previous external's result.
							externalLoadedConfig = null;

							// Blocks this coroutine until the nested load, including its own
							// externals, has finished.
							yield return StartCoroutine(coLoadConfigJSON(externalConfig, (GameConfiguration configLoaded) => { externalLoadedConfig = configLoaded; }));
							
							if(externalLoadedConfig != null)
							{
								// Copy all models to the original configuration
								if(externalLoadedConfig.Models != null && loadedConfig.Models == null)
								{
									// The root adopts the external Models object by reference, so
									// later externals append into that same object's lists.
									loadedConfig.Models = externalLoadedConfig.Models;
								}
								else if(externalLoadedConfig.Models != null)
								{
									if(externalLoadedConfig.Models.ModelStrategies != null)
									{
										// Lists are appended in load order.
										if(loadedConfig.Models.ModelStrategies != null)
										{
											// Appends without removing duplicates. The order is
											// the root's entries first, then each external's
											// entries in the order they are listed.
											loadedConfig.Models.ModelStrategies.AddRange(externalLoadedConfig.Models.ModelStrategies);
										}
										else
										{
											loadedConfig.Models.ModelStrategies = externalLoadedConfig.Models.ModelStrategies;
										}
									}

									if(externalLoadedConfig.Models.Triggers != null)
									{
										if(loadedConfig.Models.Triggers != null)
										{
											loadedConfig.Models.Triggers.AddRange(externalLoadedConfig.Models.Triggers);
										}
										else
										{
											loadedConfig.Models.Triggers = externalLoadedConfig.Models.Triggers;
										}
									}

									
									if(externalLoadedConfig.Models.Overrides != null)
									{
										if(loadedConfig.Models.Overrides != null)
										{
											loadedConfig.Models.Overrides.AddRange(externalLoadedConfig.Models.Overrides);
										}
										else
										{
											loadedConfig.Models.Overrides = externalLoadedConfig.Models.Overrides;
										}
									}
								}

								// Copy all stages to the original configuration
								if(externalLoadedConfig.Stages != null)
								{
									if(loadedConfig.Stages == null)
									{
										loadedConfig.Stages = new Dictionary<string, StageConfig>();
									}

									foreach(KeyValuePair<string, StageConfig> stage in externalLoadedConfig.Stages)
									{
										// The first definition of a stage wins. If the root and an
										// external both define "Intro", the root's "Intro" is
										// kept; between two externals, the earlier-listed one is
										// kept.
										if(loadedConfig.Stages.ContainsKey(stage.Key) == false)
										{
											loadedConfig.Stages.Add(stage.Key, stage.Value);
										}
									}
								}
							}
						}
					}
				}


				// Success
				if (loadedCallback != null)
				{
					// On success this receives the fully merged configuration.
					loadedCallback(loadedConfig);
				}
			}
		}

		//
		// Get instance of singleton.
		//
		public static GE2ConfigManager GetInstance()
		{
			return GetInstance<GE2ConfigManager>(ref instance);
		}

		//
		// Api Call for Meta data
		//
		public void LoadMetaData(System.Action<GE2Transaction> loadedCallback)
		{
			// Issues the "GetMetaData" call through the "MetaDataNetworkStrategy" network
			// strategy, and the resulting GE2Transaction is delivered to loadedCallback.
			StartCoroutine(NetworkController.GetInstance().processRequest("MetaDataNetworkStrategy", "GetMetaData", null, loadedCallback));
		}

		//
		// Load config json by file name
		// 
		public void LoadConfigJSON(string pathName, System.Action<GameConfiguration> loadedCallback)
		{
			// No failure callback is passed, so a missing file only logs an error and
			// loadedCallback is never called.
			StartCoroutine(coLoadConfigJSON(pathName, loadedCallback));
		}

		#endregion
	}
}
