/*
 * Read-only record of a reward the player has already bought, keyed by TransactionId. It carries
 * the redemption code, cost, expiry, whether the user may cancel, contact and policy text, and
 * link fields. Status is spread over five separate booleans (reserved, redeemed, expired,
 * refunded, canceled) rather than held in one value, so callers check each flag they care about.
 */
namespace DorveRo.Rewards
{
	using System;
	public interface IPurchasedReward
	{
		int TransactionId { get; }
		string Name { get; }
		string NameShort { get; }
		string Description { get; }
		string PropertyName { get; }
		int TypeId { get; }
		string LocationName { get; }
		string OutletName { get; }
		string ImageThumbUrl { get; }
		decimal Cost { get; }
		string RedemptionCode { get; }
		DateTime Expires { get; }
		bool UserCanCancel { get; }
		string RedemptionHours { get; }
		string RedemptionInstructionsExtended { get; }
		string RedemptionPhone { get; }
		string RefundPolicy { get; }
		string TermsAndConditionsExtended { get; }
		string LinkUrl { get; }
		string LinkLabel { get; }
		string LinkDescription { get; }
		bool IsReserved { get; }
		bool IsRedeemed { get; }
		bool IsExpired { get; }
		bool IsRefunded { get; }
		bool IsCanceled { get; }
	}
}
