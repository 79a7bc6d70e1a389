using System;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.Promo;
using DorveRo.Promo.Controllers;
using DorveRo.Promo.Factories;
using UnityEngine;
using Diag = System.Diagnostics;
using DorveRo.Segmentation;

/// <summary>
/// Owns the promo controllers, the low funds and starter pack controllers, and the cached bundle
/// paths for banner, blocker and store.
/// </summary>
public class PromoManager : Manager
{
    /// <summary>
    /// Last bundle path per promo kind, mirrored in PlayerPrefs so the old bundle can be deleted
    /// after a change.
    /// </summary>
    protected string cachedPromoBlocker;
    protected string cachedPromoBanner;
    protected string cachedPromoStore;

    // Our starterpack info
    private StarterPackController starterPackController;

    /// <summary>
    /// The promo sections of the remote config data (ConfigDataController.getPromoData): timed
    /// promotions, event blockers, bottom banner, promo dialogs. Null until ParsePromoData has read
    /// them, and while no ConfigDataController is among the cached data controllers.
    /// </summary>
    protected Dictionary<string, object> promoDataConfig = null;

    private TimedPromoController timedPromoController;

    private LowFundBundleController lowFundBundleController;
    
    /// <summary>
    /// Shared instance handed out through GetInstance.
    /// </summary>
    protected static PromoManager instance = null;
    public static PromoManager GetInstance()
    {
        return GetInstance<PromoManager>(ref instance);
    }

    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Setter for promo factory on Injection
    /// </summary>
    /// <param name="factory">Factory.</param>
    [Ninject.Inject]
    public void SetPromoFactory(IPromoElementFactory factory)
    {
        PromoFactory = factory;
    }
    
    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public void Init()
    {
        // Setup our cached asset bundles
        AssetBundleManager.InitilizeCache();

        // The starter pack is read from the product list, which the server's products replace after the
        // first build (from the config defaults): it is built again whenever the products arrive.
        EventManager.IapProductsRecieved += products => StartCoroutine(StarterPackController.Build());
    }

    /// <summary>
    /// Sets up the promos.
    /// </summary>
    /// <param name="onSetUpComplete">On setup complete.</param>
    /// <param name="blockerData">Optional Promo Blocker Segmented Data</param>
    /// <param name="bannerData">Optional Promo Banner Segmented Data From Leanplum</param>
    /// <param name="storeData">Optional Promo Store Segmented Data From Leanplum</param>
    public void SetUpPromos(Action onSetUpComplete = null, List<LeanplumPromoBlockerData> blockerData = null, LeanplumPromoBannerData bannerData = null, LeanplumPromoStoreData storeData = null)
    {
        // Set up our provider
        PromoModelProvider = PromoFactory.GetElement<IPromoModelFactory>();
        // The provider must be initialised before the controllers are taken from the factory.
        PromoModelProvider.Init(LiteConfigAdapter.Instance.DataModel.PromosConfig, blockerData, bannerData, storeData);
        
        // Set the Blocker Controller
        PromoBlockerController = PromoFactory.GetElement<PromoBlockerController>();

        // Set the Banner Controller
        PromoBannerController = PromoFactory.GetElement<PromoBannerController>();
        
        // Set the Store Controller
        PromoStoreController = PromoFactory.GetElement<PromoStoreController>();

        // Reset things that may have not updated
        ResetUnUpdatedPromoElements(LiteConfigAdapter.Instance.DataModel.PromosConfig);
        
        // Invoke if it is valid
        if (onSetUpComplete != null)
            onSetUpComplete();
    }

    /// <summary>
    /// Used to check if the promos have been initialized in the lobby by the Promo Model Factory, Blocker, Banner, or Store Controllers.
    /// </summary>
    public bool HasInitializedOnce
    {
        get
        {
            // True only after SetUpPromos has assigned all four parts.
            return PromoModelProvider != null && 
                   PromoBlockerController != null && 
                   PromoBannerController != null && 
                   PromoStoreController != null;
        }
    }
    
    /// <summary>
    /// Handles pieces of Promo Setup that might not have updated due to the async nature of our
    /// lifecycle management.
    /// </summary>
    private void ResetUnUpdatedPromoElements(DorveRo.LiteConfig.PromosConfig config)
    {
        // everything has been resolved
        StartCoroutine(ParsePromoData());
		
        // Build low funds bundle models (for handling first spend below low funds bundles).
        LowFundBundleController.Init(config);
        // Runs in the background, so the low funds models may still be empty when this method
        // returns.
        StartCoroutine(LowFundBundleController.Build());


        Diag.Trace.TraceInformation ("INIT RATING MANAGER WITH LITECONFIG DATA");
        // Each reset re-inits the rating manager with the same promos config.
        RatingManager.GetInstance().InitWithConfig(config);
    }
    
    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Loads all the master information for the promos
    /// </summary>
    protected virtual IEnumerator ParsePromoData()
    {        
        // Get our cached path prefns
		cachedPromoBlocker = PlayerPrefs.GetString("CachedPromoBlocker");
		// PlayerPrefs returns an empty string when the key is missing, so the first run deletes
		// nothing.
		cachedPromoBanner = PlayerPrefs.GetString("CachedPromoBanner");
        cachedPromoStore = PlayerPrefs.GetString("CachedPromoStore");

        ConfigDataController configData = DorveRo.CacheDataManager.Singleton<CachedDataManager, CachedDataManager>.Instance.GetController<ConfigDataController>();
        promoDataConfig = configData != null ? configData.getPromoData() : null;
        TimedPromoController.Init(promoDataConfig);
        
        // Wait until we have a starter pack controller
        yield return StartCoroutine(StarterPackController.Build());
        yield return StartCoroutine(TimedPromoController.Build());
    }

    /// <summary>
    /// Updates the promo factories.
    /// </summary>
    public void UpdatePromoFactories(DorveRo.LiteConfig.PromosConfig config)
    {
        // When the provider is missing or the config is null, only the reset runs.
        if (PromoModelProvider != null && config != null)
        {
            Diag.Trace.TraceInformation("UPDATING PROMO MODEL FACTORY");
            PromoModelProvider.UpdateConfig(config);
        }
        
        // Runs even when the update was skipped, so the low funds build and starter pack build
        // repeat on every call.
        ResetUnUpdatedPromoElements(config);
    }
    
    public void UpdateBlockerFactories(List<LeanplumPromoBlockerData> data) {
        
        var config = LiteConfigAdapter.Instance.DataModel.PromosConfig;
        // Segmented data is applied only when there is a provider, a config and data.
        if (PromoModelProvider != null && config != null && data != null)
        {
            Diag.Trace.TraceInformation("UPDATING PROMO MODEL FACTORY");
            PromoModelProvider.UpdateBlockerConfig(config, data);
        }
        
        ResetUnUpdatedPromoElements(config);
    }
    
    public void UpdateBannerFactories(LeanplumPromoBannerData data) {
        
        var config = LiteConfigAdapter.Instance.DataModel.PromosConfig;
        if (PromoModelProvider != null && config != null && data != null)
        {
            Diag.Trace.TraceInformation("UPDATING PROMO MODEL FACTORY");
            PromoModelProvider.UpdateBannerConfig(config, data);
        }
        
        ResetUnUpdatedPromoElements(config);
    }

    public void UpdateStoreFactories(LeanplumPromoStoreData data)
    {
        var config = LiteConfigAdapter.Instance.DataModel.PromosConfig;
        if (PromoModelProvider != null && config != null && data != null)
        {
            Diag.Trace.TraceInformation("UPDATING PROMO MODEL FACTORY");
            PromoModelProvider.UpdateStoreConfig(config, data);
        }
        
        ResetUnUpdatedPromoElements(config);
    }
    
    #region Public Properties
    
    /// <summary>
    /// Gets or sets the promo model provider.
    /// </summary>
    /// <value>The promo model provider.</value>
    public IPromoModelFactory PromoModelProvider { get; protected set; }
    
    /// <summary>
    /// Gets or sets the promo element factory.
    /// </summary>
    /// <value>The promo element factory.</value>
    public IPromoElementFactory PromoFactory { get; protected set; }

    /// <summary>
    /// Gets or sets the promo banner controller.
    /// </summary>
    /// <value>The promo banner controller.</value>
    public IPromoController PromoBannerController { get; protected set; }
    
    /// <summary>
    /// Gets or sets the promo blocker controller.
    /// </summary>
    /// <value>The promo blocker controller.</value>
    public IPromoController PromoBlockerController { get; protected set; }

    /// <summary>
    /// Gets or sets the promo store controller.
    /// </summary>
    /// <value>The promo store controller</value>
    public IPromoController PromoStoreController { get; protected set; }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="PromoManager"/> is loaded.
    /// </summary>
    /// <value><c>true</c> if is loaded; otherwise, <c>false</c>.</value>
    public bool isLoaded { get; protected set; }
    
    public TimedPromoController TimedPromoController
    {
        get
        {
            if (timedPromoController == null)
            {
                timedPromoController = global::TimedPromoController.Create();
                timedPromoController.transform.parent = transform;
            }

            return timedPromoController;
        }
    }

    /// <summary>
    /// Gets or sets the starter pack controller instance
    /// </summary>
    /// <value>The starter pack controller.</value>
    public StarterPackController StarterPackController
    {
        get
        {
            if (starterPackController == null)
            {
                // Create our singleton if we don't have one yet
                starterPackController = global::StarterPackController.Create();
                starterPackController.transform.parent = transform;
            }
            
            return starterPackController;
        }
        protected set { starterPackController = value; }
    }

    /// <summary>
    /// Gets or sets the low fund bundle controller instance
    /// </summary>
    /// <value>The low funds bundle controller.</value>
    public LowFundBundleController LowFundBundleController
    {
        get
        {
            if (lowFundBundleController == null)
            {
                // Create our singleton if we don't have one yet
                lowFundBundleController = global::LowFundBundleController.Create();
                lowFundBundleController.transform.parent = transform;
            }
            
            return lowFundBundleController;
        }
        protected set { lowFundBundleController = value; }
    }
    #endregion
    
    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Updates the cached store.
    /// </summary>
    /// <param name="storePath">Store path.</param>
    private void UpdateCachedStore(string storePath)
    {
        // The previous bundle is deleted only when it existed and the path really changed, so an
        // unchanged path keeps its cache.
        if (storePath != cachedPromoStore && !string.IsNullOrEmpty(cachedPromoStore))
        {
            // Cross promo changed, delete the other
            AssetBundleManager.DeleteCachedBundle(cachedPromoStore);
        }

        cachedPromoStore = storePath;
        // Saved right away so the next launch knows which bundle to delete.
        PlayerPrefs.SetString("CachedPromoStore", cachedPromoStore);
    }
    
    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Updates the cached blocker.
    /// </summary>
    /// <param name="blockerPath">Blocker path.</param>
    private void UpdateCachedBlocker(string blockerPath)
    {
        // Same rule as the store cache: delete the old blocker bundle only on a real change.
        if (blockerPath != cachedPromoBlocker && !string.IsNullOrEmpty(cachedPromoBlocker))
        {
            // Cross promo changed, delete the other
            AssetBundleManager.DeleteCachedBundle(cachedPromoBlocker);
        }

        cachedPromoBlocker = blockerPath;
        PlayerPrefs.SetString("CachedPromoBlocker", cachedPromoBlocker);
    }

    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Updates the cached banner.
    /// </summary>
    /// <param name="bundlePath">Bundle path.</param>
    private void UpdateCachedBanner(string bundlePath)
    {
        // Same rule as the store cache: delete the old banner bundle only on a real change.
        if (bundlePath != cachedPromoBanner && !string.IsNullOrEmpty(cachedPromoBanner))
        {
            // Cross promo changed, delete the other
            AssetBundleManager.DeleteCachedBundle(cachedPromoBanner);
        }
        
        cachedPromoBanner = bundlePath;
        PlayerPrefs.SetString("CachedPromoBanner", cachedPromoBanner);
    }
    
    private IEnumerator WaitForPromoSetUp(Action onCompletionAction)
    {
        // Polls once per frame with no timeout until injection and SetUpPromos have run.
        while (PromoFactory == null || PromoBannerController == null)
		{
			Diag.Trace.TraceInformation("Waiting for IoC to setup...");
            yield return null;
        }
	    if (PromoFactory != null && PromoBannerController != null)
	    {
	        if (onCompletionAction != null)
	        {
					Diag.Trace.TraceInformation("Factory exists and Controller exists");
	            onCompletionAction();
	        }
	    }
    }
    
    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Loads the promo banner.
    /// </summary>
    public void LoadPromoBanner()
    {
		// Always release the current view
		if (PromoBannerController != null)
		{
            // Releasing first stops a second view from stacking on the current one.
            Diag.Trace.TraceInformation ("Releasing Banner View");
			PromoBannerController.ReleaseView ();
		}

        try
        {
			Diag.Trace.TraceInformation ("Loading Banner View");
            // Grab the provider so we can build the controller
            if (PromoBannerController != null)
            {
                Diag.Trace.TraceInformation ("Initializing Banner View");

                // The cache callback receives the bundle path that gets loaded, so the stale one
                // can be dropped.
                PromoBannerController.InitializeView (null, UpdateCachedBanner);
            }
            else
			{
				Diag.Trace.TraceWarning ("PROMO BANNER CONTROLLER WAS NULL FOR SOME REASON");
                // We don't have our response back yet, so cache for later
                Action callToBuildOnComplete = () =>
                {
                    // Our factory has been built, so we can actually build this
                    PromoBannerController.InitializeView(null, UpdateCachedBanner);
                };

                // The deferred call runs after the try block has ended, so exceptions thrown there
                // are not caught here.
                StartCoroutine(WaitForPromoSetUp(callToBuildOnComplete));
            }
        }
        catch (Exception e)
        {
			Diag.Trace.TraceError ("AN ISSUE OCCURRED TRYING TO SHOW THE PROMOBANNER :: {0}", e);
        }
    }
    
    public void HidePromoBanner()
    {
        if (PromoBannerController != null)
        {
            PromoBannerController.ReleaseView();
        }
    }
   
    public void RefreshPromoBanner(System.Object obj, System.EventArgs args)
    {
        // Grab the provider so we can build the controller
        if (PromoBannerController != null)
        {
			try
			{
	            PromoBannerController.ReleaseView();
				// Release and re-init happen together so the banner rebuilds with current data.
				PromoBannerController.InitializeView(null, UpdateCachedBanner);
			}
			catch (UnityException e)
			{
				Diag.Trace.TraceError ("UNITY EXCEPTION:\n{0}\n{1}", e.Source, e.Message);
				// After logging, the exception goes on to the event caller.
				throw e;
			}
		}
		else
		{
			Diag.Trace.TraceWarning ("PROMO BANNER CONTROLLER WAS NULL");
		}
    }

    private void ShowNewPromoBlocker()
    {
        // Creates the blocker controller lazily; this needs PromoFactory to be injected.
        if (PromoBlockerController == null)
            PromoBlockerController = PromoFactory.GetElement<PromoBlockerController>();

        PromoBlockerController.InitializeView(null, null);
    }
    
    #region DEBUG STUFF
    
	private Boolean _trackingToShowBlocker = false;

    void Update()
    {
       // Debug-only shortcuts, active only while the home view is on top.
       if (Debug.isDebugBuild && ViewManager.GetInstance().GetTopViewName() == "Home")
        {
            if (Application.isEditor && Input.GetKeyUp(KeyCode.LeftControl) && PromoBannerController != null)
            {
                Diag.Trace.TraceInformation ("Trying to manually LoadPromoBanner");
                PromoBannerController.InitializeView (null, null);
            }
            if (Application.isMobilePlatform)
            {
				// A blocker shows only after exactly two touches both begin and then both end.
				if (Input.touches.Length > 1 && Input.touches.Length < 3 && Input.touches[0].phase == TouchPhase.Began && Input.touches[1].phase == TouchPhase.Began)
				{
					_trackingToShowBlocker = true;
				}
				else if (Input.touches.Length > 1 && Input.touches.Length < 3 && Input.touches[0].phase == TouchPhase.Ended && Input.touches[1].phase == TouchPhase.Ended)
				{
					if (_trackingToShowBlocker)
					{
						ShowNewPromoBlocker();
						
						// Reset so each gesture shows the blocker at most once.
						_trackingToShowBlocker = false;
					}
					else
					{
						Diag.Trace.TraceWarning("ERROR DISPLAYING NEW PROMO BLOCKER");
					}
				}
            }
        }
    }
	#endregion
}
