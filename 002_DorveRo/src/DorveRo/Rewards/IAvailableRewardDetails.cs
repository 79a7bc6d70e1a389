/*
 * Full detail view of one available reward, adding a description, location and outlet, a
 * redemption end date, link text, terms and a duration in days. UnlockLevel is nullable, so a
 * reward may have no unlock level.
 */
namespace DorveRo.Rewards
{
	using System;

	public interface IAvailableRewardDetails
	{
		int Id { get; }
		string NameShort { get; }
		string Description { get; }
		string PartnerName { get; }
		int TypeId { get; }
		string LocationName { get; }
		string OutletName { get; }
		string PropertyName { get; }
		string ImageThumbUrl { get; }
		decimal Value { get; }
		DateTime RedemptionEndDate { get; }
		int? UnlockLevel { get; }
		string Details { get; }
		string LinkUrl { get; }
		string LinkLabel { get; }
		string LinkDescription { get; }
		string RedemptionInstructionsSummary { get; }
		string TermsAndConditionsExtended { get; }
		int DurationDays { get; }
	}
}
