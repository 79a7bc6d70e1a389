/*
 * Wraps one vending-machine product tile. The constructor fills an already-instantiated object
 * with price and credit texts, shows the chip stack matching the product's rank, applies frame and
 * ribbon decoration, and wires the buy button. The position setters add offsets to the current
 * local position instead of replacing it, so the list places each tile with one call per axis. A
 * buy press logs analytics, then forwards the product to the callback.
 */
using UnityEngine;

using System;

public class VendingStoreItem
{
    public IapProduct productDetail;
    public GameObject gameObject;
    private Action<IapProduct> buyCallback = null;

    /// <summary>
    /// The product's rank by total credits among credit products, starting at 1; it selects which
    /// chip-stack child is shown.
    /// </summary>
    private int chipStackValue;

    public VendingStoreItem(IapProduct productDetail, int chipStackValue, GameObject go, Action<IapProduct> buyCallback)
    {
        this.productDetail = productDetail;
        this.chipStackValue = chipStackValue;
        gameObject = go;
        this.buyCallback = buyCallback;
        // Build runs in the constructor, so go must already contain a ScalingButton and the
        // Payout, ChipStacks and Frame children.
        Build();
    }

    private static string CHIP_STACK_NAME = "ChipStack";
    void Build()
    {
        ScalingButton buyButton = gameObject.GetComponent<ScalingButton>();
        buyButton.ButtonPressedEvent += OnBuy;
        buyButton.Tag = productDetail;

        tk2dTextMesh priceText = gameObject.transform.Find("Payout/BuyPriceText").GetComponent<tk2dTextMesh>();
        tk2dTextMeshUtils.SetText(priceText, productDetail.FormattedPrice);

        tk2dTextMesh credits = gameObject.transform.Find("Payout/BaseCredits").GetComponent<tk2dTextMesh>();
        tk2dTextMesh creditsBonus = gameObject.transform.Find ("Payout/BonusVIPIcon/PercentText").GetComponent<tk2dTextMesh>();
        tk2dTextMesh creditsTotal = gameObject.transform.Find("Payout/CreditsTotal").GetComponent<tk2dTextMesh>();

        tk2dTextMeshUtils.SetText(credits, productDetail.BaseCredits.formatNumber());
        tk2dTextMeshUtils.SetText(creditsBonus, productDetail.BonusCreditsPercent.formatNumber() + "%");
        tk2dTextMeshUtils.SetText(creditsTotal, productDetail.CreditsTotal.formatNumber());

        // color coded chip stack
        Transform chipStackContainer = gameObject.transform.Find("ChipStacks");
        // Shows the children whose name contains "ChipStack" followed by the rank and hides the
        // rest. The match is by substring, so rank 1 also matches a child named ChipStack10.
        foreach (Transform chipStackObject in chipStackContainer)
        {
            if (chipStackObject.gameObject.name.Contains(CHIP_STACK_NAME + chipStackValue))
                chipStackObject.gameObject.SetActive(true);
            else
                chipStackObject.gameObject.SetActive(false);

        }

        // border and "best value"/"most popular" additional decoration
        if (productDetail.DecorationType.Equals(DorveRo.Network.IapProductDecorationTypes.Values))
        {
            // Best-value tiles swap the default frame for the gold one and show the best-value
            // ribbon.
            gameObject.transform.Find("Frame").gameObject.SetActive(false);
            gameObject.transform.Find("FrameGold").gameObject.SetActive(true);
            gameObject.transform.Find("BestValueRibbon").gameObject.SetActive(true);

            // The total text gets a fixed colour, and Commit makes the text mesh pick up the
            // change.
            creditsTotal.color = new Color(100f / 255f, 36f / 255f, 111f / 255f);
            creditsTotal.Commit();
        }
        else if (productDetail.DecorationType.Equals(DorveRo.Network.IapProductDecorationTypes.Popular))
        {
            // Most-popular tiles swap to the green frame and ribbon but keep the default total
            // colour; any other decoration keeps the prefab's own frame.
            gameObject.transform.Find("Frame").gameObject.SetActive(false);
            gameObject.transform.Find("FrameGreen").gameObject.SetActive(true);
            gameObject.transform.Find("MostPopularRibbon").gameObject.SetActive(true);
        }
    }

    public void OnBuy(BaseButton button)
    {
        ReportAnalytics();
        if (buyCallback != null)
        {
            buyCallback(productDetail);
        }
    }

    /// <summary>
    /// Adds to the existing x, so calling it twice moves the tile twice; it also resets scale to
    /// one, as SetY does.
    /// </summary>
    public void SetX(float x)
    {
        gameObject.transform.localPosition = gameObject.transform.localPosition + new Vector3(x, 0, 0);
        gameObject.transform.localScale = Vector3.one;
    }

    public void SetY(float y)
    {
        gameObject.transform.localPosition = gameObject.transform.localPosition + new Vector3(0, y, 0);
        gameObject.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Unlike SetX and SetY, this leaves scale untouched.
    /// </summary>
    public void SetZ(float z)
    {
        gameObject.transform.localPosition = gameObject.transform.localPosition + new Vector3(0, 0, z);
    }

    /// <summary>
    /// Price in cents as for the standard row, e.g. 9.99 becomes 999; unlike that row, no Facebook
    /// event is logged here.
    /// </summary>
    void ReportAnalytics()
    {
        int analyticsPrice = Mathf.RoundToInt((float)productDetail.USDAmount * 100);
        DorveRo.Analytics.UniversalAnalyticsManager.Instance.LogEventWithParameters(
            ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.IAP_ClickBuyChips),
            new System.Collections.Generic.Dictionary<string, string>()
            {
                {"st2", DorveRo.Analytics.AnalyticsConfig.LastStoreViewSource},
                {"st3", UniversalIAPManager.GetShortProductId(productDetail.ProductId)},
                {"v", analyticsPrice.ToString() }
            },
            jsonParameters: new System.Collections.Generic.Dictionary<string, string>()
            {
                { "GameView", ViewManager.GetInstance().GetTopViewName()},
                {"chips", productDetail.CreditsTotal.ToString()}
            });

        DorveRo.Analytics.UniversalAnalyticsManager.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.IAP_OutboundAttemptBuy));
    }
}
