/*
 * Abstract strategy that switches objects according to the names of game states it receives. It
 * keeps one list of tags for the normal state and one for the free-spin state.
 */
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
	public abstract class ATaggedStateObjectStrategy : AViewStrategy
	{
		//-------------------------------------------------------	
		protected ATaggedStateObjectStrategy ()
		{		
		}
		//-------------------------------------------------------	
		public abstract void OnState( string[] states );	
		//-------------------------------------------------------	
		public virtual List<string> NormalStateTags {get; set;}
		/// <summary>
		/// Tags of the objects that belong to the free-spin state, as opposed to the normal-state
		/// list above.
		/// </summary>
		public virtual List<string> FreeSpinStateTags {get; set;}
	}
}
