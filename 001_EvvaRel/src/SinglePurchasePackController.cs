/*
 * Runs a ten-minute single-purchase-pack countdown. Setup picks the promo (only above level 1, and
 * only SPPDeco4 or SPPDeco5); when its group is "on", it starts the countdown from the current
 * realtimeSinceStartup. It then tells PromoTimer whether to show its element, passing
 * OnTimerPressed and OnTimerUpdate as callbacks. Pressing the timer refreshes server products and
 * opens the pack dialog if a matching product exists while more than a second remains.
 * PurchaseComplete zeroes the countdown, re-evaluates the timer element and raises StatusChange.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.Network;
using DorveRo.Network.Models;

public class SPPOption
{
	/// <summary>
	/// When Active is false, Product is left at its null default.
	/// </summary>
	public readonly bool Active;
	public readonly IapProduct Product;

	public SPPOption(bool active, IapProduct product = null)
	{
		this.Active = active;
		this.Product = product;
	}
}

public class SinglePurchasePackController : Singleton<SinglePurchasePackController>
{
	private const int COUNTER_MINUTES = 10; // Make this match with Desktop if you change it!
	private const string ON_GROUP = "on";

	public delegate void StatusChangeDelegate();
	public StatusChangeDelegate StatusChange;

	public bool isActive { get; private set; }
	public bool BlockerShown { get; private set; }

	/// <summary>
	/// Both spans are measured in seconds since startup; GetTimeRemaining adds them and subtracts
	/// the current time.
	/// </summary>
	private TimeSpan SetupTime;
	private TimeSpan CountdownTime;

	public SinglePurchasePackController()
	{
		this.gameObject.name = "Single Purchase Pack Controller";
	}

	public void Setup(List<Promo> promos)
	{
		Promo activePromo = GetActivePromo(promos);
		if (activePromo != null && activePromo.Group == ON_GROUP)
		{
			this.isActive = true;
			this.CountdownTime = TimeSpan.FromMinutes(COUNTER_MINUTES);
			// SetupTime is recorded in both branches. With a zero countdown, the remaining time is
			// already zero or negative.
			this.SetupTime = TimeSpan.FromSeconds(Time.realtimeSinceStartup);
			this.BlockerShown = false;
		}
		else
		{
			this.isActive = false;
			this.CountdownTime = TimeSpan.Zero;
			this.SetupTime = TimeSpan.FromSeconds(Time.realtimeSinceStartup);
		}

		// The element is shown only when this pack is active and RevealYourDealController has no
		// promo running.
		PromoTimer.OnShowElement(this.isActive && !RevealYourDealController.Instance.PromoActive, this.OnTimerPressed, this.OnTimerUpdate);
	}

	public void OnTimerPressed()
	{
		// The action runs only once RefreshServerProducts invokes it, so the lookup sees the
		// refreshed products.
		Action action = delegate
		{
			// The list only has to be non-null; the pack itself is taken from
			// GetSinglePurchasePackProducts.
			var products = UniversalIAPManager.GetInstance().GetProductsWithPredicate(x => true).ToList();
			SPPOption option = SinglePurchasePackController.Instance.GetSinglePurchasePackProduct(products);
			// Product is dereferenced only when Active is true, since it is null otherwise.
			Trace.TraceInformation("firstPayerProduct: " + option.Active + " " + ((option.Active) ? option.Product.Price.ToString() : "No Product Found!"));
			if (option.Active)
			{
				DialogManager.GetInstance().ShowDialogInAssetBundle("main", "Prefabs/Dialogs/SinglePurchasePackDialog", delegate(Dialog d)
				{
					(d as SinglePurchasePackDialog).Initialize(option.Product, "DealButton");
				});
			}
		};

		Trace.TraceInformation("Getting Purchaseable Products");
		UniversalIAPManager.GetInstance().RefreshServerProducts(action);
	}

	public TimeSpan OnTimerUpdate()
	{
		return this.GetTimeRemaining();
	}

	public void PurchaseComplete()
	{
		// Zeroing the countdown makes the remaining time SetupTime minus now, which is negative,
		// so later product lookups return inactive. isActive is left unchanged.
		this.CountdownTime = TimeSpan.Zero;
		PromoTimer.OnShowElement(this.isActive && !RevealYourDealController.Instance.PromoActive, this.OnTimerPressed, this.OnTimerUpdate);

		if (StatusChange != null)
			StatusChange();
	}

    private Promo GetActivePromo(List<Promo> promos)
	{
        // Players at level 1 or below get no promo, which makes Setup inactive and the product
        // lookup return false.
        if (PlayerProgressManager.GetInstance().currentLevel <= 1)
        {
            return null;
        }
        // The first promo in list order with either id, compared case-sensitively.
        Promo activePromo = promos.Where(x => x.Id == "SPPDeco4" || x.Id == "SPPDeco5").FirstOrDefault();
		return activePromo;
	}

	public SPPOption GetSinglePurchasePackProduct(IEnumerable<IapProduct> products = null)
	{
		var promos = PlayerProgressManager.GetInstance().GetPromoGroups();
		// Set on every call, even when no product is returned.
		this.BlockerShown = true;
		var assignedPromo = this.GetActivePromo(promos);

		if (assignedPromo != null && products != null)
		{
			var id = assignedPromo.Id.ToLowerInvariant();
			Trace.TraceInformation("Assigning Decoration Type");
			// Any id other than "sppdeco4" maps to pack 5; GetActivePromo only yields the two
			// known ids.
			IapProductDecorationTypes decorationType = (id == "sppdeco4") ? IapProductDecorationTypes.SINGLE_PURCHASE_PACK_4 : IapProductDecorationTypes.SINGLE_PURCHASE_PACK_5;
			Trace.TraceInformation("Getting appropriate Single Purchase Pack from available products");
			IapProduct spp = UniversalIAPManager.GetInstance().GetSinglePurchasePackProducts().Where(x => x.DecorationType == decorationType).FirstOrDefault();
			if (spp != null)
			{
				// A product is returned only while more than one second of the countdown remains.
				if (this.GetTimeRemaining().TotalSeconds > 1)
				{
					Trace.TraceInformation("RETURNING WITH {0} OF TYPE {1}", spp.ProductId, spp.ProductType);
					return new SPPOption(true, spp);
				}
			}

			Trace.TraceWarning("NO SINGLE PURCHASE PRODUCT AVAILABLE RETURNING FALSE");
			return new SPPOption(false);
        }

		Trace.TraceWarning("NO ASSIGNED PROMO, RETURNING FALSE");
		return new SPPOption(false);
	}

	public TimeSpan GetTimeRemaining()
	{
		// Example: set up at 100 s with a 600 s countdown, and read at 250 s, this gives 450 s. It
		// goes negative once the countdown has passed.
		return (this.SetupTime + this.CountdownTime - TimeSpan.FromSeconds(Time.realtimeSinceStartup));
	}
}
