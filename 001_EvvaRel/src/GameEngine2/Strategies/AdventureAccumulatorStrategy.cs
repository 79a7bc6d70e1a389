/*
 * Drives the HUD meter that shows progress toward the current adventure quest node. It loads and
 * anchors the accumulator prefab, tints it from the adventure's UI config, and animates the
 * progress bar, indicator and milestone symbol when the accrued count reported for the node rises.
 * Init builds and places the meter and must finish before SecondaryInit, which subscribes to wager
 * changes and may show the minimum-bet popup; Clear removes that subscription. Each spin,
 * AccumulateAdventure sets the adapter's ShouldAccumulate flag, Accumulate then animates or fills
 * the meter, and ShowAdventureDialog opens the completion dialog, whose close path rebuilds the
 * meter for the next node. Update refreshes the timer banner's text and visibility every frame.
 * The methods share currentAccumulation, AccumulationTotal and the adapter's ShouldAccumulate and
 * PrepareCompletionDialog flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies {
	/// <summary>
	/// All adventure data comes through AdventureAdapter, which must be assigned before Init runs
	/// because Init and most later methods dereference it without a null check.
	/// </summary>
	public class AdventureAccumulatorStrategy : BaseAccumulatorStrategy {
		/**
		 * Protected 
		 */
		protected string milestoneSoundName = "SFX_quest_milestone_change";
		protected string introSparkleSoundName = "SFX_ui_intro_sparkle";
		protected string accumulationResetSoundName = "SFX_reels_anticipation";
		/// <summary>
		/// Dispatched after each progress animation in AnimateAdventureAccumulator; setting it to
		/// an empty string suppresses that sound.
		/// </summary>
		protected string accumulationAnimationSoundName = "SFX_ui_clickping_03";
		/// <summary>
		/// Read and written through the BundleName override, so BuildAndAnchorAdventureAccumulator
		/// loads the accumulator prefab from this bundle.
		/// </summary>
		protected string metaBundleName = "_meta/_adventurequest/adventure";
		/// <summary>
		/// InitWithAdventure loads the meter effect prefab at AccumulatorEffectPath from this
		/// bundle.
		/// </summary>
		protected string commonBundle = "main";
		/// <summary>
		/// Added to the bar's starting local position in Init to get the open position; e.g. a bar
		/// placed at (10, 5, 0) slides to (390, 5, 0) when shown.
		/// </summary>
		protected Vector3 openProgressPositionOffset = new Vector3(380, 0, 0);
		protected GameObject progressIndicatorIconObject;
		protected GameObject progressIndicatorObject;
		protected GameObject timerBannerObject;
		protected GameObject symbolFlyEffectPrefab;
		protected GameObject burstEffectPrefab;
		protected GameObject meterEffectPrefab;
		/// <summary>
		/// Both positions are computed once in Init; ShowBar tweens the bar toward
		/// openProgressPosition and HideBar back to closedProgressPosition.
		/// </summary>
		protected Vector3 openProgressPosition;
		protected Vector3 closedProgressPosition;
		protected ProgressBarController progressBarController;
		protected CustomUIObjectController accumulationSymbolController;
		/// <summary>
		/// Whole flash intervals left in the adventure, that is the seconds left divided by the
		/// config's flash frequency; UpdateTimerBannerVisiblity flashes the banner when a freshly
		/// computed count drops below this one.
		/// </summary>
		protected int lastTimerIntervalsRemaining;
		protected tk2dTextMesh timerText;
		protected bool adventureCompleted = false;
		/// <summary>
		/// True while RunAdventureAccumulation is animating, from just after the bar opens until it
		/// is hidden again.
		/// </summary>
		protected bool animationRunning = false;
		protected AdventureQuest currentAdventure;
		protected AAdventureAdapterStrategy adventureAdapter;
		/// <summary>
		/// Mirrors currentAccumulation whenever Init or a reset reloads the counters from node
		/// progress.
		/// </summary>
		protected int accumulatedProgress = 0;
		/// <summary>
		/// Last bet seen by HandleWagerChange; a bet that differs from it causes a recolor against
		/// the minimum bet.
		/// </summary>
		protected long currentBet;
		/// <summary>
		/// Written only by ToggleColorState; SecondaryInit reads it to decide whether to show the
		/// minimum-bet popup.
		/// </summary>
		protected bool meetsMinimumWager = false;
		/// <summary>
		/// Stays false until SecondaryInit ends, so the wager checks made during setup recolor the
		/// meter without ToggleColorState also raising a popup.
		/// </summary>
		protected bool hasCompletedInit = false;
		/// <summary>
		/// Ensures only one popup instance at a time; DisplayPopupAlert clears it after destroying
		/// the popup.
		/// </summary>
		protected bool isDisplayingPopup = false;

		/// <summary>
		/// Grey tint that ToggleColorState applies when the bet is under the minimum; the white
		/// ActiveColor leaves the sprites untinted.
		/// </summary>
		protected Color inactiveColor = new Color(150f / 255f, 150f / 255f, 150f / 255f, 1f); // 150, 150, 150
		protected Color activeColor = new Color(1f, 1f, 1f); // 255, 255, 255


		/**
		 * Properties
		 */
		public Vector3 OpenProgressPositionOffset {
			get {
				return this.openProgressPositionOffset;
			}
			set {
				this.openProgressPositionOffset = value;
			}
		}

		public AAdventureAdapterStrategy AdventureAdapter {
			get {
				return this.adventureAdapter;
			}
			set {
				this.adventureAdapter = value;
			}
		}

		public string MilestoneSoundName {
			get {
				return this.milestoneSoundName;
			}
			set {
				this.milestoneSoundName = value;
			}
		}

		public string IntroSparkleSoundName {
			get {
				return this.introSparkleSoundName;
			}
			set {
				this.introSparkleSoundName = value;
			}
		}

		public string AccumulationResetSoundName {
			get {
				return this.accumulationResetSoundName;
			}
			set {
				this.accumulationResetSoundName = value;
			}
		}

		public string AccumulationAnimationSoundName {
			get {
				return this.accumulationAnimationSoundName;
			}
			set {
				this.accumulationAnimationSoundName = value;
			}
		}

		public override string BundleName {
			get {
				return this.metaBundleName;
			}
			set {
				this.metaBundleName = value;
			}
		}

		public string CommonBundle {
			get {
				return this.commonBundle;
			}
			set {
				this.commonBundle = value;
			}
		}

		public int AccumulatedProgress {
			get {
				return this.accumulatedProgress;
			}
			set {
				this.accumulatedProgress = value;
			}
		}

		public long CurrentBet {
			get {
				return this.currentBet;
			}
			set {
				this.currentBet = value;
			}
		}

		public Color InactiveColor {
			get {
				return this.inactiveColor;
			}
			set {
				this.inactiveColor = value;
			}
		}

		public Color ActiveColor {
			get {
				return this.activeColor;
			}
			set {
				this.activeColor = value;
			}
		}

		/**
		 * Methods
		 */

		public override System.Collections.IEnumerator Init() {
			// The HUD gate reads visibleHUDItems from the main controller's current subview, cast
			// to GenericView.
			GenericView view = ViewManager.GetInstance().GetMainController().GetSubview() as GenericView;

			//Hold off if we aren't supposed to see this hud item
			if (view.visibleHUDItems.Contains("ADVENTURES") == false) {
				// Leaving here skips building the meter entirely, and currentAdventure keeps
				// whatever value it had before.
				yield break;
			}

			this.currentAdventure = this.AdventureAdapter.CurrentAdventure();
			// No meter is built when there is no adventure, the adventure has ended, or it is
			// already complete.
			bool noAdventure = this.currentAdventure == null || !this.AdventureAdapter.CurrentAdventureActive() || this.currentAdventure.IsComplete;
			if (noAdventure) {
				Trace.TraceWarning("[AdventureAccumulatorStrategy] Init: No Adventure Avaliable.");
				yield break;
			}

			// 1. Instantiate accumulator object
			yield return StartCoroutine(BuildAndAnchorAdventureAccumulator());

			yield return StartCoroutine(base.Init());
			// The counters are zeroed after the base Init and then loaded from node progress in
			// InitWithAdventure.
			this.AccumulationTotal = 0;
			this.currentAccumulation = 0;
			this.accumulatedProgress = 0;
			// Records the current bet so that the first HandleWagerChange compares against it.
			this.currentBet = SlotsMetaControllers.GetInstance().AdventureController.CurrentBet;

			if (this.currentAdventure != null) {
				// Polls once per frame until the adventure's UI config arrives, because
				// InitWithAdventure and the timer interval math dereference it.
				while (this.currentAdventure.UIConfig == null) {
					yield return null;
				}
			}

			// Captured before anything moves the bar, so the closed position is the prefab's own
			// placement and the open position is that plus the offset.
			this.openProgressPosition = this.progressBarController.transform.localPosition + this.OpenProgressPositionOffset;
			this.closedProgressPosition = this.progressBarController.transform.localPosition;
			this.progressBarController.transform.localPosition = this.closedProgressPosition;

			InitWithAdventure();

			// Cleared here and set only by SecondaryInit, so SecondaryInit must follow Init before
			// a later drop in the wager can raise the popup.
			this.hasCompletedInit = false;
			this.isDisplayingPopup = false;
		}

		/// <summary>
		/// Must run after Init, since it relies on currentAdventure and on the meter that Init
		/// built.
		/// </summary>
		public IEnumerator SecondaryInit() {
			/** 
			 * Setup our listeners and run restrictions checks; we need current config and adventure
			 * to be setup to accurately determine wheter or not ou tray button should show.
			 */
			if (this.currentAdventure != null && !this.currentAdventure.IsComplete && this.AdventureAdapter.CurrentAdventureActive()) {
				var adventureController = SlotsMetaControllers.GetInstance().AdventureController;
				// Called directly with null to evaluate the current bet before any wager event
				// arrives; hasCompletedInit is still false, so ToggleColorState raises no popup
				// and the check below decides instead.
				this.HandleWagerChange(null);
				GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.CHANGE_WAGER_COMPLETE, this.HandleWagerChange);
				yield return null;


				// Display popup warning user that current bet amount will not allow them to accumulate more adventure progress.
				bool displayMinimumWagerPopup = !this.meetsMinimumWager && adventureController.CurrentMinimumBet != -1;
				if (displayMinimumWagerPopup) {
					adventureController.DisplayAccumulatorPopup(HandlePopup);
				}
			}

			// Set whether or not the adventure branch ran, which lets later wager changes raise
			// the popup.
			this.hasCompletedInit = true;
			yield return null;
		}

		/// <summary>
		/// Rebuilds the meter for the next node after a completion: the counters come from
		/// CurrentNodeProgress, the symbol transition plays, both fills go to zero, and the bar,
		/// indicator, description and timer banner are hidden.
		/// </summary>
		protected void ResetAdventureAccumulator() {
			// The next node is the progress's current node (the collection's new state). The
			// adventure's NodeProgress still holds the finished node until the next node's progress
			// comes, as the completion dialog reads it.
			AdventureNodeProgress nodeProgress = this.currentAdventure.AdventureProgress.CurrentNodeProgress;
			currentAccumulation = Convert.ToInt32(nodeProgress.GoalAccrued);
			this.accumulatedProgress = this.currentAccumulation;

			accumulationTotal = Convert.ToInt32(nodeProgress.GoalTarget);
			// Both the field and the property are written; e.g. a next node at 3 of 20 gives
			// currentAccumulation 3 and AccumulationTotal 20.
			AccumulationTotal = accumulationTotal;
			// Started without being awaited, so the resets below run while the transition effect
			// is still playing.
			StartCoroutine(this.SetupAccumulatorForNewNode(true, true));

			SetMeterFillAmount(0.0f);
			progressBarController.SetProgressMeter(0.0f);
			SetProgressMeterText();

			// The cast applies before the division, so this is integer division: 3,600 seconds
			// left with a flash frequency of 300 gives 12 intervals.
			this.lastTimerIntervalsRemaining = (int) AdventureAdapter.CurrentAdventureTimeLeft().TotalSeconds / this.currentAdventure.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashFrequency;

			// Everything starts invisible; ShowBar fades the bar back in when progress next
			// animates.
			SetTextAlpha(this.descriptionTextObject.GetComponent<tk2dTextMesh>(), 0.0f);
			this.progressBarController.SetProgressBarAlpha(0.0f);
			this.progressIndicatorObject.SetActive(false);

			SetTimerBannerAlpha(0.0f);

			ToggleBarEffects(false);
		}

		/// <summary>
		/// If the bar is open, moving or locked, this only waits out any running transition;
		/// otherwise it enables the effects, slides the bar to the open position while fading it
		/// in, and awaits the base open.
		/// </summary>
		protected override IEnumerator ShowBar() {
			yield return null;
			if (barIsOpen || barInTransition || barLocked) {
				while (barInTransition) {
					yield return null;
				}
			} else {
				if (this.progressBarController != null && this.progressBarController.gameObject != null) {
					ToggleBarEffects(true);
					this.progressBarController.gameObject.transform.localPositionTo(TransitionTime, openProgressPosition, false);
					this.progressBarController.TweenProgressBarAlpha(1, this.TransitionTime);
					this.progressIndicatorObject.SetActive(true);
					yield return StartCoroutine(base.ShowBar());
				}
			}
		}

		/// <summary>
		/// Reverses ShowBar. The fade uses 60% of TransitionTime, so the bar is transparent before
		/// the slide ends; e.g. a 0.3 s fade during a 0.5 s slide.
		/// </summary>
		protected override void HideBar() {
			if (this.progressBarController != null && this.progressBarController.gameObject != null) {
				this.progressBarController.gameObject.transform.localPositionTo(TransitionTime, closedProgressPosition, false);
				this.progressBarController.TweenProgressBarAlpha(0, this.TransitionTime * 0.6f);
				this.progressIndicatorObject.SetActive(false);
				ToggleBarEffects(false);
				base.HideBar();
				// barIsOpen is cleared after the base HideBar has run.
				barIsOpen = false;
			}
		}

		/// <summary>
		/// Looks up every child the strategy drives by fixed hierarchy paths inside the prefab; a
		/// renamed or missing child makes the chained GetComponent or gameObject access throw a
		/// NullReferenceException.
		/// </summary>
		protected override void SetAccumulatorObjectReferences() {
            this.progressBarController = this.accumulatorObject.transform.FindChild("AccumulatorArm/ProgressBar").GetComponent<ProgressBarController>();
            this.progressIndicatorIconObject = this.accumulatorObject.transform.FindChild("AccumulatorArm/ProgressBar/ProgressIndicator/Symbol-CustomUISprite/Symbol").gameObject;
            this.progressIndicatorObject = this.accumulatorObject.transform.FindChild("AccumulatorArm/ProgressBar/ProgressIndicator").gameObject;
            this.accumulationSymbolController = this.accumulatorObject.transform.FindChild("AccumRoundel/Symbol-CustomUISprite/Symbol").GetComponent<CustomUIObjectController>();
            this.timerBannerObject = this.accumulatorObject.transform.FindChild("Timer").gameObject;
            this.timerText = this.accumulatorObject.transform.Find("Timer/Body/Text/TimerText").GetComponent<tk2dTextMesh>();

			// Appended to the base's effects list so they are switched together with the bar.
			this.effects.Add(this.accumulatorObject.transform.Find("AccumulatorArm/ProgressBar/Bubbles").GetComponent<ParticleSystem>());
			this.effects.Add(this.accumulatorObject.transform.Find("AccumulatorArm/ProgressBar/ProgressIndicator/Glow").GetComponent<ParticleSystem>());
			this.effects.Add(this.accumulatorObject.transform.Find("AccumulatorArm/ProgressBar/ProgressIndicator/Pulse").GetComponent<ParticleSystem>());

			this.roundelObject = this.accumulatorObject.transform.Find("AccumRoundel").gameObject;
			this.barObject = this.accumulatorObject.transform.Find("AccumulatorArm").gameObject;
			this.barFillObject = this.accumulatorObject.transform.Find("AccumulatorArm/Background/ArmFill").gameObject;
			this.barShadowObject = this.accumulatorObject.transform.Find("AccumulatorArm/Background/Shadow").gameObject;
			this.barCountFillObject = this.accumulatorObject.transform.Find("AccumulatorArm/Background").gameObject;
			this.meterObject = this.accumulatorObject.transform.Find("AccumulatorArm/MilestoneMeter").gameObject;
			this.meterFillObject = this.accumulatorObject.transform.Find("AccumulatorArm/MilestoneMeter/MeterFill").gameObject;
			this.meterWedgeObject = this.meterFillObject.GetComponent<WheelWedge>();
			this.descriptionTextObject = this.accumulatorObject.transform.Find("AccumulatorArm/MilestoneIndicatorText").gameObject;
		}

		/// <summary>
		/// A press closes an open, settled bar and opens the adventure's progress dialog; a bar
		/// that is mid-transition is left alone, but the dialog still opens.
		/// </summary>
		protected override void HandleAccumulatorPressed(BaseButton button) {
			if (accumulatorLocked) {
				return;
			}

			if (barIsOpen && !barInTransition) {
				HideBar();
			}

			this.currentAdventure.ShowProgressDialog(null, null, false);
		}

		protected IEnumerator BuildAndAnchorAdventureAccumulator() {
			// Anchors the prefab on the UI layer at the configured offset with z fixed at -150;
			// Enum.Parse throws if AnchorLocation is not the name of a NinePointAnchor.Location
			// value.
			yield return GameObjectUtilities.BuildAndAnchorGameObject(this.BundleName, this.AccumulatorAssetPath, (GameObject gob) => {
				if (gob != null) {
					this.accumulatorObject = gob;
					// need to destroy the added adventureQuestAccumulator instance and add those UI elements manually in Init of this class.
					GameObject.Destroy(this.accumulatorObject.gameObject.GetComponent<AdventureQuestAccumulator>());
					// Added to objectsToClear so the prefab is cleared along with the base
					// strategy's other objects.
					this.objectsToClear.Add(this.accumulatorObject);
				}
			}, (NinePointAnchor.Location)Enum.Parse(typeof(NinePointAnchor.Location), this.AttachToAnchorStrategy.AnchorLocation), new Vector3(this.AttachToAnchorStrategy.Offset.x, this.AttachToAnchorStrategy.Offset.y, -150f), GameObjectUtilities.LAYER.UI);
		}

		/// <summary>
		/// Hides the milestone symbol and, when showTransition is set and the adapter has a prefab,
		/// spawns three copies of the transition effect 0.05 s apart. After a further second it
		/// destroys them and shows the symbol with the adventure's accumulator image.
		/// </summary>
		protected IEnumerator SetupAccumulatorForNewNode(bool showTransition = true, bool playTransitionSound = true) {
			if (playTransitionSound) {
				var eventData = new SoundEventData();
				eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
				eventData.SoundName = this.MilestoneSoundName;
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
			}

			yield return null;

			this.accumulationSymbolController.gameObject.SetActive(false);

			// Transition symbol changing effect
			GameObject transitionPrefab = this.AdventureAdapter.GetMilestoneTransitionPrefab();
			if (transitionPrefab != null && showTransition) {
				GameObject transitionEffect1 = GameObject.Instantiate(transitionPrefab);
				// The 15-unit offsets place the three copies at the upper right, upper left and
				// below the symbol.
				transitionEffect1.transform.position = new Vector3(this.accumulationSymbolController.transform.position.x + 15, 
				                                                   this.accumulationSymbolController.transform.position.y + 15, 
				                                                   this.accumulationSymbolController.transform.position.z);

				yield return new WaitForSeconds(0.05f);

				GameObject transitionEffect2 = GameObject.Instantiate(transitionPrefab);
				transitionEffect2.transform.position = new Vector3(this.accumulationSymbolController.transform.position.x - 15, 
				                                                   this.accumulationSymbolController.transform.position.y + 15, 
				                                                   this.accumulationSymbolController.transform.position.z);

				yield return new WaitForSeconds(0.05f);

				GameObject transitionEffect3 = GameObject.Instantiate(transitionPrefab);
				transitionEffect3.transform.position = new Vector3(this.accumulationSymbolController.transform.position.x, 
				                                                   this.accumulationSymbolController.transform.position.y - 15, 
				                                                   this.accumulationSymbolController.transform.position.z);

				// The first copy lives about 1.1 s and the last about 1 s before all three are
				// destroyed together.
				yield return new WaitForSeconds(1);
				GameObject.Destroy(transitionEffect1);
				GameObject.Destroy(transitionEffect2);
				GameObject.Destroy(transitionEffect3);
			}
			
			this.accumulationSymbolController.gameObject.SetActive(true);
			this.accumulationSymbolController.SetupController(this.currentAdventure.UIConfig.AccumulatorImage, "main");
		}

		protected void InitWithAdventure() {
			// meterEffectPrefab is set only when this callback runs.
			AssetBundleManager.GetAssetFromBundle<GameObject>(this.CommonBundle,
			                                                  AccumulatorEffectPath,
			                                                  delegate(GameObject prefab) {
				this.meterEffectPrefab = prefab;
			},
			                                                  true,
			                                                  false,
			                                                  false,
			                                                  true);

			// The meter's node is the progress's current node: after a collection the adventure's
			// NodeProgress still holds the finished node (see ResetAdventureAccumulator).
			AdventureNodeProgress nodeProgress = this.currentAdventure.AdventureProgress.CurrentNodeProgress;
			// Missing node progress yields 0 of 0 for both counters.
			bool validNodeProgress = nodeProgress != null;
			bool isComplete = this.currentAdventure.IsComplete;
			this.currentAccumulation = validNodeProgress ? Convert.ToInt32(nodeProgress.GoalAccrued) : 0;
			this.accumulatedProgress = this.currentAccumulation;

			this.accumulationTotal = validNodeProgress ? Convert.ToInt32(nodeProgress.GoalTarget) : 0;
			this.AccumulationTotal = this.accumulationTotal;

			// A complete adventure is shown as 1 of 1, so the meter reads full.
			if (isComplete) {
				this.currentAccumulation = 1;
				this.accumulationTotal = 1;
				this.AccumulationTotal = 1;
			}

			// Frame colors are applied before the symbol transition starts.
			SetupAccumulatorWithAdventureConfig(this.currentAdventure.UIConfig);
			StartCoroutine(SetupAccumulatorForNewNode(true, true));

			// e.g. 3 accrued of 12 fills the meter and progress bar to 0.25; a complete adventure
			// fills both to 1.
			float meterFill = isComplete ? 1.0f : (currentAccumulation / (float)accumulationTotal);
			SetMeterFillAmount(meterFill);
			progressBarController.SetProgressMeter(meterFill);
			SetProgressMeterText();

			// Seeds the interval count the same way as ResetAdventureAccumulator, so the first
			// Update does not flash unless a boundary has really been crossed.
			this.lastTimerIntervalsRemaining = (int) AdventureAdapter.CurrentAdventureTimeLeft().TotalSeconds / this.currentAdventure.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashFrequency;

			SetTextAlpha(this.descriptionTextObject.GetComponent<tk2dTextMesh>(), 0.0f);
			this.progressBarController.SetProgressBarAlpha(0.0f);

			this.progressIndicatorObject.SetActive(false);

			SetTimerBannerAlpha(0.0f);

			ToggleBarEffects(false);
		}

		/// <summary>
		/// Tints the meter, arm, roundel and crescent with the frame color, the arm fill with the
		/// fill color and the roundel background with the circle color, all from the "main" bundle.
		/// </summary>
		protected void SetupAccumulatorWithAdventureConfig(AdventureQuestUIConfig config) {
			var customUIObjects = this.meterObject.GetComponent<CustomUIObjectController>();
			customUIObjects.SetupController(config.AccumulatorConfig.AccumulatorFrameColor, "main");
			customUIObjects = this.barObject.GetComponent<CustomUIObjectController>();
			customUIObjects.SetupController(config.AccumulatorConfig.AccumulatorFrameColor, "main");
			customUIObjects = this.roundelObject.GetComponent<CustomUIObjectController>();
			customUIObjects.SetupController(config.AccumulatorConfig.AccumulatorFrameColor, "main");
			customUIObjects = this.accumulatorObject.transform.Find("AccumRoundel/RoundelCrescent").GetComponent<CustomUIObjectController>();
			customUIObjects.SetupController(config.AccumulatorConfig.AccumulatorFrameColor, "main");
			customUIObjects = this.barFillObject.GetComponent<CustomUIObjectController>();
			customUIObjects.SetupController(config.AccumulatorConfig.AccumulatorArmFillColor, "main");
			customUIObjects = this.accumulatorObject.transform.Find("AccumRoundel/Background").GetComponent<CustomUIObjectController>();
			customUIObjects.SetupController(config.AccumulatorConfig.AccumulatorCircleBGColor, "main");
		}

		/// <summary>
		/// Sets the banner's alpha at once. The text uses its material's _Alpha shader property
		/// when that exists and tk2d text alpha otherwise, and the background and pointer sprites
		/// have their color alpha replaced.
		/// </summary>
		protected void SetTimerBannerAlpha(float alpha) {
			var mesh = this.timerText.gameObject;
			bool meshFound = mesh != null && mesh.GetComponent<Renderer>() != null;
			// Reading Renderer.material gives this renderer its own material instance, so the
			// _Alpha change affects only this text.
			var renderer = meshFound ? mesh.GetComponent<Renderer>() : null;
			bool materialFound = meshFound && renderer.material != null;
			var material = materialFound ? renderer.material : null;

			if (material != null && material.HasProperty("_Alpha")) {
				material.SetFloat("_Alpha", alpha);
			} else {
				tk2dSpriteUtils.SetTextAlpha(this.timerText, alpha);
			}

			var sprite = this.accumulatorObject.transform.Find("Timer/Body/Background").GetComponent<tk2dBaseSprite>();
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
			sprite = this.accumulatorObject.transform.Find("Timer/Body/Pointer").GetComponent<tk2dSprite>();
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
		}

		/// <summary>
		/// Treats the banner as visible only when the background alpha is exactly 1, so a banner
		/// partway through a fade reads as hidden.
		/// </summary>
		protected bool IsTimerBannerVisible() {
			tk2dBaseSprite sprite = this.accumulatorObject.transform.Find("Timer/Body/Background").GetComponent<tk2dBaseSprite>();
			bool visible = sprite.color.a == 1.0f;
			return visible;
		}

		protected void UpdateTimerBannerVisiblity() {
			TimeSpan totalRemaining = AdventureAdapter.CurrentAdventureTimeLeft();
			bool shouldFlash = false;

			if (this.currentAdventure != null && this.currentAdventure.UIConfig != null) {
				// Recomputed on every Update; e.g. with a 300 s frequency, going from 3,601 to
				// 3,599 seconds left drops the count from 12 to 11 and triggers one flash.
				int currentIntervalsRemaining = (int)AdventureAdapter.CurrentAdventureTimeLeft().TotalSeconds / this.currentAdventure.UIConfig.AdventureAccumulatorConfig.AccumulatorQuestTimerFlashFrequency;

				if (currentIntervalsRemaining < lastTimerIntervalsRemaining) {
					shouldFlash = true;
				}

				this.lastTimerIntervalsRemaining = currentIntervalsRemaining;

				if (AdventureAdapter.CurrentAdventureActive()) {
					// Inside the show threshold the banner is held fully visible on every call;
					// outside it, the banner only flashes when an interval boundary is crossed.
					if (totalRemaining.TotalSeconds <= this.currentAdventure.UIConfig.AdventureAccumulatorConfig.AccumulatorQuestTimerShowThreshold) {
						SetTimerBannerAlpha(1.0f);
					} else if (shouldFlash) {
						SetTimerBannerAlpha(1.0f);
						// A flash shows the banner fully, then TweenTimerBannerAlpha waits 80% of
						// the flash length and fades it out over the rest.
						StartCoroutine(TweenTimerBannerAlpha(0.0f, this.currentAdventure.UIConfig.AdventureAccumulatorConfig.AccumulatorQuestTimerFlashLength));
					}
				} else {
					// Time elapsed since the adventure's end date, using the local UTC clock plus
					// the value from the adapter's AdventureServerTime.
					TimeSpan timeFromEnd = DateTime.UtcNow + AdventureAdapter.AdventureServerTime() - this.currentAdventure.EndDate;
					if (timeFromEnd.TotalSeconds > this.currentAdventure.UIConfig.AdventureAccumulatorConfig.AccumulatorQuestTimerShowAfterOver && IsTimerBannerVisible()) {
						StartCoroutine(TweenTimerBannerAlpha(0.0f, this.currentAdventure.UIConfig.AdventureAccumulatorConfig.AccumulatorQuestTimerFlashLength));
					}

					// This second check fades the banner once elapsed time is within 15 seconds of
					// the AccumulatorQuestTimerRemove mark.
					if (timeFromEnd.TotalSeconds > this.currentAdventure.UIConfig.AdventureAccumulatorConfig.AccumulatorQuestTimerRemove - 15 && IsTimerBannerVisible()) {
						StartCoroutine(TweenTimerBannerAlpha(0.0f, this.currentAdventure.UIConfig.AdventureAccumulatorConfig.AccumulatorQuestTimerFlashLength));
					}
				}
			}
		}

		/// <summary>
		/// Writes a two-line label: completion text, the adapter's remaining-time string while
		/// active, or the expired text.
		/// </summary>
		protected void UpdateTimerBannerText() {
			if (adventureCompleted) {
				tk2dTextMeshUtils.SetText(this.timerText, "ADVENTURE\nCOMPLETE");
			} else {
				if (AdventureAdapter.CurrentAdventureActive()) {
					tk2dTextMeshUtils.SetText(this.timerText, "ENDS IN:\n" + AdventureAdapter.CurrentAdventureTimeLeftString());
				} else {
					tk2dTextMeshUtils.SetText(this.timerText, "ADVENTURE\nEXPIRED");
				}
			}
		}

		/// <summary>
		/// Builds the label from NodeProgress: e.g. 7 accrued of 10 gives "7 of 10", a complete
		/// adventure gives "COMPLETE", and missing node progress gives "0 of 0".
		/// </summary>
		protected void SetProgressMeterText() {
			bool validNodeProgress = this.currentAdventure.NodeProgress != null;
			bool isComplete = this.currentAdventure.IsComplete;
			int progress = validNodeProgress ? Convert.ToInt32(this.currentAdventure.NodeProgress.GoalAccrued) : 0;
			int target = validNodeProgress ? Convert.ToInt32(this.currentAdventure.NodeProgress.GoalTarget) : 0;
			string progressDescription = isComplete ? "COMPLETE" : String.Format("{0} of {1}", progress, target);

			SetDescriptionText(progressDescription);
		}

		/// <summary>
		/// Chains the completion flow. Collecting triggers the adapter's collection elements;
		/// closing waits 0.25 s, then plays the node-complete effect, resets the base accumulator,
		/// rechecks the wager and rebuilds the meter for the next node.
		/// </summary>
		protected void PrepareCompletionDialog() {
			Action onComplete = () => {
				this.ShowCompleteOnCloseEffects();
				this.ResetAdventureAccumulator();
			};

			Action onClosed = () => {
				StartCoroutine(
					this.DelayAction(0.25f,
					                 onComplete: onComplete
					)
				);
			};
			
			Action onCollect = () => {
				AdventureAdapter.TriggerCollectionElements();
			};
			
			this.ShowCompletionDialog(onClosed, onCollect);
		}

		/// <summary>
		/// Subtracts Time.fixedDeltaTime once per rendered frame; e.g. 0.25 with a 0.02 fixed step
		/// takes 13 frames before onComplete runs.
		/// </summary>
		protected IEnumerator DelayAction(float delay, Action onComplete = null) {
			float countDown = delay;
			while (countDown > 0) {
				countDown -= Time.fixedDeltaTime;
				yield return null;
			}

			if (onComplete != null) {
				onComplete();
			}
			yield return null;
		}

		protected void ShowCompletionDialog(Action onComplete = null, Action onCollect = null) {
			// When AutoSpinsRemaining is non-zero, the adapter's AutoDismissDialog coroutine is
			// started for this adventure right after the dialog opens.
			bool dismissTaskbarDialog = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("AutoSpinsRemaining", 0) != 0;
			this.currentAdventure.ShowCompletionDialog(onComplete, onCollect, false);
			if (dismissTaskbarDialog) {
				StartCoroutine(this.AdventureAdapter.AutoDismissDialog(this.currentAdventure));
			}
		}

		protected void ShowCompleteOnCloseEffects(Action onComplete = null) {
			this.AdventureAdapter.PlayNodeCompleteEffect();
			// Adjust our accumulation to the servers progress
			this.AdventureAdapter.CurrentAdventureAccumulation = 0;
			// The base ResetAccumulator runs as its own coroutine and is not awaited, so the wager
			// check below runs immediately.
			StartCoroutine(this.ResetAccumulator());

			// Need to check the meter fill bar after game closes, since server may be out of sync
			HandleWagerChange(null);

			if (onComplete != null) {
				onComplete();
			}
		}

		/// <summary>
		/// Holds the current alpha for 80% of time, then fades the text, background and pointer
		/// together over the last 20%; e.g. a 2 s flash stays up 1.6 s and fades over 0.4 s. The
		/// fades are started, not awaited.
		/// </summary>
		protected IEnumerator TweenTimerBannerAlpha(float alpha, float time) {
			yield return new WaitForSeconds(time * 0.8f);
			if (this.timerText.gameObject.GetComponent<Renderer>().material.HasProperty("_Alpha")) {
				StartCoroutine(tk2dSpriteUtils.ShaderBasedAlphaTweenTo(this.timerText, alpha, time * 0.2f));
			} else {
				StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(this.timerText, alpha, time * 0.2f));
			}

			tk2dBaseSprite sprite = this.accumulatorObject.transform.Find("Timer/Body/Background").GetComponent<tk2dBaseSprite>();
			StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(sprite, alpha, time * 0.2f));
			sprite = this.accumulatorObject.transform.Find("Timer/Body/Pointer").GetComponent<tk2dSprite>();
			StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(sprite, alpha, time * 0.2f));
		}

		protected IEnumerator TweenIndicatorPosition(float percentPos, float duration) {
			yield return null;

			// Targets percentPos of the meter's pixel width along x, e.g. 0.5 on a 400-pixel meter
			// lands at x 200, with z set to -1.
			GoTween position = this.progressIndicatorObject.transform.localPositionTo(duration, new Vector3(percentPos * progressBarController.MeterPixelWidth, 0, -1), false);
			position.easeType = GoEaseType.Linear;
			position.play();
			yield return position.waitForCompletion();
		}

		/// <summary>
		/// Sets the description to "n of goal" while below the total or "Goal Complete!" at it,
		/// flashes the meter three times, then after 0.2 s moves the indicator and the fill to
		/// currentAccumulation / AccumulationTotal over 0.35 s.
		/// </summary>
		protected IEnumerator AnimateAdventureAccumulator(int toCollect) {
			if (currentAccumulation < AccumulationTotal) {
				int goal = Convert.ToInt32(currentAdventure.NodeProgress.GoalTarget);
				int toDisplay = Convert.ToInt32(this.currentAdventure.NodeProgress.GoalAccrued);
				string description = String.Format("{0} of {1}", toDisplay, goal);
				SetDescriptionText(description);
			} else {
				SetDescriptionText("Goal Complete!");
			}
			
			StartCoroutine(progressBarController.coFlashMeter(3, 0.5f));
			yield return new WaitForSeconds(0.2f);

		
			float newPercentage = currentAccumulation / (float)AccumulationTotal;
			StartCoroutine(TweenIndicatorPosition(newPercentage, 0.35f));
			 // Only the meter tween is awaited; the indicator tween runs alongside it with the
			 // same duration.
			 yield return StartCoroutine(progressBarController.TweenMeterProgress(newPercentage, 0.35f));

			if (AccumulationAnimationSoundName != string.Empty) {
				var eventData = new SoundEventData();
				eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
				eventData.SoundName = this.AccumulationAnimationSoundName;
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
			}

			yield return new WaitForSeconds(0.15f);
		}

		protected IEnumerator ShowSymbolEffect() {
			if (!this.AdventureAdapter.CurrentAdventureActive()) {
				yield break;
			}

			AdventureQuestController adventureController = SlotsMetaControllers.GetInstance() != null ? SlotsMetaControllers.GetInstance().AdventureController : null;
			// With no controller, canAccumulate is false, which skips both the accumulation
			// animation and the collection fill.
			bool canAccumulate = adventureController != null ? adventureController.IsInViableBet : false;

			// Only run animation if we are not collecting an adventure.
			if (this.AdventureAdapter != null && this.AdventureAdapter.ShouldAccumulate && this.accumulatorObject != null && canAccumulate) {
				yield return StartCoroutine(RunAdventureAccumulation());
			} else if (this.AdventureAdapter != null && !this.AdventureAdapter.ShouldAccumulate && this.accumulatorObject != null) {
				// This means we are collecting our reward and should just fill our meter. 
				int progress = Convert.ToInt32(currentAdventure.NodeProgress.GoalAccrued);
				int target = Convert.ToInt32(currentAdventure.NodeProgress.GoalTarget);
				// e.g. 10 of 10 gives 1.0; the fill only animates when this differs from
				// currentMeterFill and the bet is viable.
				float percent = progress / (float)target;

				if (this.currentMeterFill != percent && canAccumulate) {
					yield return StartCoroutine(SetMeterFillToAmount(percent));
				} else {
					yield return null;
				}
			}

			// A pending completion dialog adds a 1.5 s pause before this coroutine returns.
			if (this.AdventureAdapter.PrepareCompletionDialog) {
				yield return new WaitForSeconds(1.5f);
			}
		}

		/// <summary>
		/// Shrinks the accumulator to 94% over half of totalTime, then springs back to full scale
		/// over the other half; e.g. 0.4 s gives two 0.2 s tweens.
		/// </summary>
		protected IEnumerator BounceAccumulator(float totalTime) {
			var bounceShrink = this.accumulatorObject.transform.scaleTo(totalTime / 2, new Vector3(0.94f, 0.94f, 0.94f), false);
			bounceShrink.easeType = GoEaseType.BackInOut;
			bounceShrink.play();
			yield return StartCoroutine(bounceShrink.waitForCompletion());

			var bounceGrow = this.accumulatorObject.transform.scaleTo(totalTime / 2, Vector3.one, false);
			bounceGrow.easeType = GoEaseType.BackOut;
			bounceGrow.play();
			yield return StartCoroutine(bounceGrow.waitForCompletion());
		}
		
		protected IEnumerator RunAdventureAccumulation() {
			AdventureQuest adventure = this.AdventureAdapter.CurrentAdventure();
			int currentProgress = Convert.ToInt32(adventure.NodeProgress.GoalAccrued);

			// Shared events are not valid after they have expired
			if (!AdventureAdapter.CurrentAdventureActive()) {
				yield break;
			}

			// No changes from server since last update; Bail.
			if (currentProgress == currentAccumulation) {
				Trace.TraceInformation("NO PROGRESS, BREAKING OUT OF COROUTINE");
				yield break;
			}

			// e.g. node progress 7 with the meter at 4 gives toCollect 3; node progress below the
			// meter's count exits without animating.
			int toCollect = currentProgress - currentAccumulation;

			if (toCollect < 0) {
				yield break;
			}

			yield return StartCoroutine(ShowBar());
			bool shouldHideBar = true;
			this.animationRunning = true;

			// The new count is stored, and mirrored to the adapter, before animating, because
			// AnimateAdventureAccumulator and the fill read currentAccumulation.
			this.currentAccumulation = currentProgress;
			this.AdventureAdapter.CurrentAdventureAccumulation = this.currentAccumulation;
			yield return StartCoroutine(AnimateAdventureAccumulator(toCollect));
			yield return StartCoroutine(SetMeterFillToAmount(currentAccumulation / (float)this.AccumulationTotal));
			yield return null;

			if (shouldHideBar) {
				yield return new WaitForSeconds(0.5f);
				HideBar();
				this.animationRunning = false;

				// The tracker text is built from the goal type, e.g. "dospins" gives SPIN, the
				// formatted total, then TIMES.
				string verb = string.Empty;
				string objectType = string.Empty;
				string targetGoal = string.Empty;
				string minBet = string.Empty;
				string goal = currentAdventure.NodeProgress.GoalType;

				var verbAndObject = this.ExtractVerbAndObjectFromGoalType(goal);
				verb = verbAndObject.Key;
				objectType = verbAndObject.Value;

				// The target stays blank when the node progress is 0.
				if (currentProgress > 0) {
					targetGoal = NumberFormatter.FormatNumber(this.AccumulationTotal, NumberFormatter.FORMATTING.SHORT, 2);
				}

				// A node with a positive MinimumWager adds a BETTING clause whose amount ends in
				// "+".
				if (currentAdventure.NodeProgress.MinimumWager > 0) {
					minBet = NumberFormatter.FormatNumber(this.AccumulationTotal, NumberFormatter.FORMATTING.SHORT, 2) + "+";
				}

				var goalText = string.IsNullOrEmpty(minBet) ? String.Format("{0} {1} {2}", verb, targetGoal, objectType) : String.Format("{0} {1} {2} BETTING {3}", verb, targetGoal, objectType, minBet);

				currentAdventure.Tracker.NodeAccrued(string.Empty,
				                                     goal,
				                                     goalText,
				                                     currentAdventure.NodeProgress.NodeIndex,
				                                     currentAdventure.AdventureId);
			}
	
			// Only an exact match with the total resets the meter for the next node.
			if (currentProgress == this.AccumulationTotal) {
				ResetAdventureAccumulator();
			}
		
			yield return null;
		}

		/// <summary>
		/// Maps a goal type, compared in lower case, to a verb and an object for the tracker text.
		/// Variant spellings of the 10x and 5x win types share one label, and an unknown type
		/// becomes its upper-cased name with "TIMES", e.g. "bonus" gives BONUS and TIMES.
		/// </summary>
		protected KeyValuePair<string, string> ExtractVerbAndObjectFromGoalType(string goalType) {
			var verbAndObject = new KeyValuePair<string, string>();

			switch (goalType.ToLowerInvariant()) {
			case ("dospins"):
				verbAndObject = new KeyValuePair<string, string>("SPIN", "TIMES");
				break;
			case ("wins"):
				verbAndObject = new KeyValuePair<string, string>("GET", "WINS");
				break;
			case ("get10xwins"):
				verbAndObject = new KeyValuePair<string, string>("GET", "10X WINS");
				break;
			case ("10xwins"):
				verbAndObject = new KeyValuePair<string, string>("GET", "10X WINS");
				break;
			case ("x10wins"):
				verbAndObject = new KeyValuePair<string, string>("GET", "10X WINS");
				break;
			case ("get5xwins"):
				verbAndObject = new KeyValuePair<string, string>("GET", "5X WINS");
				break;
			case ("5xwins"):
				verbAndObject = new KeyValuePair<string, string>("GET", "5X WINS");
				break;
			case ("x5wins"):
				verbAndObject = new KeyValuePair<string, string>("GET", "5X WINS");
				break;
			case ("winchips"):
				verbAndObject = new KeyValuePair<string, string>("WIN", "CHIPS");
				break;
			case ("earnxp"):
				verbAndObject = new KeyValuePair<string, string>("EARN", "XP");
				break;
			case ("earnlp"):
				verbAndObject = new KeyValuePair<string, string>("EARN", "LP");
				break;
			case ("jackpotframes"):
				verbAndObject = new KeyValuePair<string, string>("COLLECT", "JACKPOT FRAMES");
				break;
			case ("jackpot frames"):
				verbAndObject = new KeyValuePair<string, string>("COLLECT", "JACKPOT FRAMES");
				break;
			default:
				verbAndObject = new KeyValuePair<string, string>(goalType.ToUpperInvariant(), "TIMES");
				break;
			}
		
			return verbAndObject;
		}

		/// <summary>
		/// Sets the adapter's ShouldAccumulate before the spin's animation. Nothing is done when
		/// there is no adventure or an active one is already complete, and the flag is left as it
		/// was when the bet is not viable.
		/// </summary>
		public void AccumulateAdventure() {
			if ((this.AdventureAdapter.CurrentAdventure() == null) ||
				(this.AdventureAdapter.CurrentAdventure() != null && this.AdventureAdapter.CurrentAdventure().IsComplete && this.AdventureAdapter.CurrentAdventureActive())) {
				return;
			}

			AdventureQuest adventure = this.AdventureAdapter.CurrentAdventure();
			AdventureQuestController adventureController = SlotsMetaControllers.GetInstance() != null ? SlotsMetaControllers.GetInstance().AdventureController : null;

			// Need to determine if we will accumulate or collect before running animation
			if (adventureController.IsInViableBet) {
				// The adventure decides by comparing its progress with the meter's
				// currentAccumulation.
				this.AdventureAdapter.ShouldAccumulate = adventure.HasAccumlationToDisplay(this.currentAccumulation);
			}
		}

		/// <summary>
		/// Reloads currentAdventure from the adapter on every call, so a newly current adventure is
		/// picked up, then awaits ShowSymbolEffect.
		/// </summary>
		public override IEnumerator Accumulate() {
			if (this.AdventureAdapter.CurrentAdventure() == null || !this.AdventureAdapter.CurrentAdventureActive()) {
				yield break;
			}

			this.currentAdventure = this.AdventureAdapter.CurrentAdventure();
			if (this.currentAdventure != null) {
				yield return StartCoroutine(this.ShowSymbolEffect());
			}
		}

		public virtual IEnumerator ShowAdventureDialog() {
			if (!this.AdventureAdapter.CurrentAdventureActive()) {
				yield break;
			}

			this.currentAdventure = this.AdventureAdapter.CurrentAdventure();

			if (this.currentAdventure != null) {
				// The dialog needs both the adapter's pending flag and a non-null
				// CreditsToCollect.
				if (this.AdventureAdapter.PrepareCompletionDialog && this.currentAdventure.CreditsToCollect != null) {
					// The flag is cleared before the dialog is prepared, so a second call for the
					// same completion does nothing.
					this.AdventureAdapter.PrepareCompletionDialog = false;
					this.PrepareCompletionDialog();
				}
			}

			yield return null;
		}

		public override IEnumerator CloseTray() {
			if (!this.AdventureAdapter.CurrentAdventureActive()) {
				yield break;
			}

			// Hides the bar without waiting for its slide to finish.
			HideBar();
			yield return null;
		}

		public override IEnumerator Clear() {
			// SecondaryInit's listener would otherwise outlive the meter that Clear destroys.
			GE2GameManager.GetInstance().Events.UnRegisterEvent(CoreEvents.CHANGE_WAGER_COMPLETE, this.HandleWagerChange);
			// Clear contains no yield, so the unregister runs as soon as Clear is called, before
			// the caller starts iterating the base enumerator.
			return base.Clear();
		}

		/// <summary>
		/// Tints the arm, fill, count background, shadow, roundel and milestone symbol white when
		/// value is true and grey otherwise, and records value in meetsMinimumWager. After
		/// SecondaryInit, a false value also shows the minimum-bet popup.
		/// </summary>
		private void ToggleColorState(bool value) {
			var board = this.barObject.GetComponent<tk2dSlicedSprite>();
			var progressBar = this.barFillObject.GetComponent<tk2dSlicedSprite>();
			var countFill = this.barCountFillObject.GetComponent<tk2dSlicedSprite>();
			var shadow = this.barShadowObject.GetComponent<tk2dSlicedSprite>();
			var roundel = this.accumulatorObject.transform.Find("AccumRoundel").GetComponent<tk2dSprite>();
			var milestone = accumulationSymbolController.GetComponent<SpriteRenderer>();
			
			if (value) {
				board.color = ActiveColor;
				progressBar.color = ActiveColor;
				countFill.color = ActiveColor;
				shadow.color = ActiveColor;
				roundel.color = ActiveColor;
				milestone.color = ActiveColor;
			} else {
				board.color = InactiveColor;
				progressBar.color = InactiveColor;
				countFill.color = InactiveColor;
				shadow.color = InactiveColor;
				roundel.color = InactiveColor;
				milestone.color = InactiveColor;
			}

			this.meetsMinimumWager = value;

			if (this.hasCompletedInit && !this.meetsMinimumWager) {
				AdventureQuestController adventureController = SlotsMetaControllers.GetInstance().AdventureController;
				// Any minimum of 0 or more counts here; -1 means there is none.
				bool displayMinimumWagerPopup = adventureController.CurrentMinimumBet > -1;

				if (displayMinimumWagerPopup) {
					adventureController.DisplayAccumulatorPopup(HandlePopup);
				}
			}
		}

		/// <summary>
		/// A request that arrives while a popup is up is dropped; a new popup is parented to the
		/// accumulator at its origin.
		/// </summary>
		private void HandlePopup(GameObject popupPrefab) {
			if (!this.isDisplayingPopup) {
				this.isDisplayingPopup = true;
				GameObject popup = GameObject.Instantiate(popupPrefab);
				popup.transform.SetParent(this.accumulatorObject.transform);
				popup.transform.localPosition = Vector3.zero;
				StartCoroutine(DisplayPopupAlert(popup));
			}
		}

		private IEnumerator DisplayPopupAlert(GameObject popup) {
			var popupMessage = popup.GetComponent<AdventurePopupMessage>();
			var bubbleBounds = popupMessage.DialogBubble.bounds;
			// Normalize values for easier math
			var minX = (bubbleBounds.min.x > 0) ? bubbleBounds.min.x : bubbleBounds.min.x * -1;
			var maxX = (bubbleBounds.max.x > 0) ? bubbleBounds.max.x : bubbleBounds.max.x * -1;
			var minY = (bubbleBounds.min.y > 0) ? bubbleBounds.min.y : bubbleBounds.min.y * -1;
			var maxY = (bubbleBounds.max.y > 0) ? bubbleBounds.max.y : bubbleBounds.max.y * -1;

			// Determine deltas for x
			var xOffset = (maxX >= minX) ? (maxX - minX) * 0.5f : (minX - maxX) * 0.5f;
			var yOffset = (maxY >= minY) ? (maxY - minY) * 0.25f : (minY - maxY) * 0.25f;

			var currentPosition = popupMessage.transform.localPosition;
			popupMessage.transform.localPosition = new Vector3(currentPosition.x - xOffset, currentPosition.y - yOffset, currentPosition.z);

			// The popup is destroyed and the guard cleared only after DisplayMessage finishes.
			yield return StartCoroutine(popupMessage.DisplayMessage("YOU NEED TO BET OVER THE MINIMUM TO CONTINUE YOUR ADVENTURE"));
			GameObject.Destroy(popupMessage.gameObject);
			this.isDisplayingPopup = false;
			yield return null;
		}

		/// <summary>
		/// Recolors the meter for the current bet. It does nothing when there is no controller or
		/// when the adventure is complete or inactive.
		/// </summary>
		protected void HandleWagerChange(object eventData) {
			var adventureController = SlotsMetaControllers.GetInstance().AdventureController;

			if (adventureController != null && !this.currentAdventure.IsComplete && this.AdventureAdapter.CurrentAdventureActive()) {
				int minimumBet = adventureController.CurrentMinimumBet;

				// A changed bet is compared directly with the minimum; e.g. a bet of 500 against a
				// minimum of 1,000 greys the meter, and 1,000 or more lights it.
				if (this.currentBet != adventureController.CurrentBet) {
					this.currentBet = adventureController.CurrentBet;
					// The bet is compared as a long, so bets above int.MaxValue are handled.
					long currentBet = this.currentBet;
					ToggleColorState(currentBet >= minimumBet);
				} else {
					long currentBet = this.currentBet;
					// With an unchanged bet, a minimum of -1 greys the meter.
					if (minimumBet != -1 ) {
						ToggleColorState(currentBet >= minimumBet);
					} else {
						ToggleColorState(false);
					}
				}
			}
		}

		public void Update() {
			// Only update the timer banner if shared event is active and valid
			if (this.currentAdventure != null && this.timerText != null && this.AdventureAdapter.CurrentAdventureActive()) {
				// Runs every frame; the text is written before visibility is updated, so a banner
				// that appears already shows the current time.
				UpdateTimerBannerText();
				UpdateTimerBannerVisiblity();
			}
		}
	}
}
