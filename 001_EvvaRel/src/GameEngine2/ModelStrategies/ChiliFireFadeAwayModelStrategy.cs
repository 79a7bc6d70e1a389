using GameEngine2;
using GameEngine2.Strategies;


namespace GameEngine2.ModelStrategies
{
    /// <summary>
    /// Chilli fire falling outcomes with current reel state and falling symbol.
    /// </summary>
    public class ChiliFireFadeAwayModelStrategy : AModelStrategy
    {
		public ChiliFireFadeAwayModelStrategy() : base()
        {
            
        }

        /// <summary>
        /// Stages in order. Each stage holds jagged arrays of symbol states and falling symbols.
        /// </summary>
        public ChiliFireFadeAwayStage[] FadeAwayStages { get; set; }
    }


    public class ChiliFireFadeAwayStage
    {
        public ChiliFireFadeAwayStage()
        {
            
        }

        /// <summary>
        /// Null until assigned; nothing here sizes or fills them.
        /// </summary>
        public int[][] SymbolStates { get; set; }

        public int[][] FallingSymbols { get; set; } 
    }
}
