/*
 * Turns a server purchase response into a result object. The constructor copies each purchase
 * field out of the response once. Value-type fields therefore keep their values even if the
 * response changes later. ToString renders a multi-line summary of the bundle fields. Setters are
 * private or protected, so after construction only this class or a subclass can change them.
 * Balances is the exception, since it is a public field.
 */
using DorveRo.Network.Models;
using DorveRo.Network.Models.Purchases;

namespace DorveRo.Network
{
    public class IAPValidationResult
    {
        /// <summary>
        /// Holds six placeholders, {0} to {5}, matched by position to the arguments in ToString.
        /// Adding a value to the output needs both a placeholder here and an argument there; a
        /// placeholder with no argument makes string.Format throw FormatException.
        /// </summary>
        private readonly string toStringFormat;
        public Balances Balances;
        /// <summary>
        /// A null response throws NullReferenceException on the first read, before any property is
        /// set.
        /// </summary>
        public IAPValidationResult(PurchaseResponse response)
        {
            BaseCredits = response.BaseCredits;
            BonusCreditsPercent = response.BonusCreditsPercent;
            BundleId = response.Id;
            BundleType = response.Type;
            Balances = response.Balances;
            GiftInfo = response.GiftInfo;
            SpinInfo = response.PurchaseSpinInfo;
            toStringFormat = "IAPValidationResult\n[\n BundleId[{0}]\n BundleType[{1}]\n BaseCredits[{2}]\n BonusCreditsPercent[{3}]\n Balances[{4}]\n GiftingInfo[{5}] \n]\n";
            VipValueAfterPurchase = response.VipValueTotal;
            VipBonusInfo = response.VipBonusInfo;
			// With no VIP bonus info the credit count falls back to zero instead of dereferencing
			// null. For example, BonusValue 2500 gives 2500, and a null VipBonusInfo gives 0.
			if (response.VipBonusInfo != null)
			{
				VipCreditsFromPurchase = response.VipBonusInfo.BonusValue;
			}
			else
			{
				VipCreditsFromPurchase = 0;
			}
            ExperienceMultiplierUntil = response.ExperienceMultiplierUntil;
            VipEvent = response.VIPEvent;
            VIPTierAtPurchase = response.VipTierAtTimeOfPurchase;
            VIPBonusCreditsMultiplier = response.VipBonusCreditsMultiplier;
        }
        public decimal BaseCredits { get; private set; }
        public int BonusCreditsPercent { get; private set; }
        public int BundleId { get; private set; }
        public int BundleType { get; private set; }
        public GiftingDataInfo GiftInfo { get; private set; }
        public PurchaseSpinInfo SpinInfo { get; private set; }
        public decimal VipValueAfterPurchase { get; private set; }
        public decimal VipCreditsFromPurchase { get; private set; }
        public System.DateTime? ExperienceMultiplierUntil { get; private set; }
        public VIPEvent VipEvent { get; protected set; }
        public VIPBonusInfo VipBonusInfo { get; protected set; }
        public int VIPTierAtPurchase { get; protected set; }
        public float VIPBonusCreditsMultiplier { get; protected set; }

        /// <summary>
        /// A null Balances or GiftInfo prints as an empty string inside its brackets, because
        /// string.Format writes null arguments as empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format(toStringFormat, BundleId, BundleType, BaseCredits, BonusCreditsPercent, Balances, GiftInfo);
        }
    }
}
