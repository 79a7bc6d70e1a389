/*
 * Relays transition-state events from the game manager's event system as
 * TRANSITION_STATE_STAGE_NAME events carrying configured stage-name strings. Init registers the
 * handlers; destroying the object or receiving an ON_DESTROY event removes them.
 */
namespace GameEngine2.Strategies 
{
	using System.Collections;
	using UnityEngine;
	using GameEngine2;

	public class TransitionEventListener : ATransitionEventListener
	{
		public TransitionEventListener()
		{
		}

		/// <summary>
		/// The three strings are dispatched on init-complete, enter-complete and leave-complete
		/// respectively; incoming event data is ignored.
		/// </summary>
		public string TransitionStateEventOnInitComplete {get; set;}

		public string TransitionStateEventOnEnterComplete {get; set;}

		public string TransitionStateEventOnStateLeave {get; set;}

		protected virtual void DoOnDestroy()
		{
			// Unregisters only while a manager instance still exists.
			if (GE2GameManager.GetInstance() != null)
			{
				GE2GameManager.GetInstance().Events.UnRegisterAll(this);
			}
		}

		void OnDestroy()
		{
			DoOnDestroy();
		}

		protected virtual void DoInit()
		{
			// Unregistering first means repeated Init calls leave one registration per event
			// rather than duplicates.
			GE2GameManager.GetInstance().Events.UnRegisterAll(this);
			GE2GameManager.GetInstance().Events.RegisterEvent(GameEvents.CoreEvents.ON_DESTROY, this.Handle_ON_DESTROY);
			GE2GameManager.GetInstance().Events.RegisterEvent(GameEvents.CoreEvents.TRANSITION_STATE_INIT_COMPLETE, this.Handle_TRANSITION_STATE_INIT_COMPLETE);
			GE2GameManager.GetInstance().Events.RegisterEvent(GameEvents.CoreEvents.TRANSITION_STATE_ENTER_COMPLETE, this.Handle_TRANSITION_STATE_ENTER_COMPLETE);
			GE2GameManager.GetInstance().Events.RegisterEvent(GameEvents.CoreEvents.TRANSITION_STATE_LEAVE_COMPLETE, this.Handle_TRANSITION_STATE_LEAVE_COMPLETE);
		}

		protected void Handle_ON_DESTROY(object data)
		{
			// Skipped while the application quits; otherwise this listener drops all of its
			// registrations when ON_DESTROY arrives.
			if (GE2GameManager.GetInstance() != null && !GE2GameManager.isApplicationQuitting)
			{
				GE2GameManager.GetInstance().Events.UnRegisterAll(this);
			}
		}

		protected void Handle_TRANSITION_STATE_INIT_COMPLETE(object data)
		{
			GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.TRANSITION_STATE_STAGE_NAME, this.TransitionStateEventOnInitComplete);
		}

		protected void Handle_TRANSITION_STATE_ENTER_COMPLETE(object data)
		{
			GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.TRANSITION_STATE_STAGE_NAME, this.TransitionStateEventOnEnterComplete);
		}

		protected void Handle_TRANSITION_STATE_LEAVE_COMPLETE(object data)
		{
			GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.TRANSITION_STATE_STAGE_NAME, this.TransitionStateEventOnStateLeave);
		}

		#region ATransitionEventListener implementation

		public override IEnumerator Init()
		{
			// Registration happens on the coroutine's first step, before its single yield.
			this.DoInit();

			yield return null;
		}

		#endregion


	}
}
