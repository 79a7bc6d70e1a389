/*
 * Per-partner purchase limits: a cooldown length in days and the counts of total, occupied and
 * cooling-down slots.
 */
namespace DorveRo.Rewards
{
	public interface IRewardRestriction
	{
		int PartnerId { get; }
		string PartnerName { get; }
		int CooldownDurationDays { get; }
		int SlotTotalCount { get; }
		int SlotOccupiedCount { get; }
		int SlotCooldownCount { get; }
	}
}
