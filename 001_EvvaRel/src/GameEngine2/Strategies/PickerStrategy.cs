/*
 * Runs the shown pick game: Init wires each button's press to HandlePickButtonPressed, hides the
 * award plaque and loads the shroud, then a press disables all buttons, records the pressed one as
 * the current pick and dispatches an event. Later steps all rely on that recorded button:
 * RevealPickValue shows its value, HighlightPickValue flashes its symbol, and RevealUnpickedValues
 * fills the remaining buttons with the alternate values behind the shroud. Values come from
 * chaining every sub-strategy in order, and Reset restores buttons, symbols, plaque and shroud for
 * another round.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameEngine2.Strategies
{
	public class PickerStrategy : APickerStrategy
	{
		protected List<APickButtonStrategy> pickButtons;
		
		/// <summary>
		/// Resource path loaded from the "main" asset bundle when the shroud does not yet exist.
		/// </summary>
		protected string shroudPath = "Prefabs/Effects/BlockingPanel";
		protected GameObject shroud;
		protected GameObject shroudParent;
		
		/// <summary>
		/// Shroud depth 45 sits between the picked symbol depth 43 and the unpicked depth 48, so
		/// the chosen symbol and the revealed alternates land on opposite sides of the shroud in z.
		/// </summary>
		protected float shroudZ = 45f;
		
		protected float pickedSlotSymbolZ = 43f;
		protected float unpickedSlotSymbolZ = 48f;
		
		protected float pickHighlightDuration = 3f;
		
		protected APickButtonStrategy currentPickButton;
		
		protected AGameObjectListStrategy awardPlaque;
		protected float awardPlaqueScaleTime = 0.5f;
		protected string awardPlaqueScaleUpEaseType = "BackOut";
		protected string awardPlaqueScaleDownEaseType = "BackIn";
		
		protected List<APickerSubStrategy> subStrategies;
		
		protected string pickButtonPressedTransitionName = "OnPickButtonPressed";

		public PickerStrategy()
		{
		}
		
		/// <summary>
		/// Order matters: buttons get their callback before anything else, sub-strategies are
		/// initialised one after another, and the plaque is hidden before the shroud is loaded.
		/// </summary>
		public override IEnumerator Init()
		{
			foreach (APickButtonStrategy pickButton in this.PickButtons)
			{
				pickButton.Init(HandlePickButtonPressed);	
			}

			foreach (APickerSubStrategy subStrategy in this.SubStrategies)
			{
				// Each sub-strategy Init is awaited, so later sub-strategies start only after
				// earlier ones finish.
				yield return StartCoroutine(subStrategy.Init());
			}
			
			string[] parameters = {"false"};
			
			yield return StartCoroutine(this.AwardPlaque.SetActive(parameters));
			
			// The shroud is created once and only when a parent exists; a shroud assigned
			// beforehand is used as is.
			if (this.Shroud == null && this.ShroudParent != null)
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", this.ShroudPath, (prefab) =>
				{
					// Runs inside the bundle callback, so the shroud exists only after the asset
					// has loaded; it is parented, placed at z = ShroudZ and left hidden until
					// shown.
					this.Shroud = GameObject.Instantiate(prefab);
					this.Shroud.transform.parent = this.ShroudParent.transform;
					this.Shroud.transform.localPosition = new Vector3(0f, 0f, this.ShroudZ);
					this.Shroud.SetActive(false);
				});
			}
			
			yield return null;
		}

		/// <summary>
		/// Requires currentPickButton to be set by an earlier press; a button without a slot symbol
		/// skips the highlight and finishes at once.
		/// </summary>
		protected IEnumerator HighlightCurrentPick()
		{
			ASlotSymbolStrategy slotSymbol = this.currentPickButton.SlotSymbol;
						
			if (slotSymbol != null)
			{
				slotSymbol.ShowHighlight();
				yield return new WaitForSeconds(this.PickHighlightDuration);
				slotSymbol.HideHighlight();
			}
			
			yield return null;
		}

		/// <summary>
		/// All buttons are disabled first so a second press cannot arrive before the pick is
		/// processed; if no button owns the pressed component, nothing is recorded, no event is
		/// sent and the buttons stay disabled.
		/// </summary>
		public override void HandlePickButtonPressed(BaseButton button)
		{
			DisablePickButtons();
			
			for (int i = 0; i < this.PickButtons.Count; i++)
			{
				APickButtonStrategy pickButton = this.PickButtons[i];
				
				if (pickButton.ButtonComponent == button)
				{
					this.currentPickButton = pickButton;
					// Dispatched only after currentPickButton is set, so handlers of this event
					// can rely on it.
					GameEngine2.GE2GameManager.GetInstance().Events.DispatchEvent(GameEngine2.GameEvents.CoreEvents.PICKER_BUTTON_PRESSED, this.PickButtonPressedTransitionName);
					break;
				}
			}
		}
		
		public override List<APickButtonStrategy> PickButtons
		{
			get
			{
				return this.pickButtons;
			}
			set
			{
				this.pickButtons = value;
			}
		}
		
		public override string ShroudPath
		{
			get
			{
				return this.shroudPath;
			}
			set
			{
				this.shroudPath = value;
			}
		}
		
		public override GameObject Shroud
		{
			get
			{
				return this.shroud;
			}
			set
			{
				this.shroud = value;
			}
		}
		
		public override GameObject ShroudParent
		{
			get
			{
				return this.shroudParent;
			}
			set
			{
				this.shroudParent = value;
			}
		}
		
		public override float ShroudZ
		{
			get
			{
				return this.shroudZ;
			}
			set
			{
				this.shroudZ = value;
			}
		}
		
		public override float PickedSlotSymbolZ
		{
			get
			{
				return this.pickedSlotSymbolZ;
			}
			set
			{
				this.pickedSlotSymbolZ = value;
			}
		}
		
		public override float UnpickedSlotSymbolZ
		{
			get
			{
				return this.unpickedSlotSymbolZ;
			}
			set
			{
				this.unpickedSlotSymbolZ = value;
			}
		}
		
		public override float PickHighlightDuration
		{
			get
			{
				return this.pickHighlightDuration;
			}
			set
			{
				this.pickHighlightDuration = value;
			}
		}
		
		public override APickButtonStrategy CurrentPickButton
		{
			get
			{
				return this.currentPickButton;
			}
			set
			{
				this.currentPickButton = value;
			}
		}
		
		public override AGameObjectListStrategy AwardPlaque
		{
			get
			{
				return this.awardPlaque;
			}
			set
			{
				this.awardPlaque = value;
			}
		}
		
		public override float AwardPlaqueScaleTime
		{
			get
			{
				return this.awardPlaqueScaleTime;
			}
			set
			{
				this.awardPlaqueScaleTime = value;
			}
		}
		
		public override string AwardPlaqueScaleUpEaseType
		{
			get
			{
				return this.awardPlaqueScaleUpEaseType;
			}
			set
			{
				this.awardPlaqueScaleUpEaseType = value;
			}
		}
		
		public override string AwardPlaqueScaleDownEaseType
		{
			get
			{
				return this.awardPlaqueScaleDownEaseType;
			}
			set
			{
				this.awardPlaqueScaleDownEaseType = value;
			}
		}

		public override List<APickerSubStrategy> SubStrategies
		{
			get
			{
				return this.subStrategies;
			}
			set
			{
				this.subStrategies = value;
			}
		}
		
		public override string PickButtonPressedTransitionName
		{
			get
			{
				return this.pickButtonPressedTransitionName;
			}
			set
			{
				this.pickButtonPressedTransitionName = value;
			}
		}
		
		/// <summary>
		/// Undoes a round: RevealPickValue and RevealUnpickedValues fade button objects and
		/// deactivate them, so alpha is set back to 1 and each object is reactivated before its
		/// symbol is cleared.
		/// </summary>
		public override IEnumerator Reset()
		{
			// Reset the pick buttons *and* their respective slot symbols
			foreach (APickButtonStrategy pickButton in this.PickButtons)
			{
				GameObjectUtilities.SetAlpha(pickButton.ButtonObject, 1f);
				pickButton.ButtonObject.SetActive(true);
				
				ASlotSymbolStrategy slotSymbol = pickButton.SlotSymbol;
				
				if (slotSymbol != null)
				{
					slotSymbol.Clear();
				}
			}

			string[] parameters = {"false"};
			
			yield return StartCoroutine(this.AwardPlaque.SetActive(parameters));
			
			if (this.Shroud != null)
			{
				this.Shroud.SetActive(false);
			}
			
			yield return null;
		}
		
		/// <summary>
		/// The value comes from the sub-strategy chain and is shown on the current button's symbol,
		/// which is first moved to PickedSlotSymbolZ; a button with no slot symbol shows nothing.
		/// </summary>
		public override IEnumerator RevealPickValue()
		{
			string pickValue = GetNextPickValue();
			ASlotSymbolStrategy slotSymbol = this.currentPickButton.SlotSymbol;
			
			if (slotSymbol != null)
			{
				Vector3 position = slotSymbol.SlotSymbolObject.transform.localPosition;
				position.z = this.PickedSlotSymbolZ;
				slotSymbol.SlotSymbolObject.transform.localPosition = position;
				
				foreach (APickerSubStrategy subStrategy in this.SubStrategies)
				{
					subStrategy.DisplayPickValue(slotSymbol, pickValue);
				}
				
				// The fade is started but not awaited, and the button object is deactivated right
				// after.
				StartCoroutine(GameObjectUtilities.Fade(this.currentPickButton.ButtonObject, PickRevealDuration, 1f, 0f));
				this.currentPickButton.ButtonObject.SetActive(false);
			}
			
			yield return null;
		}
		
		/// <summary>
		/// Starts the highlight without waiting for it, so a caller resumes after one frame while
		/// the highlight lasts PickHighlightDuration (3 s by default).
		/// </summary>
		public override IEnumerator HighlightPickValue()
		{
			StartCoroutine(HighlightCurrentPick());
			yield return null;
		}
		
		/// <summary>
		/// The shroud is shown only if it exists. Each unpicked value goes to the first
		/// button whose symbol is still blank; showing it makes that button Picked, so the next
		/// value moves to the next one. Extra values with no free button are dropped.
		/// </summary>
		public override IEnumerator RevealUnpickedValues()
		{
			if (this.Shroud != null)
			{
				this.Shroud.SetActive(true);
			}
			
			List<string> unpickedValues = GetUnpickedValues();
			
			foreach (string unpickedValue in unpickedValues)
			{
				foreach (APickButtonStrategy pickButton in PickButtons)
				{
					ASlotSymbolStrategy slotSymbol = pickButton.SlotSymbol;
						
					if (slotSymbol != null && !pickButton.Picked)
					{
						Vector3 position = slotSymbol.SlotSymbolObject.transform.localPosition;
						position.z = this.UnpickedSlotSymbolZ;
						slotSymbol.SlotSymbolObject.transform.localPosition = position;
						
						foreach (APickerSubStrategy subStrategy in this.SubStrategies)
						{
							subStrategy.DisplayPickValue(slotSymbol, unpickedValue);
						}
						
						break;
					}
				}
			}
			
			foreach (APickButtonStrategy pickButton in PickButtons)
			{
				// Only buttons still active fade; the button picked earlier was already
				// deactivated by RevealPickValue, so it is left alone.
				if (pickButton.ButtonObject.activeInHierarchy)
				{
					StartCoroutine(GameObjectUtilities.Fade(pickButton.ButtonObject, PickRevealDuration, 1f, 0f));
				}
			}
			
			// Wait for all buttons to fade, then set them inactive
			yield return new WaitForSeconds(PickRevealDuration);
			
			foreach (APickButtonStrategy pickButton in PickButtons)
			{
				if (pickButton.ButtonObject.activeInHierarchy)
				{
					pickButton.ButtonObject.SetActive(false);
				}
			}
			
			yield return null;
		}

		/// <summary>
		/// Sub-strategies fill in the plaque text before it becomes visible; the plaque is then
		/// shrunk to scale 0, activated and tweened from 0.0 to 1.0 over AwardPlaqueScaleTime with
		/// the scale-up ease.
		/// </summary>
		public override IEnumerator ShowAwardPlaque()
		{
			foreach (APickerSubStrategy subStrategy in this.SubStrategies)
			{
				yield return StartCoroutine(subStrategy.SetAwardPlaqueMessages());
			}
			
			string[] parameters = {"0.0"};
			
			yield return StartCoroutine(this.AwardPlaque.SetLocalScale(parameters));
			
			parameters = new string[]{"true"};
			
			yield return StartCoroutine(this.AwardPlaque.SetActive(parameters));
			
			parameters = new string[]{
				this.AwardPlaqueScaleTime.ToString(),
				"0.0",
				"1.0",
				this.AwardPlaqueScaleUpEaseType
			};
			
			yield return StartCoroutine(this.AwardPlaque.TweenLocalScale(parameters));
		}
		
		/// <summary>
		/// Reverse of ShowAwardPlaque: the plaque shrinks from 1.0 to 0.0 first and is deactivated
		/// only after the tween, so it stays visible while shrinking.
		/// </summary>
		public override IEnumerator HideAwardPlaque()
		{
			string[] parameters = {
				this.AwardPlaqueScaleTime.ToString(),
				"1.0",
				"0.0",
				this.AwardPlaqueScaleDownEaseType
			};
			
			yield return StartCoroutine(this.AwardPlaque.TweenLocalScale(parameters));
			
			parameters = new string[]{"false"};
			
			yield return StartCoroutine(this.AwardPlaque.SetActive(parameters));
		}
		
		/// <summary>
		/// Starts from an empty string and lets each sub-strategy replace or keep it; with no
		/// sub-strategies the result is empty.
		/// </summary>
		public override string GetNextPickValue()
		{
			string pickValue = string.Empty;
			
			foreach (APickerSubStrategy subStrategy in SubStrategies)
			{
				pickValue = subStrategy.GetNextPickValue(pickValue);
			}
			
			return pickValue;
		}
		
		/// <summary>
		/// Each sub-strategy gets the list built so far and returns the list to hand on, so values
		/// from earlier sub-strategies come first.
		/// </summary>
		public override List<string> GetUnpickedValues()
		{
			List<string> unpickedValues = new List<string>();
			
			foreach (APickerSubStrategy subStrategy in SubStrategies)
			{
				unpickedValues = subStrategy.GetUnpickedValues(unpickedValues);
			}
			
			return unpickedValues;
		}

		/// <summary>
		/// The first parameter, if present, is parsed as seconds with invariant culture (for
		/// example "0.5" gives 0.5); with no parameters the wait is 0. The same array is passed on
		/// to every symbol's own Fade, and all fades run at once while this coroutine waits.
		/// </summary>
		public override IEnumerator FadeSymbols(string[] parameters)
		{
			float duration = 0f;
			
			if (parameters.Length > 0)
			{
				duration = float.Parse(parameters[0], CultureInfo.InvariantCulture);
			}

			foreach (APickButtonStrategy pickButton in this.PickButtons)
			{
				ASlotSymbolStrategy slotSymbol = pickButton.SlotSymbol;
				
				if (slotSymbol != null)
				{
					StartCoroutine(slotSymbol.Fade(parameters));
				}
			}

			yield return new WaitForSeconds(duration);
		}
		
		/// <summary>
		/// Claims are sent one sub-strategy at a time, each awaited before the next.
		/// </summary>
		public override IEnumerator SendPickClaimRequest()
		{
			foreach (APickerSubStrategy subStrategy in this.SubStrategies)
			{
				yield return StartCoroutine(subStrategy.SendPickClaimRequest());
			}
			
			yield return null;
		}
		
		public override IEnumerator ShowShroud()
		{
			if (this.Shroud != null)
			{
				this.Shroud.SetActive(true);
			}
			
			yield return null;
		}
		
		public override IEnumerator HideShroud()
		{
			if (this.Shroud != null)
			{
				this.Shroud.SetActive(false);
			}

			yield return null;
		}

		/// <summary>
		/// Buttons that already show a symbol stay disabled, so only unrevealed choices can be
		/// pressed again.
		/// </summary>
		public override void EnablePickButtons()
		{
			foreach (APickButtonStrategy pickButton in PickButtons)
			{
				if (pickButton.Picked == false)	
					pickButton.Enable();
			}
		}
		
		public override void DisablePickButtons()
		{
			foreach (APickButtonStrategy pickButton in PickButtons)
			{
				pickButton.Disable();
			}
		}
	}
}
