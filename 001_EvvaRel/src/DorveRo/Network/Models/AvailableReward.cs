/*
 * Carries one reward entry as listed for a player, with catalog, partner, property, image and
 * value fields, and exposes it through the IAvailableReward interface.
 */
#pragma warning disable 1591


using DorveRo.Rewards;

namespace DorveRo.Network.Models
{
    public class AvailableReward : DorveRo.Rewards.IAvailableReward
    {
        public AvailableReward()
        { }

        public int Id { get; set; }

        public int TypeId { get; set; }

        public int PropertyId { get; set; }

        public string Name { get; set; }

        public string NameShort { get; set; }

        public string PartnerName { get; set; }

        public string PropertyName { get; set; }

        public string ImageThumbUrl { get; set; }

        public decimal Value { get; set; }

        public bool Featured { get; set; }

        public int? QuantityRemaining { get; set; }

        public bool IsQuantityLimitedByDailyLimit { get; set; }

        /// <summary>
        /// True only when TypeId is exactly 7; a new instance has TypeId 0 and so returns false.
        /// </summary>
        public bool IsJalteRiaReward()
        {
            return TypeId == 7;
        }
    }
}
#pragma warning restore 1591
