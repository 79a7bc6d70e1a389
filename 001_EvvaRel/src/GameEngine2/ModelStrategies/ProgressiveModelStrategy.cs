/*
 * Carries progressive jackpot data for a spin; processData hands only the first
 * ProgressiveInternal element to the ProgressiveController, and a null or empty array sends
 * nothing. The remaining classes mirror the nested shape of that data.
 */
namespace GameEngine2.ModelStrategies
{
	public class ProgressiveModelStrategy : AModelStrategy 
	{
		public ProgressiveInternal[] Progressive { get; set; }

		public override void processData()
		{
			if (Progressive != null && Progressive.Length > 0)
			{
				MetaControllers.GetInstance().ProgressiveController.setSpinResult(Progressive[0]);
			}
		}
	}

	public class ProgressiveInternal
	{
		public ProgressiveActive[] Active {get;set;}
	}

	public class ProgressiveActive
	{
		public int[][] PerReelRowNumbersContainingSymbols { get; set; }
		public ProgressiveWon2[] OnWin2 { get; set; }
	}

	public class ProgressiveWon
	{
		public long? JackpotWinAmount { get; set; }
		public int[] PossibleLevel { get; set; }
		public int[] PossibleWinLevel { get; set; }
	}

	public class ProgressiveWon2
	{
		public ProgressiveWon[] Conventional { get; set; }
	}
}
