using DorveRo.Network;

namespace DorveRo.Network.Models.Gamble
{
    /// <summary>
    /// Base type for gamble offers. Build returns the one concrete subtype it recognises, or null.
    /// </summary>
    public class GambleTrigger
    {
        // Data pertinent to the original Host Game.
        public string HostGameName { get; set; }

        // Data pertinent to the associated Gamble Game.
        public string GambleGameName { get; set; }

        /// <summary>
        /// Neither Build method sets this or HostGameName, so both stay null unless set elsewhere.
        /// </summary>
        public string GambleGameBundle { get; set; }

        public long BaseWager { get; set; }

        /// <summary>
        /// "$.." searches at any depth, so the GambleTrigger node is found wherever it sits in the
        /// reply.
        /// </summary>
        public static GambleTrigger Build(IJsonPathQueryable model)
        {
            var gambleTriggerNode = model.Query("$..GambleTrigger");
            if (gambleTriggerNode != null)
            {
                // RedBlackSuit is the only subtype tried; any other gamble kind falls through and
                // gives null.
                var redBlackSuit = RedBlackSuit_GambleTrigger.Build(gambleTriggerNode);
                if (redBlackSuit != null)
                    return redBlackSuit;
            }

            // Null means no gamble is offered, so callers must check for it before use.
            return null;
        }
    }

    /// <summary>
    /// Contains the data needed to play a round of gambling to leverage your Host Game's awarded winnings.
    /// </summary>
    public class RedBlackSuit_GambleTrigger : GambleTrigger
    {
        /// <summary>
        /// Gets the name of the gamble game defined within this class.
        /// </summary>
        public const string GAMBLE_GAME_NAME = "RedBlackSuit";

        /// <summary>
        /// Contains the cards that have already been played in previous Gambles, if any.
        /// </summary>
        public string[] PriorCards;

        /// <summary>
        /// Contains whether or not a 2x bet is available for this Gamble.
        /// </summary>
        public bool Is2xBetAvailable;

        /// <summary>
        /// Contains whether or not a 4x bet is available for this Gamble.
        /// </summary>
        public bool Is4xBetAvailable;

        /// <summary>
        /// Reads only the first element of the RedBlackSuit array and ignores any later ones.
        /// </summary>
        public static RedBlackSuit_GambleTrigger Build(IJsonPathQueryable model)
        {
            var unitNode = model.Query("$.RedBlackSuit[0]");
            if (unitNode != null)
            {
                // PriorCards may be null when the node lacks it. Bet availability comes from
                // whether a key is present, not from its value.
                var trigger = new RedBlackSuit_GambleTrigger
                {
                    GambleGameName = GAMBLE_GAME_NAME,

                    BaseWager = unitNode.Query<long>("$.BaseWager"),
                    PriorCards = unitNode.Query<string[]>("$.PriorCards"),

                    // NOTE - The following are determined by examining which multiplied base choice keys return any nodes.
                    Is2xBetAvailable = unitNode.Query("$.MultiplierBaseChoiceToChoices.2") != null,
                    Is4xBetAvailable = unitNode.Query("$.MultiplierBaseChoiceToChoices.4") != null,
                };
                return trigger;
            }
            return null;
        }
    }
}
