/*
 * Holds an id and two image URLs for a reward property, exposed through IRewardPropertyData, with
 * a multi-line ToString.
 */
#pragma warning disable 1591

using DorveRo.Rewards;

namespace DorveRo.Rewards
{
    public class RewardPropertyData : IRewardPropertyData
    {
        public RewardPropertyData()
        {
        }

        public int Id { get; set; }

        public string PropertyImageUrl { get; set; }

        public string LogoImageUrl { get; set; }

        /// <summary>
        /// For Id 5, this yields a block that opens with "RewardPropertyData" and "{", then has one
        /// indented line per member such as "  [Id] = 5", then "}". A null URL prints as nothing
        /// after the equals sign.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;
            result += "RewardPropertyData\n{\n";
            result += "  [Id] = " + Id + "\n";
            result += "  [PropertyImageUrl] = " + PropertyImageUrl + "\n";
            result += "  [LogoImageUrl] = " + LogoImageUrl + "\n";
            result += "}";
            return result;
        }
    }
}

#pragma warning restore 1591
