using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

namespace DorveRo.Ads
{
	/// <summary>
	/// Decides when a rewarded video ad may be offered and pays its bonus through the server. An ad
	/// is offered only when the account may have ads, the timer says one is due, the player has not
	/// turned the offer down, the daily cap is not reached and a vendor has an ad loaded. No ad
	/// vendor is part of this build, so no ad ever loads (no fill) and none is offered.
	/// </summary>
	public class UniversalAdManager : Singleton<UniversalAdManager>
	{
		#region EVENTS /////////////////////////////////////////////////////////
		/// <summary>
		/// Raised with the chips the server paid after an ad was watched.
		/// </summary>
		public event Action<long> OnChipsClaimed;

		/// <summary>
		/// Raised whenever CanShowVideoAd may have changed.
		/// </summary>
		public event Action OnVideoAdStatusChanged;
		#endregion EVENTS //////////////////////////////////////////////////////

		private IAdBonusServer bonusServer;
		private TimeSpan serverTimeOffset = TimeSpan.Zero;
		private VideoAdConfig config;
		private bool userCanHaveVideoAd;
		private bool videoAdAllowed = true;
		private bool videoAdAvailable;
		private bool videoAdLoaded;
		private bool toggleShow;
		private int adsWatchedToday;
		private DateTime adsCountedDay;

		#region PROPERTIES /////////////////////////////////////////////////////
		/// <summary>
		/// Chips one watched ad pays at the player's level.
		/// </summary>
		public int RewardingChipAmount { get; private set; }

		/// <summary>
		/// The vendor whose ad would play; "none" while no vendor has an ad.
		/// </summary>
		public string ActiveVendorName
		{
			get { return videoAdLoaded && config != null && config.Vendors != null && config.Vendors.Length > 0 ? config.Vendors.OrderBy(v => v.Priority).First().Name : "none"; }
		}

		/// <summary>
		/// False while the player has turned the offer down or a bonus is being collected.
		/// </summary>
		public bool VideoAdAllowed
		{
			get { return videoAdAllowed; }
			set
			{
				videoAdAllowed = value;
				RaiseStatusChanged();
			}
		}

		/// <summary>
		/// Set by the bonus timer when the next video bonus is due.
		/// </summary>
		public bool VideoAdAvailable
		{
			get { return videoAdAvailable; }
			set
			{
				videoAdAvailable = value;
				RaiseStatusChanged();
			}
		}
		#endregion PROPERTIES //////////////////////////////////////////////////

		#region METHODS ////////////////////////////////////////////////////////
		public void Initialize(string appVersion, IAdBonusServer bonusServer)
		{
			this.bonusServer = bonusServer;
		}

		public void SetServerTime(DateTime serverTime)
		{
			serverTimeOffset = serverTime - DateTime.UtcNow;
		}

		public void LoadConfigData(VideoAdConfig config)
		{
			this.config = config;
			RaiseStatusChanged();
		}

		public void SetUserCanHaveVideoAd(bool canHave)
		{
			userCanHaveVideoAd = canHave;
			RaiseStatusChanged();
		}

		public void OnUserLevelUpdate(int level, int chipsForVideoBonus)
		{
			RewardingChipAmount = chipsForVideoBonus;
		}

		public void SetToggleShow(bool show)
		{
			toggleShow = show;
		}

		/// <summary>
		/// Called when the player turns the offer down: while the toggle is set the offer is switched
		/// off, otherwise back on.
		/// </summary>
		public void ToggleVideoAdAllowed()
		{
			VideoAdAllowed = !toggleShow;
			toggleShow = false;
		}

		public bool CanShowVideoAd()
		{
			return userCanHaveVideoAd && videoAdAllowed && videoAdAvailable && videoAdLoaded && !DailyCapReached();
		}

		/// <summary>
		/// Asks the vendors for an ad when the player may have one. No vendor is part of this build,
		/// so nothing loads.
		/// </summary>
		public void LoadVideoIfAllowed()
		{
			if (!userCanHaveVideoAd || !videoAdAllowed || DailyCapReached())
			{
				return;
			}
			if (config == null || config.Vendors == null || config.Vendors.Length == 0)
			{
				Trace.TraceInformation("UniversalAdManager: no ad vendors configured");
			}
			else
			{
				Trace.TraceInformation(string.Format("UniversalAdManager: no fill from {0}", string.Join(", ", config.Vendors.Select(v => v.Name).ToArray())));
			}
			videoAdLoaded = false;
			RaiseStatusChanged();
		}

		/// <summary>
		/// Plays the loaded ad and collects its bonus from the server.
		/// </summary>
		public void OpenRewardedVideoAd()
		{
			if (!CanShowVideoAd())
			{
				Trace.TraceWarning("UniversalAdManager: no video ad to show");
				return;
			}
			videoAdLoaded = false;
			VideoAdAvailable = false;
			bonusServer.VideoBonus_Collect(balances =>
			{
				adsWatchedToday++;
				if (OnChipsClaimed != null)
				{
					OnChipsClaimed(RewardingChipAmount);
				}
			}, () => Trace.TraceWarning("UniversalAdManager: video bonus collect failed"));
		}

		/// <summary>
		/// Waits the configured grace time, then lets ads be offered again.
		/// </summary>
		public IEnumerator Check2AllowVideoAd()
		{
			yield return new WaitForSeconds(config != null ? config.GraceWaitSecs : 0);
			VideoAdAllowed = true;
			LoadVideoIfAllowed();
		}

		public void OnGameExitEvent(string gameName)
		{
			LoadVideoIfAllowed();
		}
		#endregion METHODS /////////////////////////////////////////////////////

		/// <summary>
		/// The count starts again each server day.
		/// </summary>
		private bool DailyCapReached()
		{
			DateTime today = (DateTime.UtcNow + serverTimeOffset).Date;
			if (today != adsCountedDay)
			{
				adsCountedDay = today;
				adsWatchedToday = 0;
			}
			return config != null && config.TotalDailyCap > 0 && adsWatchedToday >= config.TotalDailyCap;
		}

		private void RaiseStatusChanged()
		{
			if (OnVideoAdStatusChanged != null)
			{
				OnVideoAdStatusChanged();
			}
		}
	}
}
