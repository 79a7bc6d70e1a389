/*
 * Holds column lock data, reports eOverwriteNone as its overwrite mode and adds no processing.
 */
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class SymbolTransferModelStrategy : AModelStrategy
	{
		public int[][] ColumnLocks {get;set;}
		
		public SymbolTransferModelStrategy (){}
		
		protected override eOverwriteType overwriteType 
		{
		    get
			{
			    return eOverwriteType.eOverwriteNone;
			}
		}
	}
}
