/*
 * Builds the blocker, banner, store and cross-promo configurations, keeps them, and turns them
 * into promo view models on request. The constructor takes the player prefs, the progress manager
 * and four parsers out of two facades. An Init overload or the Update methods then fill the four
 * configuration fields: the PromosConfig overload and the Update methods call the parsers, while
 * the string and dictionary overloads only construct configuration objects directly. GetNextModel
 * and GetActiveModel build a checklist of promo IDs and get cached date arrays from a
 * PromoDateTimeRetriever over player prefs. They pass both to a resolver for the requested type,
 * so the configurations must be set before either is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Promo.Configs;
using DorveRo.Promo.Parsers;
using DorveRo.LiteConfig;
using DorveRo.DI.Utils;
using DorveRo.Promo.ViewModels;
using DorveRo.Segmentation;
using DorveRo.Promo.Utils;

namespace DorveRo.Promo.Factories
{
	public class PromoModelFactory : IPromoModelFactory
	{
		/// <summary>
		/// Dictionary keys checked by the dictionary Init; all three must be present for it to take
		/// its first branch.
		/// </summary>
		const string BANNER_KEY = "BottomBanner";
		const string BLOCKER_KEY = "EventBlockers";
		const string STORE_KEY = "TimedPromotions";
	
		/// <summary>
		/// Player prefs are read by PromoDateTimeRetriever for cached promo dates; the progress
		/// manager supplies the player's promo list.
		/// </summary>
		IPlayerPrefsAdapter _prefsAdapter;
		IPlayerProgressManager _progressManager;

		IBottomBannerParser _bannerParser;
		IEventPromoParser _blockerParser;
		ICrossPromoParser _crossPromoParser;
		ITimedPromoParser _storeParser;

		/// <summary>
		/// Configurations shared by every method; each stays null until an Init or Update method
		/// assigns it.
		/// </summary>
		EventPromoConfiguration _blockerconfig;
		BottomBannerConfiguration _bannerconfig;
		CrossPromoConfiguration _crosspromoconfig;
		TimedPromoConfiguration _storeconfig;

		/// <summary>
		/// Copies every collaborator out of the two facades once, so later calls no longer go
		/// through the facades.
		/// </summary>
		public PromoModelFactory(IPlayerUtilityFacade playerUtils, IPromoUtilityFacade utilities)
		{
			_progressManager = playerUtils.PlayerProgress;
			_prefsAdapter = playerUtils.PlayerPrefs;
			_bannerParser = utilities.BannerParser;
			_blockerParser = utilities.BlockerParser;
			_crossPromoParser = utilities.CrossParser;
			_storeParser = utilities.StoreParser;
		}

		/// <summary>
		/// Only checks whether all three strings are non-empty, not their contents. With all three
		/// present, only the cross-promo configuration is replaced and the other three fields keep
		/// what they held; if any is null or empty, all four are reset to new objects.
		/// </summary>
		public void Init(string bannerjson, string blockerjson, string storejson)
		{
			if (!String.IsNullOrEmpty(bannerjson) && !String.IsNullOrEmpty(blockerjson) && !String.IsNullOrEmpty(storejson))
			{
				_crosspromoconfig = new CrossPromoConfiguration();
			}
			else
			{
				_blockerconfig = new EventPromoConfiguration();
				_bannerconfig = new BottomBannerConfiguration();
				_storeconfig = new TimedPromoConfiguration();
				_crosspromoconfig = new CrossPromoConfiguration();
			}
		}

		/// <summary>
		/// Same branching as the string overload but keyed on dictionary entries, whose values are
		/// never read. With all three keys present, only the cross-promo and store configurations
		/// are replaced.
		/// </summary>
		public void Init(Dictionary<string, object> promoconfig)
		{
			
			if (promoconfig.ContainsKey(BANNER_KEY) && promoconfig.ContainsKey(BLOCKER_KEY) && promoconfig.ContainsKey(STORE_KEY))
			{
				try
				{
					_crosspromoconfig = new CrossPromoConfiguration();
					_storeconfig = new TimedPromoConfiguration();
				}
				catch (Exception e)
				{
					// The failure is logged through Trace and the same exception is thrown again,
					// so callers still receive it.
					string message = "Problem Parsing the Promo Configs";
					System.Diagnostics.Trace.TraceError(message);
					throw e;
				}
			}
			else
			{
				_blockerconfig = new EventPromoConfiguration();
				_bannerconfig = new BottomBannerConfiguration();
				_storeconfig = new TimedPromoConfiguration();
				_crosspromoconfig = new CrossPromoConfiguration(); 

			}
		}

		/// <summary>
		/// For each of blocker, banner and store: a null field is built from its Leanplum data when
		/// given, else from the model alone; a field already set is rebuilt only when its Leanplum
		/// data is given. Cross-promo is always rebuilt from the model. Example: after the string
		/// Init has reset all four fields, passing only bannerData rebuilds banner and cross-promo,
		/// and blocker and store stay as the fresh objects.
		/// </summary>
		public void Init(PromosConfig model, List<LeanplumPromoBlockerData> blockerData = null, LeanplumPromoBannerData bannerData = null, LeanplumPromoStoreData storeData = null)
		{
			try
			{
				if (_blockerconfig == null)
				{
					_blockerconfig = blockerData != null
						? _blockerParser.CreateConfigurationFromLeanplumData(model, blockerData)
						: _blockerParser.CreateConfigurationFromDataModel(model);
				}
				else if (blockerData != null)
				{
					_blockerconfig = _blockerParser.CreateConfigurationFromLeanplumData(model, blockerData);
				}

				if (_bannerconfig == null)
				{
					_bannerconfig = bannerData != null
						? _bannerParser.CreateConfigurationFromLeanplumData(model, bannerData)
						: _bannerParser.CreateConfigurationFromDataModel(model);
				}
				else if (bannerData != null)
				{
					_bannerconfig = _bannerParser.CreateConfigurationFromLeanplumData(model, bannerData);
				}

				if (_storeconfig == null)
				{
					_storeconfig = storeData != null
						? _storeParser.CreateConfigurationFromLeanplumData(model, storeData)
						: _storeParser.CreateConfigurationFromDataModel(model);
				}
				else if (storeData != null)
				{
					_storeconfig = _storeParser.CreateConfigurationFromLeanplumData(model, storeData);
				}

				_crosspromoconfig = _crossPromoParser.CreateConfigurationFromDataModel(model);
			}
			catch (Exception e)
			{
				// A parser failure partway through leaves the fields already assigned in place;
				// the full exception text is logged before it is thrown again.
				string message = string.Format("Problem Parsing the Promo Configs\n{0}", e);
				System.Diagnostics.Trace.TraceError(message);
				throw e;
			}
		}

		/// <summary>
		/// Unlike Init, this always replaces the blocker configuration; null data falls back to
		/// building from the model alone.
		/// </summary>
		public void UpdateBlockerConfig(PromosConfig model, List<LeanplumPromoBlockerData> data)
		{
			_blockerconfig = data != null
				? _blockerParser.CreateConfigurationFromLeanplumData(model, data)
				: _blockerParser.CreateConfigurationFromDataModel(model);
		}

		/// <summary>
		/// Same rule as UpdateBlockerConfig, applied to the banner configuration.
		/// </summary>
		public void UpdateBannerConfig(PromosConfig model, LeanplumPromoBannerData data)
		{
			_bannerconfig = data != null
				? _bannerParser.CreateConfigurationFromLeanplumData(model, data)
				: _bannerParser.CreateConfigurationFromDataModel(model);
		}

		/// <summary>
		/// Same rule again for the store configuration.
		/// </summary>
		public void UpdateStoreConfig(PromosConfig model, LeanplumPromoStoreData data)
		{
			_storeconfig = data != null
				? _storeParser.CreateConfigurationFromLeanplumData(model, data)
				: _storeParser.CreateConfigurationFromDataModel(model);
		}

 		/// <summary>
 		/// Rebuilds blocker, banner and store from whatever the LeanplumManager singleton holds at
 		/// call time, then rebuilds cross-promo from the model.
 		/// </summary>
 		public void UpdateConfig(PromosConfig model)
		{
			try
			{
				LeanplumManager manager = Singleton<LeanplumManager>.Instance;
				// The blocker queue's values are copied into a list because the parser takes a
				// List rather than the dictionary.
				_blockerconfig = _blockerParser.CreateConfigurationFromLeanplumData(model,
					manager.leanplumBlockerQueue.Values.ToList());
				_bannerconfig = _bannerParser.CreateConfigurationFromLeanplumData(model, manager.leanplumBanner);
				_storeconfig = _storeParser.CreateConfigurationFromLeanplumData(model, manager.leanplumStore);

				_crosspromoconfig = _crossPromoParser.CreateConfigurationFromDataModel(model);
			}
			catch (Exception e)
			{
				string message = string.Format("Problem Parsing the Promo Configs\n{0}", e);
				System.Diagnostics.Trace.TraceError(message);
				throw e;
			}
		}

		/// <summary>
		/// promoType is cast to PromoType; a value matching none of BANNER, BLOCKER or STORE leaves
		/// model null, so null is returned.
		/// </summary>
		public PromoViewModel GetNextModel(int promoType, string lastPromoID)
		{
		
			PromoConfigFacade configFacade = new PromoConfigFacade(_blockerconfig, _bannerconfig, _storeconfig);

			// The date checklist uses blocker keys only for BLOCKER; banner keys are used for
			// every other type, including STORE.
			string[] blockerChecklist = (PromoType)promoType == PromoType.BLOCKER? _blockerconfig.Available_Blocker_View_Models.Keys.ToArray() :  _bannerconfig.Available_Banner_View_Models.Keys.ToArray();
	
			PromoDateTimeRetriever _dateTracker = new PromoDateTimeRetriever(_prefsAdapter, configFacade, blockerChecklist);

			// Of this pair, the banner and blocker resolvers get both arrays, but the store
			// resolver gets only the Key array.
			KeyValuePair<string[],string[]> cachedArrayPair = _dateTracker.GetCachedDateTimeArrayPair(promoType);

			PromoViewModel model = null;

			switch ((PromoType)promoType)
			{
				case PromoType.BANNER:
                    PromoBannerResolver _bannerRes = new PromoBannerResolver(_bannerconfig, cachedArrayPair);
                    PromoBannerViewModel nextBanner = _bannerRes.GetNextBanner(lastPromoID);
                    model = nextBanner;
				break;
				case PromoType.BLOCKER:
                    PromoBlockerResolver _blockRes = new PromoBlockerResolver(_blockerconfig, cachedArrayPair);
                    PromoBlockerViewModel nextBlocker = _blockRes.GetNextBlocker(lastPromoID);
                    model = nextBlocker;
				break;
				case PromoType.STORE:
                    PromoStoreResolver _storeRes = new PromoStoreResolver(_storeconfig, cachedArrayPair.Key);
                    PromoStoreViewModel nextStore = _storeRes.GetNextStore(lastPromoID);
                    model = nextStore;
				break;
			}

			return model;
		}

		/// <summary>
		/// Differs from GetNextModel in its checklist, which holds the player's promos plus
		/// Leanplum entries updated within the last hour. It also calls the resolvers' GetActive
		/// methods, which take no last promo ID.
		/// </summary>
		public PromoViewModel GetActiveModel(int promoType)
		{
			PromoConfigFacade configFacade = new PromoConfigFacade(_blockerconfig, _bannerconfig, _storeconfig);

			string[] blockerChecklist = GetActiveBlockerListPlusLeanplum(promoType);

			PromoDateTimeRetriever _dateTracker = new PromoDateTimeRetriever(_prefsAdapter, configFacade, blockerChecklist);

			KeyValuePair<string[],string[]> cachedArrayPair = _dateTracker.GetCachedDateTimeArrayPair(promoType);

			PromoViewModel model = null;

			switch ((PromoType)promoType)
			{
				case PromoType.BANNER:
                    PromoBannerResolver _bannerRes = new PromoBannerResolver(_bannerconfig, cachedArrayPair);
                    model = _bannerRes.GetActiveBanner();
				break;
				case PromoType.BLOCKER:
                    PromoBlockerResolver _blockRes = new PromoBlockerResolver(_blockerconfig, cachedArrayPair);
                    model = _blockRes.GetActiveBlocker();
				break;
				case PromoType.STORE:
                    PromoStoreResolver _storeRes = new PromoStoreResolver(_storeconfig, cachedArrayPair.Key);
                    model = _storeRes.GetActiveStore();
				break;
			}

			return model;
		}
	
		public CrossPromoViewModel GetCrossPromoModelByName(string name)
		{
		    // The name is lower-cased before the cross-promo lookup, while
		    // GetPromoBlockerModelByName passes its name unchanged.
		    string keyName = name.ToLower();
			CrossPromoViewModel model = _crosspromoconfig.GetCrossPromoModel(keyName);

			if (model == null)
			{
				// A missing entry is only logged as a warning; callers must handle the null
				// result.
				System.Diagnostics.Trace.TraceWarning("Cross Promo {0} does not exist, returning null", name);
			}
			return model;
		}

		public PromoBlockerViewModel GetPromoBlockerModelByName(string name)
		{
			PromoBlockerViewModel model = _blockerconfig.GetBlockerModel(name);

			if (model == null)
			{
				System.Diagnostics.Trace.TraceWarning("Promo Blocker {0} does not exist, returning null", name);
			}
			return model;
		}

		/// <summary>
		/// Copies the player's promo IDs into an array in list order; a null promo list gives an
		/// empty array.
		/// </summary>
		private string[] GetActiveList()
		{
			var promos = (_progressManager.promos != null) ? _progressManager.promos : new List<Network.Models.Promo>();
			string[] active_promos = new string[promos.Count];
			for (int i = 0; i < promos.Count; i++)
			{
				var promo = promos[i];
				active_promos.SetValue(promo.Id, i);
			}  

			return active_promos;
		}

		private string[] GetActiveBlockers()
		{
			// Every blocker key in the current configuration, whatever its Leanplum status or age.
			return _blockerconfig.Available_Blocker_View_Models.Keys.ToArray(); 
		}

		// Builds the checklist from the player's promos plus recently updated Leanplum items
		private string[] GetActiveBlockerListPlusLeanplum(int promoType)
		{
			// A null promo list counts as empty, so the result then holds only the recent Leanplum
			// entries.
			var promos = (_progressManager.promos != null) ? _progressManager.promos : new List<Network.Models.Promo>();
			List<string> active_promos = new List<string>();
			for (int i = 0; i < promos.Count; i++)
			{
				var promo = promos[i];
				active_promos.Add(promo.Id);
			}  

            // Time.time counts seconds since the game started, so it is subtracted from each
            // entry's TimeUpdatedSinceStart on the same clock.
            float timeNow = UnityEngine.Time.time;
            float deltaTime = 0.0f;

            // Add all currently available/queued Leanplum items
            switch ((PromoType)promoType)
            {
                case PromoType.BANNER:
                    foreach (string pID in _bannerconfig.Available_Banner_View_Models.Keys)
                    {
                        // Example: an entry updated at 1000 s and checked at 4000 s gives
                        // deltaTime 3000, under 3600, so it is added; checked at 4700 s it gives
                        // 3700 and is skipped.
                        deltaTime = timeNow - _bannerconfig.Available_Banner_View_Models[pID].TimeUpdatedSinceStart;

                        // One hour in seconds
                        if (_bannerconfig.Available_Banner_View_Models[pID].IsLeanplum && deltaTime < 3600.0f)
                        {
                            active_promos.Add(pID);
                        }
                    }
                break;
                case PromoType.BLOCKER:
                    foreach (string pID in _blockerconfig.Available_Blocker_View_Models.Keys)
                    {
                        deltaTime = timeNow - _blockerconfig.Available_Blocker_View_Models[pID].TimeUpdatedSinceStart;

                        // Entries not flagged IsLeanplum are never added here, however recently
                        // they were updated.
                        if (_blockerconfig.Available_Blocker_View_Models[pID].IsLeanplum && deltaTime < 3600.0f)
                        {
                            active_promos.Add(pID);
                        }
                    }
                break;
                case PromoType.STORE:
                    foreach (string pID in _storeconfig.Available_Store_Models.Keys)
                    {
                        deltaTime = timeNow - _storeconfig.Available_Store_Models[pID].TimeUpdatedSinceStart;

                        if (_storeconfig.Available_Store_Models[pID].IsLeanplum && deltaTime < 3600.0f)
                        {
                            active_promos.Add(pID);
                        }
                    }
                break;
            }

			// No deduplication is done, so an ID that is both a player promo and a recent Leanplum
			// key appears twice.
			return active_promos.ToArray();
		}
	}
}
