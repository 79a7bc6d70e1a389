/*
 * Switches the subview between the normal and free-spin controllers and plays the free-spin
 * trigger sequence after a spin. CurrentSpinState is kept in step with
 * SubView.CurrentSpinController. Initialize reads the starting state from whichever controller is
 * current, and TransitionToState exits the old controller, swaps it and enters the new one. Only
 * triggered instant free-spin components count as a trigger, and BonusTriggered always reports
 * false.
 */
using EvvaRel.Framework;
using EvvaRel.Games.Garvetra.ChinaMystery;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System.Collections;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Games.Garvetra.LionFestival
{
	public class LionFestivalSpinCompleteHandler : ChinaMysterySpinCompleteHandler
	{
		public LionFestivalSpinCompleteHandler() : base()
		{

		}

		public override void Initialize(SlotsSubView subview)
		{
			SubView = subview;
			if (SubView.CurrentSpinController is LionFestivalFreeSpinController) {
				CurrentSpinState = SpinState.FREESPIN;
			}
		}

		public override void Activate()
		{

		}

		public override void ExitCurrentState()
		{
			// Toggles between the two states; any other state leaves both the state and the
			// controller unchanged.
			switch (CurrentSpinState) {
			case SpinState.SPIN:
				TransitionToState (SpinState.FREESPIN);
				break;
			case SpinState.FREESPIN:
				TransitionToState (SpinState.SPIN);
				break;
			}
		}

		public override void TransitionToState(SpinState newState)
		{
			// Asking for the current state does nothing, so no controller is exited or re-entered.
			if (newState != CurrentSpinState) {
				CurrentSpinState = newState;
				SubView.CurrentSpinController.Exit ();
				switch (newState) {
				case SpinState.SPIN:
					SubView.CurrentSpinController = SubView.GetSpinController<SlotsSpinController> ();
					break;
				case SpinState.FREESPIN:
					SubView.CurrentSpinController = SubView.GetSpinController<LionFestivalFreeSpinController> ();
					break;
				}
				SubView.CurrentSpinController.Enter ();
			}
		}

		public override bool FreeSpinTriggered(ISpinResult spinResult)
		{
			foreach (ISlotsModelComponent component in spinResult.BonusComponents) {
				if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered ()) {
					return true;
				}
			}
			return false;
		}

		public override bool BonusTriggered(ISpinResult spinResult)
		{
			return false;
		}

		public override IEnumerator HandleBonusEvents (ISpinResult spinResult)
		{

			// Each triggered instant free-spin component runs the sequence once, so several
			// triggered components would each play it.
			foreach (ISlotsModelComponent component in spinResult.BonusComponents) {
				if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered ()) {
					LionFestivalSlotsSubView subView = (LionFestivalSlotsSubView)SubView;

					if (CurrentSpinState == SpinState.FREESPIN) {
						subView.Retriggering = true;
						// The state is already FREESPIN on this branch, so this call changes
						// nothing and the current free-spin controller handles the retrigger.
						TransitionToState (SpinState.FREESPIN);
						yield return StartCoroutine (SubView.CurrentSpinController.HandleBonusResult (spinResult));
					}
					else {
						InstantFreeSpinsSpinResult fsComponent = (InstantFreeSpinsSpinResult)component;
						// The memory cleanup is started as its own coroutine and is not awaited
						// before the sequence continues.
						StartCoroutine (SubView.CleanUpMemory ());
						willEnterBonusGame = true;
						subView.EnableSkip ();
						// More than 99 free spins, for example 100, plays the firecracker
						// animation first; 99 or fewer skips it.
						if (fsComponent.FreeSpinsTriggerInstant.NumFreeSpins > 99) {
							yield return subView.coroutainer.StartCoroutine (AnimateFirecrackers ());
						}
						yield return subView.coroutainer.StartCoroutine (subView.CycleBonusSymbols (spinResult));
						yield return subView.coroutainer.StartCoroutine (subView.ShowFSPlaque (fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
					}
				}
			}
		}

		private IEnumerator AnimateFirecrackers ()
		{
			GameObject firecrackers = ((LionFestivalSlotsSubView)SubView).mpf.transform.Find ("FirecrackersAnim").gameObject;
			SoundManager.GetInstance ().PlaySoundEffect (ConfigManager.Config.GetBundleForGame("LionFestival"), SoundList.lionfestival_firecrackers);
			// The offset is 120 minus the current local y, and the wait that follows lasts one
			// second, the same value as the first argument here.
			firecrackers.transform.localPositionTo (1f, new Vector3 (0f, 120f - firecrackers.transform.localPosition.y, 0f));
			yield return new WaitForSeconds (1f);
			// Passing true includes inactive children, so animators on disabled objects are
			// switched on as well.
			Animator[] anims = firecrackers.GetComponentsInChildren<Animator> (true);
			foreach (Animator anim in anims) {
				anim.enabled = true;
			}
			// The whole firecracker sequence takes about three seconds before control returns to
			// the trigger sequence.
			yield return new WaitForSeconds (2f);
			yield return null;
		}
	}
}
