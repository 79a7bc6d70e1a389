/*
 * Declares the evaluator contract for a pick game: setup and reset, completion checks at game,
 * round and pick level, round advancement, and pick selection with its request and response steps.
 * Switches set synchronous messaging, local state building and the network strategy, and the
 * evaluator hands out both the read-only and writable model helpers.
 */
namespace GameEngine2.Strategies
{
	public interface IGE2PickGameEvalStrategy
	{
		void Init();
		void ResetEvaluator();
		void InitFromGameModel();
		void EvaluatePickGameState();
		bool EvaluateGamePicksComplete();
		bool EvaluateRoundPicksComplete();
		bool EvaluateRoundsComplete();
		void EvaluateAdvanceRound();
		void EvaluateGameComplete();
		void EvaluateGameCompleteResponse();
		void ProcessPickSymbolSelected();
		void SendPickSymbolRequest();
		void EvaluatePickResponse();
		GameEngine2.ModelStrategies.IGE2PickGameHelperGameModel GetGameModelHelper();
		GameEngine2.ModelStrategies.IGE2PickGameHelperWritableModel GetWritableModelHelper();
		void SetSynchronousMessaging(bool synchronousMessaging);
		void SetBuildLocalGameState(bool buildLocalGameState);
		void SetNetworkStrategy(string networkStrategy);
	}
}
