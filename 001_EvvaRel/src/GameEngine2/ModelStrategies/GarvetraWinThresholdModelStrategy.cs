/*
 * Takes the first entry of a configured list of win thresholds as the current threshold when
 * processing.
 */
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class GarvetraWinThresholdModelStrategy : AModelStrategy
	{
        public string[] WinThresholds { get; set; }
        public string WinThreshold { get; private set; }

        public GarvetraWinThresholdModelStrategy()
		{
		}

        public override void processData()
        {
            // The reset comes first, so a null or empty list yields null rather than the previous
            // pick.
            WinThreshold = null;
            if(WinThresholds != null && WinThresholds.Length > 0)
            {
                WinThreshold = WinThresholds[0];
            }
        }
	}
}
