/*
 * Drives the slot's spin-mode state machine across the base-spin, free-spin and Shaq-spin
 * controllers held by the subview. Initialize picks the starting mode from whichever controller is
 * current. TransitionToState records the previous mode, exits the old controller, swaps in the new
 * one and enters it. That saved mode lets ExitCurrentState return from Shaq spins to the right
 * place. HandleBonusEvents walks a spin's bonus components in order: it switches mode for free or
 * Shaq spins, and launches any other triggered bonus after its highlights and a short delay.
 */
using UnityEngine; 
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.MyVegas.Mobile.Network.Models.Games;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Framework;

namespace EvvaRel.Games.CaddyShaq
{
	public class CaddyShaqSpinCompleteHandler : SpinCompleteHandler
	{
		public CaddyShaqSpinCompleteHandler() {}
				
		public override void Initialize( SlotsSubView subview )
		{
			this.SubView = subview;
			// If the current controller is neither the free-spin nor the Shaq-spin one,
			// CurrentSpinState keeps whatever value it already holds.
			if (SubView.CurrentSpinController is CaddyShaqFreeSpinController)
            {
                CurrentSpinState = SpinState.FREESPIN;
            }
            else if (SubView.CurrentSpinController is CaddyShaqShaqSpinController)
            {
            	CurrentSpinState = SpinState.SHAQSPIN;
            }
		}
		
		// called when a wager change occurs
		public override void Activate()
		{
		}
		
		public override void ExitCurrentState()
		{
			// SPIN moves on to free spins, free spins end back at the base spin and clear the
			// pending-bonus flag, and Shaq spins return to whichever mode launched them; any other
			// state does nothing.
			switch(CurrentSpinState)
			{
			case SpinState.SPIN:
				TransitionToState(SpinState.FREESPIN);
				break;

			case SpinState.FREESPIN:
				willEnterBonusGame = false;
				TransitionToState(SpinState.SPIN);
				break;
			
			case SpinState.SHAQSPIN:
				// Shaq spins started during free spins resume the free-spin controller, which was
				// paused when they began.
				if(PreviousSpinState == SpinState.FREESPIN)
				{
					CaddyShaqFreeSpinController fsController = SubView.GetSpinController<CaddyShaqFreeSpinController>();
					fsController.SetPauseForShaqSpins(false);
					TransitionToState(SpinState.FREESPIN);
				}
				else
				{
					TransitionToState(SpinState.SPIN);
				}
				break;
			}
		}
		
		public override void TransitionToState( SpinState newState )
		{
			// Requesting the current state is a no-op, so the active controller is not exited and
			// re-entered.
			if (newState != CurrentSpinState)
			{
				// Saved before the switch, because the SHAQSPIN branch below and ExitCurrentState
				// both read it to tell whether free spins are underway.
				PreviousSpinState = CurrentSpinState;
				CurrentSpinState = newState;
			
				SubView.CurrentSpinController.Exit();
			 
				switch (newState)
				{
				case SpinState.SPIN:
					SubView.CurrentSpinController = SubView.GetSpinController<SlotsSpinController>();
					break;
					
				case SpinState.FREESPIN:
					SubView.CurrentSpinController = SubView.GetSpinController<CaddyShaqFreeSpinController>();
					break;
					
				case SpinState.SHAQSPIN:
					SubView.CurrentSpinController = SubView.GetSpinController<CaddyShaqShaqSpinController>();
					// When Shaq spins interrupt free spins, the free-spin controller is paused and
					// the Shaq controller is flagged; ExitCurrentState later lifts the pause.
					if(PreviousSpinState == SpinState.FREESPIN)
					{
						CaddyShaqFreeSpinController fsController = SubView.GetSpinController<CaddyShaqFreeSpinController>();
						fsController.SetPauseForShaqSpins(true);
						(SubView.CurrentSpinController as CaddyShaqShaqSpinController).StillInFreeSpins = true;
					}
					else
					{
						(SubView.CurrentSpinController as CaddyShaqShaqSpinController).StillInFreeSpins = false;
					}
					break;
				}
			
				SubView.CurrentSpinController.Enter();
			}
		}

		/// <summary>
		/// True when an instant free-spins or a Shaq-spins component has triggered; other bonus
		/// kinds are left to BonusTriggered.
		/// </summary>
		public override bool FreeSpinTriggered( ISpinResult spinResult )
		{
			foreach ( var bonusComponent in spinResult.BonusComponents )
			{
				if ( bonusComponent is InstantFreeSpinsSpinResult && (bonusComponent as SlotsBonusComponent).HasTriggered() )
				{
					return true;
				}
				if ( bonusComponent is ShaqSpinsSpinResult && (bonusComponent as SlotsBonusComponent).HasTriggered() )
				{
					return true;
				}
			}
			
			return false;
		}

		public override bool BonusTriggered(ISpinResult spinResult)
		{
			foreach (var bonusComponent in spinResult.BonusComponents)
			{
				// Every triggered SlotsBonusComponent counts, whatever its subtype.
				if (bonusComponent is SlotsBonusComponent && (bonusComponent as SlotsBonusComponent).HasTriggered())
					return true;
			}

			return false;
		}

		public override IEnumerator HandleBonusEvents( ISpinResult spinResult )
		{
			foreach ( var bonusComponent in spinResult.BonusComponents )
			{
				// The specific kinds are tested first, and continue keeps a free-spin or Shaq-spin
				// trigger from also reaching the generic bonus branch below.
				if ( bonusComponent is InstantFreeSpinsSpinResult && (bonusComponent as SlotsBonusComponent).HasTriggered() )
				{
					Trace.TraceInformation( "Free Spins TRIGGERED!" );
					TransitionToState( SpinState.FREESPIN );
					// Waits for the newly entered controller to play out the bonus result before
					// the next component is examined.
					yield return StartCoroutine( SubView.CurrentSpinController.HandleBonusResult( spinResult ) );
					continue;
				}
				if ( bonusComponent is ShaqSpinsSpinResult && (bonusComponent as SlotsBonusComponent).HasTriggered() )
				{
					Trace.TraceInformation( "Shaq Spins TRIGGERED!" );
					TransitionToState( SpinState.SHAQSPIN );
					yield return StartCoroutine( SubView.CurrentSpinController.HandleBonusResult( spinResult ) );
					continue;
				}
				if ( bonusComponent is SlotsBonusComponent && (bonusComponent as SlotsBonusComponent).HasTriggered() )
				{
					// Memory cleanup is started as its own coroutine and is not awaited.
					StartCoroutine( SubView.CleanUpMemory() );
					willEnterBonusGame = true;

					//Handle Bonus specific animations as see fit for your game, need this routine below for the bonus highlights
					yield return StartCoroutine(SubView.coHandleBonusHighlights( spinResult ));
					
					//most games will want a delay here to play win animations a little
					yield return new WaitForSeconds(1.2f);

					// Any exception from launching the bonus game is logged and the bonus entry
					// cleared, so the spin sequence still completes.
					TryPlayBonusGame(bonusComponent as SlotsBonusComponent);
				}
			}
		}
	}
}
