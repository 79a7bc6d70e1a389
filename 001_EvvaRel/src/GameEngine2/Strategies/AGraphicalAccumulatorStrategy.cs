/*
 * Abstract base for graphical counter strategies built around an AccumulatorObject;
 * initialization, reset, count updates and the next count object are left to subclasses.
 */
using UnityEngine;

namespace GameEngine2.Strategies
{
	public abstract class AGraphicalAccumulatorStrategy : AViewStrategy
	{
		public virtual GameObject AccumulatorObject { get; set; }
		
		public abstract void Init();
		public abstract void ResetCount();
		public abstract void UpdateCounterToTotal();
		public abstract void UpdateCount();
		public abstract GameObject GetNextCountObject();		

		protected AGraphicalAccumulatorStrategy()
		{
		}
	}
}
