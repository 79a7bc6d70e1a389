/*
 * Holds one in-app purchase offer as read-only values. It can be built from a server
 * PurchaseBundle or from explicit values. Both constructors fill credits, prices and decoration.
 * Only the bundle constructor sets the VIP, starter pack and experience multiplier fields.
 * SetPrice is the only public way to change a value after construction. It can fill or replace the
 * store price and its display text.
 */
using UnityEngine;
using System;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.MyVegas.Mobile.Network.DtoExtensions.Purchases;

public class IapProduct
{
	//=========================================================================
	public IapProduct (DorveRo.Network.Models.Purchases.PurchaseBundle bundle, bool isBonusProduct)
	{
		// This constructor never sets Price or FormattedPrice. They stay 0 and null until SetPrice
		// is called.
		BaseCredits = bundle.BaseCredits;
		BonusCreditsPercent = bundle.BonusCreditsPercent;
		CreditsTotal = bundle.CreditsTotal;
		// These are plain casts with no range check. An out-of-range number from the bundle is
		// kept as an undefined enum value.
		DecorationType = (IapProductDecorationTypes)bundle.DecorationType;
		Loyalty = bundle.Loyalty;
		ProductId = bundle.ProductId(isBonusProduct);
		ProductType = (IapProductProductTypes)bundle.Type;
		USDAmount = bundle.USDAmount;
		USDOriginalValue = bundle.USDOriginalValue;
		SpinEnabled = bundle.SpinEnabled;
		VIPPointsInBundle = bundle.VipPointsAwardedTotal;
		VipBonusInfo = bundle.VipBonusInfo;
		StarterpackTimeLimit = bundle.StarterpackTimeLimit;

		// If the string is missing, the duration stays TimeSpan.Zero. For example, "01:30:00"
		// parses to one and a half hours.
		if (!string.IsNullOrEmpty (bundle.ExperienceMultiplierDuration))
		{
			try
			{
				ExperienceMultiplierDuration = TimeSpan.Parse(bundle.ExperienceMultiplierDuration);
			}
			catch(Exception e)
			{
				// A badly formatted duration is only traced, and construction goes on with
				// TimeSpan.Zero.
				System.Diagnostics.Trace.TraceError(e.ToString());
				System.Diagnostics.Trace.TraceInformation("Invalid parsing TimeSpan format for " + bundle.ExperienceMultiplierDuration);
			}
		}
	}

	//=========================================================================
	public IapProduct (string productId,
	                   IapProductProductTypes type,
	                   int creditsTotal,
	                   int baseCredits,
	                   int bonusCreditsPercent,
	                   int loyalty,
	                   IapProductDecorationTypes decorationType,
	                   decimal usdAmount,
	                   string formattedPrice,
	                   decimal price,
	                   decimal usdOriginalValue,
                       bool spinEnabled)
	{
		// This constructor does not set VIPPointsInBundle, VipBonusInfo, StarterpackTimeLimit or
		// ExperienceMultiplierDuration. They keep their defaults of 0, null, 0 and TimeSpan.Zero.
		BaseCredits = baseCredits;
		BonusCreditsPercent = bonusCreditsPercent;
		CreditsTotal = creditsTotal;
		DecorationType = decorationType;
		// A null or empty price text is replaced with the fixed "$0.00" text.
		FormattedPrice = string.IsNullOrEmpty(formattedPrice) ? "$0.00" : formattedPrice;
		Loyalty = loyalty;
		// Decimal Math.Round defaults to banker's rounding. So 1.005 becomes 1.00, while 1.015
		// becomes 1.02.
		Price = Math.Round(price, 2);
		ProductId = productId;
		ProductType = type;
		USDAmount = usdAmount;
		USDOriginalValue = usdOriginalValue;
		SpinEnabled = spinEnabled;
	}

	//=========================================================================
	public long BaseCredits
	{
		get;
		private set;
	}

	//=========================================================================
	public int BonusCreditsPercent
	{
		get;
		private set;
	}

	//=========================================================================
	public long CreditsTotal
	{
		get;
		private set;
	}

	//=========================================================================
	public IapProductDecorationTypes DecorationType
	{
		get;
		private set;
	}

	//=========================================================================
	public string FormattedPrice
	{
		get;
		private set;
	}

	//=========================================================================
	public long Loyalty
	{
		get;
		private set;
	}

	//=========================================================================
	public decimal Price
	{
		get;
		private set;
	}

	//=========================================================================
	public string ProductId
	{
		get;
		private set;
	}

	//=========================================================================
	public IapProductProductTypes ProductType
	{
		get;
		private set;
	}

	//=========================================================================
	public decimal USDAmount
	{
		get;
		private set;
	}

	//=========================================================================
	public decimal USDOriginalValue
	{
		get;
		private set;
	}

    public bool SpinEnabled
    {
        get;
        private set;
    }

    //=========================================================================
    /// <summary>How long a starter pack is offered, in seconds.</summary>
    public long StarterpackTimeLimit
    {
        get;
        private set;
    }

    //=========================================================================
    public TimeSpan ExperienceMultiplierDuration
    {
        get;
        private set;
    }

    //=========================================================================
    public decimal VIPPointsInBundle
    {
        // The setter is protected, so only this class or a subclass can change the value after
        // construction.
        get;
        protected set;
    }

	//=========================================================================
	public VIPBonusInfo VipBonusInfo
	{
		get;
		protected set;
	}

	//=========================================================================
	public void SetPrice (string formattedPrice, decimal price)
	{
		// Unlike the second constructor, this stores a null or empty formattedPrice as given. The
		// price is still rounded to two places.
		FormattedPrice = formattedPrice;
		Price = Math.Round(price, 2);
	}

	//=========================================================================
	public override string ToString ()
	{
		string result = "IAPProduct: ProductType[" + ProductType + "] ProductId[" + ProductId + "] " +
		                "Price[" + Price + "] FormattedPrice[" + FormattedPrice + "] " +
		                "USDAmount[" + USDAmount + "] USDOriginalValue[" + USDOriginalValue + "] " +
		                "CreditsTotal[" + CreditsTotal + "] BaseCredits[" + BaseCredits + "] BonusCreditsPercent[" + BonusCreditsPercent + "] " +
		                "Loyalty[" + Loyalty + "] DecorationType[" + DecorationType + "]";
		// The multiplier part is appended only when a duration was parsed. In that case the whole
		// string is also passed through Colored.
		if(ExperienceMultiplierDuration != TimeSpan.Zero)
		{
			result = (result + "2XP[" + ExperienceMultiplierDuration.ToString() + "]").Colored(LogColor.white);
		}
		return result;
	}
}
