/*
 * Reads how much of a currency a validated in-app purchase added. It sums the purchase-reason
 * deltas in the result's Balances through GetDeltaTotal, for credits in one method and for loyalty
 * in the other.
 */
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.Network.DtoExtensions;

namespace DorveRo.MyVegas.Mobile.Network.DtoExtensions
{
    public static class IAPValidationResultExtensions
    {
        public static decimal GetCreditsPurchased(this IAPValidationResult iapValidationResult)
        {
            return iapValidationResult.Balances.GetDeltaTotal(DeltaCurrencyType.Credits, DeltaReason.Purchase);
        }

        public static decimal GetLoyaltyPurchased(this IAPValidationResult iapValidationResult)
        {
            return iapValidationResult.Balances.GetDeltaTotal(DeltaCurrencyType.Loyalty, DeltaReason.Purchase);
        }
    }
}
