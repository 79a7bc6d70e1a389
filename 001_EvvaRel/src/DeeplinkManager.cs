using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorveRo.Analytics;
using DorveRo.NativeBridge;
using DorveRo.Network;

public class DeeplinkManager : Manager
{
	public const string COUPON_PATH_KEY = "/coupon/";
	public const string SOURCE_PATH_KEY = "/from/";
	private static DeeplinkManager instance = null;

	private enum Deeplink_Typ
	{
		NONE,    // no deeplink has been provided
		COUPON,  // bonus code content
		SOURCE   // mktg source
	}

	[SerializeField] private bool bReactivated = false;  // indicates that app has been reactivated from background state

	private bool bPaused = false;
	private string deeplinkCoupon = string.Empty;
	private Deeplink_Typ deeplinkType = Deeplink_Typ.NONE;

	public static DeeplinkManager GetInstance()
	{
		return GetInstance<DeeplinkManager>(ref instance);
	}

	#region Manager
	protected override void Initialize()
	{
		// Links from a cold start come from the native layer. Links that arrive on resume come
		// through FB.GetAppLink in OnApplicationPause.
		StartCoroutine(CheckDeepLinkPath());
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Only a change from paused to resumed counts as a reactivation. A resume call without an
		// earlier pause does nothing.
		if (bPaused && !pauseStatus)
		{
			bReactivated = true;
			FB.GetAppLink(OnFBDeeplink);
		}

		bPaused = pauseStatus;
	}
	#endregion // Manager

	private void Reset()
	{
		// deeplinkCoupon is kept, so the same code is not redeemed twice in one session.
		deeplinkType = Deeplink_Typ.NONE;
	}

	/// <summary>
	/// Kick off any check for deeplink requests asynchronously
	/// </summary>
	/// <returns></returns>
	private IEnumerator CheckDeepLinkPath()
	{
		string dpath = NativeBridgeManager.DeeplinkPath();
		if (!string.IsNullOrEmpty(dpath))
		{
			ParseDeeplink(dpath);
		}

		yield return null;
	}

	protected void OnFBDeeplink(IAppLinkResult response)
	{
		// Results are dropped unless a resume set bReactivated. Only links delivered after coming
		// back from the background are parsed here.
		if (!bReactivated)
		{
			return;
		}

		ParseDeeplink(response.Url);
	}

	private void HandleDeeplink()
	{
		// we need to be at the home screen to serve up deeplink content properly
		if (deeplinkType == Deeplink_Typ.NONE)
		{
			return;
		}

		// If a transition is running, nothing is subscribed. The coupon then stays pending until a
		// later HandleDeeplinkContent call.
		if (ViewManager.GetInstance().GetTopViewName() == "Home")
		{
			HandleDeeplinkContent();
		}
		else if (!ViewManager.GetInstance().GetMainController().IsTransitioning())
		{
			EventManager.SubViewLoaded += OnSubViewLoaded;

			// We don't want to transition to Home if you transitioned here normally by pressing what is probably the Back button.
			if (bReactivated)
			{
				EventManager.OnTransitionToHome();
			}
		}

		bReactivated = false;
	}

	private void OnSubViewLoaded(SubViewController subView)
	{
		switch (subView.GetSubviewName())
		{
			case "Home":
				{
					// Unsubscribe first, so the coupon is redeemed on the first Home load only.
					EventManager.SubViewLoaded -= OnSubViewLoaded;
					HandleDeeplinkContent();
					break;
				}
		}
	}

	private void BILogSource(string src)
	{
		PSLog.Log("DEEPLINK src ==============================> " + src);

		var eventExtras = new Dictionary<string, string>
		{
			{ "st2", src }
		};
		Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.MKTG_Event), eventExtras, null);
		// A source link is logged at once and does not need the Home screen, so it is cleared
		// here.
		Reset();
	}

	/// <summary>
	/// Instruct the game what content to load from a deeplinked URL
	/// </summary>
	public void HandleDeeplinkContent()
	{
		switch (deeplinkType)
		{
			case Deeplink_Typ.COUPON:
				{
					CouponManager.GetInstance().RedeempCoupon(deeplinkCoupon, null, CouponManager.CouponSourceTyp.EmailLink, null);
					Reset();
					break;
				}

			default:
				{
					break;
				}
		}
	}

	/// <summary>
	/// Perform URL parsing to find the relevant deeplink path that the game server recognizes
	/// </summary>
	/// <param name="url">URL -- typically uses GET style query parameters which always follow the path. Ex. www.mydomain.example/path/path2?abc=123&def=456</param>
	public void ParseDeeplink(string url)
	{
		if (!string.IsNullOrEmpty(url))
		{
			string extracted = ExtractDeeplinkValue(url, COUPON_PATH_KEY);
			if (!string.IsNullOrEmpty(extracted))
			{
				// A repeat of the last coupon is ignored, even after it has been redeemed.
				if (extracted != deeplinkCoupon)
				{
					deeplinkCoupon = extracted;
					deeplinkType = Deeplink_Typ.COUPON;
					HandleDeeplink();
				}
			}
			else
			{
				// The source path is checked only when the URL has no coupon path.
				string extractedSrc = ExtractDeeplinkValue(url, SOURCE_PATH_KEY);
				if (!string.IsNullOrEmpty(extractedSrc))
				{
					deeplinkType = Deeplink_Typ.SOURCE;
					BILogSource(extractedSrc);
				}
			}
		}
	}

	public static string ExtractDeeplinkValue(string url, string key)
	{
		string value = string.Empty;
		if (!string.IsNullOrEmpty(url))
		{
			int start = url.IndexOf(key);
			if (start >= 0)
			{
				// This returns everything after the first match, up to any query string. For
				// example, "x.example/coupon/AB12?s=1" gives "AB12". It is empty when the key
				// is absent.
				value = url.Substring(start + key.Length);
				int query = value.IndexOf('?');
				if (query >= 0)
				{
					value = value.Substring(0, query);
				}
			}
		}
		return value;
	}

	public bool HasDeeplinkContent()
	{
		return (deeplinkType != Deeplink_Typ.NONE);
	}

	public void UnitTestFBDeeplink(string message)
	{
		bReactivated = true;

		throw new System.NotImplementedException("Need to create IGraphResult instead of FBResult for Facebook SDK 7.3.0");
	}
}
