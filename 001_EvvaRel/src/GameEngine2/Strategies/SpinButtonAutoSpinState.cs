/*
 * Spin button state for auto-spin, driven by the "AutoSpinsRemaining" integer in the writable game
 * model. SetAmount and DecrementAmount show that count on the button and count it down. Spin picks
 * the event data for RETRIEVE_OUTCOME from the count. A button press or the gamble manager's
 * GambleButtonFirst event each cancels auto-spin by zeroing the count and dispatching
 * DISABLE_AUTOSPIN. The state also switches DialogManager.shouldAutoDismissDialogs: on while spins
 * remain, off when auto-spin ends or is cancelled.
 */
using UnityEngine;
using GameEngine2;
using GameEngine2.Strategies;
using DorveRo.Meta.Gamble;

namespace GameEngine2.Strategies
{
	public class SpinButtonAutoSpinState : SpinButtonState
	{
		public SpinButtonAutoSpinState()
		{
		}

		/// <summary>
		/// The handler is subscribed to the static gamble event here and removed in OnDestroy, so a
		/// destroyed state stops receiving it.
		/// </summary>
		protected void Awake()
		{
			GambleManager.GambleButtonFirst += OnGambleButtonFirst;
		}

		public void OnDestroy()
		{
			if (!GE2GameManager.isApplicationQuitting)
			{
				GambleManager.GambleButtonFirst -= OnGambleButtonFirst;
			}
		}

		void OnGambleButtonFirst()
		{
			// A gamble press cancels auto-spin the same way a spin button press does.
			GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("AutoSpinsRemaining", 0);
			GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.ArtEvent.DISABLE_AUTOSPIN, null);
		}

		public override void Enter()
		{
			GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.ArtEvent.AUTOSPIN_BUTTON_STATE_ENTER, null);
		}

		public override void Exit()
		{
			GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.ArtEvent.AUTOSPIN_BUTTON_STATE_EXIT, null);
		}

		public override void Execute()
		{
			base.Execute();
			// Keeps the screen awake during auto-spin. SpinButtonSpinState.Execute sets it back to
			// the system setting.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		
		public override void SetAmount()
		{
			int autoSpinsAvailable = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("AutoSpinsRemaining", 0);
			// With no spins left, the amount on the button is left as it was rather than set to 0.
			if (autoSpinsAvailable > 0)
			{
				this.SpinButtonStrategy.SpinButtonComponent.SetAmount(autoSpinsAvailable);
			}
			DialogManager.GetInstance().shouldAutoDismissDialogs = true;
		}
		
		public override void DecrementAmount()
		{
			int autoSpinsAvailable = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("AutoSpinsRemaining", 0);
			// Decrements only from a positive count, so the value does not go below zero. For
			// example, 3 becomes 2 and the button shows 2, while 0 only logs a warning.
			if (autoSpinsAvailable > 0)
			{
				GE2GameManager.GetInstance().GameModel.writableModel.ModifyInt("AutoSpinsRemaining", -1);
				this.SpinButtonStrategy.SpinButtonComponent.SetAmount(GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("AutoSpinsRemaining", 0));
			}
			else
			{
				System.Diagnostics.Trace.TraceWarning("AUTOSPIN STATE decrement from 0 was detected.");
			}
		}

		public override void HandleButtonPress()
		{
			// The base press plays the pressed effect. After that, auto-spin is cancelled by
			// zeroing the count, dialogs stop auto-dismissing and the spin button is disabled.
			base.HandleButtonPress();
			GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("AutoSpinsRemaining", 0);
			GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.ArtEvent.DISABLE_AUTOSPIN, null);
			DialogManager.GetInstance().shouldAutoDismissDialogs = false;
			this.SpinButtonStrategy.Disable();
		}
		public override void Spin()
		{
			// For example, with 1 spin remaining the event data is "OnOutcomeReceivedComplete" and
			// dialogs keep auto-dismissing. With 0 it is "OnAutoSpinComplete" and auto-dismiss is
			// turned off.
			if (GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("AutoSpinsRemaining", 0) <= 0)
			{
				ChangeGameStateEventData = "OnAutoSpinComplete";
				DialogManager.GetInstance().shouldAutoDismissDialogs = false;
			}
			else
			{
				ChangeGameStateEventData = "OnOutcomeReceivedComplete";
				DialogManager.GetInstance().shouldAutoDismissDialogs = true;
			}
			GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.RETRIEVE_OUTCOME, ChangeGameStateEventData);
		}
	}
}
