/*
 * Low-funds dialog that offers one credit bundle chosen for the player, with a buy button and a
 * link to the full store. Start logs analytics and wires both buttons. The overridden animate-in
 * waits a frame and builds the contents, and showPackages starts Base_Dialog_coAnimateIn only from
 * the product callback. BuildProductList picks the offered credit product from a promo-group
 * bundle index and from last purchase or view amounts in PlayerPrefs. showPackages then fills the
 * text meshes and stores the product for BuyBundle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DorveRo.Analytics;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.Segmentation;

public class LowFundsDialog : Dialog {
	private const string INSUFFICIENT_FUNDS_CONFIG = "InsufficientFundsConfig";
	private const string PROMO_GROUP_ID_MATCH_STRING = "LowFundsPricingTest1";
	private const float GET_APP_STORE_INFO_TIMEOUT = 10.0f;
    private const float ITEM_OFFSET_Y = 20;
    private const float ITEM_SPACING = 145;

    /// <summary>
    /// Stays null when BuildProductList returns no product, and then the buy button does nothing.
    /// </summary>
    private IapProduct product;
    public ScalingButton visitStoreButton;
    public ScalingButton buyButton;
    public tk2dTextMesh BaseBundleAmount;
    public tk2dTextMesh BonusPercentage;
    public tk2dTextMesh TotalBundleAmount;
    public tk2dTextMesh TotalBundleCost;
    public GameObject BundleGameObject;

	protected override void Start () {
		base.Start ();

		Dictionary<string, string> parameters = new Dictionary<string, string>(){{ "st3", GameManagerBase.GetInstance().GetGameName() }};
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.LOW_FUNDS_STORE_VIEW), parameters, null); 
		Facebook.Unity.FB.LogAppEvent("LowFunds");
        AnalyticsConfig.LastStoreViewSource = "Low_Funds_Dialog";

        visitStoreButton.ButtonPressedEvent += OnVisitStore;
        buyButton.ButtonPressedEvent += BuyBundle;
	}

    protected override System.Collections.IEnumerator coAnimateIn() {
        yield return null;
        BuildDialogContents();
    }

    private void BuildDialogContents() {
        ShowBundleAndButton(true);
        showPackages();
    }

    private void ShowBundleAndButton(bool show) {
        visitStoreButton.gameObject.SetActive(show);
        BundleGameObject.SetActive(show);
    }

    private void showPackages() {
        // BuildProductList calls this back synchronously. With an empty list the labels keep their
        // prefab text, but the animation still starts.
        BuildProductList((products) => {
            if (products.Count > 0) {
                product = products[0];
                tk2dTextMeshUtils.SetText(BaseBundleAmount, NumberFormatter.FormatNumber(product.BaseCredits, NumberFormatter.FORMATTING.SHORT, 2));
                tk2dTextMeshUtils.SetText(BonusPercentage, "BONUS " + product.BonusCreditsPercent + "%");
                tk2dTextMeshUtils.SetText(TotalBundleAmount , NumberFormatter.FormatNumber(product.CreditsTotal, NumberFormatter.FORMATTING.SHORT, 2));
                tk2dTextMeshUtils.SetText(TotalBundleCost, product.FormattedPrice);
            }
            StartCoroutine(Base_Dialog_coAnimateIn());
        });
    }

    private void BuildProductList(System.Action<List<IapProduct>> onComplete) {
        List<IapProduct> purchasableProducts = UniversalIAPManager.GetInstance().GetStorePurchasableProducts();
        IapProduct purchasableProduct_initial = null;
        IapProduct purchasableProduct_cheapest = null;
        IapProduct purchasableProduct_mostExpensive = null;
        // Only CREDITS products are kept, in store list order; the promo index and the best-deal
        // scan below both index into this order.
        IapProduct[] purchasableProducts_credits = purchasableProducts.Where(pp => pp.ProductType.Equals(IapProductProductTypes.CREDITS)).ToArray();

        List<Promo> promos = PlayerProgressManager.GetInstance().GetPromoGroups();
        
        // Match the current promo group
        List<Promo> matchingPromos = promos.Where(x => x.Id.Equals(PROMO_GROUP_ID_MATCH_STRING)).ToList<Promo>();
        // Stays empty when the player has no promo with the pricing-test id, which skips the group
        // lookup below.
        string promoGroup = string.Empty; 
        if (matchingPromos.Count > 0) {
            promoGroup = matchingPromos[0].Group;
        }
        
        List<LowFundBundleModel> promoLowFundBundles = PromoManager.GetInstance().LowFundBundleController.LowFundBundleModels;
        
        // Match promos to low bundle groups & models
        IEnumerable<LowFundBundleModel> matchingLowBundleModels = promoLowFundBundles.Where(x => promos.Any(p => p.Id.Equals(x.PromoId)));
        LowFundBundleModel lowFundBundleModel = matchingLowBundleModels.Count() > 0 ? matchingLowBundleModels.First() : null;
        
        if (lowFundBundleModel != null && !string.IsNullOrEmpty(promoGroup)) {
            // Each group whose id equals the player's group, ignoring case, is checked, so the
            // last matching group with an in-range index wins. For example, FirstBundleIndex 2
            // with five credit products selects the third.
            foreach (var group in lowFundBundleModel.Groups) {
                if (group.GroupId.Equals(promoGroup, StringComparison.OrdinalIgnoreCase)) {
                    int firstBundleIndex = group.FirstBundleIndex;
                    if (firstBundleIndex >= 0 && firstBundleIndex < purchasableProducts_credits.Count()) {
                        purchasableProduct_initial = purchasableProducts_credits[firstBundleIndex];
                    }
                }
            }
        }

        // PlayerPrefs.GetInt returns 0 for a missing key, so zero means no recorded value.
        int lastPurchaseValue = PlayerPrefs.GetInt("LastPurchase");
        int lastViewValue = PlayerPrefs.GetInt("LastView");
        if (lastPurchaseValue != 0 || lastViewValue != 0) {
            // Priority of the comparison amount: last purchase, then last view, then the promo
            // product's credit total.
            long amountLow = purchasableProduct_initial != null ? purchasableProduct_initial.CreditsTotal : 0;
            if (lastViewValue != 0) {
                amountLow = lastViewValue;
            }
            
            if (lastPurchaseValue != 0) {
                amountLow = lastPurchaseValue;
            }
            //Find the best deal bundle
            for (int i = 0; i < purchasableProducts_credits.Length; i++) {
                if (amountLow >= purchasableProducts_credits[i].BaseCredits) {
                    if (i == 0){
                        purchasableProduct_initial = purchasableProducts_credits[0];
                    } else {
                        purchasableProduct_initial = purchasableProducts_credits[i - 1];
                    }
                    break;
                } 
            }
        }

        List<IapProduct> ret = new List<IapProduct>();
        foreach (IapProduct purchasableProduct in purchasableProducts_credits) {
            if (purchasableProduct.ProductType == IapProductProductTypes.CREDITS) {
                if (purchasableProduct_mostExpensive == null) {
                    purchasableProduct_mostExpensive = purchasableProduct;
                } else {
                    if (purchasableProduct_mostExpensive.Price > purchasableProduct.Price) {
                        purchasableProduct_cheapest = purchasableProduct_mostExpensive;
                        purchasableProduct_mostExpensive = purchasableProduct;
                    } else if (purchasableProduct_cheapest == null) {
                        purchasableProduct_cheapest = purchasableProduct;
                    }
                }
            }
        }

        // Return the appropriate product or bundle for the low funds group
        if (purchasableProduct_initial != null) {
             // The list holds at most one product and is empty when neither the promo group nor
             // the stored amounts picked one.
             ret.Add(purchasableProduct_initial);
        }

        onComplete(ret);
    }

    private void BuyProduct(IapProduct product) {
        SetShouldAnimateOut(false); //do not animate - IAPPurchaser is responsible to open the store 
        IAPPurchaser.BuyCredits(product);
    }

    protected void BuyBundle(BaseButton button) {
        if (product != null) {
            BuyProduct(product);
        }
    }

    protected void OnVisitStore(BaseButton button) {
        UniversalAnalyticsManager.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.LOW_FUNDS_STORE_VIEW_STORE));
        LeanplumManager.Instance.Track(LeanplumEventId.LOW_FUNDS_VIEW_STORE);
        // Opening the store is deferred to the dismissed callback, so it runs once this dialog is
        // closed by OnClose(false), passing the current top view name.
        SetDismissedCallback(() => {
            ViewManager.GetInstance().GetMainView().DisplayStore(ViewManager.GetInstance().GetTopViewName());
        });
        OnClose(false);
    }
}
