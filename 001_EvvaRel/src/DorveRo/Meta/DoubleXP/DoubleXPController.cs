using UnityEngine;
using System;
using System.Collections;
using Ninject;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.Analytics;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.Promo.Controllers;
using DorveRo.Social;

namespace DorveRo.Meta.DoubleXP
{
	// The double XP time is given to us by the server. The server time, however, may drift from the device time. For instance, the device
	// might say that the event is over 15 seconds before the server does. So, at the beginning of every session, we will calculate the
	// difference between the device clock and the server clock (TreasureHuntManager.GetInstance().ServerTimeDelta), and apply that
	// difference to our own clock. This will keep the double XP state in sync with the server.
	public partial class DoubleXPController : DorveRo.Network.Singleton<DoubleXPController>
	{
		public ActiveStates State { get; private set; }
		public Action StatusChange;
		public DateTime? DoubleXPEndTime { get; protected set; }
		public DateTime? EventEndTime { get; protected set; }
		public bool EventIsOver { get; protected set; }
		private IPurchaseController _purchaseController;
		/// <summary>
		/// Created in Setup each time a matching promo with an end time arrives; its expiry marks
		/// the event over.
		/// </summary>
		private SimpleTimer EventTimer;
		/// <summary>
		/// Server time minus device time, captured in Setup. Every "now" here is DateTime.UtcNow
		/// plus this delta, so comparisons run against the server's clock.
		/// </summary>
		private TimeSpan ServerTimeDelta { get; set; }
		private GameObject featureMeterGO;
		private bool SocialStateChanged = false;
		/// <summary>
		/// Guards against starting a second meter-loading coroutine while one is still waiting.
		/// </summary>
		private bool downloadingAsset = false;


		[Inject]
		public void SetPurchaseController(PromoManager manager)
		{
			// Stays null when no PromoManager is bound; SubscribeToEvents and OnDestroy skip the
			// purchase hook in that case.
			_purchaseController = manager != null ? manager.PromoStoreController as IPurchaseController : null;
		}

		public bool IsAssetDownloaded
		{
			get
			{
				return AssetBundleManager.IsBundleCached(GetAssetBundleName());
			}
		}

		public virtual string GetAssetBundleName()
		{
			return "_meta/_2xp/doublexp";
		}

		public void SubscribeToEvents()
		{
			if (_purchaseController != null)
			{
				_purchaseController.OnPurchaseComplete += PurchaseComplete;
			}
		}

		public virtual void DownloadAssetBundle()
		{
			// Go ahead and download the asset bundle that contains our DoubleXP meter
			AssetBundleManager.StartBundleDownloadIfRequired(GetAssetBundleName(), true, true, false);

			// The bundle download is requested every time, but the meter is instantiated only once
			// per controller while it survives.
			if (featureMeterGO == null && !downloadingAsset)
			{
				downloadingAsset = true;
				StartCoroutine(LoadDoubleXPMeter()); //this needs to be loaded each time the game scene loads.
			}
		}

		protected void Awake()
		{
			EventManager.BalancesUpdate += BalancesUpdateHandler;
			EventManager.DoubleXPButtonPress += OnDoubleXPButtonPressed;
			Singleton<IFacebookManager, FacebookManager>.Instance.OnLogin += this.OnFacebookConnect;
			Singleton<IFacebookManager, FacebookManager>.Instance.OnLogout += this.OnFacebookLogout;
		}

		protected void OnFacebookConnect()
		{
			SocialStateChanged = true;
		}

		protected void OnFacebookLogout()
		{
			SocialStateChanged = true;
		}

		// Find the double XP product for the store
		public static IapProduct getDXPProduct()
		{
			// The double XP product is the one store product that carries a nonzero multiplier
			// duration.
			return UniversalIAPManager.GetInstance().GetSingleProductWithPredicate(x => x.ExperienceMultiplierDuration != TimeSpan.Zero);
		}

		public static bool IsDXPProductInPurchaseBundles()
		{
			IapProduct dxpProduct = getDXPProduct();
			return dxpProduct != null;
		}

		// The state will also be set often by promos. They will keep XP multiplier active even if the promo is over, so the
		// state will be set here to protect against that.
		public void Setup(List<DorveRo.Network.Models.Promo> promos, DateTime? experienceMultiplierUntil)
		{
			// Only the first promo matching both this Id and Group is used; any later matches are
			// ignored.
			var doubleXPEvents = promos.Where(x => x.Id == "PackagePurchaseExperienceMultiplier" && x.Group == "ExperienceMultiplierEnabled");

			DoubleXPEndTime = experienceMultiplierUntil;
			// Taken before any timer or state math below, so those use this session's delta.
			ServerTimeDelta = TreasureHuntManager.GetInstance().ServerTimeDelta;

			if (doubleXPEvents.Any())
			{
				var dxpEvent = doubleXPEvents.First();
				EventEndTime = dxpEvent.Until;
				EventIsOver = false;

				if (EventEndTime != null)
				{
					// The timer length is the event end minus server-adjusted now, e.g. an end at
					// 12:00:00 with server now at 11:59:45 gives 15 seconds.
					EventTimer = SimpleTimer.CreateSimpleTimer("EventTimer", ((DateTime)EventEndTime).Subtract(DateTime.UtcNow.Add(ServerTimeDelta)), OnEventTimeExpire);
					EventTimer.StartTimer();


					// Some games have a store screen that uses the full store product listing instead of game-specific store products
					// like the DoubleXPPackage. For those games, we need to refresh the products on every visit to that store. If the
					// product already exists in purchase bundles, hold off, otherwise we get a thrashy update loop.
					if (!IsDXPProductInPurchaseBundles())
					{
						UniversalIAPManager.GetInstance().RefreshServerProducts(()=>{});
					}
				}
			}
			else
			{
				EventEndTime = null;
				EventIsOver = true;
			}

			// A default(DateTime) end time counts as no multiplier, so art loads only when 2x time
			// exists or the event is live.
			if ((DoubleXPEndTime != null && DoubleXPEndTime != default(DateTime)) || !EventIsOver)
			{
				DownloadAssetBundle();
			}

			// A Facebook login or logout since the last update forces a state recheck. The flag is
			// never cleared here.
			if (SocialStateChanged == true)
			{
				CheckState();
			}
		}


		private IEnumerator LoadDoubleXPMeter()
		{
			GameObject levelMeter = null;
			// Polls every 0.125 s until the bundle is cached and the level meter exists, since the
			// meter is parented under that object.
			while(!this.IsAssetDownloaded || levelMeter == null)
			{
				levelMeter = GameObject.Find("LevelMeter(Clone)");
				yield return new WaitForSeconds (0.125f);
			}

			//there's an issue where the 2x meter pops up and stays on the right for the loading screen.
			//it's easy enough to wait until directly before it gets displayed.

			yield return AssetBundleManager.GetAssetFromBundle<GameObject> (GetAssetBundleName(), "Double_XP_Meter", 
				(prefab) =>								//then we got the prefab, make a copy and move it.
			{
				GameObject go = GameObject.Instantiate(prefab);

				Transform placeHolder = levelMeter.transform.FindChild("Double_XP_Meter_PlaceHolder");
				// Without the placeholder the new instance is left unparented and not stored, and
				// CheckState is not run.
				if (placeHolder != null) {
					go.transform.parent = placeHolder;
					go.transform.localPosition = Vector3.zero;
					go.transform.localScale = Vector3.one;

					Util.SetLayerRecursively (go, placeHolder.gameObject.layer);

					featureMeterGO = go;

					DoubleXPMeter meter = go.GetComponent<DoubleXPMeter>();
					if(meter != null)
					{
						meter.Init(levelMeter.transform);
					}

					CheckState();
				}
			});
		}


		void OnDestroy()
		{
			EventManager.BalancesUpdate -= BalancesUpdateHandler;
			EventManager.DoubleXPButtonPress -= OnDoubleXPButtonPressed;
			Singleton<IFacebookManager, FacebookManager>.Instance.OnLogin -= this.OnFacebookConnect;
			Singleton<IFacebookManager, FacebookManager>.Instance.OnLogout -= this.OnFacebookLogout;

			if (_purchaseController != null)
			{
				_purchaseController.OnPurchaseComplete -= PurchaseComplete;
			}

			Destroy(featureMeterGO);
		}


		public void OnEventTimeExpire()
		{
			EventIsOver = true;
			CheckState();
		}


		public TimeSpan GetTimeRemaining()
		{
			TimeSpan timeRemaining;

			if (DoubleXPEndTime == null)
			{
				timeRemaining = TimeSpan.Zero;
			}
			else
			{
				// A negative remainder is clamped to zero and also flips State to
				// WaitingForPurchase, so this getter has side effects.
				timeRemaining = ((DateTime)DoubleXPEndTime).Subtract(DateTime.UtcNow.Add(ServerTimeDelta));

				if (timeRemaining.TotalSeconds < 0)
				{
					timeRemaining = TimeSpan.Zero;
					State = ActiveStates.WaitingForPurchase;

					if (StatusChange != null)
					{
						StatusChange();
					}
				}

			}

			return timeRemaining;
		}


		public void CheckState()
		{
			DateTime currentTime = DateTime.UtcNow.Add(ServerTimeDelta);

			// Disabled needs both an ended event and no unexpired 2x time; leftover 2x time after
			// the event ends yields Ended2XPActive.
			if (EventIsOver && (DoubleXPEndTime == null || ((DateTime)DoubleXPEndTime).Subtract(currentTime).TotalSeconds < 0))
			{
				State = ActiveStates.Disabled;
			}
			else if (DoubleXPEndTime != null && ((DateTime)DoubleXPEndTime) > currentTime)
			{
				// The event_IsOver value may come back incorrectly. In that case, we fail over to double XP being over, and treat it as all done.
				if ((EventEndTime != null) && ((DateTime)EventEndTime).Subtract(currentTime).TotalSeconds > 0)
				{
					State = ActiveStates.Running;
				}
				else
				{
					State = ActiveStates.Ended2XPActive;
				}
			}
			else
			{
				State = ActiveStates.WaitingForPurchase;
			}

			if (StatusChange != null)
			{
				StatusChange();
			}
		}

		// This is here because it just reads neater, but also in case we need to do something about multiple instances in the future.
		public IEnumerator CreateDoubleXPReward(DateTime experienceMultiplierUntil, UnityEngine.Vector3 effectPosition)
		{
			DoubleXPEndTime = experienceMultiplierUntil;

			GameObject prefab = null;
			// The prefab is assigned by the callback once this yield completes, before it is
			// instantiated below.
			yield return AssetBundleManager.GetAssetFromBundle<GameObject> (GetAssetBundleName(), "DoubleXPReward", (loadedFile) =>
			{
				prefab = loadedFile;
			});

			GameObject instantiatedReward = UnityEngine.Object.Instantiate(prefab);
			instantiatedReward.transform.position = effectPosition;
			DoubleXPEffectController reward = instantiatedReward.AddComponent<DoubleXPEffectController>();

			// Running is reported only after the reward effect finishes, not when the end time is
			// set.
			StartCoroutine(reward.coShowReward(()=>{
				State = ActiveStates.Running;

				if (StatusChange != null)
				{
					StatusChange();
				}
			}));
		}

		public void PurchaseComplete(System.Object obj, EventArgs args)
		{
			if (State == ActiveStates.WaitingForPurchase)
			{
				State = ActiveStates.Running;
			}

			// The duration given by the server is the MINIMUM time remaining. It is possible that the event is over, but they're still in
			// the double XP state, so the state is set when double XP ends etc. You could double your XP, for instance, then have the event
			// end while you were still in double XP. When you then leave the game scene and start again, the game wouldn't know that the event
			// is over, and so would not be able to setup properly when they hit the purchase option. That could lead to a refund without
			// problem. So... the purchase sets a timer for XP PER PRODUCT PURCHASED.
			DateTime now = DateTime.UtcNow.Add(ServerTimeDelta);
			// If the previous 2x time has expired, the duration starts from now; otherwise it
			// stacks onto the remaining time. For example, 10 minutes left plus a 60-minute
			// product gives 70 minutes.
			if (DoubleXPEndTime == null || now >= DoubleXPEndTime)
			{
				DoubleXPEndTime = now.Add(DoubleXPController.getDXPProduct().ExperienceMultiplierDuration);
			}
			else
			{
				DoubleXPEndTime = ((DateTime)DoubleXPEndTime) + DoubleXPController.getDXPProduct().ExperienceMultiplierDuration;
			}
		}


		private void BalancesUpdateHandler(Balances balances)
		{
			if (State == ActiveStates.Running || State == ActiveStates.Ended2XPActive)
			{
				// The analytics event needs both a credits delta and an XP delta, so fewer than
				// two deltas are skipped.
				if (balances.Deltas != null && balances.Deltas.Count > 1)
				{
					try
					{
						// Find the two deltas we know we need to talk about
						decimal credits = balances.Deltas.Where(x => x.CurrencyType == DeltaCurrencyType.Credits && x.Amount < 0).First().Amount;
						decimal xp = balances.Deltas.Where(x => x.CurrencyType == DeltaCurrencyType.Experience).First().Amount;

						// We need to make an event because this game creates credits and XP, and it's messy
						UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.DoubleXP_Balances), new Dictionary<string, string>(){{"v", credits.ToString()}, {"st3", xp.ToString()}});
					}
					catch (Exception e)
					{
						Trace.TraceWarning("There is a balance delta combination not accounted for, but it is ok in this function: " + e.ToString());
					}
				}
			}
		}

		protected void OnDoubleXPButtonPressed(BaseButton btn)
		{
			// There's a bit of a strange look between the store and game scene, and this was the only way around it
			// in the time we had without messing up other systems they wanted us to use.
			if (btn.Tag == "StoreItem")
			{
				PromoManager.GetInstance().PromoStoreController.HideView();
				DialogManager.GetInstance().DismissAllDialogs();
			}


			// The info dialog is shown on every press; only store presses first close the store
			// view and the open dialogs.
			DialogManager.GetInstance().ShowDialogInAssetBundle("main",
				"prefabs/Dialogs/DoubleXPInfoDialog", (d) =>
			{
				DoubleXPInfoDialog dxpDialog = (DoubleXPInfoDialog)d;
				dxpDialog.Setup(DoubleXPController.getDXPProduct(), null, () =>
				{
					// Do Nothing, this just needs something
				});
			});


			// Only track the event if it's notoriously in the correct parent for the game scene, as opposed to the store
			if (btn.transform.parent.name == "Double_XP_Meter")
			{
				UniversalAnalyticsManager.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.DOUBLEXP_CLICKED_FROM_METER));
			}
		}
	}
}
