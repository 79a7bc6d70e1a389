/*
 * Declares the settings and coroutine steps of a pick-one-of-several bonus game: a list of pick
 * buttons, a shroud prefab and its parent, depth values for picked and unpicked symbols, award
 * plaque scale timing and ease names, and a list of sub-strategies that supply and show the pick
 * values. Implementations drive a pick through the declared steps: they set buttons up, handle a
 * press, reveal the chosen and unchosen values, show and hide the plaque, send the claim, and
 * reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2.Strategies
{
	public abstract class APickerStrategy : AViewStrategy
	{
		/// <summary>
		/// Buttons the player chooses among; implementations walk this list to enable, disable,
		/// reveal and reset them.
		/// </summary>
		public virtual List<APickButtonStrategy> PickButtons {get; set;}
		public virtual string ShroudPath {get; set;}
		public virtual GameObject Shroud {get; set;}
		public virtual GameObject ShroudParent {get; set;}
		/// <summary>
		/// Local z given to the shroud when it is created; the picked and unpicked symbol depths
		/// below are set relative to it.
		/// </summary>
		public virtual float ShroudZ {get; set;}
		public virtual float PickedSlotSymbolZ {get; set;}
		public virtual float UnpickedSlotSymbolZ {get; set;}
		public virtual float PickHighlightDuration {get; set;}
		public virtual APickButtonStrategy CurrentPickButton {get; set;}
		public virtual AGameObjectListStrategy AwardPlaque {get; set;}
		public virtual float AwardPlaqueScaleTime {get; set;}
		public virtual string AwardPlaqueScaleUpEaseType {get; set;}
		public virtual string AwardPlaqueScaleDownEaseType {get; set;}
		public virtual float AwardPlaqueDisplayTime {get; set;}
		
		/// <summary>
		/// No backing field overrides this, so it stays 0 seconds unless a value is assigned.
		/// </summary>
		public virtual float PickRevealDuration {get; set;}

		/// <summary>
		/// Sub-strategies are chained: each pick value or unpicked list is passed through all of
		/// them in list order.
		/// </summary>
		public virtual List<APickerSubStrategy> SubStrategies {get; set;}
		
		/// <summary>
		/// Sent with the button-pressed event so listeners know which transition to take.
		/// </summary>
		public virtual string PickButtonPressedTransitionName {get; set;}
		
		public abstract IEnumerator Init();
		public abstract IEnumerator Reset();
		/// <summary>
		/// Must match the delegate signature that pick buttons accept in their Init, because it is
		/// handed to them as their press callback.
		/// </summary>
		public abstract void HandlePickButtonPressed(BaseButton button);
		public abstract IEnumerator RevealPickValue();
		public abstract IEnumerator HighlightPickValue();
		public abstract IEnumerator RevealUnpickedValues();
		public abstract string GetNextPickValue();
		public abstract List<string> GetUnpickedValues();
		public abstract IEnumerator ShowAwardPlaque();
		public abstract IEnumerator HideAwardPlaque();
		public abstract IEnumerator FadeSymbols(string[] parameters);
		public abstract IEnumerator SendPickClaimRequest();
		public abstract IEnumerator ShowShroud();
		public abstract IEnumerator HideShroud();
		public abstract void EnablePickButtons();
		public abstract void DisablePickButtons();
	}
}
