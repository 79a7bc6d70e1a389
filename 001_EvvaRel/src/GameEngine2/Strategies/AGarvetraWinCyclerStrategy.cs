/*
 * Configures a win cycler from string-array parameters, where the first element sets either the
 * next event name or the wait time; the wait time is also passed down to every sub-strategy so
 * they all share it.
 */
namespace GameEngine2.Strategies
{
    using static GameEngine2.GameEvents;
    using GameEngine2.ModelStrategies;
    using UnityEngine;

    /// <summary>
    /// Garvetra version of win cyclers
    /// </summary>
    public abstract class AGarvetraWinCyclerStrategy : AWinCyclerStrategy
	{
		/// <summary>
		/// Sets next event from parameters
		/// </summary>
		/// <param name="parameters"></param>
		public virtual void SetNextEvent(string[] parameters)
		{
			if ((parameters != null) && (parameters.Length > 0))
			{
				this.NextEvent = parameters[0];
			}
		}

		public virtual void SetWaitTime(string[] parameters)
		{
			if ((parameters != null) && (parameters.Length > 0))
			{
				// Parsing uses the invariant culture, so "1.5" reads the same on any locale; a
				// non-numeric value throws before any sub-strategy is updated.
				WaitTime = float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture);

				foreach (AWinCyclerSubStrategy subStrategy in SubStrategies)
				{
					subStrategy.SetWaitTime(parameters);
				}
			}
		}


	}
}
