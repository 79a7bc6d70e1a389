/*
 * Data shapes for jackpot information. JackpotInfo is the root: it holds percent bounds, a client
 * change rate, a map from int id to a GameJackpotIndex of balance and win events, and a list of
 * per-game GameJackpot entries. Each GameJackpot carries a flat array of SingleJackpot, a jagged
 * array of MultiLevelJackpot, or both, and each of those has its own id, minimum line bet and
 * Disabled flag.
 */
#pragma warning disable 1591

namespace DorveRo.Network.Models
{
    public class GameJackpot
    {
        public GameJackpot()
        { }

        public string GameId { get; set; }

        public bool Disabled { get; set; }

        public SingleJackpot[] CatIfSingle { get; set; }

        /// <summary>
        /// Jagged array: each inner array is a separate group of levels, and the inner arrays may
        /// differ in length.
        /// </summary>
        public MultiLevelJackpot[][] CatsIfMLP { get; set; }
    }

    public class GameJackpotIndex
    {
        /// <summary>
        /// Public fields, unlike the properties on the other types here.
        /// </summary>
        public long Balance;
        public GameJackpotWinEvent[] WinEvents;

        public GameJackpotIndex()
        { }
    }

    public class GameJackpotWinEvent
    {
        public GameJackpotWinEvent()
        {
        }

        public string FacebookId { get; set; }

        public decimal AmountWon { get; set; }

        public ulong EpochTimeM { get; set; }
    }

    public class JackpotInfo
    {
        public JackpotInfo()
        { }

        public decimal BoundHighPercent { get; set; }

        public decimal BoundLowPercent { get; set; }

        public decimal ClientChangeRate { get; set; }

        public bool Disabled { get; set; }

        public System.Collections.Generic.Dictionary<int, GameJackpotIndex> JackpotIDToWinEvents { get; set; }

        public System.Collections.Generic.List<GameJackpot> GameJackpots { get; set; }
    }

    public class MultiLevelJackpot
    {
        public MultiLevelJackpot()
        { }

        public int JackpotID { get; set; }

        public decimal MinLineBet { get; set; }

        public bool Disabled { get; set; }

        public int Level { get; set; }
    }

    public class SingleJackpot
    {
        public SingleJackpot()
        { }

        public int JackpotID { get; set; }

        public decimal MinLineBet { get; set; }

        public bool Disabled { get; set; }
    }
}

#pragma warning restore 1591
