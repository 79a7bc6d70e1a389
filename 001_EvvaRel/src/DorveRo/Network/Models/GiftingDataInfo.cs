/*
 * Holds a gift's decimal credit amount alongside its token string.
 */
namespace DorveRo.Network.Models
{
    public class GiftingDataInfo
    {
        public decimal CreditsValue { get; set; }
        public string GiftingToken { get; set; }
    }
}
