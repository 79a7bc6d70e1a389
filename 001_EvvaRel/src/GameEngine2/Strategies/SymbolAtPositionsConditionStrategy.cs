/*
 * Landing condition that passes when the symbol's RowIndex is in RowPositions. For example, {0,2}
 * accepts rows 0 and 2 and rejects row 1.
 */
using System.Collections.Generic;
using GameEngine2.Strategies;

/// <summary>
/// Evaluates the symbol landed in row indexes
/// </summary>
namespace GameEngine2.Strategies
{
	public class SymbolAtPositionsConditionStrategy : AAnimateSymbolsInReelConditionStrategy
	{
		public SymbolAtPositionsConditionStrategy()
		{
		}
		
		public List<int> RowPositions
		{
			get;
			set;
		}
		
		public override bool Evaluate (ASlotSymbolStrategy symbol)
		{
			return RowPositions.Contains( symbol.RowIndex );
		}
	}
}
