/*
 * Mutable holder for a reward property's id and two image URLs, with a multi-line ToString.
 */
using System.Text;

namespace DorveRo.Rewards
{
    public class RewardPropertyData: DorveRo.Network.IRewardPropertyData
    {
        public RewardPropertyData()
        {
        }
        
        public int Id { get; set; }
        public string PropertyImageUrl { get; set; }
        public string LogoImageUrl { get; set; }
        
        /// <summary>
        /// For Id 5 the result is "RewardPropertyData", then "{", one indented "[Name] = value"
        /// line per member, then "}"; a null URL prints as empty text.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("RewardPropertyData\n{\n");
            builder.Append($"  [Id] = {Id}\n");
            builder.Append($"  [PropertyImageUrl] = {PropertyImageUrl}\n");
            builder.Append($"  [LogoImageUrl] = {LogoImageUrl}\n");
            builder.Append("}");

            return builder.ToString();
        }
    }
}
