/*
 * Holds possible symbol locks as a jagged array and does no processing of its own.
 */
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class SymbolLocksModelStrategy : AModelStrategy
	{
		public int[][] PossibleSymbolLocks {get;set;}
		
		public SymbolLocksModelStrategy(){}
	}
}
