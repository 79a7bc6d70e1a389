/*
 * Decides when to show the in-game rate dialog and records how the player answered, keeping its
 * state in PlayerPrefs across sessions. One of the InitWithConfig overloads must run first. It
 * picks the triggering event and the recurrence minutes from config, derives the ShowFrequency
 * mode, and enables or disables the session by comparing the stored rated and asked versions with
 * the running app version. Game code then runs Check2ShowRatingDialog as a coroutine, which checks
 * the event, elapsed time and mode before opening the dialog. PlayerAgreed, PlayerDeclined and
 * PlayerDeferred record the answer, changing the step count, repeat-stop flag and rated version
 * that the next init and check read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DorveRo.NativeBridge;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using DorveRo.LiteConfig;
using DorveRo.Network;
using DorveRo.Network.Models;
using EvvaRel.Audio;
using EvvaRel.Framework;


public class RatingManager : Manager
{
	public enum ShowFrequency {
		OncePerInstall,		// ShowAtRecurs -1
		OncePerSession,		// ShowAtRecurs  0
		Repeating,			// ShowAtRecurs >= 1
		None
	};

	/// <summary>
	/// Order matters here. For non-hourly checks an event passes when its value is at least
	/// RateOnEvent, so with RateOnEvent BigWin (2) an EpicWin (3) qualifies and a MediumWin (1)
	/// does not. If None or WinningEnumTotal ends up as RateOnEvent, the init code disables the
	/// session.
	/// </summary>
	public enum WinningEnum {
		None=0,
		MediumWin=1,
		BigWin=2,
		EpicWin=3,
		HourlyBonus=4,
		LevelUpAndProgressive=5,
		WinningEnumTotal=6
	};

	public ShowFrequency showFrequency;
	public bool RatingSessionEnable;
	public int BaseRecurMinutes;
	/// <summary>
	/// BaseRecurMinutes is 60 times the configured Recurs, and ActualRecurMinutes scales it by the
	/// Fibonacci number of RatingStepCount. For example, Recurs 4 at step 3 gives 240 * 2 = 480. At
	/// step 0 the factor is 0, so any elapsed time passes the recurrence check.
	/// </summary>
	public int ActualRecurMinutes;
	/// <summary>
	/// Step2Show, MyIncentive and MyHourlyPressed are plain copies of the persisted step count,
	/// incentive and hourly count, kept in step by the setters and the init code.
	/// </summary>
	public int Step2Show;
	public int MyIncentive;
	public int MyHourlyPressed;

	private static RatingManager instance;
	public static new RatingManager GetInstance()
	{
		return GetInstance<RatingManager>(ref instance);
	}

	public const int MAX_REPEAT_STEPS = 25;
	private const int MINUTE_PER_RECURS = 60;
	private const int HOURLY_PRESS_NEEDED = 1;
	/// <summary>
	/// Minutes of play since Awake before non-hourly events may trigger. It is not const because a
	/// WaitTime entry in the dictionary config overrides it.
	/// </summary>
	private int MINUTE_WAITING = 15;

	/// <summary>
	/// DateTime.MinValue means no dialog has been recorded, which makes isRecurTime2Show pass.
	/// </summary>
	private DateTime lastShowDialogTime = DateTime.MinValue;
	private DateTime startingPlayTime = DateTime.MinValue;
	public WinningEnum RateOnEvent = WinningEnum.HourlyBonus;
	public string lastAskedVersion = String.Empty;
	public string lastRatedVersion = String.Empty;
	/// <summary>
	/// Filled only by the dictionary overload, and each call appends, so repeated calls add the
	/// same levels again.
	/// </summary>
	public List<int> LevelTriggers = new List<int>();
	public List<int> LevelMultipleTrigger = new List<int>();

	private void Awake()
	{
		// Mirror the stored versions into the public fields. The session stays disabled until an
		// InitWithConfig call decides otherwise.
		lastAskedVersion = LastAskedVersion;
		lastRatedVersion = LastRatedVersion;
		RatingSessionEnable = false;
		startingPlayTime = DateTime.Now;
	}

	private bool isRecurTime2Show
	{
		get {
			var Now = DateTime.Now;
			if (lastShowDialogTime != DateTime.MinValue)
			{
				// The comparison is strictly greater, so with ActualRecurMinutes 480 the dialog
				// may show again only after more than eight hours.
				if (((Now - lastShowDialogTime).TotalMinutes > ActualRecurMinutes))
					return true;
				else
					return false;
			}
			return true;
		}

	}

	private bool isWaitingTimeOver
	{
		get {
			// Measured from Awake, not from the last dialog, so with the default of 15 the first
			// 15 minutes of every run block non-hourly triggers.
			return ((DateTime.Now - startingPlayTime).TotalMinutes >= MINUTE_WAITING);
		}
	}

	public int Incentive { get; private set; }

	/// <summary>
	/// The private setters save immediately with PlayerPrefs.Save and refresh the matching public
	/// mirror field, so callers need no separate save.
	/// </summary>
	public string LastAskedVersion
	{
		get {
			return PlayerPrefs.GetString("Last_Asked_Version");
		}
		private set {
			PlayerPrefs.SetString("Last_Asked_Version", value);
			lastAskedVersion = value;
			PlayerPrefs.Save();
		}
	}

	public string LastRatedVersion {
		get {
			return PlayerPrefs.GetString("Last_Rated_Version");
		}
		private set {
			PlayerPrefs.SetString("Last_Rated_Version", value);
			lastRatedVersion = value;
			PlayerPrefs.Save();
		}
	}

	public int RatingStepCount {
		get {
			// Serves as the Fibonacci index for recurrence scaling and as a one-decline marker in
			// OncePerSession mode. It reads 0 when never set.
			return PlayerPrefs.GetInt("Rating_Step_KValue");
		}
		private set {
			PlayerPrefs.SetInt("Rating_Step_KValue", value);
			Step2Show = value;
			PlayerPrefs.Save();
		}
	}

	public int HourlyPressed {
		get {
			return PlayerPrefs.GetInt("Rating_Hourly_Count");
		}
		private set {
			PlayerPrefs.SetInt("Rating_Hourly_Count", value);
			MyHourlyPressed = value;
			PlayerPrefs.Save();
		}
	}

	public virtual int HoulyPressNeeded
	{
		get {
			return RatingManager.HOURLY_PRESS_NEEDED;
		}
	}
	
	private void UpdateSteps()
	{
		// Caps the step at MAX_REPEAT_STEPS (25), where the Fibonacci factor is 75025. With a base
		// of 240 that gives 18,006,000 minutes.
		if (RatingStepCount < RatingManager.MAX_REPEAT_STEPS)
		{
			RatingStepCount++;
		}
	}

	private void SaveTimeStamp()
	{
		// Stored as a tick-count string so LoadTimeStamp can rebuild the same local DateTime on a
		// later launch.
		PlayerPrefs.SetString("Last_Asked_TimeStamp", DateTime.Now.Ticks.ToString());
		PlayerPrefs.Save();
	}

	private DateTime LoadTimeStamp()
	{
		DateTime timeStamp;
		if (PlayerPrefs.HasKey("Last_Asked_TimeStamp"))
		{
			timeStamp = new DateTime(Convert.ToInt64(PlayerPrefs.GetString("Last_Asked_TimeStamp")));
		}
		else
		{
			timeStamp = DateTime.MinValue;
		}
		return timeStamp;
	}

	/// <summary>
	/// Writing 0.0.0 makes both stored versions compare below a release such as 1.2.3, so the next
	/// init treats the player as never asked or rated. The timestamp, repeat-stop flag and hourly
	/// count are left as they are.
	/// </summary>
	public void ClearPlayerRatingRecord()
	{
		LastAskedVersion = "0.0.0";
		LastRatedVersion = "0.0.0";
		RatingStepCount = 0;
		PlayerPrefs.Save();
	}

	public void PlayerAgreed(Vector3 pos)
	{
		// log analytics
		UniversalAnalyticsManager.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Engagement_RateReview_Yes));
		LeanplumManager.Instance.Track(LeanplumEventId.POPUP_RATING_YES);
		Facebook.Unity.FB.LogAppEvent("Rated");

		// Marking this version rated disables the once modes for it on the next init. Repeating
		// mode is also stopped for this version, because the flag below is set to 2.
		RatingSessionEnable = false;

		// using 2 steps..only effective if user doesn't touch the x
		if (showFrequency == ShowFrequency.Repeating) {
			PlayerPrefs.SetInt("Rating_Repeat_Stop", 2);
		}

		LastRatedVersion = NativeBridgeManager.AppVersion();
		PlayerPrefs.Save();

	}
	
	public void PlayerDeclined()
	{
		// log analytics
		UniversalAnalyticsManager.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Engagement_NoRateReview));
		LeanplumManager.Instance.Track(LeanplumEventId.POPUP_RATING_DECLINE);

		SaveTimeStamp();
		RatingSessionEnable = false;
		switch (showFrequency)
		{
			case ShowFrequency.OncePerInstall:
				LastRatedVersion = NativeBridgeManager.AppVersion();	// eat up for install
				break;
			case ShowFrequency.OncePerSession:
				// OncePerSession allows two declines. The first sets the step to 1 so a later
				// session can ask again; the second clears it and marks the version rated.
				if (RatingStepCount == 0)
				{
					RatingStepCount = 1;
				}
				else {
					RatingStepCount = 0;
					LastRatedVersion = NativeBridgeManager.AppVersion();	// eat up for session
				}	
				break;
			case ShowFrequency.Repeating:
				// Rating_Repeat_Stop counts declines in Repeating mode. 0 means none; 1 means one
				// decline, which forces the next eligible check to show; 2 stops the dialog and
				// also marks the version rated.
				if (PlayerPrefs.GetInt("Rating_Repeat_Stop")==0) {
					PlayerPrefs.SetInt("Rating_Repeat_Stop", 1);
				} else {
					PlayerPrefs.SetInt("Rating_Repeat_Stop", 2);
					LastRatedVersion = NativeBridgeManager.AppVersion();
				}
				break;
		}

		PlayerPrefs.Save();
	}

	public void PlayerDeferred()
	{
		// log analytics
		UniversalAnalyticsManager.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Engagement_RateReview_Deferred));
		LeanplumManager.Instance.Track(LeanplumEventId.POPUP_RATING_DEFER);

		// Only Repeating reaches the save below. The other modes return early, but the
		// RatingStepCount setter has already saved.
		switch (showFrequency)
		{
			case ShowFrequency.OncePerInstall:
				RatingStepCount = 0;	// reset so it can accumalate and never last asked version. + if lastasked==0,always need to ask
				RatingSessionEnable = false;
				return;
			case ShowFrequency.OncePerSession:
				RatingStepCount = 1;
				RatingSessionEnable = false;
				return;
			case ShowFrequency.Repeating:
				UpdateSteps();
				// Each deferral pushes the next prompt further away. With a base of 240, the step
				// going from 4 to 5 moves the wait from 720 to 1200 minutes.
				ActualRecurMinutes = BaseRecurMinutes * (int)RatingManager.fibonacciGoldenRatio(RatingStepCount);
			break;
		}

		PlayerPrefs.Save();
	}

	public IEnumerator Check2ShowRatingDialog(WinningEnum winCheck, float wait2ShowSecs = 0f)
	{
		var bTimeOK = false;
		var bEventOK = false;

		// Hourly bonus presses are counted persistently and skip the play-time wait. The first
		// press never passes, because the count must exceed HoulyPressNeeded, which is 1.
		if (RateOnEvent == WinningEnum.HourlyBonus && winCheck == RateOnEvent )
		{
			HourlyPressed = HourlyPressed + 1;
			bTimeOK = HourlyPressed > this.HoulyPressNeeded;
			bEventOK = true;
		} else
		{
			bTimeOK = isWaitingTimeOver;
			bEventOK = winCheck >= RateOnEvent ? true : false;
		}
		if (RatingSessionEnable && bEventOK && bTimeOK)
		{
			bool bShowing = false;
			switch (showFrequency) {
				case ShowFrequency.OncePerInstall:
					bShowing = isRecurTime2Show;
					break;
				case ShowFrequency.OncePerSession:
					bShowing = isRecurTime2Show;
					break;
				case ShowFrequency.Repeating:
					// After one decline the next eligible check always shows. Otherwise
					// hourly-bonus mode shows on press counts that are Fibonacci numbers, such as
					// 2, 3, 5 and 8, and other events fall back to the recurrence timer.
					if (PlayerPrefs.GetInt("Rating_Repeat_Stop")==1) {
						bShowing = true;
					} else {
						if (RateOnEvent == WinningEnum.HourlyBonus)
						{
							bShowing = RatingManager.IsFibonnacci(HourlyPressed);
						}
						else
						{
							bShowing = isRecurTime2Show;
						}
					}
					break;
			}
			
			if (bShowing)
			{
				// The delay runs before the dialog opens and before the timestamp and asked
				// version are written.
				yield return new WaitForSeconds(wait2ShowSecs);

				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_settings_button_toggle, .5f);
				DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/RateDialog");
				lastShowDialogTime = DateTime.Now;

				// The stored asked version lets the once modes skip this version on later inits,
				// and the timestamp restores lastShowDialogTime on the next launch.
				SaveTimeStamp();
				LastAskedVersion = NativeBridgeManager.AppVersion();
			}
			
		} else
		{
			// When the checks fail the coroutine yields one frame. When they pass but bShowing is
			// false, it ends without yielding.
			yield return null;
		}
	}

	/* example;
	"RatingIntervals": [
	{ "Event": "MediumWin", "Recurs": 0 },
	{ "Event": "BigWin", "Recurs": 1 },
	{ "Event": "EpicWin", "Recurs": 3 },
	{ "Event": "HourlyBonus", "Recurs": -1 }]

	"RatingsLevelTriggers": [
	{ "Level": 10 },
	{ "LevelMultiple": 5}]
*/
	// call only after PlayerProgressManager.GetInstance() created
	public void InitWithConfig(PromosConfig config)
	{
		if (null != config)
		{
			int length = config.RatingIntervalsLength;
			RatingInterval[] intervals = new RatingInterval[length];
			for (int i = 0; i < length; i++)
			{
				RatingInterval interval = config.GetRatingIntervals(i);
				intervals.SetValue(interval, i);
			}

			// Every interval is matched case-insensitively against each enum name, so the last
			// recognised entry decides RateOnEvent and the minutes.
			foreach (var toCheck in intervals)
			{
				for (WinningEnum e = WinningEnum.None; e < WinningEnum.WinningEnumTotal; e++)
				{
					if (toCheck.Event.Equals(e.ToString(), StringComparison.OrdinalIgnoreCase))
					{
						RateOnEvent = e;
						// Recurs goes through float and truncates toward zero. -1 becomes -60
						// minutes (OncePerInstall), 0 gives OncePerSession, and 3 gives 180
						// minutes in Repeating mode.
						BaseRecurMinutes = RatingManager.MINUTE_PER_RECURS * (int)Convert.ToSingle(toCheck.Recurs);
						ActualRecurMinutes = BaseRecurMinutes * (int)RatingManager.fibonacciGoldenRatio(RatingStepCount);
					}
				}
			}

			InitRatingSession();

			lastShowDialogTime = LoadTimeStamp();
			Step2Show = RatingStepCount;
			// A configured None disables the session even if InitRatingSession enabled it.
			if (WinningEnum.None == RateOnEvent || RateOnEvent == WinningEnum.WinningEnumTotal)
			{
				RatingSessionEnable = false;
			}
			InitPlayerHourly();

			List<DorveRo.Network.Models.Promo> promos = PlayerProgressManager.GetInstance().GetPromoGroups();
			// Incentive comes from the group of the RateAndReviewTest1 promo. Without that promo,
			// Incentive keeps its previous value.
			List<DorveRo.Network.Models.Promo> promo = promos.Where(x => x.Id.Equals("RateAndReviewTest1")).ToList();
			if (promo.Count > 0)
			{
				Incentive = Convert.ToInt32(promo[0].Group);
				MyIncentive = Incentive;
			}
		}
	}

	//partly in boot flow, promo is null;
	public void InitWithConfig(IDictionary<string, object> promoConfig)
	{
		if (promoConfig == null || promoConfig.Count <= 0)
		{
			// With no config this falls back to HourlyBonus with Recurs 4, which is Repeating mode
			// with a 240-minute base.
			promoConfig = new Dictionary<string, object>();
			var ratingInterval = new Dictionary<string, object>();
			ratingInterval["Event"] = "HourlyBonus";
			ratingInterval["Recurs"] = 4;
			var rateIntervals = new object[] { ratingInterval };
			promoConfig["RatingIntervals"] = rateIntervals;
		}
		if (promoConfig.ContainsKey("RatingIntervals"))
		{
			foreach( IDictionary<string, object> aItem in promoConfig.GetEnumerable( "RatingIntervals"))
			{
				for (WinningEnum e = WinningEnum.None; e < WinningEnum.WinningEnumTotal; e++)
				{
					if (aItem.ContainsKey("Event") && aItem.GetString("Event").Equals(e.ToString(), StringComparison.OrdinalIgnoreCase))
					{
						RateOnEvent = e;
						BaseRecurMinutes = RatingManager.MINUTE_PER_RECURS * aItem.GetInt("Recurs");
						ActualRecurMinutes = BaseRecurMinutes * (int)RatingManager.fibonacciGoldenRatio(RatingStepCount);
						if (aItem.ContainsKey("WaitTime"))
						{
							MINUTE_WAITING = int.Parse(aItem["WaitTime"].ToString());
						}
					}
				}
				// Only the first RatingIntervals entry is read, whereas the PromosConfig overload
				// applies all of them.
				break;
			}
		}

		if (promoConfig.ContainsKey("RatingsLevelTriggers"))
		{
			foreach (IDictionary<string, object> item in promoConfig.GetEnumerable("RatingsLevelTriggers"))
			{
				// An item that has both keys counts only as an exact level.
				if (item.ContainsKey("Level"))
				{
					LevelTriggers.Add(item.GetInt("Level"));
				}
				else if (item.ContainsKey("LevelMultiple"))
				{
					LevelMultipleTrigger.Add(item.GetInt("LevelMultiple"));
				}
			}
		}
		InitRatingSession();

		lastShowDialogTime = LoadTimeStamp();
		Step2Show = RatingStepCount;
		if (WinningEnum.None == RateOnEvent || RateOnEvent == WinningEnum.WinningEnumTotal)
		{
			RatingSessionEnable = false;
		}
		InitPlayerHourly();

		List<DorveRo.Network.Models.Promo> promos = PlayerProgressManager.GetInstance().GetPromoGroups();
		List<DorveRo.Network.Models.Promo> promo = promos.Where(x => x.Id.Equals("RateAndReviewTest1")).ToList();
		if (promo.Count > 0)
		{
			Incentive = Convert.ToInt32(promo[0].Group);
			MyIncentive = Incentive;
		}
	}

	// call from InitWithConfig()
	private void InitRatingSession()
	{
		var CurrentVersion = NativeBridgeManager.AppVersion();

		// Because BaseRecurMinutes is 60 times Recurs, only Recurs -1 maps to OncePerInstall. Any
		// other negative, such as -2 (-120 minutes), yields None and disables the session.
		if (BaseRecurMinutes > 0)
			showFrequency = ShowFrequency.Repeating;
		else if (BaseRecurMinutes == 0)
			showFrequency = ShowFrequency.OncePerSession;
		else if (BaseRecurMinutes == -RatingManager.MINUTE_PER_RECURS)
			showFrequency = ShowFrequency.OncePerInstall;
		else
			showFrequency = ShowFrequency.None;

		// Versions are compared part by part, numerically where both parts are numbers. An
		// empty stored version sorts before any version.
		if (CompareVersions(LastRatedVersion, CurrentVersion) < 0)
		{	// not need to reset repeat stop, if play button directly
			switch (showFrequency)
			{
				case ShowFrequency.OncePerInstall://only once for each version
					RatingSessionEnable = CompareVersions(PlayerPrefs.GetString("Last_Asked_Version"), CurrentVersion) < 0;	// eat up for rest of session
					break;
				case ShowFrequency.OncePerSession: //only once in each session,No once only for each version
					RatingSessionEnable = CompareVersions(PlayerPrefs.GetString("Last_Asked_Version"), CurrentVersion) < 0;
					if (!RatingSessionEnable)
						RatingSessionEnable = (RatingStepCount > 0); //no step count, keep show.
					break;
				case ShowFrequency.Repeating:
					RatingSessionEnable = true;
					break;
				default:
					RatingSessionEnable = false;
					break;
			}	
		}
		else  // no effect for ShowOncePerSession and ShowOncePerInstall after having rated in that version
		{
			// Once this version is rated, only Repeating can continue, and only until a second
			// decline or an agreement sets the stop flag to 2.
			if (showFrequency == ShowFrequency.Repeating)
				RatingSessionEnable = (PlayerPrefs.GetInt("Rating_Repeat_Stop") < 2);
			else
				RatingSessionEnable = false;
		}
	}

	private void InitPlayerHourly()
	{
		string user = PlayerProgressManager.GetInstance().accountSupportCode;
		// A new or changed account code is stored without touching the hourly count. A null code
		// or a matching code copies the stored count into the mirror field.
		if (null != user && !user.Equals(PlayerPrefs.GetString("Rating_Hourly_Code")))
		{
			PlayerPrefs.SetString("Rating_Hourly_Code", user);
		} else {
			MyHourlyPressed = HourlyPressed;
		}
	}

	/// <summary>
	/// Missing parts count as empty, so 1.2 sorts before 1.2.0. Non-numeric parts compare
	/// ordinally, so 1.2a sorts after 1.10 because '2' is greater than '1'.
	/// </summary>
	private static int CompareVersions(string a, string b)
	{
		string[] pa = (a ?? string.Empty).Split('.');
		string[] pb = (b ?? string.Empty).Split('.');
		for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
		{
			string sa = i < pa.Length ? pa[i] : string.Empty;
			string sb = i < pb.Length ? pb[i] : string.Empty;
			int na, nb;
			int c = (int.TryParse(sa, out na) && int.TryParse(sb, out nb)) ? na.CompareTo(nb) : string.CompareOrdinal(sa, sb);
			if (c != 0)
				return c;
		}
		return 0;
	}

	// golden ratio
	public static long fibonacciGoldenRatio(int input) {
		// Binet's formula rounded to the nearest integer. Inputs 0 to 5 give 0, 1, 1, 2, 3, 5, and
		// 25 gives 75025.
		var result = (Math.Pow((1 + Math.Sqrt(5)) / 2.0, input) - Math.Pow((1 - Math.Sqrt(5)) / 2.0, input)) / Math.Sqrt(5);
		return (long)Math.Round(result);
	}

	public static bool IsFibonnacci(long num)
	{
		bool result = false;
		
		int i = 0;
		long temp = 0;
		
		// The value is compared before the bound is tested again, so the loop matches 1, 2, 3, 5,
		// 8, 13, 21 and 34. It returns false for 0, for 55 and for anything larger.
		while (temp <= 25)
		{
			i++;
			temp = RatingManager.fibonacciGoldenRatio(i);
			
			if (temp==num)
			{
				result = true;
				break;
			}
		}
		
		return result;
	}


}
