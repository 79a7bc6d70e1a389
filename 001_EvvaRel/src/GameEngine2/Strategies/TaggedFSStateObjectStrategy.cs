/*
 * Turns tagged objects on or off according to whether the first state name passed in is the
 * free-spin state. Objects tagged in NormalStateTags are shown outside free spins, and objects
 * tagged in FreeSpinStateTags are shown during them. Tags that find no object are skipped.
 */
using UnityEngine;
using System.Collections.Generic;


namespace GameEngine2.Strategies
{
	public class TaggedFSStateObjectStrategy : ATaggedStateObjectStrategy
	{
		#region Construction
		//-------------------------------------------------------	
		public TaggedFSStateObjectStrategy ()
		{		
		}
		#endregion

		//-------------------------------------------------------	
		public override List<string> NormalStateTags {get; set;}
		public override List<string> FreeSpinStateTags {get; set;} 
		//-------------------------------------------------------	
		public override void OnState( string[] states )
		{
			// A null or empty array changes nothing; any states after the first are ignored.
			if(states == null ||  states.Length < 1)return;

			// Compared after upper-casing, so "freespin" also matches. Every other name counts as
			// the normal state.
			bool isFreeSpin = states[0].ToUpper() == "FREESPIN";
			//-------

			foreach(string tag in NormalStateTags)
			{
				// Each tag is looked up again on every call, so objects created after setup are
				// still found.
				GameObject go = GameEngine2.TagComponent.GetObjectByTag( tag );
				if (go != null )
					go.gameObject.SetActive( !isFreeSpin );
			}
			//---
			foreach(string tag in FreeSpinStateTags)
			{				
				GameObject go = GameEngine2.TagComponent.GetObjectByTag( tag );
				if (go != null )
					go.gameObject.SetActive( isFreeSpin );
			}
		}	
	}
}
