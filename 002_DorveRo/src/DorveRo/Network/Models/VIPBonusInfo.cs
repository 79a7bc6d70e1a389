/*
 * Pairs a float bonus percent with a decimal bonus value.
 */
namespace DorveRo.Network.Models
{
    public class VIPBonusInfo
    {
        public VIPBonusInfo() { }

        public float BonusPercent { get; set; }
        public decimal BonusValue { get; set; }
    }
}
