/*
 * Shows an accumulated count as a row of slots, children named 1 to MaxCount that each hold On and
 * Off children. Init caches the slots, turns them all off and then lights as many as the value
 * gettor's total. ResetCount, UpdateCounterToTotal and UpdateCount all funnel into
 * UpdateCounterToValue, which toggles only the slots between the current and the target count.
 * MaxCount, AccumulatorObject and ValueGettor must be set before Init.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace GameEngine2.Strategies
{
	public class GraphicalAccumulatorStrategy : AGraphicalAccumulatorStrategy
	{
		#region Structs
		/// <summary>
		/// Caches one slot and its On and Off children; Toggle shows exactly one of the two.
		/// </summary>
		protected struct CounterCache
		{
			public GameObject countObject;
			public GameObject On;
			public GameObject Off;
			
			public CounterCache( GameObject count )
			{
				countObject = count;
				On = count.transform.Find ("On").gameObject;
				Off = count.transform.Find ("Off").gameObject;
			}
			
			public void Toggle( bool state )
			{
				On.SetActive( state );
				Off.SetActive( ! state );
			}
		}
		
		
		protected List<CounterCache> countObjects;
		/// <summary>
		/// Number of lit slots; slots at indices 0 to currentCount - 1 are on.
		/// </summary>
		protected int currentCount;
		#endregion

		#region Accessors
		public int MaxCount
		{
			get; set;
		}

		protected GameObject accumulatorObject;
		public override GameObject AccumulatorObject
		{
			get{ return accumulatorObject; }
			set{ accumulatorObject = value; }
		}

		/// <summary>
		/// Returns the first unlit slot, or null with a warning once every slot is lit.
		/// </summary>
		public override GameObject GetNextCountObject()
		{
			if( countObjects.Count > currentCount )
			{
				return countObjects[currentCount].countObject;
			}
			Trace.TraceWarning( "No object available, already at max count" );
			return null;
		}
		
		protected AAccumulatorValueGettor valueGettor;
		public AAccumulatorValueGettor ValueGettor
		{
			get{ return valueGettor; }
			set { valueGettor = value; }
		}

		#endregion
		#region Public Methods
		public override void Init()
		{
			countObjects = new List<CounterCache>( );
			Transform count = null;
			currentCount = 0;
			// Slot names start at 1, so slot i is stored at index i - 1.
			for( int i = 1; i <= MaxCount; i++)
			{
				count = accumulatorObject.transform.Find( i.ToString() );
				if( null == count )
				{
					Trace.TraceError( "Missing count [" + i + "]" );
					// A missing slot stops Init with a partial list and no total shown.
					return;
				}
				CounterCache cache = new CounterCache( count.gameObject );
				cache.Toggle( false );
				countObjects.Add( cache );
			}
			UpdateCounterToTotal();
		}
		
		public override void ResetCount()
		{
			UpdateCounterToValue( 0 );	 
		}
		
		public override void UpdateCounterToTotal()
		{
			UpdateCounterToValue( valueGettor.GetTotalCount() );
		}
		
		/// <summary>
		/// Adds the gettor's latest increment to the current count; a result outside 0..MaxCount is
		/// logged and ignored.
		/// </summary>
		public override void UpdateCount()
		{
			int count = valueGettor.GetLatestCount();
			UpdateCounterToValue( currentCount + count );
		}
		
		protected void UpdateCounterToValue( int target )
		{
			if( target == currentCount )
			{
				return;
			}
			else if( target < 0 || target > MaxCount )
			{
				Trace.TraceError( "Accumulator Count [" + target + "] is less than 0 or greater than the max [" + MaxCount + "]" );
				return;
			}
			// Walks up from currentCount turning slots on, or down from currentCount - 1 turning
			// them off: going from 2 to 5 lights indices 2, 3 and 4, and going from 5 to 2 clears
			// 4, 3 and 2.
			int count = target - currentCount;
			int step = 1;
			bool isOn = true; //are we toggling on - turning them on?
			int i = currentCount;
			if( target < currentCount )
			{
				count = currentCount - target;
				step = -1;
				isOn = false;
				i =  currentCount - 1;
			}
			while( count > 0 )
			{
				countObjects[i].Toggle( isOn );
				i +=step;
				count--;
			}
			
			currentCount = target;
		}
		#endregion
	}
}
