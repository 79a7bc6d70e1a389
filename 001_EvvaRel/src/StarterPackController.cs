/*
 * Decides whether the starter pack offer is enabled and, for static banners, runs a countdown for
 * it. Build reads the promo groups and requires a "StarterPackOnOff" promo in group "on", then
 * takes the first STARTER_PACK product. A "StarterPackBanner" promo in group "static" makes the
 * banner STATIC and starts a SimpleTimer of the product's time limit; when it completes, the timer
 * disables the offer and fires the refresh event. The price and chip properties read through the
 * chosen product and fall back to zero. IsActive needs both the flag and a running timer, so a
 * DYNAMIC banner never reports active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DorveRo.Network.Models;
using DorveRo.Network;

/// <summary>
/// Game object to pause pop ups and banner ads
/// </summary>
public class StarterPackController : MonoBehaviour
{
	public enum BannerTypes
	{
		STATIC,
		DYNAMIC,
	}

	private bool isEnabled = false;

	/// <summary>
	/// Created only for STATIC banners; null otherwise.
	/// </summary>
	private SimpleTimer timer;

	// Stipulates if timer is based on when the controller is created or loaded from the server
	public BannerTypes BannerType
	{
		get;
		protected set;
	}

	public decimal OriginalPrice
	{
		get
		{
			// Zero until Build assigns a product.
			return IAPProduct == null ? new decimal(0): IAPProduct.USDOriginalValue; 
		}
	}

	public decimal DiscountPrice
	{
		get
		{
			return IAPProduct == null ? new decimal(0): IAPProduct.Price; 
		}
	}

	public float Chips
	{
		get
		{
			return IAPProduct == null ? 0:IAPProduct.CreditsTotal; 
		}
	}

	public IapProduct IAPProduct
	{
		get;
		protected set;
	}

	public TimeSpan TimeLeft
	{
		get
		{
			// A default TimeSpan, which is zero, when no timer exists.
			return (timer != null) ? timer.TimeRemaining : new TimeSpan();
		}
	}

	/// <summary>
	/// Creates a GameObject with this component and returns it
	/// </summary>
	/// <returns></returns>
	public static StarterPackController Create()
	{
		GameObject go = new GameObject("StarterPackController");

		StarterPackController component = go.AddComponent<StarterPackController>();
		return component;
	}

	public IEnumerator Build()
	{
		List<Promo> promos = PlayerProgressManager.GetInstance ().GetPromoGroups ();

		// A running timer is torn down before the promos are re-evaluated, so a rebuild cannot
		// leave two timers ticking.
		if (IsActive ())
		{
			DestroyTimer ();
		}

		// The id comparison ignores case, but the group must be exactly "on".
		isEnabled = promos.Where (x => "StarterPackOnOff".Equals(x.Id, StringComparison.OrdinalIgnoreCase) && x.Group == "on").Any ();

		if (isEnabled)
		{
			IEnumerable<IapProduct> iapProducts = UniversalIAPManager.GetInstance ().GetProductsWithPredicate (x => x.ProductType == IapProductProductTypes.STARTER_PACK);

			// The body ends with yield break, so only the first starter pack product is used.
			foreach (IapProduct product in iapProducts)
			{
				IAPProduct = product;
				BannerType = BannerTypes.DYNAMIC;

				// The loop only tests whether such a promo exists and stops at the first one.
				foreach (Promo bannerPromo in promos.Where (x => "StarterPackBanner".Equals(x.Id, StringComparison.OrdinalIgnoreCase) && x.Group == "static").ToList ())
				{
					BannerType = BannerTypes.STATIC;
					break;
				}

				if (BannerType == BannerTypes.STATIC)
				{
					isEnabled = true;
					// The timer lives on its own GameObject, named from this object's name plus a
					// suffix.
					GameObject go = new GameObject(name + "STARTER_PACK_TIMER");
					timer = go.AddComponent<SimpleTimer>();
					// StarterpackTimeLimit is read as seconds.
					timer.Duration = TimeSpan.FromSeconds(product.StarterpackTimeLimit);

					// Set OnCompleted
					timer.OnCompleted = delegate {
						// On completion the timer is removed and the offer switched off before
						// listeners are told to refresh.
						DestroyTimer();
						isEnabled = false;
						EventManager.OnStarterPackRefresh();
					};
					timer.RegisterForTick(EventManager.OnStarterPackTimerTick);

					timer.Go();

				} else 
				{
					isEnabled = true;
				}

				// Ends the coroutine; Build never yields a value, so it finishes on its first
				// step.
				yield break;
			}

			// Reached only when no starter pack product exists.
			isEnabled = false;

		}
		else
		{
			DestroyTimer ();
		}
	}

	private void DestroyTimer()
	{
		if (timer != null)
		{
			timer.Destroy ();
			// The reference is cleared so that IsActive and TimeLeft treat the timer as gone.
			timer = null;
		}
	}

	public bool IsActive()
	{
		// A DYNAMIC banner has no timer, so this stays false for it even when the offer is
		// enabled.
		return isEnabled && (timer != null) && timer.Running;
	}
}
