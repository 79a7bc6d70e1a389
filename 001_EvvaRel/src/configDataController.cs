/*
 * Loads a remote text asset of configuration JSON and sorts selected top-level entries into
 * separate dictionaries that other code reads through getters. FetchData must finish before the
 * getters hold any data; until then, or after a failed load, the five dictionaries are empty. Each
 * successful fetch rebuilds them from scratch, so values stay as the raw parsed objects and are
 * never converted beyond the coupon limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DorveRo.Network;

public class ConfigDataController : ICachedDataController {

	/// <summary>
	/// Used both as the remote asset name requested with the "txt" extension and as the key for
	/// reading the loaded result back.
	/// </summary>
	private const string CONFIG_DATA_LOCATION = "configdata";
	private Dictionary<string,object> promodata = new Dictionary<string,object> ();
	private Dictionary<string,object> videoadconfig = new Dictionary<string,object> ();
	private Dictionary<string,object> ratingintervals = new Dictionary<string,object> ();
	private Dictionary<string,object> lowfundsbundles = new Dictionary<string,object> ();
	private Dictionary<string,object> localnotifications = new Dictionary<string,object> ();
	/// <summary>
	/// Stays null until a fetch finds the CouponErrorMax key; FetchData does not reset it, so a
	/// later fetch without that key keeps the earlier value.
	/// </summary>
	private int? couponerrormax = null;



	public ConfigDataController() {}

	/// <summary>
	/// Runs as a coroutine: it requests the asset, yields until loading ends, then fills the
	/// dictionaries or reports failure through the optional callback.
	/// </summary>
	public IEnumerator FetchData(System.Action failureCallback = null) {
		RemoteLoadManager.GetInstance().LoadAsset(CONFIG_DATA_LOCATION, "txt");
		Coroutine<string> co = RemoteLoadManager.GetInstance().getLoadedAsset<string>(CONFIG_DATA_LOCATION);
		yield return co.coroutine;


		//empty out dictionaries
		promodata.Clear();
		// Clearing happens before the null check, so a failed load leaves these dictionaries empty
		// rather than holding the previous data.
		videoadconfig.Clear();
		ratingintervals.Clear();
		lowfundsbundles.Clear();
		localnotifications.Clear();

		if (co.Value != null) {
			// The parsed root must be a JSON object; each key below is copied only if present, so
			// absent sections leave their dictionary without that key.
			Dictionary<string,object> tempLocation = JSONWrapper.Deserialize(co.Value, JSONWrapper.JSONLibrary.MiniJSON) as Dictionary<string,object>;

			//set individual dictionaries per appropriate subheading

			const string EVENT_BLOCKERS = "EventBlockers";
			// EventBlockers, TimedPromotions, BottomBanner and both promo dialogs all share
			// promodata, keyed by their own names.
			if (tempLocation.ContainsKey(EVENT_BLOCKERS))
			{
				promodata.Add(EVENT_BLOCKERS, tempLocation[EVENT_BLOCKERS]);
			}
			const string TIMED_PROMOTIONS = "TimedPromotions";
			if (tempLocation.ContainsKey(TIMED_PROMOTIONS))
			{
				promodata.Add(TIMED_PROMOTIONS, tempLocation[TIMED_PROMOTIONS]);
			}
			const string BOTTOM_BANNER = "BottomBanner";
			if (tempLocation.ContainsKey(BOTTOM_BANNER))
			{
				promodata.Add(BOTTOM_BANNER, tempLocation[BOTTOM_BANNER]);
			}
			const string BLACKJACK_DIALOG = "BlackjackPromoDialog";
			if (tempLocation.ContainsKey(BLACKJACK_DIALOG))
			{
				promodata.Add(BLACKJACK_DIALOG, tempLocation[BLACKJACK_DIALOG]);
			}
			const string GARVETRA_DIALOG = "GarvetraPromoDialog";
			if (tempLocation.ContainsKey(GARVETRA_DIALOG))
			{
				promodata.Add(GARVETRA_DIALOG, tempLocation[GARVETRA_DIALOG]);
			}

			const string VIDEO_AD_CONFIG = "VideoAdConfig";
			if (tempLocation.ContainsKey(VIDEO_AD_CONFIG))
			{
				videoadconfig.Add(VIDEO_AD_CONFIG, tempLocation[VIDEO_AD_CONFIG]);
			}

			// Both rating entries go into ratingintervals, so callers look up either key in one
			// dictionary.
			const string RATING_INTERVALS = "RatingIntervals";
			if (tempLocation.ContainsKey(RATING_INTERVALS))
			{
				ratingintervals.Add(RATING_INTERVALS, tempLocation[RATING_INTERVALS]);
			}
			const string RATINGS_LEVEL_TRIGGERS = "RatingsLevelTriggers";
			if (tempLocation.ContainsKey(RATINGS_LEVEL_TRIGGERS))
			{
				ratingintervals.Add(RATINGS_LEVEL_TRIGGERS, tempLocation[RATINGS_LEVEL_TRIGGERS]);
			}

			const string LOW_FUNDS_BUNDLES = "LowFundsBundles";
			if (tempLocation.ContainsKey(LOW_FUNDS_BUNDLES))
			{
				lowfundsbundles.Add(LOW_FUNDS_BUNDLES, tempLocation[LOW_FUNDS_BUNDLES]);
			}

			const string LOCAL_NOTIFICATIONS = "LocalNotifications";
			if (tempLocation.ContainsKey(LOCAL_NOTIFICATIONS))
			{
				localnotifications.Add(LOCAL_NOTIFICATIONS, tempLocation[LOCAL_NOTIFICATIONS]);
			}

			const string COUPON_ERROR_MAX = "CouponErrorMax";
			if (tempLocation.ContainsKey(COUPON_ERROR_MAX))
			{
				// Null unless the parsed value is boxed as an int or a long.
				object couponValue = tempLocation[COUPON_ERROR_MAX];
				couponerrormax = couponValue is long ? (int?)(long)couponValue : couponValue as int?;
			}
		} else if (failureCallback != null) {
			// Only called when the loaded value is null; with no callback the failure is silent.
			failureCallback();
		}

		// Yields once more so the coroutine ends a frame after the work.
		yield return null;

}

	/// <summary>
	/// These getters return the live fields, so callers see later fetches and any changes they make
	/// persist.
	/// </summary>
	public Dictionary<string, object> getPromoData() {
		return promodata;
	}

	public Dictionary<string, object> getVideoAdConfig() {
		return videoadconfig;
	}

	public Dictionary<string, object> getRatingIntervals() {
		return ratingintervals;
	}

	public Dictionary<string, object> getLowFundsBundles() {
		return lowfundsbundles;
	}

	public Dictionary<string, object> getlocalNotifications() {
		return localnotifications;
	}

	public int? getCouponErrorMax() {
		return couponerrormax;
	}

}
