namespace GameEngine2.Strategies
{
    /// <summary>
    /// Game rules are applied through both helpers, reading from the game model and writing to the
    /// writable model.
    /// </summary>
    public interface IGE2PickGameRulesEvaluator
    {
		/// <summary>
		/// Determines if the game rules is complete for the game.
		/// </summary>
		/// <returns><c>true</c>, if rule complete for game was ised, <c>false</c> otherwise.</returns>
		/// <param name="gameModelHelper">GameEngine2.ModelStrategies.IGE2PickGameHelperGameModel to game model</param>
		/// <param name="writableModelHelper">GameEngine2.ModelStrategies.IGE2PickGameHelperWritableModel to writable game model</param>
        bool IsRuleCompleteForGame(GameEngine2.ModelStrategies.IGE2PickGameHelperGameModel gameModelHelper, GameEngine2.ModelStrategies.IGE2PickGameHelperWritableModel writableModelHelper);

		/// <summary>
		/// Determines if the game rule is complete for the round
		/// </summary>
		/// <returns><c>true</c>, if rule complete for round was ised, <c>false</c> otherwise.</returns>
		/// <param name="gameModelHelper">GameEngine2.ModelStrategies.IGE2PickGameHelperGameModel to game model</param>
		/// <param name="writableModelHelper">GameEngine2.ModelStrategies.IGE2PickGameHelperWritableModel to writable game model</param>
        bool IsRuleCompleteForRound(GameEngine2.ModelStrategies.IGE2PickGameHelperGameModel gameModelHelper, GameEngine2.ModelStrategies.IGE2PickGameHelperWritableModel writableModelHelper);

		/// <summary>
		/// Handle the server response to the pick symbol request
		/// </summary>
		/// <param name="gameModelHelper">GameEngine2.ModelStrategies.IGE2PickGameHelperGameModel to game model</param>
		/// <param name="writableModelHelper">GameEngine2.ModelStrategies.IGE2PickGameHelperWritableModel to writable game model</param>
        void ProcessPickSymbolResponse(GameEngine2.ModelStrategies.IGE2PickGameHelperGameModel gameModelHelper, GameEngine2.ModelStrategies.IGE2PickGameHelperWritableModel writableModelHelper);
		
		/// <summary>
		/// Advances to the next round in the game.
		/// </summary>
		/// <param name="gameModelHelper">GameEngine2.ModelStrategies.IGE2PickGameHelperGameModel to game model</param>
		/// <param name="writableModelHelper">GameEngine2.ModelStrategies.IGE2PickGameHelperWritableModel to writable game model</param>
        void AdvanceRound(GameEngine2.ModelStrategies.IGE2PickGameHelperGameModel gameModelHelper, GameEngine2.ModelStrategies.IGE2PickGameHelperWritableModel writableModelHelper);
    }
}
