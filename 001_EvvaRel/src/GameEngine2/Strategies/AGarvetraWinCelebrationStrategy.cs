namespace GameEngine2.Strategies
{
	#region using
	using GameEngine2.Strategies;
	using UnityEngine;
	#endregion

	/// <summary>
	/// Adds the model names and the roll-up and cleanup hooks the Garvetra win flow needs.
	/// </summary>
	public abstract class AGarvetraWinCelebrationStrategy : AWinCelebrationStrategy
	{
		public abstract string WinThresholdModelName { get; set; }
		public abstract string TotalWinModelName { get; set; }

		public abstract bool IsDoneRollingUp();
		public abstract void CleanUp();
	}
}
