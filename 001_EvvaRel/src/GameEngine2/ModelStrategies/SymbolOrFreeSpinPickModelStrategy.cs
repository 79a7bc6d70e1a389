/*
 * Holds a primary pick choice and its alternates, each carrying Sym and FS integer arrays, with no
 * processing.
 */
namespace GameEngine2.ModelStrategies
{
	public class SymbolOrFreeSpinPickModelStrategy : AModelStrategy
	{
		public SymbolOrFreeSpinPickGameChoiceDTO Primary { get; set; }
		public SymbolOrFreeSpinPickGameChoiceDTO[] Alternates { get; set; }
	}

	public class SymbolOrFreeSpinPickGameChoiceDTO
	{
		public int[] Sym { get; set; }

		public int[] FS { get; set; }
	}
}
