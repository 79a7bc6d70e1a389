/*
 * Logs a loyalty-store tracking event and records "Low_Loyalty_Dialog" as the store-view source
 * when created; on OK, calls DismissAllDialogs before the base OK handling.
 */
using UnityEngine;
using DorveRo.Analytics;
using DorveRo.Segmentation;

public class InsufficientLoyaltyDialog : Dialog {

    protected override void Awake() {
        base.Awake();

        UniversalAnalyticsManager.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.LOYALTY_STORE_DIALOG));
        AnalyticsConfig.LastStoreViewSource = "Low_Loyalty_Dialog";
    }


    public override void OnOk() {
        DialogManager.GetInstance().DismissAllDialogs();
        base.OnOk();
    }

}
