/*
 * Carries a decimal win multiple as a settable value and defines no processing of its own.
 */
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class GarvetraWinMultipleModelStrategy : AModelStrategy
	{
        public decimal WinMultiple { get; set; }
		public GarvetraWinMultipleModelStrategy()
		{
		}
	}
}
