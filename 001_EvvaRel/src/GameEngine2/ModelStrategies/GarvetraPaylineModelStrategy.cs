/*
 * Overrides the payline model's data processing with an empty body, so processing this model
 * changes no state.
 */
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class GarvetraPaylineModelStrategy : PaylineModelStrategy
	{
        public GarvetraPaylineModelStrategy()
		{
		}

        public override void processData()
        {
            
        }
	}
}
