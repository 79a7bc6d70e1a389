/*
 * Pairs two awarded amounts, credits and loyalty, as decimals so base-ten values stay exact.
 */
namespace DorveRo.Network.Models
{
    public class CredentialsResponse
    {
        public CredentialsResponse() { }

        public decimal CreditsAwarded { get; set; }

        public decimal LoyaltyAwarded { get; set; }
    }
}
