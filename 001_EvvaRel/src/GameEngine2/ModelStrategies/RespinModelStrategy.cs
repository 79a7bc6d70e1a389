/*
 * Adds a received respin count to the model's "RespinsTotal" and forwards any RequiredWager as an
 * ADJUST_RANGE_SPIN_INDEX event.
 */
using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class RespinModelStrategy : AModelStrategy
	{
		public int? NumRespins {get;set;}
		
		public int? RequiredWager {get;set;}
		
		public RespinModelStrategy (){}
		
		/// <summary>
		/// Replaces the base overwrite mode with eOverwriteNone.
		/// </summary>
		protected override eOverwriteType overwriteType 
		{
		    get
			{
			    return eOverwriteType.eOverwriteNone;
			}
		}
		
		public override void processData()
		{
			int currentOutcomesPossible = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("RespinsTotal", 0);
				
			
			if(NumRespins != null)
			{
				// The count accumulates: a stored 2 plus NumRespins of 3 stores 5. A null
				// NumRespins writes nothing.
				currentOutcomesPossible += (int)NumRespins;
				GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("RespinsTotal", currentOutcomesPossible);
			}
			
			if(RequiredWager != null)
			{
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.ADJUST_RANGE_SPIN_INDEX, (int)RequiredWager);
			}
		}
		
	}
}
