/*
 * Turns one configured scatter result, made of contributing reel and row pairs plus a chip amount,
 * into a single processed scatter entry. It then adds that entry's chips to the TotalPayout
 * element of the writable game model.
 */
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class GarvetraScatterPayModelStrategy : ScatterPayModelStrategy
	{
		public GarvetraScatterPayModelStrategy()
		{
		}

        protected override eOverwriteType overwriteType { get { return eOverwriteType.eOverwriteNone; } }

        public int[][] ReelRowsContributing { get; set; }
        public long Chips { get; set; }

        public override void processData()
        {
            long totalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0);
            // Clearing first means repeated processing leaves only one entry in the list rather
            // than piling them up.
            ProcessedScatter.Clear();
            SingleScatterPayModelStrategy ss = new SingleScatterPayModelStrategy();
            ss.ReelRowsContributing = this.ReelRowsContributing;
            ss.Chips = this.Chips;

            ProcessedScatter.Add(ss);

            // TotalPayout is read, added to and written back, so each processing pass adds Chips
            // again: two passes with Chips 50 raise it by 100.
            totalPayout += ss.Chips;
            GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<long>("TotalPayout", totalPayout);
        }
	}
}
