/*
 * Shows expanding bonus symbols on reel overlays, driven by the overlay model that GE2GameManager
 * holds for the current spin. Init must run first because it creates the reel bitmask and child
 * list every other method uses. ShowBonusSymbol fills listed reels and records them,
 * ActivatePreAnimation plays per-reel lead-ins, and OnSpin, CheckAndClean and CleanUp empty reels
 * through ClearReel. The bitmask lets cleaning compare the reels this strategy filled with the
 * reels the model still enables.
 */
namespace GameEngine2.Strategies
{
	using System.Collections;
	using System.Collections.Generic;
	using GameEngine2.ModelStrategies;
	using UnityEngine;

	public class ExpandingSymbolBonusStrategy : AOverlaySymbolBonusStrategy
	{
		/// <summary>
		/// One bit per reel index this strategy has filled; set in ShowBonusSymbol and unset in
		/// ClearReel.
		/// </summary>
		protected BitMask<int> enabledReels;
		/// <summary>
		/// Multiplier children switched on by ActivateChildren, kept so DeactivateChildren hides
		/// exactly those.
		/// </summary>
		protected List<GameObject> activeChildren;

		protected int maxExpansions = 3;

		public int NumberOfReels { get; set; }

		public override string SymbolName { get; set; }

		public List<string> ChildrenName { get; set; }

		public List<AAnimationControllerStrategy> PreAnimationObject { get; set; }

		public string ActiveState { get; protected set; }
		public string AnimateState { get; protected set; }
		public string IdleState { get; protected set; }
		public OverlayControllerStrategy OverlayController { get; protected set; }

		public int MaxExpansions
		{ 
			get
			{
				return this.maxExpansions;
			}
			set
			{ 
				this.maxExpansions = value;
			}
		}

		public override void Init()
		{
			this.enabledReels = new BitMask<int>(0);
			this.activeChildren = new List<GameObject>();
		}

		/// <summary>
		/// Plays the pre trigger expansion animation.
		/// </summary>
		/// <returns>The pre animation.</returns>
		/// <param name="AnimationParam">Animation parameter.</param>
		public IEnumerator ActivatePreAnimation(string[] AnimationParam)
		{
			ModelStrategies.OverlayModelStrategy overlayModel = GameEngine2.GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ModelStrategies.OverlayModelStrategy>(string.Empty, string.Empty, true);

			if (overlayModel != null)
			{
				for (int reel = 0; reel < this.NumberOfReels; reel++)
				{
					// A reel animates only when the model enables it and the pre-animation list
					// covers every reel; with NumberOfReels 5, a four-item list animates none, and
					// null entries are skipped.
					if (overlayModel.processedOverlay.ExpandingSymbolReelsEnabled.IsSet(reel) && this.PreAnimationObject != null && this.PreAnimationObject.Count >= this.NumberOfReels && this.PreAnimationObject[reel] != null)
					{
						AAnimationControllerStrategy animObj = this.PreAnimationObject [reel];
						// Each animated reel is toggled off, then on after one fixed-update step,
						// before Play; the wait is per reel, so with three enabled reels the last
						// starts three steps in.
						animObj.gameObject.SetActive (false);
						animObj.AnimationObject.SetActive (false);
						yield return new WaitForFixedUpdate ();
						animObj.gameObject.SetActive (true);
						animObj.AnimationObject.SetActive (true);
						animObj.Play (AnimationParam);
					}
				}

				// The optional second parameter is seconds in invariant-culture form, so
				// {"Expand", "1.5"} waits 1.5 seconds; a non-numeric value makes float.Parse
				// throw.
				if (AnimationParam.Length > 1)
				{
					float dur = float.Parse(AnimationParam[1], System.Globalization.CultureInfo.InvariantCulture);
					yield return new WaitForSeconds(dur);
				}
			}

			yield return null;
		}

		public override void ShowBonusSymbol()
		{
			// Children from the previous display are hidden first, so only this spin's multipliers
			// stay visible.
			this.DeactivateChildren();

			ModelStrategies.OverlayModelStrategy overlayModel = GameEngine2.GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ModelStrategies.OverlayModelStrategy>(string.Empty, string.Empty, true);

			if (overlayModel != null && overlayModel.processedOverlay.ExpandingSymbolOverlay.Count > 0)
			{
				foreach (ReelMultiplier elem in overlayModel.processedOverlay.ExpandingSymbolOverlay)
				{
					if (elem.reel != null)
					{
						// Null rows fill every row of the reel; the result holds all overlay
						// symbols on that reel, ordered by row.
						ASlotSymbolStrategy[] symbolStrategies = this.OverlayController.ActivateSymbols((int)elem.reel, this.SymbolName, null, true);

						if (symbolStrategies != null && this.ChildrenName != null)
						{
							// Children appear only for a multiplier the name list covers, e.g.
							// multiplier 3 needs at least three names; otherwise symbols show
							// without a child or state changes.
							if (elem.mulitplier != null && this.ChildrenName.Count >= (int)elem.mulitplier)
							{
								foreach (ASlotSymbolStrategy strategy in symbolStrategies)
								{
									GameObject go = strategy.SlotSymbolObject;

									// The multiplier picks the child by one-based position, so a
									// multiplier of 2 activates ChildrenName[1]; the guard above
									// checks the list against the multiplier.
									this.ActivateChildren(go, this.ChildrenName[(int)elem.mulitplier - 1]);

									//look for animator
									Transform child = strategy.SlotSymbolObject.transform.Find(this.SymbolName);
									if (child != null)
									{
										Animator an = child.gameObject.GetComponent<Animator>();
										if (an != null && !string.IsNullOrEmpty(this.ActiveState))
										{
											an.Play(this.ActiveState);
										}
									}

									strategy.State = this.AnimateState;
									strategy.State2 = this.IdleState;
								}
							}
						}

						// The reel is recorded even when no child was shown, so later cleaning
						// still clears it.
						this.enabledReels.SetBit((int)elem.reel);
					}
				}
			}
		}

		/// <summary>
		/// This is called each spin before this model is recalculated for the new spin.
		/// Add revert animations here if you have them
		/// </summary>
		/// <remarks>
		/// We use this to perform things like revert animations for expanding symbols
		/// </remarks>
		public virtual void OnSpin()
		{
			ModelStrategies.OverlayModelStrategy om = GameEngine2.GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ModelStrategies.OverlayModelStrategy>(string.Empty, string.Empty, true);

			if (om != null && om.processedOverlay.ExpandingSymbolOverlay != null && om.processedOverlay.ExpandingSymbolOverlay.Count > 0)
			{
				foreach (ReelMultiplier elem in om.processedOverlay.ExpandingSymbolOverlay)
				{
					// Reels at the expansion cap are cleared before the new spin: with
					// MaxExpansions 3, a multiplier of 3 or 4 clears the reel while 2 keeps it.
					if (elem.mulitplier != null && elem.mulitplier >= this.MaxExpansions)
					{
						this.ClearReel((int)elem.reel);
					}
				}
			}

		}

		protected void ActivateChildren(GameObject go, string childName)
		{
			// A missing child is only traced as a warning, so a misnamed ChildrenName entry leaves
			// the symbol without a multiplier child.
			Transform child = go.transform.FindChild(childName);

			if (child == null)
			{
				System.Diagnostics.Trace.TraceWarning(go.name + " does not have a child called " + childName);
				return;
			}

			child.gameObject.SetActive(true);
			this.activeChildren.Add(child.gameObject);

		}

		protected void DeactivateChildren()
		{
			foreach (GameObject child in this.activeChildren)
			{
				child.SetActive(false);
			}

			this.activeChildren.Clear();
		}

		/// <summary>
		/// Empties every overlay row of the reel, forgets its bit, and hides its pre-animation
		/// object under the same list-size rule as ActivatePreAnimation.
		/// </summary>
		protected void ClearReel(int reel)
		{

			this.OverlayController.ActivateSymbols(reel, this.SymbolName, null, false);
			this.enabledReels.UnsetBit(reel);
			if (this.PreAnimationObject != null 
				&& this.PreAnimationObject.Count >= this.NumberOfReels 
				&& this.PreAnimationObject[reel] != null)
			{
				this.PreAnimationObject[reel].gameObject.SetActive(false);
				this.PreAnimationObject[reel].AnimationObject.SetActive(false);
			}
		}

		public virtual void CheckAndClean()
		{
			BitMask<int> reelsEnabled = null;
			
			ModelStrategies.OverlayModelStrategy overlayModel = GameEngine2.GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ModelStrategies.OverlayModelStrategy>(string.Empty, string.Empty, true);
			if (overlayModel != null && overlayModel.processedOverlay != null)
			{
				reelsEnabled = overlayModel.processedOverlay.ExpandingSymbolReelsEnabled;
			}
			
			// Nothing happens when no reel is recorded; with no processed overlay at all, every
			// reel is cleaned.
			if (!this.enabledReels.IsEmpty())
			{
				if (reelsEnabled == null)
				{
					//clean all reels
					CleanUp();
				}
				else
				{
					for (int reel = 0; reel < this.NumberOfReels; reel++)
					{
						// Clears reels this strategy filled that the model no longer enables:
						// enabledReels {1, 3} against a model enabling {3} clears only reel 1.
						if (!reelsEnabled.IsSet(reel) && this.enabledReels.IsSet(reel))
						{
							this.ClearReel(reel);
						}
					}
				}
			}
		}

		public override void CleanUp()
		{
			this.DeactivateChildren();

			// Every reel index below NumberOfReels is cleared, whether or not its bit is set.
			for (int reel = 0; reel < this.NumberOfReels; reel++)
			{
				this.ClearReel(reel);
			}
		}
	}
}
