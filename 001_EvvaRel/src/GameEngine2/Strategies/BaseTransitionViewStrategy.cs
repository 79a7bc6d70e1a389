/*
 * Extends BaseViewStrategy for transition views. Awake registers a handler for
 * LOAD_VIEW_ASSETS_READY, and that handler is the only code that sets isLoaded. WaitForAssetLoad
 * ends only after the flag is set, so the handler must be registered before the event fires. The
 * other coroutines each dispatch one transition event and then yield for a frame.
 * SendStateTransition dispatches TRANSITION_STATE_COMPLETE instead of the CHANGE_STATE event sent
 * by the base class.
 */
using System.Collections;
using UnityEngine;

namespace GameEngine2.Strategies
{
	public class BaseTransitionViewStrategy : BaseViewStrategy
	{				
		/// <summary>
		/// Only ever set to true; nothing shown here resets it, so one ready event unblocks every
		/// later wait.
		/// </summary>
		protected bool isLoaded = false;
		//-------------------------------------------------------
		protected void Handle_LOAD_VIEW_ASSETS_READY( object eventData )
		{
			isLoaded = true;
		}
		//-------------------------------------------------------		
		public void Awake()
		{
			// If no manager instance exists, nothing is registered and isLoaded stays false.
			if(GE2GameManager.GetInstance())
			{
				GE2GameManager.GetInstance().Events.RegisterEvent( 
					GameEvents.CoreEvents.LOAD_VIEW_ASSETS_READY,
					Handle_LOAD_VIEW_ASSETS_READY );
			}
		}
		//-------------------------------------------------------
		public void OnDestroy()
		{
			if(GE2GameManager.GetInstance())
			{
				// Matches the registration in Awake, and likewise runs only when a manager
				// instance exists.
				GE2GameManager.GetInstance().Events.UnRegisterAll( this );
			}
		}
		//-------------------------------------------------------	
		public IEnumerator TranitionInitComplete()
		{
			//dispatch the event
			GE2GameManager.GetInstance().Events.DispatchEvent( GameEvents.CoreEvents.TRANSITION_STATE_INIT_COMPLETE );
			// The event has already been dispatched by the time the caller resumes, one frame
			// later.
			yield return null;
		}
		//-------------------------------------------------------	
		public IEnumerator TransitionEnterComplete()
		{
			//dispatch the event
			GE2GameManager.GetInstance().Events.DispatchEvent( GameEvents.CoreEvents.TRANSITION_STATE_ENTER_COMPLETE);
			yield return null;
		}
		//-------------------------------------------------------	
		public IEnumerator TransitionLeaveComplete()
		{
			//dispatch the event
			GE2GameManager.GetInstance().Events.DispatchEvent( GameEvents.CoreEvents.TRANSITION_STATE_LEAVE_COMPLETE );
			yield return null;
		}
		//-------------------------------------------------------	
		public IEnumerator WaitForAssetLoad()
		{
			// Checks the flag once per frame; it loops forever if the ready event never arrives.
			while(!isLoaded)
			{
				yield return null;
			}
		}
		//-------------------------------------------------------	
		public override IEnumerator SendStateTransition( string[] stringParams )
		{
			string param = string.Empty;
			// An empty array sends an empty string as the event body.
			if(stringParams.Length > 0)
				param = stringParams[0];
			
			GE2GameManager.GetInstance().Events.DispatchEvent( GameEvents.CoreEvents.TRANSITION_STATE_COMPLETE, param );
			yield return null;
		}
	}
}
