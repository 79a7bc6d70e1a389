using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Analytics;
using DorveRo.Network.Models.Gamble;
using DorveRo.Segmentation;
using UnityEngine;
using EvvaRel.Audio;


namespace DorveRo.Meta.Gamble.RedBlackSuit
{
    // Represents the Red Black Suit dialog, primarily bridging gamble game controllers with Go animations and MonoBehavior life cycle
    // methods.
    public class RedBlackSuit_Dialog : Dialog
    {
        #region Constants
        /// <summary>
        /// -1 is passed to the card controller as the history limit, meaning no cap.
        /// </summary>
        private const int HISTORY_MAX_CARDS = -1;// unlimited
        private const int HISTORY_START_CARDS = 3;
        /// <summary>
        /// Not const, but never changed within this class.
        /// </summary>
        private bool HISTORY_SHOW_DISCARD = false;
        private const string PREFS_REDBLACKSUIT_FTUE = "PlayerPrefs_RedBlackSuit_FTUE";

        private readonly Vector3 FTUE_DIALOG_OFFSET = Vector3.back * 100;
        private readonly Vector3 HELP_DIALOG_OFFSET = Vector3.back * 50;

        public const string SFX_REDBLACKSUIT_STINGER = "Audio/RedBlackSuit_Stinger";
        public const string SFX_REDBLACKSUIT_MUSICLOOP = "Audio/RedBlackSuit_MusicLoop";
        public const string SFX_REDBLACKSUIT_SELECTCOLOR = "Audio/RedBlackSuit_SelectColor";
        public const string SFX_REDBLACKSUIT_SELECTSUIT = "Audio/RedBlackSuit_SelectSuit";
        public const string SFX_REDBLACKSUIT_DRAWCARD = "Audio/RedBlackSuit_DrawCard";
        public const string SFX_REDBLACKSUIT_DECKFAN = "Audio/RedBlackSuit_DeckFan";
        public const string SFX_REDBLACKSUIT_FLIPCARD = "Audio/RedBlackSuit_FlipCard";
        public const string SFX_REDBLACKSUIT_FLIPHISTORYCARD = "Audio/RedBlackSuit_FlipHistoryCard";
        public const string SFX_REDBLACKSUIT_HISTORYFAN = "Audio/RedBlackSuit_HistoryFan";
        public const string SFX_REDBLACKSUIT_LOST = "Audio/RedBlackSuit_Lost";
        public const string SFX_REDBLACKSUIT_MOVEHISTORYCARDS = "Audio/RedBlackSuit_MoveHistoryCards";
        public const string SFX_REDBLACKSUIT_WON = "Audio/RedBlackSuit_Won";
        public const string SFX_REDBLACKSUIT_WONALL = "Audio/RedBlackSuit_WonAll";
        public const string SFX_REDBLACKSUIT_COLLECT = "Audio/RedBlackSuit_Collect";

        private const float CHOICE_CYCLE_EFFECT_DURATION = 4.0f;
        private const float CHOICE_CYCLE_DELAY_INTERVAL_MIN = 1.0f;
        private const float CHOICE_CYCLE_DELAY_INTERVAL_MAX = 3.0f;
        private const float CHOICE_CYCLE_PAUSE_INTERVAL_MIN = 0.25f;
        private const float CHOICE_CYCLE_PAUSE_INTERVAL_MAX = 0.50f;

        private const float WAGER_RESULT_DELAY = 0.375f;
        private const float WAGER_ROLLUP_DELAY = 0.375f;
        private const float WAGER_WON_ROLLUP_INTERVAL = 0.75f;
        private const float WAGER_LOST_ROLLDOWN_INTERVAL = 0.375f;

        private const float GAME_LOST_PAUSE_INTERVAL = 1.0f;
        private const string CHIP_CELEBRATION_TEXT = "CONGRATS!";
        private const float SCALE_INTERVAL = 0.1f;
        #endregion

        #region Private Types
        private enum State
        {
            PREPARING_GAME,
            DISPLAYING_FTUE,
            WAITING_FOR_FIRST_CHOICE,
            WAITING_FOR_CHOICE,
            WAITING_FOR_RESPONSE,
            DISPLAYING_RESULT,
            EXITING_GAME
        }

        public enum Choice
        {
            None = 0,
            Red = 1,
            Black = 2,
            Heart = 3,
            Diamond = 4,
            Spade = 5,
            Club = 6
        }
        #endregion

        #region Private Variables
        private State currentState;

        private string gambleGameName;
        private string gambleGameBundle;
        private string hostGameName;
        private long wagersWon;
        private long originalWager;
        private long currentWager;

        // HUD items that switch according to the state of the game and user's choices.
        private List<RedBlackSuit_HUDItem> hudItems;

        // Rolling text mesh items that display values to the player.
        private RollUpTextField wagerRollUpText;
        private RollUpTextField redBlackPayoutRollUpText;
        private RollUpTextField suitPayoutRollUpText;

        // Scaling button fields that enable/disable the choice selection panels.
        private List<ScalingButton> choiceButtons;

        // Controller classes that manage logic for various aspects of the gamble game.
        private RedBlackSuit_NetworkController networkController;
        private RedBlackSuit_CardController cardController;
        private RedBlackSuit_EffectsController effectsController;
        #endregion

        #region MonoBehavior Life Cycle Methods
        protected override void Awake()
        {
            base.Awake();
            GameObjectUtils.SetActiveRecursively(
                GameObjectUtils.GetChildGameObjectByName(gameObject, "Background/AlphaMask"), true);
            SetScaleInterval(SCALE_INTERVAL);
            ChangeState(State.PREPARING_GAME);
            PrepareHUDItems();
        }

        /// <summary>
        /// Called when the Red Black Suit dialog is destroyed. Ends the approriate gamble game after closing.
        /// </summary>
        protected override void OnDestroy()
        {
            // Ending the game here as well covers a dialog destroyed without coEndGame running;
            // the manager is called a second time on a normal exit.
            GambleManager.GetInstance().EndGambleGame();
            base.OnDestroy();
        }
        #endregion

        #region Preparation and Initialization Methods
        /// <summary>
        /// Responsible for preparing the various sound effects used within the game.
        /// </summary>
        /// <param name="trigger">The trigger holding the gamble game bundle.</param>
        private void PrepareSoundEffects(RedBlackSuit_GambleTrigger trigger)
        {
            SoundManager.GetInstance()
                .CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_DRAWCARD);
            SoundManager.GetInstance()
                .CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_DECKFAN);
            SoundManager.GetInstance()
                .CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_FLIPCARD);
            SoundManager.GetInstance()
                .CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_FLIPHISTORYCARD);
            SoundManager.GetInstance()
                .CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_HISTORYFAN);
            SoundManager.GetInstance()
                .CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_LOST);
            SoundManager.GetInstance()
                .CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_MOVEHISTORYCARDS);
            SoundManager.GetInstance()
                .CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_SELECTCOLOR);
            SoundManager.GetInstance()
                .CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_SELECTSUIT);
            SoundManager.GetInstance()
                .CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_WON);
            SoundManager.GetInstance()
                .CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_WONALL);
            SoundManager.GetInstance()
                .CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_COLLECT);
        }
        #endregion

        #region Private State Methods
        /// <summary>
        /// Updates values and displays accoridingly when the dialog changes state.
        /// </summary>
        /// <param name="state">The new state that dialog is changing to.</param>
        private void ChangeState(State state)
        {
            currentState = state;
            switch (state)
            {
                case State.PREPARING_GAME:
                    // Do nothing state
                    break;
                case State.DISPLAYING_FTUE:
                    ShowFTUE();
                    break;
                case State.WAITING_FOR_FIRST_CHOICE:
                    LockAllButtons(false);
                    StartCoroutine(coCycleChoiceButtonHighlights(true));
                    // The first-choice state immediately collapses into the ordinary waiting
                    // state, so input checks only ever compare against WAITING_FOR_CHOICE; the
                    // only difference is that the highlight cycle is started with its delay
                    // skipped.
                    currentState = State.WAITING_FOR_CHOICE;
                    break;
                case State.WAITING_FOR_CHOICE:
                    // Wait for user choice
                    LockAllButtons(false);
                    StartCoroutine(coCycleChoiceButtonHighlights());
                    break;
                case State.WAITING_FOR_RESPONSE:
                    // Wager has been made, wait for response or any graphics that need to be displayed.
                    LockAllButtons(true);
                    break;
                case State.DISPLAYING_RESULT:
                    break;
                case State.EXITING_GAME:
                    // Locks all buttons
                    LockAllButtons(true);
                    break;
            }
        }

        /// <summary>
        /// Coroutine used for displaying the results of the completed gamble game, does not support the display
        /// of mini jackpots results.
        /// </summary>
        /// <returns>IEnumerator.</returns>
        private IEnumerator coShowResults(bool showCelebration, bool showWin, long totalWinnings)
        {
            ChangeState(State.EXITING_GAME);

            cardController.ShowPlayAgain(false);

            // On a win the manager's results display drives the exit through its callback; on a
            // plain loss the game waits one tuned second before ending.
            if(showCelebration || showWin)
            {
                GambleManager.GetInstance().ShowGambleGameResults(showCelebration, totalWinnings, delegate ()
                {
                    SoundManager.GetInstance()
                    .PlaySoundEffect(gambleGameBundle, SFX_REDBLACKSUIT_COLLECT);

                    StartCoroutine(coEndGame());
                });
            }
			else
			{
                yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(1.0f));
                StartCoroutine(coEndGame());
            }
        }

        /// <summary>
        /// Coroutine used for hiding HUD items and ending the gamble game.
        /// </summary>
        /// <returns>IEnumerator.</returns>
        private IEnumerator coEndGame()
        {
            // The music fade reuses the 0.25 second pause constant rather than its own value.
            SoundManager.GetInstance().FadeMusic(0.0f, CHOICE_CYCLE_PAUSE_INTERVAL_MIN); // 0.25f
            HideHUDItems(.5f);
            yield return new WaitForSeconds(
                ConfigManager.Config.MasterAnimationTuner(.5f));
            GambleManager.GetInstance().EndGambleGame();
        }

        /// <summary>
        /// Enables straightforward HUD item swapping.
        /// </summary>
        private void PrepareHUDItems()
        {
            hudItems = GameObjectUtils.GetAllComponentsInChildren<RedBlackSuit_HUDItem>(gameObject);
            HideHUDItems(0);
        }

        /// <summary>
        /// Hides all HUD items.
        /// </summary>
        private void HideHUDItems(float interval)
        {
            if (hudItems != null)
            {
                foreach (RedBlackSuit_HUDItem item in hudItems)
                {
                    item.Hide(null, interval);
                }
            }
        }

        /// <summary>
        /// Shows all HUD items.
        /// </summary>
        private void ShowHUDItems(float interval)
        {
            if (hudItems != null)
            {
                foreach (RedBlackSuit_HUDItem item in hudItems)
                {
                    item.Show(interval);
                }
            }
        }

        private bool ShouldShowFTUE()
        {
            // The flag is set and saved as soon as it is read as unset, so the tutorial shows at
            // most once per device even if the game is closed before it is dismissed.
            if (PlayerPrefs.GetInt(PREFS_REDBLACKSUIT_FTUE) == 0)
            {
                DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.FTUE_StartFirstTimeUserExperienceDialog), new Dictionary<string, string>{{"st2", gambleGameName},{"st3", hostGameName}});
                
                PlayerPrefs.SetInt(PREFS_REDBLACKSUIT_FTUE, 1);
                PlayerPrefs.Save();
                return true;
            }
            return false;
        }

        private void ShowFTUE()
        {
            GameObject mainDialogGO = gameObject;
            DialogManager.GetInstance().ShowDialogInAssetBundle(gambleGameBundle,
                "Prefabs/RedBlackSuit_FTUEDialog", delegate(Dialog d)
                {
                    d.transform.localPosition = FTUE_DIALOG_OFFSET;
                    // Layer 16 is applied to the whole overlay tree so it renders with this
                    // dialog; the negative z offset places it in front.
                    GameObjectUtils.SetLayerRecursively(d.gameObject, 16);

                    d.SetDismissedCallback(delegate()
                    {
                        // Once the tutorial is dismissed, Collect reads "Back" until the first
                        // guess resolves with play still possible, since nothing has been won yet.
                        SetCollectButtonText("Back");
                        ChangeState(State.WAITING_FOR_FIRST_CHOICE);
                    });
                    mainDialogGO.SetActive(true);
                }, DialogManager.DialogTagEnum.None);
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Determines if the dialog may accept player input.
        /// </summary>
        private bool IsAcceptingInput()
        {
            // Every button handler gates on this, so presses that arrive while a request is
            // pending, a result is animating or the game is exiting are ignored rather than
            // queued.
            return currentState == State.WAITING_FOR_CHOICE;
        }
        #endregion

        #region Input Methods
        /// <summary>
        /// Prepares a ScalingButton instance and assigns the appropriate delegates for the specified buttonObject path.
        /// </summary>
        /// <param name="buttonPath">The GameObjectUtils based child game object path of the button to prepare.</param>
        /// <param name="buttonDelegate">The ScalingButton.ButtonHandlerDelegate handler to assign to the ScalingButton event.</param>
        /// <returns>The ScalingButton instance created from the buttonObject if successful, null otherwise.</returns>
        private ScalingButton PrepareButton(string buttonPath, BaseButton.ButtonHandlerDelegate buttonDelegate)
        {
            ScalingButton scalingButton = null;

            var button = GameObjectUtils.GetChildGameObjectByName(gameObject, buttonPath);
            if (button != null)
            {
                scalingButton = button.GetComponent<ScalingButton>();
                // The press handler is only attached when the button has no targetObject, so
                // buttons wired to a target elsewhere are left alone. A found object without a
                // ScalingButton component throws here.
                if (scalingButton.targetObject == null)
                    scalingButton.ButtonPressedEvent += buttonDelegate;
            } else
            {
                PSLog.LogError(this, "Unable to find button object at path[" + buttonPath + "]", true);
            }

            return scalingButton;
        }

        /// <summary>
        /// Prepares the help button with the appropriate handler delegate.
        /// </summary>
        private void PrepareHelpButton()
        {
            PrepareButton("UI/HelpButton", OnHelpButtonPressed);
        }

        /// <summary>
        /// Sets the UI collect button text.
        /// </summary>
        private void SetCollectButtonText(string text)
        {
            var textObject = GameObjectUtils.GetChildGameObjectByName(gameObject, "UI/CollectButton/Text");
            tk2dTextMeshUtils.SetText(textObject.GetComponent<tk2dTextMesh>(), text);
        }

        /// <summary>
        /// Responsible for preparing ScalingButton instances for all the possible user selections.
        /// </summary>
        private void PrepareChoicePanels(RedBlackSuit_GambleTrigger trigger)
        {
            SetCollectButtonText("Collect");

            choiceButtons = new List<ScalingButton>();
            // Collect is always added first so LockAllButtons covers it even when neither
            // multiplier is available and the method returns early.
            ScalingButton collectButton = PrepareButton("UI/CollectButton", OnCollectButtonPressed);
            choiceButtons.Add(collectButton);

            // With neither bet type available only Collect and Help work; the payout fields stay
            // null and SetWagerAmounts skips them.
            if (!trigger.Is2xBetAvailable && !trigger.Is4xBetAvailable)
            {
                PSLog.LogError(this, 
                    "No valid multiplier choice was provided in MultiplierBaseChoiceToChoices! Either key '2' or key '4' or both must exist!",
                    true);
                return;
            }
                
            GameObject choicePanels = GameObjectUtils.GetChildGameObjectByName(gameObject, "UI/ChoicePanels");
            GameObject redBlackChoicePanel = GameObjectUtils.GetChildGameObjectByName(choicePanels, "RedBlackChoicePanel");
            GameObject suitChoicePanel = GameObjectUtils.GetChildGameObjectByName(choicePanels, "SuitChoicePanel");
            GameObject orText = GameObjectUtils.GetChildGameObjectByName(choicePanels, "OrText");

            if (trigger.Is2xBetAvailable)
            {
                choiceButtons.Add(PrepareButton("UI/ChoicePanels/RedBlackChoicePanel/RedButton", OnChoiceButtonPressed));
                choiceButtons.Add(PrepareButton("UI/ChoicePanels/RedBlackChoicePanel/BlackButton", OnChoiceButtonPressed));
                redBlackPayoutRollUpText = GameObjectUtils.GetChildGameObjectByName(
                    redBlackChoicePanel, "PayoutText").GetComponent<RollUpTextField>();
                redBlackPayoutRollUpText.SetLerpTargetTime(0.75m);
            }
            else
            {
                orText.SetActive(false);
                redBlackChoicePanel.SetActive(false);
            }
            
            if (trigger.Is4xBetAvailable)
            {
                choiceButtons.Add(PrepareButton("UI/ChoicePanels/SuitChoicePanel/HeartButton", OnChoiceButtonPressed));
                choiceButtons.Add(PrepareButton("UI/ChoicePanels/SuitChoicePanel/DiamondButton", OnChoiceButtonPressed));
                choiceButtons.Add(PrepareButton("UI/ChoicePanels/SuitChoicePanel/SpadeButton", OnChoiceButtonPressed));
                choiceButtons.Add(PrepareButton("UI/ChoicePanels/SuitChoicePanel/ClubButton", OnChoiceButtonPressed));
                
                suitPayoutRollUpText = GameObjectUtils.GetChildGameObjectByName(
                    suitChoicePanel, "PayoutText").GetComponent<RollUpTextField>();
                suitPayoutRollUpText.SetLerpTargetTime(0.75m);

                // Center spacing
                if (!trigger.Is2xBetAvailable)
                {
                    Vector3 redBlack = redBlackChoicePanel.transform.localPosition;
                    suitChoicePanel.transform.localPosition = new Vector3(suitChoicePanel.transform.localPosition.x, redBlack.y, redBlack.z);
                }
            }
            else
            {
                orText.SetActive(false);
                suitChoicePanel.SetActive(false);
            }

            DisableChoiceButtonHighlights();
        }

        /// <summary>
        /// Sets the enabled state of all buttons based on the specified bool value.
        /// </summary>
        /// <param name="lockButtons">A boolean value where false sets all buttons enabled, and true sets all buttons
        /// disabled.</param>
        private void LockAllButtons(bool lockButtons)
        {
            foreach (var button in choiceButtons)
            {
                button.SetButtonEnabled(!(lockButtons));
            }
        }

        /// <summary>
        /// Coroutine for the choice button highlight cycle; it only waits a single frame.
        /// </summary>
        private IEnumerator coCycleChoiceButtonHighlights(bool skipDelay = false)
        {
            // Yields one frame and ends; the skipDelay flag has no effect on it.
            yield return null;
        }

        /// <summary>
        /// Disables all choice buttons' "PinWheelEffect" child objects.
        /// </summary>
        private void DisableChoiceButtonHighlights()
        {
            foreach(var choice in choiceButtons){
                GameObject button = GameObjectUtils.GetChildGameObjectByName(choice.gameObject, "Base/PinWheelEffect");
                if(button != null){
                    GameObjectUtils.SetActiveRecursively(
                        GameObjectUtils.GetChildGameObjectByName(choice.gameObject, "Base/PinWheelEffect"), false);
                }
            }
        }

        /// <summary>
        /// Opens the Red Black Suit help dialog when the help button is pressed.
        /// </summary>
        /// <param name="button">The BaseButton calling the input method.</param>
        private void OnHelpButtonPressed(BaseButton button)
        {
            if (IsAcceptingInput())
            {
                DisableChoiceButtonHighlights();

                DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.GameGambleInstructionsOpened), new Dictionary<string, string>{{"st2", gambleGameName},{"st3", hostGameName}});

                GameObject mainDialogGO = gameObject;
                DialogManager.GetInstance().ShowDialogInAssetBundle(gambleGameBundle,
                    "Prefabs/RedBlackSuit_HelpDialog", delegate(Dialog d)
                    {
                        d.transform.localPosition = HELP_DIALOG_OFFSET;
                        GameObjectUtils.SetLayerRecursively(d.gameObject, 16);
						mainDialogGO.SetActive(true);
                    }, DialogManager.DialogTagEnum.None);
				
            }
        }

        /// <summary>
        /// Returns the player's chips and closes the dialog when the collect buttons is pressed.
        /// </summary>
        /// <param name="button">The BaseButton calling the input method.</param>
        private void OnCollectButtonPressed(BaseButton button)
        {
            if(IsAcceptingInput())
            {
                DisableChoiceButtonHighlights();

                // With no wins, collecting just restores the chip display; the deducted stake was
                // only claimed visually, so the balance is untouched here.
                if(wagersWon == 0){
                    //Surely there's a better place to do this, but here we go.
                    EventManager.OnUpdateChipDisplay(false, false);
                    DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.GameCollectDecline), new Dictionary<string, string>{{"st2", gambleGameName},{"st3", hostGameName}});
                }else{
                    DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.GameCollectSuccess), new Dictionary<string, string>{{"st2", gambleGameName},{"st3", hostGameName}, {"v", currentWager.ToString()}});
                }

                // Winnings are shown only after at least one win; the celebration is reserved for
                // a maxed-out round and is never shown from Collect.
                StartCoroutine(coShowResults(false, (wagersWon >= 1), currentWager));
            }
        }

        /// <summary>
        /// Initiates a wager request based on the specified button.
        /// </summary>
        /// <param name="button">The BaseButton calling the input method.</param>
        private void OnChoiceButtonPressed(BaseButton button)
        {
            if (IsAcceptingInput())
            {
                DisableChoiceButtonHighlights();

                string name = button.gameObject.name;
                // The choice is derived from the button's GameObject name: "HeartButton" becomes
                // "Heart", which must match a Choice member exactly. Renaming a button in the
                // prefab makes Enum.Parse throw, and a name without "Button" makes IndexOf return
                // -1 and Substring throw.
                string choice = name.Substring(0, name.IndexOf("Button"));
                Choice buttonChoice = (Choice)Enum.Parse(typeof(Choice), choice);

                //Play Sound
                switch(buttonChoice){
                    case Choice.Red:
                    case Choice.Black:
                        SoundManager.GetInstance()
                            .PlaySoundEffect(gambleGameBundle, SFX_REDBLACKSUIT_SELECTCOLOR);
                        break;
                    case Choice.Heart:
                    case Choice.Diamond:
                    case Choice.Spade:
                    case Choice.Club:
                        SoundManager.GetInstance()
                            .PlaySoundEffect(gambleGameBundle, SFX_REDBLACKSUIT_SELECTSUIT);
                        break;
                }

                // The state changes before the request is sent so the buttons are locked and
                // further presses are rejected while the server answers.
                ChangeState(State.WAITING_FOR_RESPONSE);
                SendChoiceRequest(buttonChoice);
            }
        }
        #endregion

        #region Wager Panel Methods
        /// <summary>
        /// Prepares the wager panel with the RollUpText initial values.
        /// </summary>
        private void PrepareWagerPanel(RedBlackSuit_GambleTrigger trigger)
        {
            GameObject wagerPanel = GameObjectUtils.GetChildGameObjectByName(gameObject, "UI/WagerPanel");
            wagerRollUpText = GameObjectUtils.GetChildGameObjectByName(
                wagerPanel, "WagerText").GetComponent<RollUpTextField>();
            wagerRollUpText.SetLerpTargetTime(0.75m);

            SetWagerAmounts(0, true, true);
        }

        /// <summary>
        /// Sets the wager and payout RollUpText objects to the specified wager amount,
        /// defaults to rolling towards the value and immediate jumps can be configured.
        /// </summary>
        /// <param name="wager">The amount to have the wager and payout set to.</param>
        /// <param name="setPayoutAmounts">Determines if the payout amount should be set.</param>
        /// <param name="jumpToValue">Determines if the RollUpText neext to jump directly to the value.</param>
        private void SetWagerAmounts(long wager, bool setPayoutAmounts  = true, bool jumpToValue = false)
        {
            currentWager = wager;
            if (jumpToValue)
            {
                wagerRollUpText.ForceJumpToValue(Convert.ToDecimal(wager));
                
                if (setPayoutAmounts)
                {
                    if (redBlackPayoutRollUpText != null)
                        redBlackPayoutRollUpText.ForceJumpToValue(Convert.ToDecimal(wager * 2));
                    
                    if (suitPayoutRollUpText != null)
                        suitPayoutRollUpText.ForceJumpToValue(Convert.ToDecimal(wager * 4));
                }
            }
            else
            {
                wagerRollUpText.SetRollUpTarget(Convert.ToDecimal(wager), true);
                
                if (setPayoutAmounts)
                {
                    if (redBlackPayoutRollUpText != null)
                        redBlackPayoutRollUpText.SetRollUpTarget(Convert.ToDecimal(wager * 2), true);
                    
                    if (suitPayoutRollUpText != null)
                        suitPayoutRollUpText.SetRollUpTarget(Convert.ToDecimal(wager * 4), true);
                }
            }
        }

        /// <summary>
        /// Coroutine for setting the wager and payout RollUpText objects using SetWagerAmounts after a specified delay.
        /// </summary>
        /// <param name="delay">The interval to wait for in seconds before performing the call.</param>
        /// <param name="amount">The wager amount to display on RollUpText fields.</param>
        /// <param name="setPayoutAmounts">Determines if the payout amount should be set.</param>
        /// <param name="jumpToValue">Determines if the RollUpText neext to jump directly to the value.</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator coSetWagerAmountsAfterDelay(float delay, long amount, bool setPayoutAmounts = true, bool jumpToValue = false)
        {
            if (delay > 0.0f)
            {
                yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(delay));
            }
            SetWagerAmounts(amount, setPayoutAmounts, jumpToValue);
        }

        /// <summary>
        /// Coroutine that animates the wager leaving the chip claimer and entering the wager text field.
        /// </summary>
        /// <param name="amount">The amount to display in the wager RollUpText field.</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator coShowIntroWager(long amount)
        {
            // originalWager keeps the base stake for the loss analytics event, while currentWager
            // changes after each win.
            originalWager = amount;
            
            Trace.TraceInformation("coShowIntroWagerCalled times with value of {0}", amount);

            MainView mainView = ((MainView)ViewManager.GetInstance().GetMainView());
            Trace.TraceInformation("Is claiming chips now ? {0}", mainView.IsClaimingChips);

            while(mainView.IsClaimingChips){
                Trace.TraceInformation ("IS currently rolling up chips, wait for completion");
                yield return null;
            }

            Trace.TraceInformation ("Has claimed chips, can now add negative claim for gamble");
            // A negative chip claim is queued against the main view so the displayed chip total
            // drops by the base wager as it flies into the wager field. It waits for any claim
            // already rolling so the two do not overlap.
            EventManager.OnClaimChips(mainView.AddChipClaim(-amount), false);
            Trace.TraceInformation("ADDING CLAIM TO MAIN VIEW FOR {0} CHIPS FROM REDBLACKSUIT_DIALOG",-amount);
            yield return StartCoroutine(effectsController.coShowWagerWonDooberText(
                amount, mainView.GetChipsRollUp().textmesh, wagerRollUpText.textmesh, false));

            yield return StartCoroutine(coSetWagerAmountsAfterDelay(0.0f, amount));
        }

        /// <summary>
        /// Coroutine that animates the payout leaving the intended payout text field and transfering to the chip
        /// claimer.
        /// </summary>
        /// <param name="delay">The amount to delay in seconds before performing the animation.</param>
        /// <param name="wagerWonTextField">The RollUpText field that was the target of the payout.</param>
        /// <param name="setPayoutAmounts">Determines if the payout amount should be set.</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator coShowWagerWon(float delay, RollUpTextField wagerWonTextField, bool setPayoutAmounts)
        {
            if (delay > 0.0f)
                yield return new WaitForSeconds(delay);

            // The payout is read from the payout field's current displayed value, so it relies on
            // that field having finished rolling up to wager * 2 or wager * 4 before this runs.
            // For example a 500 wager on a suit pays 2000, which becomes the new wager.
            PlayerProgressManager.GetInstance().UpdateBalances(
                wagerWonTextField.currentValue, 0, 0);

            decimal amount = wagerWonTextField.currentValue;
            
            yield return StartCoroutine(effectsController.coShowWagerWonDooberText(
                Convert.ToInt64(amount), wagerWonTextField.textmesh, wagerRollUpText.textmesh, true));

            // After a win the payout becomes the new stake. Payout fields are only refreshed when
            // another guess is possible, so a final win leaves them showing the last values.
            yield return StartCoroutine(coSetWagerAmountsAfterDelay(0.0f,
                Convert.ToInt64(amount), setPayoutAmounts, false));
        }

        /// <summary>
        /// Coroutine that animates the wager leaving the wager text field after a wager loss.
        /// </summary>
        /// <param name="delay">The amount of time to delay in seconds before performing the animation.</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator coShowWagerLost(float delay)
        {
            if (delay > 0.0f)
                yield return new WaitForSeconds(delay);

            wagerRollUpText.SetLerpTargetTime(0.375m);
            // A loss rolls the wager down to 0 without touching the payout fields; the shorter
            // lerp time makes the roll-down quicker than the 0.75 used elsewhere.
            yield return StartCoroutine(coSetWagerAmountsAfterDelay(0.375f, 0, false));
        }
        #endregion

        #region Wager Request and Response Handling Methods
        /// <summary>
        /// Sends the wager choice and amount to the proper Red Black Suit EDS and awaits a response.
        /// </summary>
        /// <param name="choice">The choice that the player made.</param>
        private void SendChoiceRequest(Choice choice)
        {
            DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(new CommonTrackingEvent(TrackingCommon.GameGambleDecision, "Wager" + (wagersWon + 1), TrackingEventTypes.Gamble, null, ThirdParty.Mixpanel), new Dictionary<string, string>{{"st2", gambleGameName}, {"st3", choice.ToString()}, { "v", currentWager.ToString()}});
            
            DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.LEANPLUM_GAMBLE_GAME_CHOICE, new Dictionary<string, object>()
            {
                { "gambleGame", gambleGameName },
                { "wagerCount", wagersWon + 1 },
                { "choice", choice.ToString() },
                { "currentWager", currentWager },
            });
            
            // The current wager is deducted from the balance locally before the request goes out;
            // a win later adds the payout back in coShowWagerWon. The failure callback below does
            // nothing, so a failed request leaves the state at WAITING_FOR_RESPONSE with buttons
            // locked.
            PlayerProgressManager.GetInstance().UpdateBalances(Convert.ToDecimal(-currentWager), 0, 0);
            StartCoroutine(networkController.coSendChoiceRequest(
                hostGameName,
                choice,
                currentWager,
                delegate(bool wagerWon, RedBlackSuit_Card.CardValue revealedCardValue, bool canPlayAgain)
                {
                    StartCoroutine(
                        coProcessChoiceResponse(
                            choice,
                            wagerWon,
                            revealedCardValue,
                            canPlayAgain));
                },
                delegate
                {
                    
                }));
        }

        /// <summary>
        /// Processes the EDS response to a choice request.
        /// </summary>
        /// <param name="choice">The choice that the player made.</param>
        /// <param name="wagerWon">Whether or not the player won the wager.</param>
        /// <param name="revealedCardValue">The card value that was revealed in order to determine wager outcome.</param>
        /// <param name="canPlayAgain">Whether or not the player may play again, meaning the game round has not ended.</param>
        private IEnumerator coProcessChoiceResponse(Choice choice, bool wagerWon, RedBlackSuit_Card.CardValue revealedCardValue, bool canPlayAgain)
        {
            // A round counts as fully won only when this guess wins and the server reports no
            // further play; a loss with canPlayAgain false is an ordinary end, not a maximum.
            bool allWagersWon = wagerWon && !canPlayAgain;

            if (wagerWon)
            {
                wagersWon++;
            }
            
            switch(choice)
            {
                case Choice.Red:
                case Choice.Black:
                    if (wagerWon)
                        StartCoroutine(coShowWagerWon(WAGER_RESULT_DELAY, redBlackPayoutRollUpText, canPlayAgain));
                    else
                        StartCoroutine(coShowWagerLost(WAGER_RESULT_DELAY));
                    break;
                case Choice.Heart:
                case Choice.Diamond:
                case Choice.Spade:
                case Choice.Club:
                    if (wagerWon)
                        StartCoroutine(coShowWagerWon(WAGER_RESULT_DELAY, suitPayoutRollUpText, canPlayAgain));
                    else
                        StartCoroutine(coShowWagerLost(WAGER_RESULT_DELAY));
                    break;
            }
            yield return StartCoroutine(cardController.coRevealCurrentCard(revealedCardValue, wagerWon, allWagersWon, canPlayAgain));
            if (wagerWon){
                DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.GameGambleSuccess), new Dictionary<string, string>{{"st2", gambleGameName},{"st3", choice.ToString()}});
                
            }else{
                DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.GameGambleFailure), new Dictionary<string, string>{{"st2", gambleGameName},{"st3", choice.ToString()}, { "v", originalWager.ToString()}});
            }
            if(allWagersWon)
            {
                DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.GameGambleMax), new Dictionary<string, string>{{"st2", gambleGameName},{"st3", hostGameName}, { "v", currentWager.ToString()}});
            }

            if (canPlayAgain)
            {
                SetCollectButtonText("Collect");
                ChangeState(State.WAITING_FOR_CHOICE);
            }
            else
            {
                StartCoroutine(coShowResults(allWagersWon, wagerWon, currentWager));
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Coroutine used for initiating the RedBlackSuit_Dialog with a RedBlackSuit_GambleTrigger.
        /// </summary>
        /// <param name="trigger">The RedBlackSuit_GambleTrigger that contains the necessary information for the game.</param>
        public IEnumerator coInitWithTrigger(RedBlackSuit_GambleTrigger trigger)
        {
            hostGameName = trigger.HostGameName;
            gambleGameName = trigger.GambleGameName;
            gambleGameBundle = trigger.GambleGameBundle;

            wagersWon = 0;

            // The three controllers are added at runtime, so each initialisation adds new
            // components to this GameObject.
            networkController = gameObject.AddComponent<RedBlackSuit_NetworkController>();
            cardController = gameObject.AddComponent<RedBlackSuit_CardController>();
            effectsController = gameObject.AddComponent<RedBlackSuit_EffectsController>();
            
            // Effects must be ready before panels are built, and panels before the wager panel,
            // since SetWagerAmounts touches both the wager and payout fields.
            yield return StartCoroutine(effectsController.coPrepareEffects(trigger));
            PrepareSoundEffects(trigger);
            PrepareHelpButton();
            PrepareChoicePanels(trigger);
            PrepareWagerPanel(trigger);

            // Prepare and apply sounds, music, ambience.
            SoundManager.GetInstance()
                .PlaySoundEffect(gambleGameBundle, SFX_REDBLACKSUIT_STINGER, 0.5f);
            SoundManager.GetInstance().SwitchMusic(gambleGameBundle, SFX_REDBLACKSUIT_MUSICLOOP, 0.5f, 1f, 0.3f);

            yield return new WaitForSeconds(SCALE_INTERVAL);
            ShowHUDItems(.5f);

            yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(CHOICE_CYCLE_PAUSE_INTERVAL_MIN));

            yield return StartCoroutine(
                cardController.coPrepareCards(trigger, HISTORY_MAX_CARDS, HISTORY_START_CARDS, HISTORY_SHOW_DISCARD));
            // The intro wager runs after the cards are dealt and completes before any input state
            // is entered, so no guess can be made before the stake is in place.
            yield return StartCoroutine(coShowIntroWager(trigger.BaseWager));


            if (ShouldShowFTUE())
                ChangeState(State.DISPLAYING_FTUE);
            else
                ChangeState(State.WAITING_FOR_FIRST_CHOICE);
        }
        #endregion
    }
}
