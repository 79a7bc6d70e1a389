/*
 * Builds the request that advances the swipe bonus by a number of waves. Claim and Clear are
 * always single-element arrays. The full-win claim and star list are empty when stars is 0 and
 * hold exactly one entry otherwise, with stars also used as the survivor count.
 */
namespace EvvaRel.Games.Glee
{
    using RequestDTO = DorveRo.Network.Models.Games.Glee.MusketeerGameRequestDTO;

    public sealed class SwipeBonusMusketeerAdvanceRequest
    {
        public SwipeBonusMusketeerAdvanceRequest(decimal[][] creditWaveDropClaim, int stars, decimal winMoney, int waves, decimal[] consolation)
        {
            // Example: stars = 0 gives an empty FullWinClaim array; stars = 3 gives one claim with
            // SurvivorCount 3, Stars 3 and Money winMoney.
            var fullWinClaim = new RequestDTO.FullWinClaimDTO[stars == 0 ? 0 : 1];
            if (fullWinClaim.Length == 1)
            {
                fullWinClaim[0] = new RequestDTO.FullWinClaimDTO
                {
                     SurvivorCount = stars,
                     Money = winMoney,
                     Stars = stars
                };
            }

            var claim = new[] { new RequestDTO.ClaimDTO
                {
                    CreditsWaveAndDropClaimed = creditWaveDropClaim,  
                    ClaimConsolation = consolation, 
                    FullWinClaim = fullWinClaim
                } };

            // Uses the same zero-or-one rule: stars = 3 gives [3] and stars = 0 gives [].
            var numStarsOnWin = new int[stars == 0 ? 0 : 1];
            if (numStarsOnWin.Length == 1)
            {
                numStarsOnWin[0] = stars;
            }
            var clear = new[] { new RequestDTO.ClearDTO
                {
                    NumSurvivors = stars, 
                    NumStarsOnWin = numStarsOnWin
                } };

            DataContract = new RequestDTO 
            { 
                Claim = claim, 
                Clear = clear, 
                WavesToAdvance = waves 
            };
        }

        /// <summary>
        /// Assigned only by the constructor, so each instance carries one fixed request.
        /// </summary>
        public RequestDTO DataContract { get; private set; }
    }
}
