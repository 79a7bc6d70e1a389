using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;

namespace GameEngine2.ModelStrategies
{
	public class FreeSpinStateModelStrategy : AModelStrategy 
	{
		protected override eOverwriteType overwriteType { get { return eOverwriteType.eOverwriteClear; } }

		public long? AmountWonInBatchSoFar { get; set; }
		public int? NumRemainingFreeSpins { get; set; }
		public int[] OriginalTotalFreeSpins { get; set; }
		public int? RequiredWager { get; set; }
		public long[] SampleCompliantFreeSpinWagers { get; set; }
		public int? NumFreeSpins { get; set; }
        public string Selection { get; set; }
        
        public string SymbolConsideredWild { get; set; }

        /// <summary>
        /// Falls back to NumFreeSpins when NumRemainingFreeSpins is absent; it is null only if both
        /// are absent.
        /// </summary>
        public int? returnedFreeSpins
        {
            get
            {
                //if no remaining free spins, then request is complete? assume that free spins have all been played
                if (NumRemainingFreeSpins == null) {
                    return NumFreeSpins;
                }

                return NumRemainingFreeSpins;
            }
            private set { }
        }

        public override void processData()
		{
			//update the df if we have some
			if (AmountWonInBatchSoFar != null)
			{
				GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<long>("FreeSpinTotalWinAmount", AmountWonInBatchSoFar.Value);
			}

			// Adds rather than replaces: with a stored total of 5 and 3 returned spins,
			// FreeSpinsTotal becomes 8.
			int totalFreeSpins = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsTotal", 0);

			//update the df if we have some
			if (returnedFreeSpins != null)
			{
				//increment the total number of free spins
				totalFreeSpins += returnedFreeSpins.Value;
                GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("FreeSpinsTotal", totalFreeSpins);
			}
			
			if (RequiredWager != null)
			{
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.GamePresented_FreeSpinRequiredWager, RequiredWager.Value);
			}
		}
	}
}
