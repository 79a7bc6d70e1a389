/*
 * Keeps the last non-null total win as ProcessedTotalWin and adds that value to the writable
 * model's TotalPayout on every processing pass.
 */
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class GarvetraTotalWinModelStrategy : AModelStrategy
	{
        public long? TotalWin { get; set; }
        public long ProcessedTotalWin { get; private set; }

        public GarvetraTotalWinModelStrategy()
		{
		}

        public override void processData()
        {
            // A null TotalWin keeps the previous ProcessedTotalWin, and that value is still added
            // to TotalPayout below.
            if(TotalWin != null)
            {
                ProcessedTotalWin = TotalWin.Value;
            }

            long totalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0);
            totalPayout += ProcessedTotalWin;
            GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<long>("TotalPayout", totalPayout);
        }
	}
}
