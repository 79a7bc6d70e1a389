/*
 * Copies the fields of a purchase validation response into properties with private setters and
 * formats a multi-line text dump of them.
 */
using DorveRo.Network.Models;
using DorveRo.Network.Models.Purchases;

namespace DorveRo.Network
{
    public class IAPValidationResult
    {
        private readonly string toStringFormat;

        public IAPValidationResult(PurchaseResponse response)
        {
            BaseCredits = response.BaseCredits;
            BonusCreditsPercent = response.BonusCreditsPercent;
            BundleId = response.Id;
            BundleType = response.Type;
            Balances = response.Balances;
            GiftInfo = response.GiftInfo;
            SpinInfo = response.PurchaseSpinInfo;
            // Its six placeholders line up with the six arguments in ToString; SpinInfo and
            // VipValueAfterPurchase are not included in the text.
            toStringFormat = "IAPValidationResult\n[\n BundleId[{0}]\n BundleType[{1}]\n BaseCredits[{2}]\n BonusCreditsPercent[{3}]\n Balances[{4}]\n GiftingInfo[{5}] \n]\n";

            VipValueAfterPurchase = response.VipValueTotal;
        }

        public decimal BaseCredits { get; private set; }
        public int BonusCreditsPercent { get; private set; }
        public int BundleId { get; private set; }
        public int BundleType { get; private set; }
        public Models.GiftingDataInfo GiftInfo { get; private set; }
        public PurchaseSpinInfo SpinInfo { get; private set; }
        /// <summary>
        /// Unlike the other members this is a public field, so code outside the class can reassign
        /// it after construction.
        /// </summary>
        public Models.Balances Balances;
        public decimal VipValueAfterPurchase { get; private set; }

        public override string ToString()
        {
            // Balances and GiftInfo print through their own ToString, and string.Format renders a
            // null one as an empty string.
            string formattedString = string.Format(toStringFormat, BundleId, BundleType, BaseCredits, BonusCreditsPercent, Balances, GiftInfo);

            return formattedString;
        }
    }
}
