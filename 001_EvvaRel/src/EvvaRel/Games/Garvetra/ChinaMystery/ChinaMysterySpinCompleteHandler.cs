/*
 * Switches the China Mystery slot view between its normal spin controller and its free-spin
 * controller, and reacts to free-spin triggers in a spin result. A trigger is an
 * InstantFreeSpinsSpinResult component whose HasTriggered returns true. FreeSpinTriggered reports
 * such a trigger. HandleBonusEvents either hands a retrigger to the free-spin controller or, in
 * the base game, stores the component, runs the symbol cycle and plaque, and marks the bonus as
 * pending. PlayBonusGame later starts the bonus with the stored component.
 */
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using System.Collections;

namespace EvvaRel.Games.Garvetra.ChinaMystery
{
	public class ChinaMysterySpinCompleteHandler : SpinCompleteHandler
	{
		private ISlotsModelComponent m_bonusComponent;

		public ChinaMysterySpinCompleteHandler() : base()
		{
		}
		
		public override void Initialize(SlotsSubView subview)
		{
			SubView = subview;
			//Now check to set the spinstate to the correct state in case we init while we were in bonus.
			if (SubView.CurrentSpinController is ChinaMysteryFreeSpinController)
			{
				CurrentSpinState = SpinState.FREESPIN;
			}
		}

		public override void Activate()
		{

		}

		/// <summary>
		/// Toggles between the two states; any other state is left unchanged.
		/// </summary>
		public override void ExitCurrentState()
		{
			switch (CurrentSpinState)
			{
				case SpinState.SPIN:
					TransitionToState(SpinState.FREESPIN);
					break;
				case SpinState.FREESPIN:
					TransitionToState(SpinState.SPIN);
					break;
			}
		}

		public override void TransitionToState(SpinState newState)
		{
			// Re-entering the current state does nothing, so the active controller is neither
			// exited nor entered again.
			if (newState != CurrentSpinState)
			{
				// The order is: record the new state, exit the old controller, swap in the new
				// controller, then enter it.
				CurrentSpinState = newState;
				SubView.CurrentSpinController.Exit();
				switch (newState)
				{
					case SpinState.SPIN:
						SubView.CurrentSpinController = SubView.GetSpinController<SlotsSpinController>();
						break;
					case SpinState.FREESPIN:
						SubView.CurrentSpinController = SubView.GetSpinController<ChinaMysteryFreeSpinController>();
						break;
				}
				SubView.CurrentSpinController.Enter();
			}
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

		public override bool BonusTriggered(ISpinResult spinResult)
		{
			// Free spins are reported only through FreeSpinTriggered; this game never reports a
			// separate bonus.
			return false;
		}
		
		public override IEnumerator HandleBonusEvents(ISpinResult spinResult)
		{
			foreach (ISlotsModelComponent component in spinResult.BonusComponents)
			{
				if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
				{
					ChinaMysterySlotsSubView chinaView = (ChinaMysterySlotsSubView)SubView;

					// The state is already FREESPIN, so the transition below leaves the controller
					// in place. The free-spin controller then handles the retrigger with
					// Retriggering set on the view.
					if (CurrentSpinState == SpinState.FREESPIN)
					{
						chinaView.Retriggering = true;
						TransitionToState(SpinState.FREESPIN);
						yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
					}
					else
					{
						InstantFreeSpinsSpinResult fsComponent = (InstantFreeSpinsSpinResult)component;

						// Started without waiting, so the symbol cycle below runs alongside it.
						StartCoroutine(SubView.CleanUpMemory());

						// Flags the pending bonus and keeps the component so that PlayBonusGame
						// can start it later.
						willEnterBonusGame = true;
						m_bonusComponent = component;
						chinaView.EnableSkip();

						// The plaque appears only after the symbol cycle finishes, and it shows
						// the triggered free-spin count.
						yield return chinaView.coroutainer.StartCoroutine(chinaView.CycleBonusSymbols(spinResult));
						yield return chinaView.coroutainer.StartCoroutine(chinaView.ShowFSPlaque(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
					}
				}
			}
		}

		public void PlayBonusGame()
		{
			// Depends on HandleBonusEvents having stored a triggering component earlier; the cast
			// expects a SlotsBonusComponent.
			SubView.PlayBonusGame((SlotsBonusComponent)m_bonusComponent);
		}
	}
}
