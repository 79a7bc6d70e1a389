/*
 * Drives a HUD accumulator, made of a roundel and a slide-out arm holding a progress bar, a
 * milestone meter, description text and a timer banner, that shows progress toward either a
 * symbol-collecting quest or an adventure node goal. Awake caches the child objects by hierarchy
 * path and collapses the arm to its closed pose. InitWithQuest or InitWithAdventure then stores
 * the source, and SetupAccumulator picks a flow by which of currentQuest and currentAdventure is
 * set. Each Accumulate call routes to AccumulateForQuest or AccumulateForAdventure, which open the
 * bar, tween the meter, fire analytics and reset for the next goal once one completes. Update
 * keeps the timer banner's text and alpha in step with the quest controller's remaining time.
 */
using System;
using System.Collections;
using System.Diagnostics;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class BaseQuestAccumulator : BaseAccumulator
{
	/// <summary>
	/// Quest-flow source. SetupAccumulator takes the quest branch only when this is set and
	/// currentAdventure is null. Accumulate does anything only when exactly one of the two is set.
	/// </summary>
	protected Quest currentQuest;
	/// <summary>
	/// Adventure-flow source. SetupAccumulator uses the adventure branch whenever at least one
	/// source is set and the quest-only case does not hold, so it also runs when both are set.
	/// </summary>
	protected AdventureQuest currentAdventure;

	protected ProgressBarController mainProgressBar;
	protected GameObject progressIndicatorIcon;
	protected GameObject progressIndicator;
	protected CustomUIObjectController accumSymbol;
	/// <summary>
	/// Number of whole flash-frequency intervals left at the last check. A drop marks an interval
	/// boundary and triggers a banner flash. For example, with a frequency of 60 s, 185 s left
	/// gives 3 and 179 s left gives 2, so a flash is triggered.
	/// </summary>
	protected int lastTimerIntervalsRemaining;

	protected GameObject timerBanner;
	protected tk2dTextMesh timerText;

	private ParticleSystem bubbleEffect;
	private ParticleSystem coinGlowEffect;
	private ParticleSystem coinPulseEffect;

	/// <summary>
	/// Polled by IterateThroughAccumulatedProgress to wait until an accumulate pass has closed the
	/// bar.
	/// </summary>
	public bool IsAnimatingProgress => accumulateAnimRunning;

	/// <summary>
	/// Endpoints for the progress bar's slide tween. Awake captures the open pose and offsets the
	/// closed pose 498 units along x.
	/// </summary>
	protected Vector3 openProgressPos;
	protected Vector3 closedProgressPos;

	/// <summary>
	/// Zero-based index of the milestone being shown. Text adds 1, so index 0 reads "Goal 1".
	/// </summary>
	private int milestoneProgress;
	/// <summary>
	/// Once true, UpdateTimerBannerText shows the completion text ahead of the active and expired
	/// texts.
	/// </summary>
	private bool questCompleted;
	/// <summary>
	/// Pending adventure progress stored by SetAccumulation. IterateThroughAccumulatedProgress
	/// consumes it and sets it back to zero.
	/// </summary>
	private int _accumulatedProgress;

	// Use this for initialization
	protected void Awake()
	{
		// Counters stay at zero until InitWithQuest or InitWithAdventure load real values.
		AccumulationTotal = 0;
		CurrentAccumulation = 0;

		// Every lookup below depends on the prefab containing these exact child paths.
		mainProgressBar = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/ProgressBar").GetComponent<ProgressBarController>();
		progressIndicatorIcon = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/ProgressBar/ProgressIndicator/Symbol-CustomUISprite/Symbol");
		progressIndicator = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/ProgressBar/ProgressIndicator");
		accumSymbol = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumRoundel/Symbol-CustomUISprite/Symbol").GetComponent<CustomUIObjectController>();

		timerBanner = GameObjectUtils.GetChildGameObjectByName(gameObject, "Timer");
		timerText = GameObjectUtils.GetChildGameObjectByName(gameObject, "Timer/Body/Text/TimerText").GetComponent<tk2dTextMesh>();

		bubbleEffect = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/ProgressBar/Bubbles").GetComponent<ParticleSystem>();
		coinGlowEffect = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/ProgressBar/ProgressIndicator/Glow").GetComponent<ParticleSystem>();
		coinPulseEffect = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/ProgressBar/ProgressIndicator/Pulse").GetComponent<ParticleSystem>();

		roundel = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumRoundel");
		bar = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm");
		barFill = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/Background/ArmFill");
		barShadow = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/Background/Shadow");
		barCountFill = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/Background");

		var barSliceSprite = bar.GetComponent<tk2dSlicedSprite>();
		var barFillSliceSprite = barFill.GetComponent<tk2dSlicedSprite>();
		var barCountFillSliceSprite = barCountFill.GetComponent<tk2dSlicedSprite>();
		var barShadowSliceSprite = barShadow.GetComponent<tk2dSlicedSprite>();

		meter = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/MilestoneMeter");
		meterFill = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/MilestoneMeter/MeterFill");
		meterWedge = meterFill.GetComponent<WheelWedge>();

		descriptionText = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/MilestoneIndicatorText");

		// The sprites' current scales are taken as the open pose before the lines below force them
		// closed.
		openBarScale = barSliceSprite.scale;
		openBarFillScale = barFillSliceSprite.scale;
		openBarCountFillScale = barCountFillSliceSprite.scale;
		openBarShadowScale = barShadowSliceSprite.scale;

		// An x scale of 0 collapses each arm piece horizontally while keeping its height.
		closedBarScale = new Vector3(0.00f, 1.00f, 1.00f);
		closedBarFillScale = new Vector3(0.00f, 1.00f, 1.00f);
		closedBarCountFillScale = new Vector3(0.00f, 1.00f, 1.00f);
		closedBarShadowScale = new Vector3(0.00f, 1.00f, 1.00f);

		barSliceSprite.scale = closedBarScale;
		barFillSliceSprite.scale = closedBarFillScale;
		barCountFillSliceSprite.scale = closedBarCountFillScale;
		barShadowSliceSprite.scale = closedBarShadowScale;

		openMeterPos = meter.transform.localPosition;
		// The open and closed pairs are the endpoints the show and hide tweens move between. Here
		// the meter starts 498 units to the right of where it sits when open.
		closedMeterPos = new Vector3(meter.transform.localPosition.x + 498, meter.transform.localPosition.y, meter.transform.localPosition.z);
		meter.transform.localPosition = closedMeterPos;

		openProgressPos = mainProgressBar.transform.localPosition;
		closedProgressPos = new Vector3(mainProgressBar.transform.localPosition.x + 498, mainProgressBar.transform.localPosition.y, mainProgressBar.transform.localPosition.z);
		mainProgressBar.transform.localPosition = closedProgressPos;

		openDescTextPos = descriptionText.transform.localPosition;
		// The description text uses a smaller 370-unit closed offset than the meter and progress
		// bar.
		closedDescTextPos = new Vector3(descriptionText.transform.localPosition.x + 370, descriptionText.transform.localPosition.y, descriptionText.transform.localPosition.z);
		descriptionText.transform.localPosition = closedDescTextPos;
	}

	protected void OnDestroy()
	{
		// Removes the three handlers Start added, so the events stop calling into this destroyed
		// object.
		EventManager.LockView -= OnWagerStarted;
		EventManager.UnlockView -= OnViewUnlocked;
		EventManager.WagerStart -= OnWagerStart;
	}

	// Use this for initialization
	protected void Start()
	{
		// The button is optional. Without one, presses never reach OnAccumulatorPressed, and the
		// lock and unlock handlers find nothing to toggle.
		var button = gameObject.GetComponent<ScalingButton>();
		if (button)
		{
			// The button is given the camera that is active when Start runs.
			button.viewCamera = CameraManager.GetInstance().ActiveCamera();
			button.ButtonPressedEvent += OnAccumulatorPressed;
		}

		// These subscriptions are paired with the removals in OnDestroy.
		EventManager.WagerStart += OnWagerStart;
		EventManager.LockView += OnWagerStarted;
		EventManager.UnlockView += OnViewUnlocked;
	}

	private void Update()
	{
		// The banner is driven per frame only in the quest flow. An adventure-only accumulator
		// never runs this update.
		if (currentQuest != null)
		{
			UpdateTimerBannerText();
			UpdateTimerBannerVisiblity();
		}
	}

	//Make sure clicking and dragging isn't enabled if you're starting the wager
	private void OnWagerStarted(bool lockedBack)
	{
		// LockView handler: disables the button while the view is locked. The bool argument is not
		// read.
		var button = gameObject.GetComponent<ScalingButton>();

		if (button != null)
		{
			button.SetButtonEnabled(false);
		}
	}

	/// <summary>
	/// UnlockView handler: re-enables the button that OnWagerStarted disabled.
	/// </summary>
	private void OnViewUnlocked()
	{
		var button = gameObject.GetComponent<ScalingButton>();

		if (button != null)
		{
			button.SetButtonEnabled(true);
		}
	}

	/// <summary>
	/// Tints the HUD from the adventure config. The frame color goes on the meter, arm, roundel and
	/// crescent, while the arm fill and the roundel background get their own colors.
	/// </summary>
	protected virtual void setupAccumulatorWithAdventureConfig(AdventureQuestUIConfig config)
	{
		//setup the hud colors
		var sliceSprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/MilestoneMeter").GetComponent<CustomUIObjectController>();
		sliceSprite.SetupController(config.AdventureAccumulatorConfig.AccumulatorFrameColor);

		sliceSprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm").GetComponent<CustomUIObjectController>();
		sliceSprite.SetupController(config.AdventureAccumulatorConfig.AccumulatorFrameColor);

		sliceSprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumRoundel").GetComponent<CustomUIObjectController>();
		sliceSprite.SetupController(config.AdventureAccumulatorConfig.AccumulatorFrameColor);

		sliceSprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumRoundel/RoundelCrescent").GetComponent<CustomUIObjectController>();
		sliceSprite.SetupController(config.AdventureAccumulatorConfig.AccumulatorFrameColor);
		sliceSprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/Background/ArmFill").GetComponent<CustomUIObjectController>();
		sliceSprite.SetupController(config.AdventureAccumulatorConfig.AccumulatorArmFillColor);

		sliceSprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumRoundel/Background").GetComponent<CustomUIObjectController>();
		sliceSprite.SetupController(config.AdventureAccumulatorConfig.AccumulatorCircleBGColor);
	}

	/// <summary>
	/// Same tinting as the adventure version, reading the quest config's accumulator colors
	/// instead.
	/// </summary>
	protected virtual void setupAccumulatorWithQuestConfig(QuestUIConfig config)
	{
		//setup the hud colors
		var sliceSprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/MilestoneMeter").GetComponent<CustomUIObjectController>();
		sliceSprite.SetupController(config.AccumulatorConfig.AccumulatorFrameColor);

		sliceSprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm").GetComponent<CustomUIObjectController>();
		sliceSprite.SetupController(config.AccumulatorConfig.AccumulatorFrameColor);

		sliceSprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumRoundel").GetComponent<CustomUIObjectController>();
		sliceSprite.SetupController(config.AccumulatorConfig.AccumulatorFrameColor);

		sliceSprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumRoundel/RoundelCrescent").GetComponent<CustomUIObjectController>();
		sliceSprite.SetupController(config.AccumulatorConfig.AccumulatorFrameColor);

		sliceSprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumulatorArm/Background/ArmFill").GetComponent<CustomUIObjectController>();
		sliceSprite.SetupController(config.AccumulatorConfig.AccumulatorArmFillColor);

		sliceSprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumRoundel/Background").GetComponent<CustomUIObjectController>();
		sliceSprite.SetupController(config.AccumulatorConfig.AccumulatorCircleBGColor);
	}

	/// <summary>
	/// Counts the banner as visible only when its background alpha is exactly 1, so a banner that
	/// is partly faded or mid-tween reads as hidden.
	/// </summary>
	protected bool IsTimerBannerVisible()
	{
		var sprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "Timer/Body/Background").GetComponent<tk2dBaseSprite>();
		var val = (sprite.color.a == 1f);
		return val;
	}

	/// <summary>
	/// Holds for 80% of the given time, then fades over the remaining 20%. With time 2.5, for
	/// example, it waits 2 s and fades for 0.5 s. The fade coroutines are started but not awaited,
	/// so this routine ends as soon as they begin.
	/// </summary>
	protected IEnumerator tweenTimerBannerAlpha(float alpha, float time)
	{
		yield return new WaitForSeconds(time * .8f);
		// Text whose material exposes an _Alpha property is faded through the shader. Otherwise
		// the text mesh color is tweened.
		if (timerText.gameObject.GetComponent<Renderer>().material.HasProperty("_Alpha"))
		{
			StartCoroutine(tk2dSpriteUtils.ShaderBasedAlphaTweenTo(timerText, alpha, time * 0.2f));
		}
		else
		{
			StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(timerText, alpha, time * 0.2f));
		}

		tk2dBaseSprite sprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "Timer/Body/Background").GetComponent<tk2dBaseSprite>();
		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(sprite, alpha, time * 0.2f));
		sprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "Timer/Body/Pointer").GetComponent<tk2dSprite>();
		StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(sprite, alpha, time * 0.2f));

	}

	/// <summary>
	/// Instant counterpart of tweenTimerBannerAlpha. It applies the same shader-or-color choice for
	/// the text and sets the background and pointer alpha directly.
	/// </summary>
	protected void setTimerBannerAlpha(float alpha)
	{
		if (timerText.gameObject.GetComponent<Renderer>().material.HasProperty("_Alpha"))
		{
			timerText.gameObject.GetComponent<Renderer>().material.SetFloat("_Alpha", alpha);
		}
		else
		{
			tk2dSpriteUtils.SetTextAlpha(timerText, alpha);
		}
		tk2dBaseSprite sprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "Timer/Body/Background").GetComponent<tk2dBaseSprite>();
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
		sprite = GameObjectUtils.GetChildGameObjectByName(gameObject, "Timer/Body/Pointer").GetComponent<tk2dSprite>();
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
	}

	/// <summary>
	/// Runs every frame in the quest flow. It hides the banner while the HUD item is hidden or
	/// missing. While the quest is active, it keeps the banner opaque under the show threshold and
	/// flashes it at each interval boundary. After expiry, it fades the banner and finally hides
	/// the HUD item.
	/// </summary>
	protected void UpdateTimerBannerVisiblity()
	{
		var hudItem = gameObject.GetComponent<HUDItem>();
		if (hudItem == null || !hudItem.isShown())
		{
			setTimerBannerAlpha(0);
			return;
		}

		var newTime = MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeft();
		bool wasFlashInterval = false;
		// Integer division of whole seconds left by the flash frequency in seconds. The baseline
		// is updated on every call, even when the quest is no longer active.
		var remainingIntervals = (int)(MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeft().TotalSeconds) / currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashFrequency;
		if (remainingIntervals < lastTimerIntervalsRemaining)
		{
			wasFlashInterval = true;
		}
		lastTimerIntervalsRemaining = remainingIntervals;

		if (MetaControllers.GetInstance().QuestController.IsCurrentQuestActive())
		{
			// Below the show threshold the banner is forced fully opaque on every frame, so no
			// flash or fade takes effect there.
			if (newTime.TotalSeconds <= currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerShowThreshold)
			{
				setTimerBannerAlpha(1);
			}
			else if (wasFlashInterval)
			{
				// The banner pops to full alpha and then fades out over the flash length.
				setTimerBannerAlpha(1);
				StartCoroutine(tweenTimerBannerAlpha(0, currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashLength));
			}
		}

		else
		{
			// Seconds past the quest end date, using UTC corrected by the server delta. For
			// example, an end at 10:00:00 and a corrected now of 10:00:30 gives 30.
			var QuestTimeOver = DateTime.UtcNow + QuestManager.GetInstance().ServerTimeDelta - currentQuest.EndDate;

			// The visibility check limits this to when the banner is still fully opaque, so the
			// fade is not restarted on every frame once alpha drops below 1.
			if (QuestTimeOver.TotalSeconds > currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerShowAfterOver && IsTimerBannerVisible())
			{
				StartCoroutine(tweenTimerBannerAlpha(0, currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashLength));
			}

			// The banner is also faded when within 15 seconds of the remove time, if it still
			// reads as fully visible.
			if (QuestTimeOver.TotalSeconds > (currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerRemove - 15) && IsTimerBannerVisible())
			{
				StartCoroutine(tweenTimerBannerAlpha(0, currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashLength));
			}

			// Hiding happens once the remove time has passed, whether or not the banner still
			// reads as visible.
			if (QuestTimeOver.TotalSeconds > currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerRemove)
			{
				hudItem.Hide(null, transitionTime);
			}
		}
	}

	protected void UpdateTimerBannerText()
	{
		// Completion text takes priority, then the live countdown, then the expired text.
		if (questCompleted)
		{
			tk2dTextMeshUtils.SetText(timerText, "QUEST\nCOMPLETE");
		}
		else if (MetaControllers.GetInstance().QuestController.IsCurrentQuestActive())
		{
			tk2dTextMeshUtils.SetText(timerText, "ENDS IN:\n" + MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeftString());
		}
		else
		{
			tk2dTextMeshUtils.SetText(timerText, "QUEST\nEXPIRED");
		}
	}

	/// <summary>
	/// Loads counters and visuals from the current source and leaves everything hidden in the
	/// closed pose. Nothing is shown until showBar opens the bar.
	/// </summary>
	protected virtual void SetupAccumulator()
	{
		if (currentQuest == null && currentAdventure == null)
		{
			return;
		}

		// QUESTS FLOW

		if (currentQuest != null && currentAdventure == null)
		{
			// The quest flow expects single-symbol progress. The result of the `as` cast is used
			// without a check.
			var progress = currentQuest.QuestProgress as SingleSymbolQuestProgress;
			this.CurrentAccumulation = progress.CurrentMilestoneSymbolProgress();
			this.AccumulationTotal = progress.CurrentMilestoneSymbolTotal();
			// The meter starts at the server's progress, so the quest's symbol count starts there too: symbols
			// collected while no meter was in view (the quest came mid-view) are shown, not flown in again.
			currentQuest.SymbolAccumulator = new DorveRo.Utilities.QuestSymbolAccumulator(progress);
			setupAccumulatorWithQuestConfig(currentQuest.UIConfig);

			milestoneProgress = currentQuest.QuestProgress.CompletedMilestones;
			questCompleted = currentQuest.IsQuestComplete();

			// Passing -1 makes the coroutine resolve the milestone from the quest's progress. The
			// false arguments skip the transition effect and sound on first setup.
			StartCoroutine(SetupAccumulatorForNewMilestone(false, -1, false));

			setMeterFill(currentQuest.QuestProgress.CurrentMilestoneProgress());
			SetProgressMeterAndIndicator();
			// Seeds the interval baseline from this quest's time left, so the first Update
			// compares against the current count rather than a stale one.
			lastTimerIntervalsRemaining = (int)(MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeft().TotalSeconds) / this.currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashFrequency;

			// All bar elements start transparent or inactive, and particle emission starts off.
			setTextAlpha(descriptionText.GetComponent<tk2dTextMesh>(), 0f);
			mainProgressBar.SetProgressBarAlpha(0f);
			progressIndicator.SetActive(false);
			setTimerBannerAlpha(0f);
			toggleBarEffects(false);
		}

		// ADVENTURE FLOW

		else
		{
			// The adventure flow takes its counters straight from the node's accrued amount and
			// target.
			this.CurrentAccumulation = Convert.ToInt32(currentAdventure.NodeProgress.GoalAccrued);
			this.AccumulationTotal = Convert.ToInt32(currentAdventure.NodeProgress.GoalTarget);

			setupAccumulatorWithAdventureConfig(currentAdventure.UIConfig);
			StartCoroutine(SetUpAccumulatorForAdventure());

			// For example, 3 accrued of 12 fills the meter to 0.25.
			setMeterFill((float)CurrentAccumulation / AccumulationTotal);
			SetProgressMeterText();

			mainProgressBar.SetProgressBarAlpha(0f);
			progressIndicator.SetActive(false);
			setTimerBannerAlpha(0f);
			toggleBarEffects(false);
			setTextAlpha(descriptionText.GetComponent<tk2dTextMesh>(), 0f);
		}
	}

	/// <summary>
	/// Returns a quest-flow accumulator to the first milestone with zero progress. The
	/// non-repeatable branch of AccumulateForQuest uses it after the final milestone.
	/// </summary>
	public virtual void ResetAccumulatorToQuestStart()
	{
		if (currentQuest == null)
		{
			return;
		}

		CurrentAccumulation = 0;
		// The total comes from the first milestone's goal, cast to the single-symbol milestone
		// type.
		AccumulationTotal = ((SingleSymbolQuestMilestone)currentQuest.QuestMilestones[0]).GoalTarget;
		milestoneProgress = 0;
		questCompleted = false;

		StartCoroutine(meterFillTo(0f));
		// Milestone 0 is passed explicitly rather than -1, so the symbols come from the first
		// milestone regardless of the quest's current progress.
		StartCoroutine(SetupAccumulatorForNewMilestone(false, 0, false));

		SetProgressMeterAndIndicator();
		lastTimerIntervalsRemaining = (int)(MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeft().TotalSeconds) / this.currentQuest.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashFrequency;

		setTextAlpha(descriptionText.GetComponent<tk2dTextMesh>(), 0f);
		mainProgressBar.SetProgressBarAlpha(0f);
		progressIndicator.SetActive(false);
		setTimerBannerAlpha(0f);
		toggleBarEffects(false);
	}

	/// <summary>
	/// Maps the counters to bar fill, indicator x and description text. For example, 4 of 10 at
	/// milestoneProgress 1 gives fill 0.4, indicator x of 0.4 × MeterPixelWidth, and the text "Goal
	/// 2: 4 of 10".
	/// </summary>
	protected virtual void SetProgressMeterAndIndicator()
	{
		float newPercentage = (float)CurrentAccumulation / AccumulationTotal;
		mainProgressBar.SetProgressMeter(newPercentage);
		// The z of -1 is the same indicator offset that coTweenIndicatorPosition uses.
		progressIndicator.transform.localPosition = new Vector3(newPercentage * mainProgressBar.MeterPixelWidth, 0f, -1f);
		SetDescriptionText("Goal " + (milestoneProgress + 1) + ": " + CurrentAccumulation + " of " + AccumulationTotal);
	}

	protected virtual void SetProgressMeterText()
	{
		// Reads the node progress directly, not CurrentAccumulation, so the text can run ahead of
		// the animated counters.
		int accumulated = Convert.ToInt32(currentAdventure.NodeProgress.GoalAccrued);
		int goal = Convert.ToInt32(currentAdventure.NodeProgress.GoalTarget);
		string description = string.Format("{0} of {1}", accumulated, goal);
		SetDescriptionText(description);
	}

	protected virtual void OnAccumulatorPressed(BaseButton button)
	{
		// A press closes the bar only when it is open and not moving. A quest accumulator also
		// opens the progress dialog.
		if (barIsOpen && !barInTransition)
		{
			hideBar();
		}

		if (currentQuest != null)
		{
			currentQuest.ShowProgressDialog();
		}
	}

	/// <summary>
	/// Toggles emission rather than stopping the systems, so particles already emitted finish their
	/// lifetime.
	/// </summary>
	protected void toggleBarEffects(bool activate)
	{
		var emission = bubbleEffect.emission;
		emission.enabled = activate;

		emission = coinGlowEffect.emission;
		emission.enabled = activate;

		emission = coinPulseEffect.emission;
		emission.enabled = activate;
	}

	/// <summary>
	/// Waits one frame first. If the bar is already open, moving or locked, it waits out any
	/// transition and returns without replaying the open animation.
	/// </summary>
	protected override IEnumerator showBar()
	{
		yield return null;

		if (barIsOpen || barInTransition || barLocked)
		{
			while (barInTransition)
			{
				yield return null;
			}
			yield break;
		}

		toggleBarEffects(true);

		// The progress bar slides and fades in over transitionTime before the base open sequence
		// runs and is awaited.
		mainProgressBar.transform.localPositionTo(transitionTime, openProgressPos);
		mainProgressBar.TweenProgressBarAlpha(1f, transitionTime);

		progressIndicator.SetActive(true);

		yield return StartCoroutine(base.showBar());
	}

	/// <summary>
	/// The progress bar alpha fades in 0.15 s while the slide uses transitionTime. barIsOpen is
	/// cleared after the base hide runs.
	/// </summary>
	protected override void hideBar()
	{
		mainProgressBar.transform.localPositionTo(transitionTime, closedProgressPos);
		mainProgressBar.TweenProgressBarAlpha(0f, .15f);

		progressIndicator.SetActive(false);

		toggleBarEffects(false);

		base.hideBar();

		barIsOpen = false;
	}

	/// <summary>
	/// By the time AccumulateForQuest calls this, milestoneProgress has already been incremented,
	/// so the text names the new goal.
	/// </summary>
	protected override IEnumerator coResetAccumulation()
	{
		int goalNumber = milestoneProgress + 1;
		SetDescriptionText("Goal " + goalNumber + ": " + CurrentAccumulation + " of " + AccumulationTotal);

		yield return null;

		MetaControllers.GetInstance().QuestController.PlayAccumulatorResetSound();
		// The indicator and the meter both drain to 0 over 0.75 s. Only the meter tween is
		// awaited, and the equal durations keep the two in step.
		StartCoroutine(coTweenIndicatorPosition(0f, .75f));
		yield return StartCoroutine(mainProgressBar.TweenMeterProgress(0f, .75f));
	}

	/// <summary>
	/// Plays one accumulation step: description text, meter flash, then after 0.2 s a 0.35 s tween
	/// of the indicator and bar to the new percentage, a click sound and a 0.15 s pause.
	/// </summary>
	protected override IEnumerator accumulateAnimations(int IconsAccumulated)
	{

		int goalNumber = milestoneProgress + 1;
		// The completion text appears once CurrentAccumulation reaches AccumulationTotal.
		if (CurrentAccumulation < AccumulationTotal)
		{
			SetDescriptionText("Goal " + goalNumber + ": " + CurrentAccumulation + " of " + AccumulationTotal);
		}
		else
		{
			SetDescriptionText("Goal Complete!");
		}

		StartCoroutine(mainProgressBar.coFlashMeter());
		yield return new WaitForSeconds(.2f);

		float newPercentage = (float)CurrentAccumulation / AccumulationTotal;
		StartCoroutine(coTweenIndicatorPosition(newPercentage, .35f));
		yield return StartCoroutine(mainProgressBar.TweenMeterProgress(newPercentage, .35f));

		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_ui_clickping_03, 0.5f, 0f, false, true);
		yield return new WaitForSeconds(.15f);
	}

	/// <summary>
	/// Waits a frame, then moves the indicator linearly to percentPos of the meter width and waits
	/// for the tween to finish.
	/// </summary>
	protected IEnumerator coTweenIndicatorPosition(float percentPos, float duration)
	{
		yield return null;
		var position = progressIndicator.transform.localPositionTo(duration, new Vector3(percentPos * mainProgressBar.MeterPixelWidth, 0f, -1f));
		position.easeType = GoEaseType.Linear;
		position.play();
		yield return position.waitForCompletion();

	}

	protected void MilestoneHitAnimation()
	{
		// The effect prefab arrives through an async bundle callback started in InitWithQuest or
		// InitWithAdventure. Until that callback has run, milestones complete without the effect.
		if (null != meterEffectPrefab)
		{
			var meterEffect = GameObjectUtils.AddAndPosition(meterEffectPrefab, meter);
			// The effect is shifted 10 units along negative z, the same direction as the
			// indicator's -1 offset.
			meterEffect.transform.Translate(new Vector3(0f, 0f, -10f));
		}
	}

	/// <summary>
	/// Reloads the adventure counters from node progress after a goal completes, then rebuilds the
	/// symbol, meter and text in the hidden closed state.
	/// </summary>
	protected void ResetAdventureAccumulator()
	{
		this.CurrentAccumulation = Convert.ToInt32(currentAdventure.NodeProgress.GoalAccrued);
		this.AccumulationTotal = Convert.ToInt32(currentAdventure.NodeProgress.GoalTarget);

		StartCoroutine(SetUpAccumulatorForAdventure());

		setMeterFill((float)CurrentAccumulation / AccumulationTotal);
		SetProgressMeterText();

		// The time left comes from the quest controller, while the flash frequency comes from the
		// adventure's own config.
		lastTimerIntervalsRemaining = (int)(MetaControllers.GetInstance().QuestController.CurrentQuestTimeLeft().TotalSeconds) / this.currentAdventure.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashFrequency;

		setTextAlpha(descriptionText.GetComponent<tk2dTextMesh>(), 0f);
		mainProgressBar.SetProgressBarAlpha(0f);
		progressIndicator.SetActive(false);
		setTimerBannerAlpha(0f);
		toggleBarEffects(false);
	}

	/// <summary>
	/// The loop exits once either the UI config is set or the assets report ready. It can therefore
	/// exit with a null config, which falls through to the warning.
	/// </summary>
	protected virtual IEnumerator SetUpAccumulatorForAdventure()
	{
		while (currentAdventure.UIConfig == null && !currentAdventure.AssetsReadyForView)
		{
			yield return null;
		}

		if (currentAdventure.UIConfig != null && currentAdventure.UIConfig.AccumulatorImage.Image.Image != null)
		{
			accumSymbol.SetupController(currentAdventure.UIConfig.AccumulatorImage);
		}
		else
		{
			Trace.TraceWarning("There was a problem setting up the Adventure Quest Accumulator");
		}
		yield break;
	}

	/// <summary>
	/// Updates the roundel and indicator symbols for a milestone. With showTransition set, it plays
	/// a burst of transition effects around the roundel before revealing the new symbol. Callers
	/// that do not await it get the symbol swap asynchronously.
	/// </summary>
	protected virtual IEnumerator SetupAccumulatorForNewMilestone(bool showTransition = true, int milestone = -1, bool playTransitionSound = true)
	{
		if (milestone == -1)
		{
			milestone = currentQuest.QuestProgress.CurrentMilestone();
		}
		// The quest controller's milestone update is started but not awaited.
		StartCoroutine(MetaControllers.GetInstance().QuestController.coUpdateForNextMilestone(milestone));

		if (playTransitionSound)
		{
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_quest_milestone_change, 0.5f, 0f, false, true);
		}

		yield return null;

		// The roundel symbol stays hidden through the transition so the old symbol does not show
		// under the effects.
		accumSymbol.gameObject.SetActive(false);
		var transitionPrefab = MetaControllers.GetInstance().QuestController.GetMilestoneTransitionPrefab();
		if (transitionPrefab != null && showTransition)
		{
			// Three copies of the effect are spawned 0.05 s apart, at offsets (+15, +15), (-15,
			// +15) and (0, -15) from the symbol. They are held for 1 s and then destroyed.
			var transitionEffect = Instantiate(transitionPrefab);
			transitionEffect.transform.position = new Vector3(accumSymbol.gameObject.transform.position.x + 15f, accumSymbol.gameObject.transform.position.y + 15f, accumSymbol.gameObject.transform.position.z);
			yield return new WaitForSeconds(.05f);
			var transitionEffect2 = Instantiate(transitionPrefab);
			transitionEffect2.transform.position = new Vector3(accumSymbol.gameObject.transform.position.x - 15f, accumSymbol.gameObject.transform.position.y + 15f, accumSymbol.gameObject.transform.position.z);
			yield return new WaitForSeconds(.05f);
			var transitionEffect3 = Instantiate(transitionPrefab);
			transitionEffect3.transform.position = new Vector3(accumSymbol.gameObject.transform.position.x, accumSymbol.gameObject.transform.position.y - 15f, accumSymbol.gameObject.transform.position.z);
			yield return new WaitForSeconds(1f);
			Destroy(transitionEffect);
			Destroy(transitionEffect2);
			Destroy(transitionEffect3);
		}

		accumSymbol.gameObject.SetActive(true);
		var progressCntrl = progressIndicatorIcon.GetComponent<CustomUIObjectController>();

		// Waits while the UI config is missing and the assets are not ready, the same exit rule as
		// the adventure setup.
		while (currentQuest.UIConfig == null && !currentQuest.AssetsReadyForView)
		{
			yield return null;
		}

		if (currentQuest.UIConfig != null)
		{
			// This is a bounds guard. With 3 milestone configs and milestone 3, it is false, both
			// symbols stay null, and both warnings are logged.
			var configExists = currentQuest.UIConfig.MilestoneConfig.Length > milestone;
			var hasMPFSymbol = configExists && currentQuest.UIConfig.MilestoneConfig[milestone].MPFSymbol != null;
			var hasAccumulatorSymbol = configExists && currentQuest.UIConfig.MilestoneConfig[milestone].AccumulatorSymbol != null;

			var playingFieldSymbol = hasMPFSymbol ? currentQuest.UIConfig.MilestoneConfig[milestone].MPFSymbol : null;
			var accumulatorSymbol = hasAccumulatorSymbol ? currentQuest.UIConfig.MilestoneConfig[milestone].AccumulatorSymbol : null;

			// The indicator icon changes only when the config has a symbol with a loaded image.
			// Otherwise the previous icon remains.
			if (playingFieldSymbol != null && playingFieldSymbol.Image != null && playingFieldSymbol.Image.Image != null)
			{
				progressCntrl.SetupController(currentQuest.UIConfig.MilestoneConfig[milestone].MPFSymbol);
			}
			else
			{
				Trace.TraceWarning("There was a problem loading the MPF SYMBOL");
			}

			if (accumulatorSymbol != null && accumulatorSymbol.Image != null && accumulatorSymbol.Image.Image != null)
			{
				accumSymbol.SetupController(currentQuest.UIConfig.MilestoneConfig[milestone].AccumulatorSymbol);
			}
			else
			{
				Trace.TraceWarning("There was a problem loading the ACUMULATOR SYMBOL");
			}
		}
		else
		{
			Trace.TraceWarning("There was an error loading the MPF Symbol and Accumulator Symbols because the UIConfig was null");
		}

	}

	public IEnumerator Bounce(float totalTime)
	{
		// Spends half of totalTime shrinking to 0.94 and half returning to scale 1. With 0.4 s,
		// for example, each half takes 0.2 s. The bounce always ends at scale 1, whatever the
		// starting scale.
		var shrink = base.transform.scaleTo(totalTime/2, new Vector3(0.94f, 0.94f, 0.94f));
		shrink.easeType = GoEaseType.BackInOut;
		shrink.play();
		yield return StartCoroutine(shrink.waitForCompletion());

		var back = base.transform.scaleTo(totalTime/2, new Vector3(1f, 1f, 1f));
		back.easeType = GoEaseType.BackOut;
		back.play();
		yield return StartCoroutine(back.waitForCompletion());
	}

	/// <summary>
	/// Advances the quest display by one symbol per call. When the displayed count reaches the
	/// total, it runs the milestone-complete sequence. That sequence either sets up the next
	/// milestone or handles the end of the quest.
	/// </summary>
	private IEnumerator AccumulateForQuest(int symbolQuantity)
	{
		var symbolAccumulator = currentQuest.SymbolAccumulator;
		// Nothing happens unless the symbol accumulator reports at least one symbol collected this
		// spin.
		if (symbolAccumulator.SymbolsCollectedThisSpin < 1)
		{
			yield break;
		}

		yield return StartCoroutine(showBar());

		var maxAccumulateAllowed = AccumulationDifference();
		if (symbolQuantity > maxAccumulateAllowed)
		{
			symbolQuantity = maxAccumulateAllowed;
		}

		accumulateAnimRunning = true;
		// The displayed count never passes the symbol accumulator's SymbolsToNextMilestone.
		if (CurrentAccumulation < symbolAccumulator.SymbolsToNextMilestone)
		{
			CurrentAccumulation++;
		}

		// True when the display has caught up with all collected symbols. For example, with 5
		// collected, reaching 5 closes the bar, while reaching 4 leaves it open for the next call.
		var shouldHideBar = CurrentAccumulation == symbolAccumulator.CurrentSymbolsCollected;

		QuestItemCollectAnalyticsFireEvent();

		// Milestone reached: play the final step, spawn the effect, log analytics, pause, show the
		// completion dialog, then advance milestoneProgress.
		if (CurrentAccumulation == AccumulationTotal)
		{
			StartCoroutine(meterFillTo((float)CurrentAccumulation / AccumulationTotal));
			yield return StartCoroutine(accumulateAnimations(1));

			MilestoneHitAnimation();

			if (maxAccumulateAllowed > 0)
			{
				maxAccumulateAllowed = AccumulationDifference();
			}
			// Logged before milestoneProgress is incremented, so the event carries the completed
			// milestone's index and its prize.
			QuestMilestoneCompleteAnalyticsFireEvent();

			yield return new WaitForSeconds(1.0f);

			MetaControllers.GetInstance().QuestController.ShowCompletionDialog(milestoneProgress);
			milestoneProgress++;

			// More milestones remain. The routine waits for the global event queue to drain, loads
			// the next milestone, drains the meter and closes the bar.
			if (milestoneProgress < currentQuest.QuestProgress.MilestoneProgress.Count)
			{
				yield return GlobalEventManager.GetInstance().WaitForQueueToEmpty();
				ResetQuestAccumulator();
				// The extra second here matches the 1 s hold of the transition effects that
				// ResetQuestAccumulator starts.
				if (currentQuest.UIConfig.MilestoneConfig[milestoneProgress].ShowMilestoneTransition)
				{
					yield return new WaitForSeconds(1.0f);
				}

				StartCoroutine(meterFillTo(0f));
				yield return StartCoroutine(coResetAccumulation());
				yield return new WaitForSeconds(1.0f);
				hideBar();
				accumulateAnimRunning = false;
			}
			else
			{
				// Last milestone done. The banner switches to the completion text.
				questCompleted = true;
				bool isRepeatable = currentQuest.isRepeatable;

				// A repeatable quest resets its own data first, so ResetQuestAccumulator below
				// reads first-milestone values from it.
				if (isRepeatable)
				{
					((RepeatableSymbolQuest)currentQuest).ResetQuest();
				}

				yield return GlobalEventManager.GetInstance().WaitForQueueToEmpty();

				if (isRepeatable)
				{
					milestoneProgress = 0;
					ResetQuestAccumulator();
				}
				else
				{
					ResetAccumulatorToQuestStart();
				}

				yield return new WaitForSeconds(1.0f);
				hideBar();
				accumulateAnimRunning = false;
			}
		}
		else
		{
			// Not a milestone: animate one step and fill the meter. The bar stays open and
			// accumulateAnimRunning stays true unless this was the last collected symbol.
			yield return StartCoroutine(accumulateAnimations(1));
			yield return StartCoroutine(meterFillTo((float)CurrentAccumulation / AccumulationTotal));

			if (shouldHideBar)
			{
				yield return new WaitForSeconds(.5f);
				hideBar();
				accumulateAnimRunning = false;
			}
		}
	}

	/// <summary>
	/// Stores pending adventure progress for a later IterateThroughAccumulatedProgress call.
	/// </summary>
	public void SetAccumulation(int accumulation)
	{
		_accumulatedProgress = accumulation;
	}

	public IEnumerator IterateThroughAccumulatedProgress()
	{
		// Zero or negative pending progress does nothing. Otherwise the routine plays the
		// adventure pass, waits until the animation flag clears, resets the pending amount and
		// waits one transitionTime.
		if (_accumulatedProgress > 0) 
		{
			var accumulationRoutine = StartAdventureAccumulation(_accumulatedProgress);
			yield return StartCoroutine(accumulationRoutine);

			while (IsAnimatingProgress)
			{
				yield return null;
			}
			_accumulatedProgress = 0;
			yield return new WaitForSeconds(transitionTime);
		}
		yield break;
	}

	/// <summary>
	/// Moves the adventure display in one step to the node's accrued amount. For example, 3 shown
	/// with 7 accrued of a 10 total shows "7 of 10" and tweens the meter to 0.7.
	/// </summary>
	private IEnumerator AccumulateForAdventure(int quantity)
	{
		var accumulated = Convert.ToInt32(currentAdventure.NodeProgress.GoalAccrued);

		// Already showing the accrued amount, so there is nothing to animate.
		if (accumulated == CurrentAccumulation)
		{
			yield break;
		}

		// The text is set before the bar opens. It uses the new accrued value compared against the
		// displayed total.
		if (accumulated < AccumulationTotal)
		{
			int goal = Convert.ToInt32(currentAdventure.NodeProgress.GoalTarget);
			string description = string.Format("{0} of {1}", accumulated, goal);
			SetDescriptionText(description);
		}
		else
		{
			SetDescriptionText("Goal Complete!");
		}

		yield return StartCoroutine(showBar());
		accumulateAnimRunning = true;

		CurrentAccumulation = accumulated;
		var shouldHideBar = true;

		StartCoroutine(mainProgressBar.coFlashMeter());
		yield return new WaitForSeconds(.2f);

		float newPercentage = (float)CurrentAccumulation / AccumulationTotal;
		StartCoroutine(coTweenIndicatorPosition(newPercentage, .35f));
		yield return StartCoroutine(mainProgressBar.TweenMeterProgress(newPercentage, .35f));

		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_ui_clickping_03, 0.5f, 0f, false, true);
		yield return new WaitForSeconds(.15f);

		yield return StartCoroutine(meterFillTo((float)CurrentAccumulation / AccumulationTotal));

		if (shouldHideBar)
		{
			yield return new WaitForSeconds(1.0f);
			hideBar();
			accumulateAnimRunning = false;
		}

		// Once the goal is met, the counters and symbol are reloaded from node progress, which may
		// hold the next goal.
		if (CurrentAccumulation == AccumulationTotal)
		{
			ResetAdventureAccumulator();
		}
	}

	/// <summary>
	/// Routes one accumulate call by source. If neither or both of currentQuest and
	/// currentAdventure are set, it does nothing.
	/// </summary>
	public IEnumerator Accumulate(int symbolQuantity)
	{
		var accumulateForQuest = currentQuest != null && currentAdventure == null;
		var accumulateForAdventure = currentQuest == null && currentAdventure != null;

		if (accumulateForQuest)
		{
			yield return StartCoroutine(AccumulateForQuest(symbolQuantity));
		}
		else if (accumulateForAdventure)
		{
			yield return StartCoroutine(AccumulateForAdventure(symbolQuantity));
		}
		else
		{
			yield break;
		}
	}

	/// <summary>
	/// Sends the item-collect event to both analytics trackers with the quest's numeric id and the
	/// displayed count.
	/// </summary>
	private void QuestItemCollectAnalyticsFireEvent()
	{
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Popup_Quests_ItemCollect), 
																  new System.Collections.Generic.Dictionary<string, string>() { { "st1", "Games" }, { "st2", "Events" }, { "st3", currentQuest.NumericId.ToString() }, { "n", "item_collect" }, { "v", CurrentAccumulation.ToString() } });
		LeanplumManager.Instance.Track(LeanplumEventId.Quest_Item_Collect, new System.Collections.Generic.Dictionary<string, object>() { { "questId", currentQuest.NumericId }, { "accumulation", CurrentAccumulation } });
	}

	/// <summary>
	/// Reads the prize at milestoneProgress, so it must run before that index is incremented.
	/// </summary>
	private void QuestMilestoneCompleteAnalyticsFireEvent()
	{
		UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Popup_Quests_MilestoneAchieved), 
																  new System.Collections.Generic.Dictionary<string, string>() { { "st1", "Games" }, { "st2", "Events" }, { "st3", currentQuest.NumericId.ToString() }, { "n", "milestone_achieved" }, { "v", milestoneProgress.ToString() } });
		UniversalAnalyticsManager.Instance.LogEventWithParameters( ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.Popup_Quests_MilestoneAward), 
																  new System.Collections.Generic.Dictionary<string, string>() { { "st1", "Games" }, { "st2", "Events" }, { "st3", currentQuest.NumericId.ToString() }, { "n", "milestone_award" }, { "v", currentQuest.QuestMilestones[milestoneProgress].PrizeAmount.ToString() } });
		LeanplumManager.Instance.Track(LeanplumEventId.Quest_Milestone_Complete, new System.Collections.Generic.Dictionary<string, object>() { { "questId", currentQuest.NumericId }, { "progress", milestoneProgress }, { "award", currentQuest.QuestMilestones[milestoneProgress].PrizeAmount } });
	}

	/// <summary>
	/// Loads the next milestone's total from quest progress and restarts the symbol setup. The
	/// transition flag is read from the milestone config at milestoneProgress, so that index must
	/// be in range.
	/// </summary>
	public void ResetQuestAccumulator()
	{
		var progress = currentQuest.QuestProgress as SingleSymbolQuestProgress;

		AccumulationTotal = progress.CurrentMilestoneSymbolTotal();
		// A symbol flown past the milestone just completed (a spin's second) counts toward the next one.
		CurrentAccumulation = currentQuest.SymbolAccumulator.CurrentSymbolsCollected;

		StartCoroutine(SetupAccumulatorForNewMilestone(currentQuest.UIConfig.MilestoneConfig[milestoneProgress].ShowMilestoneTransition));
	}

	/// <summary>
	/// The parameterless override accumulates a single symbol.
	/// </summary>
	public override IEnumerator Accumulate()
	{
		yield return StartCoroutine(Accumulate(1));
	}

	/// <summary>
	/// Public entry point for the adventure pass. The amount is passed through unchanged.
	/// </summary>
	public IEnumerator StartAdventureAccumulation(int amount)
	{
		yield return StartCoroutine(AccumulateForAdventure(amount));
	}

	/// <summary>
	/// Only opens the bar. Nothing is accumulated.
	/// </summary>
	public IEnumerator StartQuestAccumulation()
	{
		yield return StartCoroutine(showBar());
	}

	public virtual void InitWithQuest(Quest quest)
	{
		this.currentQuest = quest;
		// The prefab load is asynchronous. SetupAccumulator runs right away, and meterEffectPrefab
		// stays null until the callback fires.
		AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/accumulator/LeftSideMeterRiseEffect", (prefab) =>
		{
			meterEffectPrefab = prefab;
		});
		SetupAccumulator();
	}

	public virtual void InitWithAdventure(AdventureQuest adventure)
	{
		this.currentAdventure = adventure;
		AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/accumulator/LeftSideMeterRiseEffect", (prefab) =>
		{
			meterEffectPrefab = prefab;
		});
		SetupAccumulator();
	}

	/// <summary>
	/// Quest flow only: reads currentQuest's symbol accumulator, which SetupAccumulator creates.
	/// </summary>
	public virtual int AccumulationDifference()
	{
		var difference = 0;
		var symbolAccumulator = currentQuest.SymbolAccumulator;
		difference = symbolAccumulator.ResolveAccumulatedDifference(CurrentAccumulation);
		return difference;
	}

	/// <summary>
	/// Returns the zero-based milestone index held by this accumulator.
	/// </summary>
	public virtual int GetCurrentAccumulatorMilestome()
	{
		return milestoneProgress;
	}

	/// <summary>
	/// Returns the roundel's world-space position, looked up by path on each call.
	/// </summary>
	public virtual Vector3 GetAccumulatorTargetPosition()
	{
		var accumulatorTransform = GameObjectUtils.GetChildGameObjectByName(gameObject, "AccumRoundel").transform;
		return accumulatorTransform.position;
	}
}
