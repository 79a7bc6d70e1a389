/*
 * Shows sticky bonus symbols on the locked rows that the overlay model lists, and remembers the
 * overlay symbols it touched so their animators can be reset or their reels cleared. Init must run
 * first to create that list, which grows with each ShowBonusSymbol until CleanUp empties it.
 */
namespace GameEngine2.Strategies
{
	using UnityEngine;
	using System.Collections.Generic;
	using ModelStrategies;

	public class StickySymbolBonusStrategy : AOverlaySymbolBonusStrategy
	{
		protected Coroutine effectCoroutine;

		protected List<ASlotSymbolStrategy> bonusSymbols;

		public int NumberOfReels { get; set; }
		public string ActiveState { get; protected set; }
		public string IdleState { get; protected set; }
		public override string SymbolName { get; set; }
		public OverlayControllerStrategy OverlayController { get; protected set; }

		public override void Init()
		{
			this.bonusSymbols = new List<ASlotSymbolStrategy>();
		}

		public override void ShowBonusSymbol()
		{
			ModelStrategies.OverlayModelStrategy overlayModel = GameEngine2.GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ModelStrategies.OverlayModelStrategy>(string.Empty, string.Empty, true);

			if (overlayModel != null && overlayModel.processedOverlay != null && overlayModel.processedOverlay.StickySymbolOverlay != null && overlayModel.processedOverlay.StickySymbolOverlay.Count > 0)
			{
                foreach (ReelLock elem in overlayModel.processedOverlay.StickySymbolOverlay)
				{
					if (elem.reel != null)
					{
						// With explicit rows, rows already enabled are not redrawn; the returned
						// array still holds every overlay symbol on the reel, so all of them get
						// the states and are recorded.
						ASlotSymbolStrategy[] toStickyLock = this.OverlayController.ActivateSymbols((int)elem.reel, this.SymbolName, elem.lockRows, true);

						if (toStickyLock != null)
						{
							foreach (ASlotSymbolStrategy strategy in toStickyLock)
							{
								strategy.State = this.ActiveState;
								strategy.State2 = this.IdleState;
							}

							this.bonusSymbols.AddRange(toStickyLock);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns each recorded symbol's Animator, found on its child named SymbolName, to
		/// IdleState when that state is set.
		/// </summary>
		public void ResetAnimators()
		{
			foreach (ASlotSymbolStrategy strategy in this.bonusSymbols)
			{
				Transform child = strategy.SlotSymbolObject.transform.Find(this.SymbolName);

				if (child != null)
				{
					Animator an = child.gameObject.GetComponent<Animator>();
					if (an != null && !string.IsNullOrEmpty(this.IdleState))
					{
						an.Play(this.IdleState);
					}
				}
			}
		}

		protected void ClearReel(int reel)
		{
			this.OverlayController.ActivateSymbols(reel, this.SymbolName, null, false);
		}

		/// <summary>
		/// Clears all rows of every reel below NumberOfReels, then forgets the recorded symbols.
		/// </summary>
		public override void CleanUp()
		{
			for (int reel = 0; reel < this.NumberOfReels; reel++)
			{
				this.ClearReel(reel);
			}

			this.bonusSymbols.Clear();
		}
	}
}
