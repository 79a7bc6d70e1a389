/*
 * Chooses the transform target: TransformSymbolTargetIndex wins when it is set, otherwise
 * TransformSymbolTargetSymbolIndex is used.
 */
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class TransformSymbolModelStrategy : AModelStrategy
	{
		public int? TransformSymbolTargetIndex {get;set;}
		
		public int? TransformSymbolTargetSymbolIndex {get;set;}
		
		//Output of the process
		public int? processedTransformTargetSymoblIndex {get;set;}
		
		public TransformSymbolModelStrategy (){}
		
		public override void processData()
		{
			// When both inputs are null, the previous processed value is kept.
			if(TransformSymbolTargetIndex != null)
			{
				
				processedTransformTargetSymoblIndex = TransformSymbolTargetIndex;
			}
			else if(TransformSymbolTargetSymbolIndex != null)
			{
				
				processedTransformTargetSymoblIndex = TransformSymbolTargetSymbolIndex;
			}
		}
	}
}
