namespace DorveRo.Network.Models.Gamble
{
    /// <summary>
    /// The request body wraps the choices in an array named RedBlackSuit, which must keep that name
    /// to match the server's JSON.
    /// </summary>
    public class RedBlackSuit_ChoiceRequest
    {
        // This object is the primary request object, which contains the elements within array that is specified for RedBlackSuit games.
        public PlayerChoice[] RedBlackSuit { get; set; }

        /// <summary>
        /// One player choice. Choice and MultiplierBaseForGame should agree with what the trigger
        /// offered.
        /// </summary>
        public class PlayerChoice
        {
            /// <summary>
            /// This property is intentionally a string, rather than an enum, so that choice values
            /// not known to this client can still be passed through.
            /// </summary>
            public string Choice { get; set; }

            /// <summary>
            /// Represents a player selection for multiplying their base wager, where 1 = default wager, 2 = 2x wager, 4 = 4x wager, etc.
            /// Ensure that you're comparing this value with the options available to the Client via RedBlackSuit_GambleTrigger.
            /// </summary>
            public int MultiplierBaseForGame { get; set; }

            /// <summary>
            /// This is the wager that the current multiplier choice will cost, according to the GambleTrigger.
            /// </summary>
            public decimal IKnowMyWager { get; set; }
        }
    }
}
