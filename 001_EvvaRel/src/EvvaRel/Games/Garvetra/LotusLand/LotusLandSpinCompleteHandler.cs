using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using System.Collections;

namespace EvvaRel.Games.Garvetra.LotusLand
{
	/// <summary>
	/// Keeps the game's spin state in step with the active spin controller: SPIN uses the
	/// LotusLand slots controller, FREESPIN the LotusLand free-spin controller. Instant free spins
	/// are this game's only bonus.
	/// </summary>
	public class LotusLandSpinCompleteHandler : SpinCompleteHandler
	{
		public override void Initialize(SlotsSubView subview)
		{
			SubView = subview;
			// A view initialised mid free spins starts in FREESPIN, so the next exit goes back to
			// SPIN.
			if (SubView.CurrentSpinController is LotusLandFreeSpinController)
			{
				CurrentSpinState = SpinState.FREESPIN;
			}
		}

		public override void Activate()
		{
		}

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
			if (newState != CurrentSpinState)
			{
				CurrentSpinState = newState;
				SubView.CurrentSpinController.Exit();
				switch (newState)
				{
					case SpinState.SPIN:
						SubView.CurrentSpinController = SubView.GetSpinController<LotusLandSlotsSpinController>();
						break;
					case SpinState.FREESPIN:
						SubView.CurrentSpinController = SubView.GetSpinController<LotusLandFreeSpinController>();
						break;
				}
				SubView.CurrentSpinController.Enter();
			}
		}

		public override bool FreeSpinTriggered(ISpinResult spinResult)
		{
			return ((LotusLandSlotsSubView)SubView).isBonusTriggered(spinResult);
		}

		/// <summary>
		/// The free-spin award is the bonus: it counts as triggered whenever free spins are.
		/// </summary>
		public override bool BonusTriggered(ISpinResult spinResult)
		{
			return FreeSpinTriggered(spinResult);
		}

		/// <summary>
		/// A trigger during free spins is a retrigger handed to the free-spin controller; otherwise
		/// the award is shown and the free spins begin at the next exit.
		/// </summary>
		public override IEnumerator HandleBonusEvents(ISpinResult spinResult)
		{
			if (!FreeSpinTriggered(spinResult))
			{
				yield break;
			}

			LotusLandSlotsSubView subView = (LotusLandSlotsSubView)SubView;
			if (CurrentSpinState == SpinState.FREESPIN)
			{
				subView.Retriggering = true;
				yield return StartCoroutine(SubView.CurrentSpinController.HandleBonusResult(spinResult));
			}
			else
			{
				StartCoroutine(SubView.CleanUpMemory());
				willEnterBonusGame = true;
				yield return subView.Coroutainer.StartCoroutine(subView.ShowBonusTriggeredAnims(spinResult));
			}
		}
	}
}
