using System.Collections;
using System.Globalization;
using UnityEngine;

namespace GameEngine2.Strategies
{
	public class BaseViewStrategy : AViewStrategy
	{
		//-------------------------------------------------------	
		IView view;
		//-------------------------------------------------------	
		public IView View
		{
			get { return view; }
			set 
			{
				view = value;
			}
		}
		//-------------------------------------------------------		
		public IEnumerator InitializationComplete()
		{
			System.Diagnostics.Trace.TraceInformation( "InitializationComplete CALLED" );
			//Dispatch initialization complete 
			GE2GameManager.GetInstance().Events.DispatchEvent( GameEvents.CoreEvents.INIT_COMPLETE );			
			yield return null;		
		}					
		//-------------------------------------------------------	
		public IEnumerator Wait( string[] stringParams )
		{
			float waitParam = 0.1f;
			// The wait defaults to 0.1 seconds; a value that is not a number makes float.Parse
			// throw.
			if(stringParams.Length > 0)
				waitParam = float.Parse(stringParams[0], CultureInfo.InvariantCulture);
					
			yield return new WaitForSeconds (waitParam);
		}
	
		//-------------------------------------------------------	
		public virtual IEnumerator SendStateTransition( string[] stringParams )
		{
			string StateTo = string.Empty;
			if(stringParams.Length > 0)
				StateTo = stringParams[0];
			
			GE2GameManager.GetInstance().Events.DispatchEvent( GameEvents.CoreEvents.CHANGE_STATE, StateTo );
			
			yield return null;
		}
		//-------------------------------------------------------	
		public IEnumerator  SendStageTransition( string[] stringParams )
		{
			// The whole parameter array is passed on as the event body, unparsed.
			GE2GameManager.GetInstance().Events.DispatchEvent( GameEvents.CoreEvents.CHANGE_STAGE, stringParams );

			yield return null;
		}

		//-------------------------------------------------------	
		public void EvaluateTrigger( string[] stringParams )
		{
			// The parameters are the target state, then the trigger name; without a trigger only
			// an error is logged.
			string stateToTransitionTo = null;
			string triggerName = null;
			if(stringParams.Length > 0)
				stateToTransitionTo = stringParams[0];
			
			if(stringParams.Length > 1)
				triggerName = stringParams[1];
			
			if(triggerName != null)
			{
				//we have a trigger name, lets evaluate
				bool hasBeenTriggered = GE2GameManager.GetInstance().GameModel.ComponentModel.getTriggered( triggerName );
				
				//if it has been triggered
				if(hasBeenTriggered)
				{
					//did we provide a state to transition to if the trigger is true
					if(stateToTransitionTo != null)
					{
						GE2GameManager.GetInstance().Events.DispatchEvent( GameEvents.CoreEvents.CHANGE_STATE, stateToTransitionTo );
					}
					else
					{
						System.Diagnostics.Trace.TraceError( "BaseViewStrategy:EvaluateTrigger Trigger returned true, but no state was found to transition to." );
					}
				}
			}
			else
			{
				System.Diagnostics.Trace.TraceError( "BaseViewStrategy:EvaluateTrigger Evaluate Requires a Trigger to operate" );
			}
		}
		//-------------------------------------------------------	
		/// <summary>
		/// Dispatch a string event, with an optional body, which can also have an optional condition that might trigger the dispatch
		/// </summary>
		/// <returns>The event.</returns>
		/// <param name="stringParams">String parameters.</param>
	    public void DispatchEvent( string[] stringParams  )
	    {
		   string eventName = null;
		   string eventBody = null;
		   string triggerName = null;
		   
		   //first trigger name is the event name
		   if(stringParams.Length > 0)
			   eventName = stringParams[0];
		   
		   //second param is the event body
		   if(stringParams.Length > 1)
		   {
			   //if the value is the string "null", let's set to null, otherwise our event will have a body that is the string null
			   eventBody = stringParams[1];
			   // The literal text "null" becomes a real null body.
			   if(eventBody == "null")
				   eventBody = null;
		   }
		   
		   //third is an optional trigger
		   if(stringParams.Length > 2)
			   triggerName = stringParams[2];
		   
		   //if we don't have a trigger, then just dispatch the event
		   if(triggerName == null)
		   {
			   // With no trigger the event is always dispatched; with a trigger it is dispatched
			   // only when that trigger fired.
			   GE2GameManager.GetInstance().Events.DispatchEvent( eventName, eventBody );
		   }
		   //otherwise check the trigger first
		   else
		   {
			   //we have a trigger name, lets evaluate
			   bool hasBeenTriggered = GE2GameManager.GetInstance().GameModel.ComponentModel.getTriggered( triggerName );
			   
			   //if it has been triggered
			   if(hasBeenTriggered)
			   {
					GE2GameManager.GetInstance().Events.DispatchEvent( eventName, eventBody );
			   }
		   }
			
	    }
		//-------------------------------------------------------	
		/// <summary>
		/// Dispatch a custom model, symbol event, with an optional giantsymbol/wildsymbol model, which can also have an optional condition that might trigger the dispatch
		/// </summary>
		/// <returns>The event.</returns>
		/// <param name="stringParams">String parameters.</param>
		public void DispatchSymbolEvent( string[] stringParams  )
		{
			string eventName = null;
			System.Collections.Generic.List<int> eventBody = new System.Collections.Generic.List<int>();
			string triggerName = null;

			//first trigger name is the event name
			if(stringParams.Length > 0)
				eventName = stringParams[0];

			//second param is the event body
			if(stringParams.Length > 1)
			{
				//if the value is the string "null", let's set to null, otherwise our event will have a body that is the string null
				if(stringParams[1] == "null")
					eventBody = new System.Collections.Generic.List<int> { -1, -1 };
				else
				{
					string[] body = stringParams[1].Split(',');
					foreach (string item in body)
					{
						int intItem = -1;
						// Items that fail to parse become -1 instead of throwing.
						int.TryParse(item, out intItem);
						eventBody.Add(intItem);
					}
					// The body is padded to at least three entries, e.g. "4,2" becomes 4, 2, -1.
					while(eventBody.Count <= 2)
						eventBody.Add(-1);
				}
			}

			//third is an optional trigger
			if(stringParams.Length > 2)
				triggerName = stringParams[2];

			//if we don't have a trigger, then just dispatch the event
			if(triggerName == null)
			{
				GE2GameManager.GetInstance().Events.DispatchEvent( eventName, eventBody );
			}
			//otherwise check the trigger first
			else
			{
				//we have a trigger name, lets evaluate
				bool hasBeenTriggered = GE2GameManager.GetInstance().GameModel.ComponentModel.getTriggered( triggerName );

				//if it has been triggered
				if(hasBeenTriggered)
				{
					GE2GameManager.GetInstance().Events.DispatchEvent( eventName, eventBody );
				}
			}

		}
	}
}
