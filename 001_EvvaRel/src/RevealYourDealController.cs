using System;
using System.Collections.Generic;
using System.Linq;
using Diag = System.Diagnostics;
using DorveRo.LiteConfig;
using DorveRo.Network;
using DorveRo.Network.Models;
using UnityEngine;

/// <summary>
/// Reveal your deal controller.
/// </summary>
public class RevealYourDealController : DorveRo.Singleton<RevealYourDealController>
{
    #region Constant Variables
    /// <summary>
    /// for the Reveal Your Deal
    /// </summary>
    private const int COUNTER_MINUTES = 10;
    
	/// <summary>
	/// Saves the time the promo was started, if below 00:00 when loading,
	/// the promo will be deactivated
	/// </summary>
	public const string KEY_PROMOSTART = "RevealYourDealPromoStart";
	
	/// <summary>
	/// Saves the index selected in the deck of cards for an X Amount of Time,
	/// that way the player always get shown the deal he chose.
	/// </summary>
	public const string KEY_PROMORANDOMINDEX = "RevealYourDealRandomIndex";

	/// <summary>
	/// Saves the index he original selected when showing the explanation.
	/// </summary>
	public const string KEY_PROMOSELECTEDINDEX = "RevealYourDealSelectedIndex";

    #endregion

    #region Local Variables
    /// <summary>
    /// for the setup
    /// </summary>
    private DateTime SetupTime;
    #endregion

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="RevealYourDealController"/> class
    /// </summary>
    public RevealYourDealController() : base()
    {
        // Names the host GameObject so it can be told apart in the hierarchy.
        gameObject.name = "Reveal Your Deal Controller";
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Gets or sets wether the promo is Active
    /// </summary>
    public bool PromoActive { get; private set; }

    /// <summary>
    /// Gets or sets wether the promo is Loaded
    /// </summary>
    public bool PromoLoaded { get; private set; }

    /// <summary>
    /// Gets or sets wether the promo has been seen
    /// </summary>
    public bool PromoSeen { get; set; }

    /// <summary>
    /// Gets or sets wether the promo is Loaded Successfully
    /// </summary>
    public bool PromoLoadedSuccess { get; private set; }

    /// <summary>
    /// Returns true if the specified has remaining time.
    /// </summary>
    public bool hasTimeRemaining
    {
        get
        {
            if (PlayerPrefs.HasKey(KEY_PROMOSTART))
            {
                // The start time is stored with the default ToString format and parsed back the
                // same way.
                SetupTime = DateTime.Parse(PlayerPrefs.GetString(KEY_PROMOSTART));
                if (GetTimeRemaining().Ticks > 0)
                {
                    return true;
                }
                else
                {
                    // An expired promo clears all three keys, so the next deal picks a new index.
                    PlayerPrefs.DeleteKey(KEY_PROMOSTART);
                    PlayerPrefs.DeleteKey(KEY_PROMORANDOMINDEX);
                    PlayerPrefs.DeleteKey(KEY_PROMOSELECTEDINDEX);
                }
            }
            return false;
        }
    }

    /// <summary>
    /// For the cached IAP package to show
    /// </summary>
    public IapProduct cachedProduct { get; private set; }

    /// <summary>
    /// For the cached prices for the Fake Packages on the Explanation Dialog
    /// </summary>
    public List<decimal> cachedFakeProducts { get; private set; }
    #endregion

    #region Public Methods
    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Used to set the status of tge promo.
    /// </summary>
    /// <param name="promos">Promos.</param>
    public void Setup(List<Promo> promos)
    {
        // Active when either promo id is in the list; a null list throws.
        PromoActive = promos.Exists(x => x.Id == "RevealYourDealNonMonetizer" || x.Id == "RevealYourDealLapsedMonetizer");
    }

    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Callback for purchasing the real IAP product
    /// </summary>
    public void PurchaseProduct()
    {
        if (cachedProduct != null)
        {
            IAPPurchaser.BuyCredits(cachedProduct, null, null);
            // The timer stops as soon as the purchase starts, whether it succeeds or not.
            StopTimer();
        }
    }

    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Callback for the promo timer counter
    /// </summary>
    public void ShowHudTimer()
    {
        PromoTimer.OnShowElement(hasTimeRemaining, OnTimerPressed, OnTimerUpdate);
    }

    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Hide the HUD timer for this promo
    /// </summary>
    public void HideHudTimer()
    {
        PromoTimer.OnHideElement();
    }

    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Starting the promo timer
    /// </summary>
    public void StartTimer()
    {
        SetupTime = DateTime.UtcNow;
        PromoTimer.OnShowElement(true, OnTimerPressed, OnTimerUpdate);
        // Persisted so the countdown survives restarts; hasTimeRemaining reads it back.
        PlayerPrefs.SetString(KEY_PROMOSTART, SetupTime.ToString());
    }

    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Stop the promo timer showing. Can be called manually.
    /// </summary>
    public void StopTimer()
    {
        PromoTimer.OnHideElement();
        PlayerPrefs.DeleteKey(KEY_PROMOSTART);
        PlayerPrefs.DeleteKey(KEY_PROMORANDOMINDEX);
        PlayerPrefs.DeleteKey(KEY_PROMOSELECTEDINDEX);
    }

    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Callbacnk for the promo timer button pressed
    /// when the promo is shown, actually calls for the dialog to popup.
    /// </summary>
    public void OnTimerPressed()
    {
        // The dialog opens only after GetDealOffering has found a product.
        if (Instance.PromoLoadedSuccess)
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle("_meta/_revealyourdeal/revealyourdeal", "RevealYourDealDialog", d => { }, DialogManager.DialogTagEnum.None, null, false);
        }
    }

    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Callback for the remaining amount of time calculation.
    /// </summary>
    public TimeSpan OnTimerUpdate()
    {
        return GetTimeRemaining();
    }


    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Method for getting the time remaining for the deal offer.
    /// </summary>
    /// <returns>The time remaining.</returns>
    public TimeSpan GetTimeRemaining()
    {
        // Ten minutes minus the time since start; for example, 4 minutes in leaves 6, and past 10
        // the value is negative.
        return new TimeSpan(new TimeSpan(0, COUNTER_MINUTES, 0).Ticks - (DateTime.UtcNow - SetupTime).Ticks);
    }

    // --------------------------------------------------------------------------
    //
    /// <summary>
    /// Gets the offering on the server.
    /// </summary>
    /// <param name="offeringComplete">Callback to call when the offering has been created.</param>
    public void GetDealOffering(Action<IapProduct, List<decimal>> offeringComplete = null)
    {
        // Reset this check
        PromoLoadedSuccess = false;

        // Refresh status
        UniversalIAPManager.GetInstance().RefreshServerProducts(() =>
        {
            // Grab all the bonus products
            var products = UniversalIAPManager.GetInstance().GetBonusProducts();

            // A value above zero sends the player down the lapsed monetizer path; zero or less
            // uses the non-monetizer path.
            var lastPurchasePrice = UniversalIAPManager.GetInstance().lastUSDPurchase;

            // Get all bundles to check status
            var bundled = DataModelExtensions.RevealPurchaseBundleMap(LiteConfigAdapter.Instance.DataModel);

            // Cast to an int
            var lastPurchasePriceInt = (int)Math.Ceiling(lastPurchasePrice);

            if (bundled == null)
            {
                return;
            }

            // Get the first one for now
            var deal = bundled.FirstOrDefault();

            // Set the value to compare for activating the original package that will be shown
            int bundleNewPurchasePrice = 0;

            // Create list for fake prices
            var fakeOffers = new List<short>();

            // Grab base config info
            if (deal != null)
            {
                // Check to see if we've made a purchase yet
                if (lastPurchasePrice > 0)
                {
                    // Grab the lapsed monetizer for now
                    LapsedMonetizer lapsed = null;

                    // Monetizer list
                    var monetizerList = new List<LapsedMonetizer>();

                    // Index of closest
                    var closestIndex = -1;

                    // Holds the smallest percent gap found so far; an exact match sets it to zero.
                    var closestValue = float.MaxValue;

                    // Search for the appropriate offer
                    for (var i = 0; i < deal.LapsedMonetizerLength; ++i)
                    {
                        var currentValue = deal.GetLapsedMonetizer(i).LastPurchasePrice;

                        // Has the player just purchased it
                        if (currentValue.Equals(lastPurchasePriceInt))
                        {
                            // An exact match is stored in lapsed; a later exact match replaces an
                            // earlier one.
                            closestValue = 0;

                            // Set the lapsed monetizer
                            lapsed = deal.GetLapsedMonetizer(i);
                        }
                        else
                        {
                            // Get the percent
                            var difference = ((float) Math.Abs(lastPurchasePriceInt - currentValue)/lastPurchasePriceInt)*100.0f;

                            // Gap as a percent of the last price, for example last 10 and tier 12
                            // give 20.
                            if (difference < closestValue)
                            {
                                closestValue = difference;

                                // Set our closest monetizer
                                closestIndex = i;
                            }
                        }
                    }

                    // We grab when the player just bought. Otherwise, grab the closest index available
                    if (lapsed == null)
                    {
                        if (closestIndex != -1)
                        {
                            lapsed = deal.GetLapsedMonetizer(closestIndex);
                        }
                        else
                        {
                            // Index 0 is used only when no tier was closer than float.MaxValue.
                            lapsed = deal.GetLapsedMonetizer(0);
                        }
                    }

                    if (lapsed != null)
                    {
                        bundleNewPurchasePrice = lapsed.NewPurchasePrice;

                        for (int i = 0; i < lapsed.FakeOffersLength; i++)
                        {
                            fakeOffers.Add(lapsed.GetFakeOffers(i));
                        }
                    }
                }
                else
                {
                    // Non-monetizers keep the same random tier while the timer runs, so the shown
                    // deal stays fixed.
                    NonMonetizer nonMetizer = null;

                    // Check to see if we have an index to pull from
                    var selectedItem = -1;
                    if (hasTimeRemaining)
                    {
                        if (PlayerPrefs.HasKey(KEY_PROMORANDOMINDEX))
                        {
                            selectedItem = PlayerPrefs.GetInt(KEY_PROMORANDOMINDEX);
                        }
                    }

                    // We didn't...create a random index
                    if (selectedItem == -1)
                    {
                        // Range excludes the upper bound, so the index falls between 0 and the
                        // count minus one.
                        selectedItem = UnityEngine.Random.Range(0, deal.NonMonetizerLength);
                    }

                    // Saved even when it was just reused, so it lasts for the life of the timer.
                    PlayerPrefs.SetInt(KEY_PROMORANDOMINDEX, selectedItem);

                    // Set the item...
                    nonMetizer = deal.GetNonMonetizer(selectedItem);

                    if (nonMetizer != null)
                    {
                        bundleNewPurchasePrice = nonMetizer.NewPurchasePrice;

                        for (int i = 0; i < nonMetizer.FakeOffersLength; i++)
                        {
                            fakeOffers.Add(nonMetizer.GetFakeOffers(i));
                        }
                    }
                }

                if (deal != null)
                {
                    // Get the target product
                    var targetProduct = products.FirstOrDefault(product => ((int) Math.Ceiling(product.USDAmount)).Equals(bundleNewPurchasePrice));

                    // Make sure we have one, otherwise grab first one
                    if (targetProduct == null)
                    {
                        // No bonus product has this rounded-up USD price, so the first bonus
                        // product is shown instead.
                        PSLog.LogError("IS GOING TO SUCCEED?: " + (null != targetProduct) + " PACKAGE COST = " + bundleNewPurchasePrice + " SHOWING FIRST BONUS PRODUCT", true, false);
                        targetProduct = products.FirstOrDefault();
                    }

                    if (targetProduct != null)
                    {
                        // Convert to proper format
                        var fakeProductPrices = fakeOffers.Select(offer => (decimal) offer).ToList();

                        // Grab one at random for nwo
                        if (UnityEngine.Random.Range(0, 2) == 1)
                            fakeProductPrices.Reverse();

                        cachedProduct = targetProduct;
                        cachedFakeProducts = fakeProductPrices;

                        var spin = cachedProduct.SpinEnabled;

                        // Make the callback
                        if (offeringComplete != null)
                            offeringComplete(targetProduct, fakeProductPrices);

                        // Set only after the callback, so an exception in the callback leaves it
                        // false.
                        PromoLoadedSuccess = true;
                    }
                }
            }

            // Marks the attempt as done even when no product was found; check PromoLoadedSuccess
            // for the result.
            PromoLoaded = true;
        }, null);
    }
    #endregion
}
