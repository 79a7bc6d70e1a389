/*
 * Stores the first possible multiplier of the first reveal as a float under
 * "ReavealOutcomePossibleMultiplier".
 */
using static GameEngine2.GameEvents;
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class RevealOutcomesModelStrategy : AModelStrategy
	{
		public RevealOutcomesModelStrategy (){}
		
		public RevealOutcome[] PossibleWildFeature {get;set;}
		
		protected override eOverwriteType overwriteType 
		{
		    get
			{
			    return eOverwriteType.eOverwriteNone;
			}
		}
		
		public override void processData()
		{
			// Any null or empty level in this chain skips the write and leaves the earlier model
			// value in place.
			if(PossibleWildFeature!= null && PossibleWildFeature.Length > 0 && PossibleWildFeature[0].PossibleMultiplier != null && PossibleWildFeature[0].PossibleMultiplier.Length > 0)
			{
				GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<float>("ReavealOutcomePossibleMultiplier", PossibleWildFeature[0].PossibleMultiplier[0]);
			}
		}
	}
}
