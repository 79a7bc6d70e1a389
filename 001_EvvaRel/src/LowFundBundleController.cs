using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network;
using DorveRo.Promo;
using DorveRo.Promo.Controllers;
using DorveRo.Promo.Factories;
using DorveRo.Segmentation;
using UnityEngine;
using Diag = System.Diagnostics;

//------------------------------------------------------------------------------
// This class is responsible for providing low funds bundle model data from either
// LiteConfig or CDN data
//
/// <summary>
/// Low fund bundle controller.
/// </summary>
public class LowFundBundleController : MonoBehaviour
{
    // Providers
    private List<LowFundBundleModel> lowFundBundleModels;

	/// <summary>
	/// Takes precedence in Build; when set, the JSON dictionary is never read.
	/// </summary>
	private DorveRo.LiteConfig.PromosConfig _promosConfig;
	/// <summary>
	/// Starts as an empty dictionary so Build can call ContainsKey before any Init.
	/// </summary>
	private Dictionary <string, object> promoDataConfig = new Dictionary <string, object>();

    public List<LowFundBundleModel> LowFundBundleModels
    {
        // Created on first read, so callers never see null even before Build runs.
        get
        {
            // Allocate our models if necessary
            if (lowFundBundleModels == null)
                lowFundBundleModels = new List<LowFundBundleModel>();

            return lowFundBundleModels;
        }
        private set { lowFundBundleModels = value; }
    }

    /// <summary>
    /// Creates an instance of the programmatically created low fund bundle controller GameObject
    /// </summary>
    /// <returns>The create.</returns>
    public static LowFundBundleController Create()
    {
        // Create game object to which to attach the controller
        var gameObj = new GameObject("LowFundBundleController");
        // The controller lives on its own new GameObject; callers own its lifetime and parenting.
        var controller = gameObj.AddComponent<LowFundBundleController>();
        
        return controller;
    }

	/// <summary>
	/// Init with a LiteConfig
    /// </summary>
    /// <param name="config"></param>
	
	public void Init(DorveRo.LiteConfig.PromosConfig config)
	{
		// A null config leaves any earlier config in place rather than clearing it.
		if (config == null)
		{
			Diag.Trace.TraceError("PROMOS CONFIG IS NULL");
			return;
		}
		
		_promosConfig = config;
	}

	/// <summary>
	/// init with a the response from requestConfigValue
	/// </summary>
	/// <param name="config">Config.</param>
	public void Init(Dictionary<string, object> config)
	{
		// A null dictionary is ignored, so the previous or empty dictionary stays.
		if (config == null)
		{
			return;
		}
		promoDataConfig = config;
	}
	
    /// <summary>
    /// Builds the low fund bundle models from the provided config
    /// </summary>
	public IEnumerator Build()
    {
		// Config data wins over JSON data whenever both have been given.
		if(_promosConfig != null)
		{
			Diag.Trace.TraceInformation("LOADING LOW FUNDS BUNDLES FROM LITECONFIG DATA");
			
     		// Grab low funds bundle models from the config
            var lowFundsBundlesLength = _promosConfig.LowFundsBundlesLength;
            // Parse the actual model of the package
            for (var i = 0; i < lowFundsBundlesLength; i++)
            {
				// Get the current model
                var currentModel = _promosConfig.GetLowFundsBundles(i);

                // Parse the data into our model
                var model = new LowFundBundleModel();
				// Models are appended to the existing list and it is never cleared, so calling
				// Build twice yields duplicate entries.
				model.FromData(currentModel);

                // Add our new model the the lowFundBundleModels
                LowFundBundleModels.Add(model);
            }
		}
		else
		{
			Diag.Trace.TraceInformation("LOADING LOW FUNDS BUNDLES FROM CDN JSON DATA");
			
    		// Grab low funds bundle models from the CDN data
			if (promoDataConfig.ContainsKey("LowFundsBundles"))
			{
				// Build our models from the config
				var lowFundBundles = promoDataConfig["LowFundsBundles"] as List<object>;
				// The value must be a List of objects; any other shape only logs a warning and
				// adds nothing.
				if (lowFundBundles != null)
				{
						foreach (var bundle in lowFundBundles)
						{
							// Parse the current bundle
							var lowFundModel = new LowFundBundleModel();
							// Each element is expected to be a string-keyed dictionary.
							lowFundModel.FromJson(bundle);
							LowFundBundleModels.Add(lowFundModel);
						}
				}
				else
				{
					Diag.Trace.TraceWarning ("Problem with LowFundsBundles data blob...");
				}
			}
		}

        // Runs to completion in one frame; the yield only lets it be started as a coroutine.
        yield return null;
    }
}
