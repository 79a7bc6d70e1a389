/*
 * Switches the subview's active spin controller between normal, free-spin and respin controllers,
 * following which bonus component of a spin result has triggered. Initialize must run first,
 * because every other method reads SubView. All controller changes go through TransitionToState,
 * which exits the old controller before entering the new one.
 */
using System.Collections;
using System.Diagnostics;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.Beanstalk
{
	public class BeanstalkSpinCompleteHandler : SpinCompleteHandler
	{
		public BeanstalkSpinCompleteHandler()
		{
		}

		public override void Initialize(SlotsSubView subview)
		{
			SubView = subview;
			// Derives the starting state from the controller already active; for any other
			// controller type CurrentSpinState is left untouched.
			if (SubView.CurrentSpinController is BeanstalkFreeSpinController)
			{
				CurrentSpinState = SpinState.FREESPIN;
			} 
			else if (SubView.CurrentSpinController is BeanstalkReSpinController)
			{
				CurrentSpinState = SpinState.RESPIN;
			}
		}

		public override void Activate()
		{
			Trace.TraceInformation("BeanstalkSpinCompleteHandler is activated.");
		}

		public override void ExitCurrentState()
		{
			Trace.TraceError("Please do not use this function, use TransitionToState() instead!");
		}

		public override void TransitionToState(SpinState newState)
		{
			// Skipping a same-state request avoids exiting and re-entering the controller that is
			// already running.
			if (newState == CurrentSpinState)
			{
				return;
			}

			// The state is recorded before Exit runs. A value outside the three cases re-enters
			// the same controller it just exited.
			CurrentSpinState = newState;
			SubView.CurrentSpinController.Exit();

			switch (newState)
			{
				case SpinState.SPIN:

					SubView.CurrentSpinController = SubView.GetSpinController<SlotsSpinController>();
					break;

				case SpinState.FREESPIN:

					SubView.CurrentSpinController = SubView.GetSpinController<BeanstalkFreeSpinController>();
					break;

				case SpinState.RESPIN:

					SubView.CurrentSpinController = SubView.GetSpinController<BeanstalkReSpinController>();
					break;
			}

			SubView.CurrentSpinController.Enter();
		}

		public override bool FreeSpinTriggered(ISpinResult spinResult)
		{
			foreach (ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// For this game, only a triggered respins component counts as a bonus; free spins are
		/// reported separately by FreeSpinTriggered.
		/// </summary>
		public override bool BonusTriggered (ISpinResult spinResult)
		{
			foreach (ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if (component is RespinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
				{
					return true;
				}
			}
			return false;
		}

		public override IEnumerator HandleBonusEvents (ISpinResult spinResult)
		{
			foreach (ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if (component is SlotsBonusComponent)
				{
					Trace.TraceInformation("component: " + component + " has triggered = " + ((SlotsBonusComponent)component).HasTriggered());
				}

				// Components are handled in list order and each bonus coroutine finishes before
				// the next component is checked. With the paid SpinResult in this folder, free
				// spins come before respins.
				if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
				{
					TransitionToState(SpinState.FREESPIN);
					yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
				} 
				else if (component is RespinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
				{
					TransitionToState(SpinState.RESPIN);
					yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
				}
			}
		}
	}
}
