/*
 * Holds one store row's product and game object. On a buy press it logs purchase-intent analytics,
 * then hands the product to the callback given at construction.
 */
using UnityEngine;
using System;
using Facebook.Unity;

public class StoreItem
{
    public IapProduct productDetail;
    public GameObject gameObject;
    Action<IapProduct> buyCallback = null;
    public StoreItem(IapProduct productDetail, Action<IapProduct> buyCallback)
    {
        this.productDetail = productDetail;
        this.buyCallback = buyCallback;
    }

    /// <summary>
    /// Analytics run first and on every press, even when no callback was supplied.
    /// </summary>
    public void OnBuy(BaseButton button)
    {
        ReportAnalytics();
        if (buyCallback != null)
        {
            buyCallback(productDetail);
        }
    }

    /// <summary>
    /// Sets an absolute local position with x and z at zero and resets scale, unlike the additive
    /// setters of the vending tiles.
    /// </summary>
    public void SetY(float y)
    {
        gameObject.transform.localPosition = new Vector3(0, y, 0);
        gameObject.transform.localScale = Vector3.one; 
    }

    /// <summary>
    /// Converts the dollar amount to whole cents for the "v" parameter, e.g. 4.99 becomes 499 after
    /// rounding, while the Facebook AddedToCart event gets the dollar value as a float. It then
    /// sends the click-buy-chips event with store source, short product id, cents, top view name
    /// and total chips, followed by a separate outbound-attempt event.
    /// </summary>
    void ReportAnalytics()
    {
        //Facebook Analytics
        int analyticsPrice = Mathf.RoundToInt((float)productDetail.USDAmount * 100);
        FB.AppEvents.LogEvent("AddedToCart", (float)productDetail.USDAmount, null);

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
