/*
 * Drives an accumulator HUD widget for an adventure quest: a roundel, plus an arm holding a
 * progress bar, a milestone meter and a description text, plus a countdown timer banner. Awake
 * caches child objects by path, records open and closed positions and scales, and then closes the
 * arm. Start subscribes to view-lock, wager and bet-change events, and once setup is done it greys
 * or whitens the widget by whether the current bet meets the minimum. InitWithAdventure sets
 * currentAdventure, which SetupAccumulator, the per-frame banner logic and the accumulation
 * coroutines all read. Progress flows through SetAccumulation and
 * IterateThroughAccumulatedProgress into AccumulateForAdventure, which opens the arm, tweens the
 * bar and meter, closes the arm, reports to the tracker and resets to the next node when the goal
 * is met.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class AdventureQuestAccumulator : BaseAccumulator
{
	/// <summary>
	/// Grey tint at full opacity, used by ToggleColorState when the bet is below the minimum.
	/// ActiveColor is plain white, so it leaves sprite colours untinted.
	/// </summary>
	protected Color InactiveColor = new Color(150f / 255f, 150f / 255f, 150f / 255f, 255f / 255f);
	protected Color ActiveColor = new Color(1f, 1f, 1f, 1f);

	/// <summary>
	/// Set only by InitWithAdventure. Update skips the banner logic while it is null, but most
	/// other methods here dereference it without a check.
	/// </summary>
	protected AdventureQuest currentAdventure;
    protected ProgressBarController mainProgressBar;
    protected GameObject progressIndicatorIcon;
    protected GameObject progressIndicator;
    protected CustomUIObjectController accumSymbol;
    /// <summary>
    /// Count of flash-frequency intervals left on the previous frame. UpdateTimerBannerVisiblity
    /// flashes the banner when the new count drops below this one, and ResetAdventureAccumulator
    /// re-bases it.
    /// </summary>
    protected int lastTimerIntervalsRemaining;
    protected GameObject timerBanner;
    protected tk2dTextMesh timerText;
    private ParticleSystem bubbleEffect;
    private ParticleSystem coinGlowEffect;
    private ParticleSystem coinPulseEffect;
    /// <summary>
    /// True from the moment AccumulateForAdventure has opened the arm until it closes it again.
    /// IterateThroughAccumulatedProgress polls this flag.
    /// </summary>
    public bool IsAnimatingProgress { get { return accumulateAnimRunning; } }

    /// <summary>
    /// The progress bar tweens between these two positions. The closed one lies 498 local units
    /// further along +x.
    /// </summary>
    protected Vector3 openProgressPos;
    protected Vector3 closedProgressPos;
    private long _currentBet = 0;
    /// <summary>
    /// Pending amount stored by SetAccumulation. IterateThroughAccumulatedProgress consumes it and
    /// resets it to zero.
    /// </summary>
    private int _accumulatedProgress;

    protected void Awake()
	{
        AccumulationTotal = 0;
        CurrentAccumulation = 0;
        // Every lookup uses a fixed hierarchy path. Renaming or moving a child in the prefab makes
        // the lookup or the chained GetComponent fail here.
        mainProgressBar = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm/ProgressBar").GetComponent<ProgressBarController>();
        progressIndicatorIcon = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm/ProgressBar/ProgressIndicator/Symbol-CustomUISprite/Symbol");
        progressIndicator = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm/ProgressBar/ProgressIndicator");
        accumSymbol = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumRoundel/Symbol-CustomUISprite/Symbol").GetComponent<CustomUIObjectController>();

        timerBanner = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Timer");
        timerText = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Timer/Body/Text/TimerText").GetComponent<tk2dTextMesh>();

        bubbleEffect = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm/ProgressBar/Bubbles").GetComponent<ParticleSystem>();
        coinGlowEffect = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm/ProgressBar/ProgressIndicator/Glow").GetComponent<ParticleSystem>();
        coinPulseEffect = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm/ProgressBar/ProgressIndicator/Pulse").GetComponent<ParticleSystem>();

        // roundel, bar, the meter fields and the open/closed values below belong to
        // BaseAccumulator; its showBar and hideBar tween between them.
        roundel = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumRoundel");
        bar = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm");
        barFill = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm/Background/ArmFill");
        barShadow = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm/Background/Shadow");
        barCountFill = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm/Background");

        tk2dSlicedSprite barSprite = bar.GetComponent<tk2dSlicedSprite>();
        tk2dSlicedSprite barFillSprite = barFill.GetComponent<tk2dSlicedSprite>();
        tk2dSlicedSprite barCountFillSprite = barCountFill.GetComponent<tk2dSlicedSprite>();
        tk2dSlicedSprite barShadowSprite = barShadow.GetComponent<tk2dSlicedSprite>();

        // Defining Meter
        this.meter = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm/MilestoneMeter");
        this.meterFill = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm/MilestoneMeter/MeterFill");
        this.meterWedge = this.meterFill.GetComponent<WheelWedge>();
        descriptionText = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm/MilestoneIndicatorText");

        // Defining Progress bar heights
        this.openProgressPos = this.mainProgressBar.transform.localPosition;
        // Example: an open local x of -200 gives a closed x of 298. The meter uses the same 498
        // offset, and the description text uses 370.
        this.closedProgressPos = new Vector3(this.mainProgressBar.transform.localPosition.x + 498,
            this.mainProgressBar.transform.localPosition.y, this.mainProgressBar.transform.localPosition.z);

        // Defining meter heights constants
        this.openMeterPos = this.meter.transform.localPosition;
        this.closedMeterPos = new Vector3(this.meter.transform.localPosition.x + 498,
            this.meter.transform.localPosition.y, this.meter.transform.localPosition.z);

        // Defining text positions
        this.openDescTextPos = this.descriptionText.transform.localPosition;
        this.closedDescTextPos = new Vector3(this.descriptionText.transform.localPosition.x + 370,
            this.descriptionText.transform.localPosition.y, this.descriptionText.transform.localPosition.z);

        // Defining meter bar scale
        this.openBarScale = barSprite.scale;
        this.openBarFillScale = barFillSprite.scale;
        this.openBarCountFillScale = barCountFillSprite.scale;
        this.openBarShadowScale = barShadowSprite.scale;
        // A zero x scale collapses each sliced sprite horizontally while keeping its height, so
        // the arm looks shut.
        this.closedBarScale = new Vector3(0.0f, 1.0f, 1.0f);
        this.closedBarFillScale = new Vector3(0.0f, 1.0f, 1.0f);
        this.closedBarCountFillScale = new Vector3(0.0f, 1.0f, 1.0f);
        this.closedBarShadowScale = new Vector3(0.0f, 1.0f, 1.0f);

        // Closing both arms
        barSprite.scale = this.closedBarScale;
        barFillSprite.scale = this.closedBarFillScale;
        barCountFillSprite.scale = this.closedBarCountFillScale;
        barShadowSprite.scale = this.closedBarShadowScale;
        this.meter.transform.localPosition = this.closedMeterPos;
        this.mainProgressBar.transform.localPosition = this.closedProgressPos;
        this.descriptionText.transform.localPosition = this.closedDescTextPos;
	}

    /// <summary>
    /// Removes the same handlers Start added. The controller null check mirrors Start. Removing an
    /// OnWagerChanged handler that was never added, as when the adventure was already complete,
    /// does nothing for a C# event.
    /// </summary>
    protected void OnDestroy()
    {
        EventManager.LockView -= this.OnWagerStarted;
        EventManager.UnlockView -= this.OnViewUnlocked;
        EventManager.WagerStart -= this.OnWagerStart;
        if (SlotsMetaControllers.GetInstance() != null && SlotsMetaControllers.GetInstance().AdventureController != null)
        {
            AdventureQuestController adventureQuestController = SlotsMetaControllers.GetInstance().AdventureController;
            adventureQuestController.OnWagerChanged -= this.ToggleColorState;
        }
    }

    protected void Start()
    {
        ScalingButton button = this.gameObject.GetComponent<ScalingButton>();
        if (button)
        {
            button.viewCamera = CameraManager.GetInstance().ActiveCamera();
            // Pressing the widget closes the arm if it is open and opens the adventure's progress
            // dialog.
            button.ButtonPressedEvent += this.OnAccumulatorPressed;
        }

        EventManager.WagerStart += this.OnWagerStart;
        // LockView disables the button and UnlockView re-enables it, so the widget can't be
        // pressed while the view is locked.
        EventManager.LockView += this.OnWagerStarted;
        EventManager.UnlockView += this.OnViewUnlocked;

        if (SlotsMetaControllers.GetInstance() != null && SlotsMetaControllers.GetInstance().AdventureController != null)
        {
            AdventureQuestController adventureQuestController = SlotsMetaControllers.GetInstance().AdventureController;

            // Read once at start. If the adventure was already complete, the widget neither
            // follows bet changes nor receives an initial colour, so its sprites keep their
            // current tint.
            bool wasCompleteWhenCreated = adventureQuestController.CurrentAdventure.IsComplete;
            if (!wasCompleteWhenCreated)
            {
                adventureQuestController.OnWagerChanged += this.ToggleColorState;
            }

            // Awake runs again only when all five cached references are null, so that the colour
            // toggle has sprites to work on.
            if (this.bar == null && this.barFill == null && this.barCountFill == null && this.barShadow == null && this.accumSymbol == null)
            {
                this.Awake();
            }
            // Deferred through WaitToToggleState. currentAdventure must be set by then, since the
            // lambda reads IsJackpotGoal.
            System.Action waitForSetup = () =>
            {
                if (!wasCompleteWhenCreated)
                {
                    // Non-jackpot goals compare the bet with the minimum directly. A jackpot goal
                    // whose minimum is below zero is shown greyed. Example: bet 500 against
                    // minimum 1000 gives false, so the widget turns grey.
                    if (!currentAdventure.IsJackpotGoal || adventureQuestController.CurrentMinimumBet > -1)
                    {
                        this.ToggleColorState(adventureQuestController.CurrentBet >= adventureQuestController.CurrentMinimumBet);
                    }
                    else
                    {
                        this.ToggleColorState(false);
                    }
                }

            };
            StartCoroutine(WaitToToggleState(waitForSetup));
        }
    }

    /// <summary>
    /// Yields one frame at a time while all five cached references are null, then runs the callback
    /// once. A null callback is skipped.
    /// </summary>
    IEnumerator WaitToToggleState(System.Action onload)
    {
        while (this.bar == null && this.barFill == null && this.barCountFill == null && this.barShadow == null && this.accumSymbol == null)
        {
            yield return null;
        }
        if(onload != null)
        { 
            onload();
        }
        yield return null;
    }

    /// <summary>
    /// Refreshes the banner text and visibility every frame, but only once an adventure has been
    /// set.
    /// </summary>
    private void Update()
    {
        if (this.currentAdventure != null)
        {
            this.UpdateTimerBannerText();
            this.UpdateTimerBannerVisiblity();
        }
    }

    /// <summary>
    /// The lockedBack argument is ignored; every lock disables the button.
    /// </summary>
    private void OnWagerStarted(bool lockedBack)
    {
        ScalingButton button = this.gameObject.GetComponent<ScalingButton>();
        if (button != null)
        {
            button.SetButtonEnabled(false);
        }
    }

    private void OnViewUnlocked()
    {
        ScalingButton button = this.gameObject.GetComponent<ScalingButton>();
        if (button != null)
        {
            button.SetButtonEnabled(true);
        }
    }

    /// <summary>
    /// Tints the four arm sprites and the roundel symbol together: white when the bet qualifies,
    /// grey otherwise. It needs the cached references from Awake, which is why Start defers the
    /// first call.
    /// </summary>
    private void ToggleColorState(bool value)
    {
        tk2dSlicedSprite barSprite = bar.GetComponent<tk2dSlicedSprite>();
        tk2dSlicedSprite barFillSprite = barFill.GetComponent<tk2dSlicedSprite>();
        tk2dSlicedSprite barCountFillSprite = barCountFill.GetComponent<tk2dSlicedSprite>();
        tk2dSlicedSprite barShadowSprite = barShadow.GetComponent<tk2dSlicedSprite>();
        SpriteRenderer accSymbol = this.accumSymbol.GetComponent<SpriteRenderer>();
        if (value)
        {
            barSprite.color = this.ActiveColor;
            barFillSprite.color = this.ActiveColor;
            barCountFillSprite.color = this.ActiveColor;
            barShadowSprite.color = this.ActiveColor;
            accSymbol.color = this.ActiveColor;
        }
        else
        {
            barSprite.color = this.InactiveColor;
            barFillSprite.color = this.InactiveColor;
            barCountFillSprite.color = this.InactiveColor;
            barShadowSprite.color = this.InactiveColor;
            accSymbol.color = this.InactiveColor;
        }
    }

    /// <summary>
    /// Applies the adventure's colour config. The meter, arm, roundel and crescent get the frame
    /// colour, the arm fill gets its own fill colour, and the roundel background gets the circle
    /// background colour.
    /// </summary>
    protected virtual void setupAccumulatorWithAdventureConfig(AdventureQuestUIConfig config)
    {
        CustomUIObjectController customUIController = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm/MilestoneMeter").GetComponent<CustomUIObjectController>();
        customUIController.SetupController(config.AdventureAccumulatorConfig.AccumulatorFrameColor, "main", string.Empty);
        customUIController = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm").GetComponent<CustomUIObjectController>();
        customUIController.SetupController(config.AdventureAccumulatorConfig.AccumulatorFrameColor, "main", string.Empty);
        customUIController = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumRoundel").GetComponent<CustomUIObjectController>();
        customUIController.SetupController(config.AdventureAccumulatorConfig.AccumulatorFrameColor, "main", string.Empty);
        customUIController = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumRoundel/RoundelCrescent").GetComponent<CustomUIObjectController>();
        customUIController.SetupController(config.AdventureAccumulatorConfig.AccumulatorFrameColor, "main", string.Empty);
        customUIController = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumulatorArm/Background/ArmFill").GetComponent<CustomUIObjectController>();
        customUIController.SetupController(config.AdventureAccumulatorConfig.AccumulatorArmFillColor, "main", string.Empty);
        customUIController = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "AccumRoundel/Background").GetComponent<CustomUIObjectController>();
        customUIController.SetupController(config.AdventureAccumulatorConfig.AccumulatorCircleBGColor, "main", string.Empty);
    }

    /// <summary>
    /// The banner counts as visible only when its background alpha is exactly 1, so a banner
    /// partway through a fade counts as hidden.
    /// </summary>
    protected bool IsTimerBannerVisible()
    {
        tk2dBaseSprite backSprite = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Timer/Body/Background").GetComponent<tk2dBaseSprite>();
        bool isVisible = backSprite.color.a == 1.0f;
        return isVisible;
    }

    /// <summary>
    /// Holds the current alpha for 80% of the time, then fades the text, background and pointer
    /// over the last 20%. Example: a time of 2 waits 1.6 s, then tweens for 0.4 s. Each tween runs
    /// as its own coroutine, so this one ends before the fades finish.
    /// </summary>
    protected IEnumerator tweenTimerBannerAlpha(float alpha, float time)
    {
        yield return new WaitForSeconds(time * 0.8f);
        // use shader based color if present, otherwise use traditional
        if (this.timerText.gameObject.GetComponent<Renderer>().material.HasProperty("_Alpha"))
        {
            this.StartCoroutine(tk2dSpriteUtils.ShaderBasedAlphaTweenTo(this.timerText, alpha, time * 0.2f));
        }
        else
        {
            this.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(this.timerText, alpha, time * 0.2f));
        }

        tk2dBaseSprite backSprite = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Timer/Body/Background").GetComponent<tk2dBaseSprite>();
        this.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(backSprite, alpha, time * 0.2f));

        tk2dSprite pointerSprite = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Timer/Body/Pointer").GetComponent<tk2dSprite>();
        this.StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(pointerSprite, alpha, time * 0.2f));
    }

    /// <summary>
    /// Sets all three banner parts at once with no tween. The background alpha written here is the
    /// value IsTimerBannerVisible tests.
    /// </summary>
    protected void setTimerBannerAlpha(float alpha)
    {
        // use shader based color if present, otherwise use traditional
        if (this.timerText.gameObject.GetComponent<Renderer>().material.HasProperty("_Alpha"))
        {
            this.timerText.gameObject.GetComponent<Renderer>().material.SetFloat("_Alpha", alpha);
        }
        else
        {
            tk2dSpriteUtils.SetTextAlpha(this.timerText, alpha);
        }

        tk2dBaseSprite backSprite = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Timer/Body/Background").GetComponent<tk2dBaseSprite>();
        backSprite.color = new Color(backSprite.color.r, backSprite.color.g, backSprite.color.b, alpha);
        tk2dSprite pointerSprite = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "Timer/Body/Pointer").GetComponent<tk2dSprite>();
        pointerSprite.color = new Color(pointerSprite.color.r, pointerSprite.color.g, pointerSprite.color.b, alpha);
    }

    protected void UpdateTimerBannerVisiblity()
    {

        HUDItem itemHud = this.gameObject.GetComponent<HUDItem>();

        // Hide the timer banner if the hud item is missing or not shown
        if (itemHud == null || !itemHud.isShown())
        {
            this.setTimerBannerAlpha(0);
            return;
        }

        AdventureQuestController adventureController = SlotsMetaControllers.GetInstance().AdventureController;
        System.TimeSpan timeSpan = adventureController.CurrentAdventureTimeLeft();
        bool shouldFlashBannerText = false;
        // The cast applies to TotalSeconds before the integer division. Example: 125 s left with a
        // frequency of 30 gives 4. At 119 s the result drops to 3, so the banner flashes on that
        // frame.
        int timerIntervalsRemaining = (int)adventureController.CurrentAdventureTimeLeft().TotalSeconds / this.currentAdventure.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashFrequency;
        if (timerIntervalsRemaining < this.lastTimerIntervalsRemaining)
        {
            shouldFlashBannerText = true;
        }
        this.lastTimerIntervalsRemaining = timerIntervalsRemaining;
        // While an adventure is running, the banner is forced opaque every frame once inside the
        // show threshold. Before that, it only flashes on an interval drop: it is set opaque and
        // then faded by tweenTimerBannerAlpha.
        if (adventureController.CurrentAdventure != null)
        {
            if (timeSpan.TotalSeconds <= this.currentAdventure.UIConfig.AccumulatorConfig.AccumulatorQuestTimerShowThreshold)
            {
                this.setTimerBannerAlpha(1f);
            }
            else if (shouldFlashBannerText)
            {
                this.setTimerBannerAlpha(1f);
                this.StartCoroutine(this.tweenTimerBannerAlpha(0f, this.currentAdventure.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashLength));
            }
        }
        else
        {
            // With no current adventure on the controller, the elapsed time since the cached
            // adventure ended is measured on the server clock: local UTC plus the server delta,
            // minus EndDate. Example: an adventure that ended 100 s ago gives 100.
            System.TimeSpan timespan = System.DateTime.UtcNow + adventureController.ServerTimeDelta - this.currentAdventure.EndDate;
            // After the show-after-over delay, a banner that is still visible is faded out. The
            // visibility test keeps a new fade from starting on every frame once the background
            // has begun to fade.
            if (timespan.TotalSeconds > this.currentAdventure.UIConfig.AccumulatorConfig.AccumulatorQuestTimerShowAfterOver && this.IsTimerBannerVisible())
            {
                this.StartCoroutine(this.tweenTimerBannerAlpha(0f, this.currentAdventure.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashLength));
            }
            // Example: with a remove time of 60, a banner still visible from 45 s past the end is
            // faded.
            if (timespan.TotalSeconds > (this.currentAdventure.UIConfig.AccumulatorConfig.AccumulatorQuestTimerRemove - 15) && this.IsTimerBannerVisible())
            {
                this.StartCoroutine(this.tweenTimerBannerAlpha(0f, this.currentAdventure.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashLength));
            }
            // The HUD item is hidden at the remove time whether or not the banner has already
            // faded.
            if (timespan.TotalSeconds > this.currentAdventure.UIConfig.AccumulatorConfig.AccumulatorQuestTimerRemove)
                itemHud.Hide(null, transitionTime);
        }
    }

    /// <summary>
    /// The checks run in order, so EXPIRED wins over COMPLETE, and COMPLETE wins over the
    /// countdown. The countdown string comes from the controller.
    /// </summary>
    protected void UpdateTimerBannerText()
    {
        AdventureQuestController adventureController = SlotsMetaControllers.GetInstance().AdventureController;
        if (adventureController == null || (adventureController != null && adventureController.CurrentAdventure == null))
        {
            tk2dTextMeshUtils.SetText(this.timerText, "ADVENTURE\nEXPIRED");
        }
        else if (adventureController != null && this.currentAdventure.IsComplete)
        {
            tk2dTextMeshUtils.SetText(this.timerText, "ADVENTURE\nCOMPLETE");
        }
        else if (adventureController != null)
        {
            tk2dTextMeshUtils.SetText(this.timerText, "ENDS IN:\n" + adventureController.CurrentAdventureTimeLeftString());
        }
    }

    /// <summary>
    /// Builds the initial state from the adventure. With no node progress it falls back to 0 of 1,
    /// so the percentage below never divides by zero. Convert.ToInt32 throws if a goal value is
    /// outside the int range.
    /// </summary>
    protected virtual void SetupAccumulator()
    {
        if (this.currentAdventure != null)
        {
            // when the node progress is null, it should only occur when the adventure is broken,
            // but we are attempting to setup adventure portions anyway in order to prevent further
            // problems further on down the line. The meter's node is the progress's current node:
            // after a collection the adventure's NodeProgress still holds the finished node (see
            // ResetAdventureAccumulator).
            AdventureNodeProgress nodeProgress = this.currentAdventure.AdventureProgress.CurrentNodeProgress;
            bool hasNodeProgress = (nodeProgress != null);
            bool isComplete = this.currentAdventure.IsComplete;

            this.CurrentAccumulation = (hasNodeProgress) ? Convert.ToInt32(nodeProgress.GoalAccrued) : 0;
            this.AccumulationTotal = (hasNodeProgress) ? Convert.ToInt32(nodeProgress.GoalTarget) : 1;

            setupAccumulatorWithAdventureConfig(this.currentAdventure.UIConfig);

            // Started as a coroutine, so the symbol image is applied once assets are ready while
            // the rest of setup continues this frame.
            StartCoroutine(this.SetUpAccumulatorForAdventure());


            // A complete adventure shows full. Otherwise the fill is accrued over target, for
            // example 30 of 120 gives 0.25.
            float percentage = (isComplete) ? 1.0f : (this.CurrentAccumulation * 1.0f) / (this.AccumulationTotal * 1.0f);
            this.setMeterFill(percentage);
            this.mainProgressBar.SetProgressMeter(percentage);
            this.SetProgressMeterText();

            // Every part of the arm starts hidden; only showBar reveals the bar again.
            this.mainProgressBar.SetProgressBarAlpha(0);
            this.progressIndicator.SetActive(false);
            this.setTimerBannerAlpha(0);
            this.toggleBarEffects(false);

            setTextAlpha(this.descriptionText.GetComponent<tk2dTextMesh>(), 0);
        }
    }

    /// <summary>
    /// Reads the adventure's NodeProgress, while the meter counts come from the progress's current
    /// node. Example output: "30 of 120", or "COMPLETE" once the adventure is done.
    /// </summary>
    protected virtual void SetProgressMeterText()
    {
        bool hasNodeProgress = (this.currentAdventure.NodeProgress != null);
        bool isComplete = this.currentAdventure.IsComplete;
        int accrued = (hasNodeProgress) ? Convert.ToInt32(this.currentAdventure.NodeProgress.GoalAccrued) : 0;
        int target = (hasNodeProgress) ? Convert.ToInt32(this.currentAdventure.NodeProgress.GoalTarget) : 1;
        string descriptionText = (!isComplete) ? String.Format("{0} of {1}", accrued, target) : "COMPLETE";
        this.SetDescriptionText(descriptionText);
    }

    /// <summary>
    /// An arm that is open and settled is closed first. An arm in transition is left alone. Either
    /// way, the progress dialog opens when an adventure is set.
    /// </summary>
    protected virtual void OnAccumulatorPressed(BaseButton button)
    {
        if (this.barIsOpen && !this.barInTransition)
        {
            this.hideBar();
        }

        if (this.currentAdventure != null)
        {
            this.currentAdventure.ShowProgressDialog();
        }
    }

    /// <summary>
    /// EmissionModule is a struct whose properties write through to its particle system, so reusing
    /// em for each system works. Disabling emission stops new particles but does not clear existing
    /// ones.
    /// </summary>
    protected void toggleBarEffects(bool activate)
    {
        ParticleSystem.EmissionModule em = this.bubbleEffect.emission;
        em.enabled = activate;
        em = this.coinGlowEffect.emission;
        em.enabled = activate;
        em = this.coinPulseEffect.emission;
        em.enabled = activate;
    }

    /// <summary>
    /// Waits one frame first. If the arm is already open, moving or locked, it only waits for any
    /// transition to end. Otherwise it starts the bar's slide-in and fade, shows the indicator, and
    /// then yields to the base opening.
    /// </summary>
    protected override IEnumerator showBar()
    {
        yield return null;
        if (this.barIsOpen || this.barInTransition || this.barLocked)
        {
            while (this.barInTransition)
            {
                yield return null;
            }
        }
        else
        {
            this.toggleBarEffects(true);

            GoTween openProgressTween = GoKitTweenExtensions.localPositionTo(this.mainProgressBar.gameObject.transform,
                transitionTime, this.openProgressPos);
            this.mainProgressBar.TweenProgressBarAlpha(1f, transitionTime);
            this.progressIndicator.SetActive(true);

            yield return StartCoroutine(base.showBar());
        }
    }

    /// <summary>
    /// Mirrors showBar. It slides the bar back, fades it over 0.15 s, hides the indicator and stops
    /// the particles before the base close, then clears barIsOpen.
    /// </summary>
    protected override void hideBar()
    {
        GoKitTweenExtensions.localPositionTo(this.mainProgressBar.gameObject.transform, transitionTime, this.closedProgressPos);
        this.mainProgressBar.TweenProgressBarAlpha(0f, 0.15f);
        this.progressIndicator.SetActive(false);
        this.toggleBarEffects(false);

        base.hideBar();

        this.barIsOpen = false;
    }

    /// <summary>
    /// Moves the indicator linearly to percentPos times MeterPixelWidth on local x, at y 0 and z
    /// -1. Example: 0.25 of a 400-pixel meter ends at x 100.
    /// </summary>
    protected IEnumerator coTweenIndicatorPosition(float percentPos, float duration)
    {
        yield return null;

        GoTween tween = GoKitTweenExtensions.localPositionTo(this.progressIndicator.transform, duration,
                        new Vector3(percentPos * this.mainProgressBar.MeterPixelWidth, 0.0f, -1.0f));
        tween.easeType = GoEaseType.Linear;
        tween.play();
        yield return tween.waitForCompletion();
    }

    /// <summary>
    /// Switches the widget to the next node: its counts are loaded, the meter and bar are emptied,
    /// and the arm parts are hidden again.
    /// </summary>
    public void ResetAdventureAccumulator()
    {
        // The next node is the progress's current node (the collection's new state). The
        // adventure's NodeProgress still holds the finished node until the next node's progress
        // comes, as the completion dialog reads it.
        this.CurrentAccumulation = Convert.ToInt32(this.currentAdventure.AdventureProgress.CurrentNodeProgress.GoalAccrued);
        this.AccumulationTotal = Convert.ToInt32(this.currentAdventure.AdventureProgress.CurrentNodeProgress.GoalTarget);
        this.setMeterFill(0);
        this.mainProgressBar.SetProgressMeter(0);
        this.SetProgressMeterText();
        // The interval count is re-based to the current value, so the next banner check does not
        // see a drop and flash at once.
        this.lastTimerIntervalsRemaining = (int)SlotsMetaControllers.GetInstance().AdventureController.CurrentAdventureTimeLeft().TotalSeconds / this.currentAdventure.UIConfig.AccumulatorConfig.AccumulatorQuestTimerFlashFrequency;

        setTextAlpha(this.descriptionText.GetComponent<tk2dTextMesh>(), 0);
        this.mainProgressBar.SetProgressBarAlpha(0);
        this.progressIndicator.SetActive(false);
        this.setTimerBannerAlpha(0f);
        this.toggleBarEffects(false);
    }

    /// <summary>
    /// The loop ends as soon as either the UIConfig or the assets are ready, so UIConfig can still
    /// be null afterwards. That is why it is checked again below, with a warning otherwise.
    /// </summary>
    protected virtual IEnumerator SetUpAccumulatorForAdventure()
    {
        while (this.currentAdventure.UIConfig == null && !this.currentAdventure.AssetsReadyForView)
        {
            yield return null;
        }

        if (this.currentAdventure.UIConfig != null && this.currentAdventure.UIConfig.AccumulatorImage.Image.Image != null)
        {
            this.accumSymbol.SetupController(this.currentAdventure.UIConfig.AccumulatorImage, "main", string.Empty);
        }
        else
        {
            System.Diagnostics.Trace.TraceWarning("There was a problem setting up the Adventure Quest Accumulator");
        }

        yield break;
    }

    /// <summary>
    /// Scales to 94% over half the time with a BackInOut ease, then back to full size over the
    /// other half. Example: a total of 0.5 gives 0.25 s each way.
    /// </summary>
    public IEnumerator Bounce(float totalTime)
    {
        // Shrink then expand
        GoTween shrink = GoKitTweenExtensions.scaleTo(base.transform, totalTime / 2.0f, new Vector3(0.94f, 0.94f, 0.94f));
        shrink.easeType = GoEaseType.BackInOut;
        shrink.play();

        yield return StartCoroutine(shrink.waitForCompletion());
        GoTween back = GoKitTweenExtensions.scaleTo(base.transform, totalTime / 2.0f, new Vector3(1.0f, 1.0f, 1.0f));
        back.easeType = GoEaseType.BackOut;
        back.play();

        yield return StartCoroutine(back.waitForCompletion());
    }

    /// <summary>
    /// Only stores the amount, replacing any earlier pending one. Nothing animates until
    /// IterateThroughAccumulatedProgress runs.
    /// </summary>
    public override void SetAccumulation(int accumulation)
    {

        _accumulatedProgress = accumulation;
    }

    /// <summary>
    /// With a pending amount, it plays the full accumulation, waits for the animation flag, clears
    /// the amount and pauses for transitionTime. With none, it only moves the milestone meter
    /// toward accrued over target, and only when the fill differs and the bet is viable.
    /// </summary>
    public IEnumerator IterateThroughAccumulatedProgress()
    {
        if (_accumulatedProgress > 0)
        {
            IEnumerator accumulationRoutine = StartAdventureAccumulation(_accumulatedProgress);
            yield return StartCoroutine(accumulationRoutine);
            while (IsAnimatingProgress)
            {
                yield return null;
            }
            _accumulatedProgress = 0;
            yield return new WaitForSeconds(transitionTime);
        }
        else
        {
            AdventureQuestController adventureController = SlotsMetaControllers.GetInstance() != null ? SlotsMetaControllers.GetInstance().AdventureController : null;
            bool canAccumulate = adventureController != null ? adventureController.IsInViableBet : false;


            int progress = Convert.ToInt32(currentAdventure.NodeProgress.GoalAccrued);
            int target = Convert.ToInt32(currentAdventure.NodeProgress.GoalTarget);
            // The float cast keeps the fraction, for example 3 of 4 gives 0.75 rather than 0.
            float percent = (progress / (float)target);
            if (currentMeterFill != percent && canAccumulate)
            {
                yield return StartCoroutine(this.AccumulateBananaMeter(percent));
            }
            else
            {
                yield break;
            }
        }
    }

    /// <summary>
    /// Skips the animation if any meter part is missing; otherwise it waits for the base
    /// meterFillTo.
    /// </summary>
    private IEnumerator AccumulateBananaMeter(float percent)
    {
        if (this.meter == null || this.meterFill == null || this.meterWedge == null)
        {
            yield break;
        }
        yield return StartCoroutine(this.meterFillTo(percent));

        yield return null;
    }

    /// <summary>
    /// The displayed counts come from NodeProgress. It returns early when the widget already shows
    /// that accrued value, so the same value is not replayed.
    /// </summary>
    private IEnumerator AccumulateForAdventure(int quantity)
    {
        int accumulated = Convert.ToInt32(this.currentAdventure.NodeProgress.GoalAccrued);
        // we don't want to accessidentally tween to the values the same.
        if (accumulated == this.CurrentAccumulation)
        {
            yield break;
        }
        // The text is chosen against AccumulationTotal. Example: 45 with a total of 50 gives "45
        // of 50", and 50 gives "Goal Complete!".
        if (accumulated < this.AccumulationTotal)
        {
            int goal = Convert.ToInt32(this.currentAdventure.NodeProgress.GoalTarget);
            string description = String.Format("{0} of {1}", accumulated, goal);
            this.SetDescriptionText(description);
        }
        else
        {
            this.SetDescriptionText("Goal Complete!");
        }

        yield return StartCoroutine(this.showBar());
        // The flag is set only after showBar has finished opening the arm.
        this.accumulateAnimRunning = true;

        this.CurrentAccumulation = accumulated;
        bool shouldHideBar = true;

        // The flash runs alongside the rest. After the 0.2 s delay, the indicator and the bar
        // tween together.
        StartCoroutine(this.mainProgressBar.coFlashMeter(3));
        // give it a second to start before moving to the next state
        yield return new WaitForSeconds(0.2f);

        // Example: 45 of 50 gives 0.9, and both tweens take 0.35 s.
        float newPercentage = (CurrentAccumulation * 1.0f) / (AccumulationTotal * 1.0f);
        StartCoroutine(coTweenIndicatorPosition(newPercentage, 0.35f));

        yield return StartCoroutine(this.mainProgressBar.TweenMeterProgress(newPercentage, 0.35f));

        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_ui_clickping_03, 0.5f, 0f, false, true, null);

        // wait for the arm to finish transitioning before doing the line animation.
        yield return new WaitForSeconds(0.15f);

        // The meter has already been accumulated before this gets called,
        // so only fill the directional meter.
        yield return StartCoroutine(this.AccumulateBananaMeter((CurrentAccumulation * 1.0f) / (AccumulationTotal * 1.0f)));

        // After a one-second hold, the arm closes, the animation flag clears, and a goal
        // description is sent to the tracker.
        if (shouldHideBar)
        {
            yield return new WaitForSeconds(1.0f);
            this.hideBar();
            this.accumulateAnimRunning = false;

            string verb = string.Empty;
            string objectType = string.Empty;
            string targetGoal = string.Empty;
            string minBet = string.Empty;

            string goal = currentAdventure.NodeProgress.GoalType;

            KeyValuePair<string, string> verbAndObject = ExtractVerbAndObjectFromGoalType(goal);
            verb = verbAndObject.Key;
            objectType = verbAndObject.Value;
            // targetGoal stays empty when nothing is accrued. Example: goal "dospins" with a total
            // of 100 gives "SPIN 100 TIMES". A positive minimum wager switches to the format with
            // the BETTING suffix.
            if (accumulated > 0)
            {
                targetGoal = NumberFormatter.FormatNumber(this.AccumulationTotal, NumberFormatter.FORMATTING.SHORT, 2);
            }
            if (currentAdventure.NodeProgress.MinimumWager > 0)
            {
                minBet = NumberFormatter.FormatNumber(this.AccumulationTotal, NumberFormatter.FORMATTING.SHORT, 2) + "+";
            }
            string goalText = string.IsNullOrEmpty(minBet) ? string.Format("{0} {1} {2}", verb, targetGoal, objectType) : string.Format("{0} {1} {2} BETTING {3}", verb, targetGoal, objectType, minBet);

            currentAdventure.Tracker.NodeAccrued(string.Empty, goal, goalText, currentAdventure.NodeProgress.NodeIndex, currentAdventure.AdventureId);
        }
        // Either the widget's count has reached its total or the node reports its target met. In
        // both cases the widget moves on to the next node.
        if (this.CurrentAccumulation == this.AccumulationTotal)
        {
            this.ResetAdventureAccumulator();
        }
        else if (this.currentAdventure.NodeProgress.GoalAccrued == this.currentAdventure.NodeProgress.GoalTarget)
        {
            this.ResetAdventureAccumulator();
        }
    }

    /// <summary>
    /// Matches the goal type case-insensitively, and the aliases share a case. Unknown types become
    /// their upper-cased name with "TIMES", for example "collectgems" gives ("COLLECTGEMS",
    /// "TIMES"). A null goal type throws at ToLowerInvariant.
    /// </summary>
    protected KeyValuePair<string, string> ExtractVerbAndObjectFromGoalType(string goalType)
    {
        KeyValuePair<string, string> verbAndObject;
        verbAndObject = new KeyValuePair<string, string>();
        switch (goalType.ToLowerInvariant())
        {
            case "dospins":
                verbAndObject = new KeyValuePair<string, string>("SPIN", "TIMES");
                break;
            case "wins":
                verbAndObject = new KeyValuePair<string, string>("GET", "WINS");
                break;
            case "get10xwins":
            case "10xwins":
            case "x10wins":
                verbAndObject = new KeyValuePair<string, string>("GET", "10X WINS");
                break;
            case "get5xwins":
            case "5xwins":
            case "x5wins":
                verbAndObject = new KeyValuePair<string, string>("GET", "5X WINS");
                break;
            case "winchips":
                verbAndObject = new KeyValuePair<string, string>("WIN", "CHIPS");
                break;
            case "earnxp":
                verbAndObject = new KeyValuePair<string, string>("EARN", "XP");
                break;
            case "earnlp":
                verbAndObject = new KeyValuePair<string, string>("EARN", "LP");
                break;
            case "jackpotframes":
            // kept for backward compatibility with an old typo
            case "jackpot frames":
                verbAndObject = new KeyValuePair<string, string>("COLLECT", "JACKPOT FRAMES");
                break;
            // unknown goal types use the goal type itself as the verb
            default:
                verbAndObject = new KeyValuePair<string, string>(goalType.ToUpperInvariant(), "TIMES");
                break;
        }
        return verbAndObject;
    }

    /// <summary>
    /// Runs the accumulation only when there is an unfinished adventure. StartAdventureAccumulation
    /// below has no such check.
    /// </summary>
    public IEnumerator Accumulate(int symbolQuantity)
    {
        bool accumulateForAdventure = this.currentAdventure != null && !this.currentAdventure.IsComplete;

        if (accumulateForAdventure)
        {
            yield return StartCoroutine(AccumulateForAdventure(symbolQuantity));
        }
    }

    public IEnumerator StartAdventureAccumulation(int amount)
    {
        yield return StartCoroutine(AccumulateForAdventure(amount));
    }

    /// <summary>
    /// The prefab callback stores the loaded effect in the base class's meterEffectPrefab. The
    /// fills are zeroed here, then SetupAccumulator recomputes them from the adventure's progress.
    /// </summary>
    public virtual void InitWithAdventure(AdventureQuest adventure)
    {
        this.currentAdventure = adventure;

        AssetBundleManager.GetAssetFromBundle(
            "main",
            "prefabs/accumulator/LeftSideMeterRiseEffect",
            (GameObject prefab) => { this.meterEffectPrefab = prefab; });

        this.setMeterFill(0f);
        this.mainProgressBar.SetProgressMeter(0);
        SetupAccumulator();
    }
}
