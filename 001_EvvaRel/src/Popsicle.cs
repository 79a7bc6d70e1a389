/*
 * Runs a slide-out betting and auto-spin panel for a slots view. It keeps a line-bet index into
 * the LineBets unlock table and clamps it between a minimum, taken from the slots state's first
 * valid wager, and a maximum set by the player's level. Each change is saved to PlayerPrefs and
 * pushed to the wager text, the plus, minus and bet-max colours, the progressive controller and
 * OnWagerChanged subscribers. Auto-spin buttons are wired to OnAutoSpin, which asks the parent
 * view's spin controller to start or stop a run and remembers the chosen button. Opening and
 * closing are coroutines that tween position and rotation, and a close fires OnCloseCallback once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

using DorveRo.Analytics;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class Popsicle : PopSlideItem
{

    /// <summary>
    /// PlayerPrefs key under which the bet index is stored, not the wager amount.
    /// </summary>
    public const string LASTBETKEY = "LastBet";

    /// <summary>
    /// Static, so the last bet index is shared by every instance for the whole run; -1 means
    /// nothing has been read or stored yet.
    /// </summary>
    private static int LAST_SESSION_BET = -1;
    /// <summary>
    /// Index into buttons of the last auto-spin run that started; ResumeAutoSpins indexes with it,
    /// so a successful OnAutoSpin must come first.
    /// </summary>
    private static int AUTO_SPIN_BUTTON_INDEX = -1;
    /// <summary>
    /// Seconds of real time OnClose waits after an auto-spin pick before it starts the close tween.
    /// </summary>
    const float const_CLOSE_DELAY_TIME = .75f;

    public const float POPSICLE_HIDDEN_X = 0f;
    public const float POPSICLE_HIDDEN_Y = -130f;
    public const float POPSICLE_HIDDEN_Z = -300f;
    public const float POPSICLE_VISIBLE_X = 0f;
    public const float POPSICLE_VISIBLE_Y = 130f;
    public const float POPSICLE_VISIBLE_Z = -300f;
    public const float POPSICLE_TEXT_CYCLE_TIME = 15f;

    /// <summary>
    /// Called when the wager changes
    /// </summary>
    public delegate void WagerChangeCallback();
    public event WagerChangeCallback OnWagerChanged;

    /// <summary>
    /// Local Y the panel tweens to in OnOpen; CLOSED_Y_POS is the target in OnClose.
    /// </summary>
    private const float OPEN_Y_POS = 350f;
    private const float CLOSED_Y_POS = 0f;
    private ScalingButton BetMaxBtn;
    private GradientController betMaxGradient;
    private tk2dTextMesh betMaxOffText;
    private tk2dTextMesh betMaxOnText;
    private Tooltip tooltip;

    /// <summary>
    /// While true, Unlock leaves spinLocked and the locked fill colours in place.
    /// </summary>
    private bool autoSpinning = false;
    private int remainingAutoSpins = 0;
    /// <summary>
    /// Set by Lock and cleared by Unlock; while set, bet plus, minus and max are refused.
    /// </summary>
    private bool spinLocked = false;
    /// <summary>
    /// Set by OnAutoSpin and cleared by OnClose once the delay has run.
    /// </summary>
    private bool delayClose = false; 

    /// <summary>
    /// Non-null while an auto-spin run started from this button is selected; it suppresses OnPays
    /// and sets the OnCloseCallback argument.
    /// </summary>
    private PopsicleButton currentButton;

    public tk2dSprite gripSprite;

    public tk2dTextMesh message;
    public tk2dTextMesh betLineText;
    public tk2dTextMesh paylineWinText;
    public tk2dTextMesh totalWinText;
    public Transform slideSymbol;

    /// <summary>
    /// Invoked at most once per close, at the end of OnClose, then cleared.
    /// </summary>
    public Action<bool> OnCloseCallback;

    public EvvaRel.Framework.SlotsSubView parentView;
    private const float AUTO_SPIN_DELAY = 1f;

    public PopsicleButton[] buttons;
    public PopsicleButton plusBetButton, minusBetButton;

    public GradientController[] LockFill;
    /// <summary>
    /// While true, OnBetMax does nothing.
    /// </summary>
    public bool waitForSpin = false;
    public bool shouldEndAutospin = false;

    /// <summary>
    /// Index into LineBets.Values; SetBetline keeps it between GetMinBetIndex and
    /// getMaxBetIndexByLevel.
    /// </summary>
    private int betLineIndex = 0;
    /// <summary>
    /// Per-line wager copied from LineBets in UpdateBetLine; holds 10 until the first update.
    /// </summary>
    private long currentWager = 10;

    /// <summary>
    /// Each colour pair is used as the top and bottom colours of a gradient: index 0 is the start
    /// and index 1 the end.
    /// </summary>
    public Color[] activeColor = new Color[] { Color.white, Color.white };
    public Color[] lockedColor = new Color[] { Color.gray, Color.gray };
    public Color[] unlockedColor = new Color[] { Color.blue, Color.blue };

    /// <summary>
    /// Values and LevelsUnlocked are read in parallel by index, and buttons needs at least as many
    /// entries as Autospins.Values.
    /// </summary>
    private DorveRo.Network.Models.Unlockables.Unlockable<int> Autospins;
    private DorveRo.Network.Models.Unlockables.Unlockable<int> LineBets;

    protected override void Awake()
    {
        base.Awake();

        // The unlock tables must be loaded before SetupPopsicleButtons, which reads Autospins.
        Autospins = GameManager.GetInstance().GetAutoSpinUnlocks();
        LineBets = GameManager.GetInstance().GetLineBetUnlocks();

        this.SetupPopsicleButtons();

        slider.startDragEvent += this.PopsicleOnSliderStartDrag;
        slider.endDragEvent += this.PopsicleOnSliderEndDrag;

        EventManager.DialogOpened += this.OnDialogOpened;
        EventManager.LevelUpStart += this.OnLevelUpStart;
    }


    protected override void Start()
    {
        // Finds the bet-max button by its hierarchy path. CheckBetMaxEnabled uses these fields, so
        // it can only run after this lookup.
        BetMaxBtn = this.gameObject.GetChildGameObjectByName("Slider/anchor/ui/Betting/NP-betMaxButton").GetComponent<ScalingButton>();
        betMaxGradient = BetMaxBtn.gameObject.GetChildGameObjectByName("Base/Fill").GetComponent<GradientController>();
        betMaxOffText = BetMaxBtn.gameObject.GetChildGameObjectByName("offText").GetComponent<tk2dTextMesh>();
        betMaxOnText = BetMaxBtn.gameObject.GetChildGameObjectByName("onText").GetComponent<tk2dTextMesh>();

        CheckBetMaxEnabled();
    }

    /// <summary>
    /// An opening asked for while the popsicle was hidden (the HUD is hidden during a gamble, when the
    /// level-up tutorial opens it) could not start coOpen, and one running when it was hidden stopped:
    /// the state stayed OPENING, so it never opened or closed again. The opening goes on when it shows.
    /// </summary>
    protected void OnEnable()
    {
        if (this.state == State.OPENING)
        {
            StartCoroutine("coOpen");
        }
    }

    /// <summary>
    /// Clean up the popsicle
    /// </summary>
	protected override void OnDestroy()
	{
        // Removes the static event handlers so a destroyed panel is not called.
        EventManager.DialogOpened -= this.OnDialogOpened;
        EventManager.LevelUpStart -= this.OnLevelUpStart;

        base.OnDestroy();
    }

    /// <summary>
    /// Updates the betline
    /// </summary>
    private void UpdateBetLine()
    {
        // Saves the index, raised to the minimum if it is below it. With index 0 and a minimum of
        // 2, 2 is saved while betLineIndex stays 0.
        LAST_SESSION_BET = betLineIndex;

		if (LAST_SESSION_BET < GetMinBetIndex())
		{
			LAST_SESSION_BET = GetMinBetIndex();
		}

        PlayerPrefs.SetInt(LASTBETKEY, LAST_SESSION_BET);
        PlayerPrefs.Save();

        currentWager = LineBets.Values[betLineIndex];
        tk2dTextMeshUtils.SetText(betLineText, NumberFormatter.FormatNumber(currentWager, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2));
        this.parentView.SetNormalSpinButton();

        PlayerPrefs.Save();

        // Passes the index, and whether it equals the level's maximum, to the progressive
        // controller.
        MetaControllers.GetInstance().ProgressiveController.setCurrentBetLevel(betLineIndex, getMaxBetIndexByLevel() == betLineIndex);
    }

    private void PopsicleOnSliderStartDrag(Slider slider)
    {
        // Each push is paired with the PopRayLimit in PopsicleOnSliderEndDrag.
        RaycastManager.GetInstance().PushRayLimit(100f);
    }

    private void PopsicleOnSliderEndDrag(Slider slider, Vector2 dragOffset)
    {
        RaycastManager.GetInstance().PopRayLimit();
    }
    /// <summary>
    /// If enabled, show the state enabled, otherwise state disabled
    /// </summary>
    private void CheckBetMaxEnabled()
    {
        // At the level's maximum index the bet-max button shows the active colours and its on
        // text; at any other index it shows the unlocked colours and its off text.
        if (this.getMaxBetIndexByLevel() == this.betLineIndex)
        {
            this.betMaxGradient.startColor = this.activeColor[0];
            this.betMaxGradient.endColor = this.activeColor[1];
            this.betMaxGradient.SetGradient(GradientController.Direction.TopToBottom, this.activeColor[0], this.activeColor[1], false);
            this.betMaxOnText.gameObject.SetActive(true);
            this.betMaxOffText.gameObject.SetActive(false);
        }
        else
        {
            this.betMaxGradient.startColor = this.unlockedColor[0];
            this.betMaxGradient.endColor = this.unlockedColor[1];
            this.betMaxGradient.SetGradient(GradientController.Direction.TopToBottom, this.unlockedColor[0], this.unlockedColor[1], false);
            this.betMaxOnText.gameObject.SetActive(false);
            this.betMaxOffText.gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Level up occurred, show unlocks
    /// </summary>
    /// <param name="newLevel"></param>
    /// <param name="chipAmount"></param>
    /// <param name="loyaltyAmount"></param>
    protected void OnLevelUpStart(int newLevel, decimal chipAmount, decimal loyaltyAmount)
    {
        // Passes willLevelUp so that buttons unlocking at the level being reached show as
        // unlocked.
        this.SetupPopsicleButtons(true);
    }

    /// <summary>
    /// When a dialog is shown, pop the popsicle closed
    /// </summary>
    /// <param name="d">Dialog to show</param>
    protected void OnDialogOpened(Dialog d)
    {
        // Any dialog opening closes the panel.
        this.PopClose();
    }
    /// <summary>
    /// Sets up the auto spin buttons and their lock state
    /// </summary>
    protected void SetupPopsicleButtons(bool willLevelUp = false)
    {
        // With willLevelUp each unlock level is lowered by one in the check, because the level-up
        // starts before currentLevel rises. With unlockLevel 10 and currentLevel 9, 10 - 1 = 9 is
        // not above 9, so the button unlocks.
        for (int i = 0; i < Autospins.Values.Count; i++)
        {
            // Setup the button callback, lock level
            PopsicleButton button = this.buttons[i];
            // A null callback marks a button not yet set up, so the handler, unlock level and
            // label are applied once and repeat calls don't add handlers.
            if (button.ClickReceived == null)
            {
                button.ClickReceived += this.OnAutoSpin;
                button.unlockLevel = Autospins.LevelsUnlocked[i];
                // The count is also set as the button's messageString, which is the text
                // OnAutoSpin later parses.
                button.SetText(Autospins.Values[i].ToString(), Autospins.Values[i].ToString());
            }
            
            // See if locked or not
            if (button.unlockLevel - (willLevelUp ? 1 : 0)  > PlayerProgressManager.GetInstance().currentLevel)
            {
                button.locked = true;
                button.SetGradient(this.lockedColor[0], this.lockedColor[1]);
            }
            else
            {
                button.locked = false;
                button.SetGradient(this.unlockedColor[0], this.unlockedColor[1]);
            }
        }
    }

    public bool AtMinBet()
    {
        return betLineIndex == GetMinBetIndex();
    }

    public int GetMinBetIndex()
    {
        // Treats the first entry of the slots state's ValidPaylineWagers as the minimum wager.
        // With a wager of 50 and a table of [10,25,50,…], the minimum index is 2.
        var wagers = ((DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State)GameManager.GetInstance().GetMetaData().GetState("SlotsState")).ValidPaylineWagers;
        int minWagerIndex = LineBets.Values.IndexOf((int)wagers[0]);
        // IndexOf gives -1 when the wager is not in the table; that case falls back to index 0.
        return Mathf.Max(minWagerIndex,0);
    }


    /// <summary>
    /// Restore the popsicle when exiting the game
    /// </summary>
    public void RestoreBetline()
    {
        // Clamps the saved index to the level's maximum, then to the minimum, and stores any
        // change. A saved 7 with a maximum of 4 becomes 4. SetBetline clamps it again.
        LAST_SESSION_BET = PlayerPrefs.GetInt(LASTBETKEY, -1);

        if (LAST_SESSION_BET > this.getMaxBetIndexByLevel())
        {
            LAST_SESSION_BET = this.getMaxBetIndexByLevel();
            PlayerPrefs.SetInt(LASTBETKEY, LAST_SESSION_BET);
        }
        else if (LAST_SESSION_BET < GetMinBetIndex())
        {
            LAST_SESSION_BET = GetMinBetIndex();
            PlayerPrefs.SetInt(LASTBETKEY, LAST_SESSION_BET);
        }

        if (LAST_SESSION_BET == -1)
        {
            LAST_SESSION_BET = this.betLineIndex;
            PlayerPrefs.SetInt(LASTBETKEY, LAST_SESSION_BET);
        }

        this.SetBetline(LAST_SESSION_BET);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// When the game is opened again, resume autospins
    /// </summary>
    public void ResumeAutoSpins()
    {
        // Only reselects and recolours the button; no spin is started here.
        this.currentButton = this.buttons[AUTO_SPIN_BUTTON_INDEX];
        this.currentButton.SetGradient(this.activeColor[0], this.activeColor[1]);
    }

    /// <summary>
    /// Open popsicle
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator OnOpen()
    {
        // Turn on click when opened
        for (int i = 0; i < this.buttons.Length; i++)
        {
            // Re-enables the buttons that OnAutoSpin disables when a run starts.
            this.buttons[i].SetClickable(true);
        }

        // Set the layer here, because bleed eats the layer assigned initially
        this.gameObject.SetLayerRecursively(16);

        // Re-applies the bet so the clamps reflect any level gained since the last open.
        SetBetline(betLineIndex);

        CheckBetMaxEnabled();

        // Tweens up to OPEN_Y_POS and turns the symbol to 0 degrees; OnClose uses the same tuned
        // duration and turns it to -180.
        this.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.POPSICLE_POP_INTERVAL),
            new Vector3(this.transform.localPosition.x, OPEN_Y_POS, this.transform.localPosition.z)).easeType = GoEaseType.QuadIn;
            
        this.slideSymbol.localEularAnglesTo(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.POPSICLE_SYMBOL_ROTATE_INTERVAL),
            new Vector3(this.slideSymbol.localEulerAngles.x, this.slideSymbol.localEulerAngles.y, 0)).easeType = GoEaseType.QuadIn;

        // Waits out the tween so OnPopsicleOpened fires after the panel is fully open.
        yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.POPSICLE_POP_INTERVAL));

        EventManager.OnPopsicleOpened();

        yield return null;
    }

    /// <summary>
    /// Close popsicle
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator OnClose()
    {
        // Disable slider interaction while closing
        this.slider.SetInteractionEnabled(false);

        // The unlock tooltip is hidden before the panel slides away.
        if (this.tooltip != null)
        {
			this.tooltip.Hide(true);
        }

        // Use to force player to see the autospin animation even if they cancel it
        if (delayClose)
        {
            // Counts unscaled real time from TimeManager, one frame at a time, until 0.75 s has
            // passed.
            float startTime = TimeManager.GetInstance().RealTime;
            while ((TimeManager.GetInstance().RealTime - startTime) <= const_CLOSE_DELAY_TIME)
            {
                yield return null;
            }

            delayClose = false;
        }
        
        this.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.POPSICLE_POP_INTERVAL),
            new Vector3(this.transform.localPosition.x, CLOSED_Y_POS, this.transform.localPosition.z)).easeType = GoEaseType.QuadIn;
            
        this.slideSymbol.localEularAnglesTo(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.POPSICLE_SYMBOL_ROTATE_INTERVAL),
            new Vector3(this.slideSymbol.localEulerAngles.x, this.slideSymbol.localEulerAngles.y, -180)).easeType = GoEaseType.QuadIn;

        yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.POPSICLE_POP_INTERVAL));

        // Callback from spin after performing action
        if (this.OnCloseCallback != null)
        {
            // The callback reads currentButton before StopAutospin clears it, so it gets true
            // while a run is selected; it is then nulled so it fires once.
            this.OnCloseCallback(this.currentButton != null);
            this.StopAutospin();
            this.OnCloseCallback = null;
        }

        // Set the layer here, because bleed eats the layer assigned initially
        this.gameObject.SetLayerRecursively(16);
        // Ends any drag left over and restores the interaction disabled at the start of OnClose.
        this.slider.ForceEndDrag();
        this.slider.SetInteractionEnabled(true);
        
    }

    /// <summary>
    /// Attached to popsicle button
    /// </summary>
    public void OnPopPopsicle()
    {
        // Toggles only from OPEN or CLOSED; presses during other states are ignored.
        switch (this.state)
        {
            case State.OPEN:
            {
                if (this.tooltip != null)
                {
                    this.tooltip.Hide(true);
                }

                this.PopClose();

                break;
            }
            case State.CLOSED:
            {
                this.PopOpen();

                break;
            }
        }
    }

    public bool IsOpen()
    {
        return this.state == State.OPEN ? true : false;
    }

    /// <summary>
    /// Returns the first table value, which can be lower than the wager at GetMinBetIndex.
    /// </summary>
    public int GetMinimumBet()
    {
        return LineBets.Values[0];
    }

    public GameObject GetBetMaxButton()
    {
        return this.BetMaxBtn.gameObject;
    }

    /// <summary>
    /// Returns the highest-indexed button whose unlock level is at or below the current level, or
    /// null if there is none. Unlike SetupPopsicleButtons, it makes no level-up adjustment.
    /// </summary>
    public GameObject GetMaxAutoSpinButton()
    {
        GameObject returnButton = null;

        for (int i = 0; i < Autospins.Values.Count; i++)
        {
            PopsicleButton button = this.buttons[i];
            if (button.unlockLevel <= PlayerProgressManager.GetInstance().currentLevel)
            {
                returnButton = button.gameObject;
            }
        }

        return returnButton;
    }

    private void SetBetline(int index)
    {
        // Clamps to the maximum first, then the minimum, so the minimum wins if they cross. With a
        // minimum of 2, a maximum of 5 and index 8, the result is 5.
        index = Math.Max(GetMinBetIndex(), Math.Min(getMaxBetIndexByLevel(), index));

        // can we go higher
        bool isLocked = index < LineBets.Values.Count && index >= getMaxBetIndexByLevel();
        plusBetButton.locked = isLocked;
        plusBetButton.SetGradient(isLocked ? this.lockedColor[0] : this.unlockedColor[0],
            isLocked ? this.lockedColor[1] : this.unlockedColor[1]);

        // can we go lower
        isLocked = index <= this.GetMinBetIndex();
        minusBetButton.locked = isLocked;
        minusBetButton.SetGradient(isLocked ? this.lockedColor[0] : this.unlockedColor[0],
            isLocked ? this.lockedColor[1] : this.unlockedColor[1]);

        this.betLineIndex = index;
        this.UpdateBetLine();
        this.CheckBetMaxEnabled();

        // Subscribers are told only after the index, text and bet-max state are updated.
        if (this.OnWagerChanged != null)
        {
            this.OnWagerChanged();
        }
    }

    public void ReduceBet(int numPaylines)
    {
        // Steps down until line bet × paylines fits the credit balance, stopping at the minimum.
        // With [10,25,50], index 2, 20 lines and 600 credits, 1000 > 600 moves it to index 1, and
        // 500 fits.
        while (this.betLineIndex > this.GetMinBetIndex())
        {
            if (LineBets.Values[this.betLineIndex] * numPaylines <= PlayerProgressManager.GetInstance().creditsBalance)
            {
                break;
            }
            // keep decreasing the bet until it's acceptable
            this.betLineIndex -= 1;
        }

        this.SetBetline(this.betLineIndex);
    }

    /// <summary>
    /// Max bet button pressed
    /// </summary>
    public void OnBetMax()
    {
        // Ignored while the panel is locked or waiting for a spin. Otherwise it sets the maximum
        // bet, logs the subview name and spin cost, then presses spin.
        if (spinLocked || waitForSpin)
            return;

        this.SetBetline(getMaxBetIndexByLevel());

        DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(
            ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_BetMax),
            new Dictionary<string, string>
            {
                { "st2", this.parentView.GetSubviewName() },
                { "v", this.parentView.GetSpinCost().ToString() }
            },
            null);

        this.parentView.CurrentSpinController.SpinButtonPressed();
    }

    /// <summary>
    /// Returns the index just before the first entry unlocked above the current level. With
    /// LevelsUnlocked [1,1,5,10] and level 6, this gives 2. If every entry is unlocked it gives the
    /// last index, and if the first entry is above the level it gives -1.
    /// </summary>
    private int getMaxBetIndexByLevel()
    {
        int level = PlayerProgressManager.GetInstance().currentLevel;
        for (int i = 0; i < LineBets.Values.Count; i++)
        {
            if (LineBets.LevelsUnlocked[i] > level)
            {
                return i - 1;
            }
        }

        return LineBets.Values.Count - 1;
    }

    /// <summary>
    /// Gives the unlock level of the entry after the current maximum, which is 10 in the example
    /// above, or 0 when every entry is unlocked.
    /// </summary>
    private int getNextUnlockLevel()
    {
        int maxBet = getMaxBetIndexByLevel();
        if (maxBet < (LineBets.Values.Count - 1))
        {
            return LineBets.LevelsUnlocked[maxBet + 1];
        }

        return 0;
    }
    /// <summary>
    /// If no auto spin button is active, show the paytable
    /// </summary>
    public void OnPays()
    {
        // The paytable is not shown while an auto-spin button is selected.
        if (this.currentButton != null)
        {
            return;
        }

        parentView.ShowPaytable();
    }

    /// <summary>
    /// Increments the Bet Line Plus
    /// </summary>
    public void OnBetLinePlus()
    {
        // When blocked, the unlock tooltip is shown only if isLocked is false and a higher entry
        // exists; the error sound plays in either case.
        if (spinLocked || plusBetButton.locked)
        {
            if (!isLocked && betLineIndex < (LineBets.Values.Count - 1))
            {
                UnlockMessage(getNextUnlockLevel(), plusBetButton.gameObject, 0);
            }
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_selection_error);
            return;
        }

        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_bet_increase);

        // Increments, then caps at the level's maximum before SetBetline clamps again.
        this.betLineIndex += 1;
        int maxBetIndex = this.getMaxBetIndexByLevel();
        this.betLineIndex = maxBetIndex < this.betLineIndex ? maxBetIndex : this.betLineIndex;

        this.SetBetline(this.betLineIndex);
    }

    /// <summary>
    /// Decrements the Bet Line 
    /// </summary>
    public void OnBetLineMinus()
    {
        if (spinLocked || minusBetButton.locked)
        {
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_selection_error);
            return;
        }

        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_bet_decrease);

        // Decrements without going below the minimum index.
        this.betLineIndex -= 1;
        this.betLineIndex = Math.Max(this.betLineIndex, this.GetMinBetIndex());
        this.SetBetline(this.betLineIndex);
    }

    protected void UnlockMessage(int level, GameObject parent, float offset)
    {
        // Each call toggles the tooltip, showing the unlock level if it is hidden and hiding it if
        // it is shown.
        Action<Tooltip> postCreateAction = delegate (Tooltip tooltip)
        {
            if (!tooltip.showing)
            {
                tooltip.Show("UNLOCKS AT LEVEL " + level.ToString(), offset);
            }
            else
            {
                tooltip.Hide(true);
            }
        };

        // The tooltip is created lazily on the first parent passed in and kept in the field; later
        // calls reuse it, whatever parent they pass.
        if (this.tooltip == null)
        {

            Tooltip.Create(parent.gameObject, new Vector3(0, 10, -10), delegate (Tooltip tooltip)
            {
                this.tooltip = tooltip;
                postCreateAction(this.tooltip);
            });
        }
        else
        {
            postCreateAction(this.tooltip);
        }
    }

    /// <summary>
    /// Handles Auto Spin button response.
    /// </summary>
    /// <param name="spinString">Spin string.</param>
    public void OnAutoSpin(string spinString, PopsicleButton button)
    {
        // Both a non-numeric string and 0 parse to 0 and are rejected.
        int usableNum = 0;
        int.TryParse(spinString, out usableNum);

        if (usableNum == 0)
        {
            PSLog.LogWarning(this, "Received non-numeric string from auto spin button!");
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_selection_error);
            return;
        }

        if (button.locked)
        {
            // The tooltip offset is the x distance to a neighbour: buttons[4] uses buttons[3],
            // buttons[0] uses buttons[1], and any other button uses buttons[2]. This needs at
            // least five buttons.
            UnlockMessage(button.unlockLevel, button.gameObject,
                button.transform.position.x - (button == this.buttons[4]
                ? buttons[3].transform.position.x
                : (button == this.buttons[0]
                    ? buttons[1].transform.position.x
                    : buttons[2].transform.position.x
                    )));
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_selection_error);
            return;
        }

        // Makes the next close wait, so the pick stays visible even if the panel closes at once.
        this.delayClose = true;

        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_autospin_select);

        if (this.currentButton != null)
        {
            // Deselects the previous pick before a new run starts or the current one stops.
            this.currentButton.SetGradient(this.unlockedColor[0], this.unlockedColor[1]);
        }

        // Picking a new button starts a run and selects it only if the controller accepts; picking
        // the selected button again stops the run.
        if (this.currentButton != button)
        {
            this.currentButton = null;

            if (this.parentView.CurrentSpinController.TryStartAutoSpin(usableNum))
            {
                this.currentButton = button;
                button.SetGradient(this.activeColor[0], this.activeColor[1]);
                currentButton = button;

                for (int i = 0; i < this.buttons.Length; i++)
                {
                    if (this.buttons[i] == this.currentButton)
                    {
                        AUTO_SPIN_BUTTON_INDEX = i;
                        break;
                    }
                }

                // Turn off click while spinning
                for (int i = 0; i < this.buttons.Length; i++)
                {
                    // Clicks stay disabled until OnOpen re-enables them.
                    this.buttons[i].SetClickable(false);
                }
            }
        }
        else
        {
            this.parentView.CurrentSpinController.StopAutoSpin();
            this.currentButton = null;
        }

        this.Reset();
    }

    /// <summary>
    /// Stops an auto spin if an active one is set.
    /// </summary>
    public void StopAutospin(bool preserveAutoSpins = false)
    {
        // Only recolours and clears the selection; the spin controller is not called here.
        if (this.currentButton != null)
        {
            this.currentButton.SetGradient(this.unlockedColor[0], this.unlockedColor[1]);
            this.currentButton = null;
        }
    }

    public void ShowMessageText(bool show)
    {
        if (this.message != null)
        {
            this.message.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// The message and the win texts are shown one at a time; SetPaylineWinText does the reverse.
    /// </summary>
    public void SetMessage(string message)
    {
        tk2dTextMeshUtils.SetText(this.message, message);
        this.ShowPaylineWinText(false);
        this.ShowMessageText(true);
    }

    public void ShowPaylineWinText(bool show)
    {
        if (this.paylineWinText != null)
        {
            this.paylineWinText.gameObject.SetActive(show);
        }

        if (this.totalWinText != null)
        {
            this.totalWinText.gameObject.SetActive(show);
        }
    }

    public void SetPaylineWinText(string paylineWin, string totalWin)
    {
        tk2dTextMeshUtils.SetText(this.paylineWinText, paylineWin);
        tk2dTextMeshUtils.SetText(this.totalWinText, totalWin);
        this.ShowMessageText(false);
        this.ShowPaylineWinText(true);
    }

    /// <summary>
    /// Gets autospin remaining autospin count.
    /// </summary>
    /// <returns>Remaining autospins.</returns>
    public int GetRemainingAutoSpins()
    {
        return this.remainingAutoSpins;
    }

    /// <summary>
    /// Gets the cost for indicating the wager on each line.
    /// </summary>
    /// <returns>Wage on each line as a long</returns>
    public long GetWagerPerLine()
    {
        return this.currentWager;
    }

    public override void Lock()
    {
        base.Lock();

        for (int i = 0; i < this.LockFill.Length; i++ )
        {
            this.LockFill[i].SetGradient(GradientController.Direction.TopToBottom, lockedColor[0], lockedColor[1], true);
        }
        
        // Bet changes are blocked until Unlock runs with no auto-spinning.
        this.spinLocked = true;
        this.gripSprite.SetSprite("Popsicle_TabArrow_Disabled");
    }

    public override void Unlock()
    {
        base.Unlock();

        if (!autoSpinning)
        {
            for (int i = 0; i < this.LockFill.Length; i++)
            {
                this.LockFill[i].SetGradient(GradientController.Direction.TopToBottom, unlockedColor[0], unlockedColor[1], true);
            }
            this.spinLocked = false;
        }
        // The grip sprite is always restored, even while auto-spinning keeps the fills locked.
        this.gripSprite.SetSprite("Popsicle_TabArrow");
    }
}
