/*
 * Abstract test that decides, for each landed symbol, whether it may animate.
 */
namespace GameEngine2.Strategies
{
	public abstract class AAnimateSymbolsInReelConditionStrategy : AViewStrategy
	{
		protected AAnimateSymbolsInReelConditionStrategy()
		{
		}
		
		public abstract bool Evaluate (ASlotSymbolStrategy symbol);
	}
}
