/*
 * Read-only contract giving a partner id and name, a cooldown in days, and three slot counts.
 */
namespace DorveRo.Network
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
