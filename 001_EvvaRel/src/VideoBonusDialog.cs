/*
 * Offers a rewarded video ad in return for a chip bonus. Start adds the OK and cancel handlers,
 * logs an impression and shows the reward amount. Accepting logs the choice and opens the ad only
 * after the dialog has been dismissed. Refusing changes the ad manager's show and allowed settings
 * and logs the refusal. All three analytics events carry the active ad vendor's name under the key
 * st3.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorveRo.Ads;
using DorveRo.Analytics;

public class VideoBonusDialog : Dialog
{
    public GameObject RewardInfo;
    tk2dTextMesh mRewardText;

    protected override void Start()
    {
        // The handlers are added to any callbacks already set, not used in their place.
        cancelCallback += Refuse2Watch;
        okCallback += OK2Watch;
        LogImpression();
        mRewardText = RewardInfo.GetComponentInChildren<tk2dTextMesh>();
        SetChipValueText(UniversalAdManager.Instance.RewardingChipAmount);
    }

    public void SetChipValueText(int chipValue)
    {
        // The formatted amount goes on one line and the uppercased currency name on the next.
        tk2dTextMeshUtils.SetText(mRewardText, Language.FormatNumberWithSperators(chipValue) + "\n" + ConfigManager.Config.CURRENCY_NAME.ToUpper());
    }

    void OK2Watch(Dialog dialog)
    {
		LogYes();
        // The ad is opened from the dismissed callback, so it starts only once this dialog has
        // gone.
        dialog.SetDismissedCallback(() =>
        {
            UniversalAdManager.Instance.OpenRewardedVideoAd();
        });
    }

    void Refuse2Watch(Dialog dialog)
    {
        // Show is set to true before ToggleVideoAdAllowed runs; the analytics event is logged
        // after both.
        UniversalAdManager.Instance.SetToggleShow(true);
        UniversalAdManager.Instance.ToggleVideoAdAllowed();
		LogNo();
    }

	void LogImpression()
	{
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.DBLO_ImpressionBecauseARewardedVideoAdIsPlayable),
		                                                          new Dictionary<string, string>{{ "st3", UniversalAdManager.Instance.ActiveVendorName }});
	}

	void LogYes()
	{
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.AdOffer_OpenAd),
		                                                          new Dictionary<string, string>{{ "st3", UniversalAdManager.Instance.ActiveVendorName }});
	}

	void LogNo()
	{
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.AdOffer_CancelAd),
		                                                          new Dictionary<string, string>{{ "st3", UniversalAdManager.Instance.ActiveVendorName }});
	}
}
