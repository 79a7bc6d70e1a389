/*
 * Runs the red/black or suit card gamble as a dialog: coInitWithTrigger builds the controls from
 * the trigger, then a small state machine gates input while choices go to the server and results
 * are animated. A press on a choice button is turned into a Choice by its object name, locks the
 * buttons and is sent through the network controller. Its reply drives coProcessChoiceResponse,
 * which rolls the wager and payout texts and has the card controller reveal the card. currentWager
 * is the shared state: it is what the next request sends and what the payout fields are derived
 * from. The game ends from the collect button or when the server allows no further play.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.Network.Models.Gamble;
using EvvaRel.Audio;

namespace DorveRo.Meta.Gamble.RedBlackSuit
{
  public class RedBlackSuitGambleGameDialog : Dialog
  {
    /// <summary>
    /// Members must match the button object names without the trailing "Button", since
    /// OnChoiceButtonPressed parses those names with Enum.Parse; None has no button.
    /// </summary>
    public enum Choice
    {
      None,
      Red,
      Black,
      Hearts,
      Diamonds,
      Spades,
      Clubs
    }

    public const string SFX_REDBLACKSUIT_BUTTONPRESS = "Audio/RedBlackSuit_ButtonPress";
    public const string SFX_REDBLACKSUIT_DRAWCARD = "Audio/RedBlackSuit_DrawCard";
    public const string SFX_REDBLACKSUIT_DECKFAN = "Audio/RedBlackSuit_DeckFan";
    public const string SFX_REDBLACKSUIT_FLIPCARD = "Audio/RedBlackSuit_FlipCard";
    public const string SFX_REDBLACKSUIT_FLIPHISTORYCARD = "Audio/RedBlackSuit_FlipHistoryCard";
    public const string SFX_REDBLACKSUIT_HISTORYFAN = "Audio/RedBlackSuit_HistoryFan";
    public const string SFX_REDBLACKSUIT_LOST = "Audio/RedBlackSuit_Lost";
    public const string SFX_REDBLACKSUIT_MOVEHISTORYCARDS = "Audio/RedBlackSuit_MoveHistoryCards";
    public const string SFX_REDBLACKSUIT_WON = "Audio/RedBlackSuit_Won";
    public const string SFX_REDBLACKSUIT_WONALL = "Audio/RedBlackSuit_WonAll";

    /// <summary>
    /// Passed unchanged to coPrepareCards together with HISTORY_START_CARDS and
    /// HISTORY_SHOW_DISCARD; how they are used is up to the card controller.
    /// </summary>
    private const int   HISTORY_MAX_CARDS   = -1;
    private const int   HISTORY_START_CARDS = 3;     // Default 3 cards.
    /// <summary>
    /// Wait after a server reply before the wager texts start rolling, scaled by
    /// MasterAnimationTuner in coSetWagerAmountsAfterDelay.
    /// </summary>
    private const float WAGER_ROLLUP_DELAY  = 0.375f;

    private const float WAGER_WON_ROLLUP_INTERVAL   = 0.75f;
    private const float WAGER_LOST_ROLLDOWN_INTERVAL= 0.375f;
    /// <summary>
    /// Length of the scale-in set in Awake; coInitWithTrigger waits this same time, without the
    /// tuner, before showing the HUD.
    /// </summary>
    private const float SCALE_INTERVAL              = 0.1f;

    private bool HISTORY_SHOW_DISCARD = false;

    // Selects which of the two alpha masks is used.
    private bool VELNONEX_ALPHA_MASK  = false;
    /// <summary>
    /// Local position given to the help dialog when it opens.
    /// </summary>
    private UnityEngine.Vector3 HELP_DIALOG_OFFSET = new UnityEngine.Vector3(0.0f, 0.0f, -50.0f);

    /// <summary>
    /// Only WAITING_FOR_CHOICE accepts presses through IsAcceptingInput; the other states differ
    /// only in whether ChangeState locks the buttons.
    /// </summary>
    private enum State
    {
      PREPARING_GAME,
      WAITING_FOR_CHOICE,
      WAITING_FOR_RESPONSE,
      DISPLAYING_RESULT,
      EXITING_GAME
    }
    private State currentState;

    private string     hostGameName;
    private string     gambleGameBundle;
    /// <summary>
    /// Wager sent with the next choice; SetWagerAmounts keeps it in step with the wager text, so a
    /// base of 5 becomes 10 after a red win.
    /// </summary>
    private decimal    currentWager;

    /// <summary>
    /// Every RedBlackSuitGambleGameHUDItem under this dialog; null until PrepareHUDItems runs,
    /// which the hide and show helpers check for.
    /// </summary>
    List<RedBlackSuitGambleGameHUDItem    > hudItems;
    private     RollUpTextField wagerRollUpText;
    /// <summary>
    /// This and the suit payout field stay null when their panel is turned off by the trigger, and
    /// SetWagerAmounts skips a null one.
    /// </summary>
    private     RollUpTextField redBlackPayoutRollUpText;
    private     RollUpTextField suitPayoutRollUpText;
    /// <summary>
    /// Holds the collect button plus whichever choice buttons the trigger enables; LockAllButtons
    /// toggles all of them, while the help button is not in the list.
    /// </summary>
    List<ScalingButton            > choiceButtons;

    RedBlackSuitGambleGameNetworkController networkController;
    RedBlackSuit_CardController cardController;

    /// <summary>
    /// Caches all ten sounds from the trigger's bundle, the same bundle later kept in
    /// gambleGameBundle and passed to PlaySoundEffect.
    /// </summary>
    private void PrepareSoundEffects(RedBlackSuit_GambleTrigger trigger)
    {
      // Cache the sounds
      SoundManager.GetInstance().CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_BUTTONPRESS  );
      SoundManager.GetInstance().CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_DRAWCARD      );
      SoundManager.GetInstance().CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_FLIPCARD      );
      SoundManager.GetInstance().CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_DECKFAN        );
      SoundManager.GetInstance().CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_FLIPHISTORYCARD);
      SoundManager.GetInstance().CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_HISTORYFAN     );
      SoundManager.GetInstance().CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_LOST           );
      SoundManager.GetInstance().CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_MOVEHISTORYCARDS);
      SoundManager.GetInstance().CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_WON            );
      SoundManager.GetInstance().CacheSoundEffect(trigger.GambleGameBundle, SFX_REDBLACKSUIT_WONALL         );
    }

    /// <summary>
    /// Sets the state and applies its button lock: unlocked for WAITING_FOR_CHOICE, locked for
    /// WAITING_FOR_RESPONSE and EXITING_GAME, untouched otherwise. PREPARING_GAME must not lock,
    /// since Awake enters it before choiceButtons exists.
    /// </summary>
    private void ChangeState(State state)
    {
      currentState = state;
      switch (state)
      {
        case State.PREPARING_GAME:
          break;
        case State.WAITING_FOR_CHOICE:
          LockAllButtons(false);
          break;
        case State.WAITING_FOR_RESPONSE:
          LockAllButtons(true);
          break;
        case State.DISPLAYING_RESULT:
          break;
        case State.EXITING_GAME:
          LockAllButtons(true);
          break;
      }
    }

    /// <summary>
    /// Hides the HUD items over 0.5 s and waits the tuned same time so they finish before
    /// GambleManager ends the game.
    /// </summary>
    private IEnumerator coEndGame()
    {
      HideHUDItems(0.5f);
      yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(0.5f));

      GambleManager.GetInstance().EndGambleGame();
    }

    private void PrepareHUDItems()
    {
      // Collected after the panels are prepared, then hidden at once so ShowHUDItems can animate
      // them in later.
      hudItems = GameObjectUtils.GetAllComponentsInChildren<RedBlackSuitGambleGameHUDItem>(gameObject);

      HideHUDItems(0.0f);
    }

    private void HideHUDItems(float interval)
    {
      if (hudItems != null)
        foreach (var item in hudItems)
          item.Hide(null, interval);
    }

    private void ShowHUDItems(float interval)
    {
      if (hudItems != null)
        foreach (var item in hudItems)
          item.Show(interval);
    }

    private bool IsAcceptingInput()
    {
      return currentState == State.WAITING_FOR_CHOICE;
    }

    // PrepareButton finds a button by path and prepares its input callback.
    private ScalingButton PrepareButton(string buttonPath, BaseButton.ButtonHandlerDelegate Action)
    {
      ScalingButton button = null;

      // The press handler is attached only when the button has no targetObject; a button with one
      // is returned without it.
      var buttonGO = GameObjectUtils.GetChildGameObjectByName(gameObject, buttonPath);
      // A missing path is logged and the method returns null.
      if (buttonGO != null)
      {
        // Get the ScalingButton component from this GameObject.
        button = buttonGO.GetComponent<ScalingButton>();

        // Add the action handler for this button.
        if (button.targetObject == null)
          button.ButtonPressedEvent += Action;
      }
      else
        PSLog.LogError(this, "Unable to find button object at path[" +buttonPath+ "]");

      return button;
    }

    private void PrepareHelpButton()
    {
      PrepareButton("UI/HelpButton", OnHelpButtonPressed);
    }

    /// <summary>
    /// Builds choiceButtons and the payout fields from the trigger: the red/black pair only when 2x
    /// bets are available, the four suits only when 4x are, hiding the other panel and the OrText
    /// between them. With neither, only the collect button is set up and both payout fields stay
    /// null.
    /// </summary>
    private void PrepareChoicePanels(RedBlackSuit_GambleTrigger trigger)
    {
      // Prepare buttons
      choiceButtons = new List<ScalingButton>();

      var collectButton = PrepareButton("UI/CollectButton", OnCollectButtonPressed);
      choiceButtons.Add(collectButton);

      if (!trigger.Is2xBetAvailable && !trigger.Is4xBetAvailable)
        PSLog.LogError(this, "No valid multiplier choice was provided in MultiplierBaseChoiceToChoices! Either key '2' or key '4' or both must exist!");
      else
      {
        var choicePanels   = GameObjectUtils.GetChildGameObjectByName(gameObject, "UI/ChoicePanels");
        var redBlackChoice = GameObjectUtils.GetChildGameObjectByName(choicePanels, "RedBlackChoicePanel");
        var suitChoice     = GameObjectUtils.GetChildGameObjectByName(choicePanels, "SuitChoicePanel");
        var orText         = GameObjectUtils.GetChildGameObjectByName(choicePanels, "OrText");

        if (trigger.Is2xBetAvailable)
        {
          choiceButtons.Add(PrepareButton("UI/ChoicePanels/RedBlackChoicePanel/RedButton", OnChoiceButtonPressed) );
          choiceButtons.Add(PrepareButton("UI/ChoicePanels/RedBlackChoicePanel/BlackButton", OnChoiceButtonPressed));

          redBlackPayoutRollUpText = GameObjectUtils.GetChildGameObjectByName(redBlackChoice, "PayoutText").GetComponent<RollUpTextField>();
          // Same 0.75 lerp time as the wager text, so payouts and wager roll together.
          redBlackPayoutRollUpText.SetLerpTargetTime(0.75M);
        }
        else
        {
          // Remove red/black elements
          orText.SetActive(false);
          redBlackChoice.SetActive(false);
        }

        if (trigger.Is4xBetAvailable)
        {
          choiceButtons.Add(PrepareButton("UI/ChoicePanels/SuitChoicePanel/HeartsButton", OnChoiceButtonPressed)   );
          choiceButtons.Add(PrepareButton("UI/ChoicePanels/SuitChoicePanel/DiamondsButton", OnChoiceButtonPressed) );
          choiceButtons.Add(PrepareButton("UI/ChoicePanels/SuitChoicePanel/SpadesButton", OnChoiceButtonPressed)   );
          choiceButtons.Add(PrepareButton("UI/ChoicePanels/SuitChoicePanel/ClubsButton", OnChoiceButtonPressed)    );

          suitPayoutRollUpText = GameObjectUtils.GetChildGameObjectByName(suitChoice, "PayoutText").GetComponent<RollUpTextField>();
          suitPayoutRollUpText.SetLerpTargetTime(0.75M);

          if (!trigger.Is2xBetAvailable)
          {
            // Move the suit panel into the place of the hidden red/black panel.
            var oldPos = redBlackChoice.transform.localPosition;
            // Keeps the suit panel's own x but takes y and z from the hidden red/black panel, so
            // it fills that slot.
            suitChoice.transform.localPosition = new Vector3(suitChoice.transform.localPosition.x, oldPos.y, oldPos.z);
          }
        }
        else
        {
          // Remove suit elements
          orText.SetActive(false);
          suitChoice.SetActive(false);
        }
      }
    }

    /// <summary>
    /// Disabling covers the collect button too, so no exit can start while a reply is pending.
    /// </summary>
    private void LockAllButtons(bool lockButtons)
    {
      foreach (var item in choiceButtons)
        item.SetButtonEnabled(!lockButtons);
    }

    private void OnHelpButtonPressed(BaseButton button)
    {
      GameObject mainDialogGO = this.gameObject;
      // When the help dialog loads, it is placed at HELP_DIALOG_OFFSET, moved with all its
      // children to layer 16, and this dialog is set active again.
      DialogManager.GetInstance().ShowDialogInAssetBundle(gambleGameBundle, "Prefabs/RedBlackSuitGambleGameHelpDialog", delegate (Dialog d)
      {
        d.transform.localPosition = HELP_DIALOG_OFFSET;
        GameObjectUtils.SetLayerRecursively(d.gameObject, 16);
        mainDialogGO.SetActive(true);
      });
    }

    private void OnCollectButtonPressed(BaseButton button)
    {
      if (IsAcceptingInput())
      {
        // Entering EXITING_GAME locks every button, and IsAcceptingInput is false from then on, so
        // repeat presses during the exit are ignored.
        ChangeState(State.EXITING_GAME);
        StartCoroutine(coEndGame());
      }
    }

    private void OnChoiceButtonPressed(BaseButton button)
    {
      if (IsAcceptingInput())
      {
        // Get the button value
        string pressedButtonName = button.gameObject.name.Substring(0, button.gameObject.name.IndexOf("Button"));
        // After the click sound the state moves to WAITING_FOR_RESPONSE, locking all buttons
        // before the request goes out.
        Choice pressedButton = (Choice)Enum.Parse(typeof(Choice), pressedButtonName);

        // Play button click sound effect
        SoundManager.GetInstance().PlaySoundEffect(gambleGameBundle, SFX_REDBLACKSUIT_BUTTONPRESS);

        // Lock input until server response
        ChangeState(State.WAITING_FOR_RESPONSE);

        // Send response to server
        SendChoiceRequest(pressedButton);
      }
    }

    /// <summary>
    /// Jumps the wager and both payout fields straight to the base wager with no roll, e.g. 5 shows
    /// payouts 10 and 20. Must run after PrepareChoicePanels, or the payout fields are still null
    /// and get no starting value.
    /// </summary>
    private void PrepareWagerPanel(RedBlackSuit_GambleTrigger trigger)
    {
      var wagerPanel = GameObjectUtils.GetChildGameObjectByName(gameObject, "UI/WagerPanel");

      wagerRollUpText = GameObjectUtils.GetChildGameObjectByName(wagerPanel, "WagerText").GetComponent<RollUpTextField>();
      wagerRollUpText.SetLerpTargetTime(0.75M);
      SetWagerAmounts(trigger.BaseWager, true, true);
    }

    /// <summary>
    /// Sets currentWager and shows it in the wager field, with the red/black payout at twice and
    /// the suit payout at four times the wager, e.g. 25 gives 50 and 100. jumpToValue sets the
    /// texts at once, otherwise they roll toward the targets; setPayoutAmounts false leaves the
    /// payout texts as they are.
    /// </summary>
    private void SetWagerAmounts(decimal wager, bool setPayoutAmounts = true, bool jumpToValue = false)
    {
      currentWager = wager;

      if (jumpToValue)
      {
        wagerRollUpText.ForceJumpToValue(wager);

        if (setPayoutAmounts)
        {
          if (redBlackPayoutRollUpText != null)
            redBlackPayoutRollUpText.ForceJumpToValue(wager * 2M);
          if (suitPayoutRollUpText != null)
            suitPayoutRollUpText.ForceJumpToValue(wager * 4M);
        }
      }
      else
      {
        wagerRollUpText.SetRollUpTarget(wager);

        if (setPayoutAmounts)
        {
          if (redBlackPayoutRollUpText != null)
            redBlackPayoutRollUpText.SetRollUpTarget(wager * 2M);
          if (suitPayoutRollUpText != null)
            suitPayoutRollUpText.SetRollUpTarget(wager * 4M);
        }
      }
    }

    /// <summary>
    /// currentWager changes only after this tuned wait, not when the reply arrives.
    /// </summary>
    private IEnumerator coSetWagerAmountsAfterDelay(float delay, decimal wager, bool setPayoutAmounts = true, bool jumpToValue = false)
    {
      yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(delay));
      SetWagerAmounts(wager, setPayoutAmounts, jumpToValue);
    }

    private void SendChoiceRequest(Choice choice)
    {
      // The request coroutine runs on this dialog; a successful reply starts
      // coProcessChoiceResponse with the same choice that was sent.
      StartCoroutine(networkController.coSendChoiceRequest(hostGameName, choice, currentWager,
        delegate(bool wagerWon, RedBlackSuit_Card.CardValue revealedCardValue, bool canPlayAgain)
        {
          StartCoroutine(coProcessChoiceResponse(choice, wagerWon, revealedCardValue, canPlayAgain));
        },
        delegate()
        {
        }
      ));
    }

    /// <summary>
    /// Starts the wager update alongside the card reveal, then waits for the reveal to end before
    /// either reopening input or ending the game.
    /// </summary>
    private IEnumerator coProcessChoiceResponse(Choice choice, bool wagerWon, RedBlackSuit_Card.CardValue revealedCardValue, bool canPlayAgain)
    {
      // Cause the wager to appropriately update but only if they won/lost.
      switch(choice)
      {
        case Choice.Red:
        case Choice.Black:
          // A win takes the payout text's current value as the new wager, so with wager 10 a red
          // win makes it 20 and the payouts 40 and 80.
          if (wagerWon)
            StartCoroutine(coSetWagerAmountsAfterDelay(WAGER_ROLLUP_DELAY, redBlackPayoutRollUpText.currentValue));
          else
          {
            // Do not jump off to zero amount. We need time to play a SFX and rollup animation.
			wagerRollUpText.SetLerpTargetTime(0.375M);
			// Only the wager text rolls to 0, over a shorter lerp time; the payout texts keep
			// their last values.
			StartCoroutine(coSetWagerAmountsAfterDelay(WAGER_ROLLUP_DELAY, 0M, false, false));	
		  }
          break;
        case Choice.Hearts:
        case Choice.Diamonds:
        case Choice.Spades:
        case Choice.Clubs:
          // Same as the red/black case, but a win takes the four-times suit payout, so 10 becomes
          // 40.
          if (wagerWon)
            StartCoroutine(coSetWagerAmountsAfterDelay(WAGER_ROLLUP_DELAY, suitPayoutRollUpText.currentValue));
          else
          {
            // Do not jump off to zero amount. We need time to play a SFX and rollup animation.
			wagerRollUpText.SetLerpTargetTime(0.375M);
			StartCoroutine(coSetWagerAmountsAfterDelay(WAGER_ROLLUP_DELAY, 0M, false, false));	
          }
          break;
      }

      // We need to know if all wagers have been won so far
      bool allWagersWon = (wagerWon && !canPlayAgain);

      // Reveal Card
      yield return StartCoroutine(cardController.coRevealCurrentCard(revealedCardValue, wagerWon, allWagersWon, canPlayAgain));

      // Input reopens only when the server allows another round; otherwise coEndGame runs after
      // the reveal, and a win here was passed to the reveal as allWagersWon.
      if (canPlayAgain)
        ChangeState(State.WAITING_FOR_CHOICE);
      else
        StartCoroutine(coEndGame());
    }

    /// <summary>
    /// Runs before coInitWithTrigger: sets the scale-in and enters PREPARING_GAME, so every press
    /// is ignored until init finishes.
    /// </summary>
    protected override void Awake()
    {
      base.Awake();

      // Exactly one of the two masks is active, chosen by VELNONEX_ALPHA_MASK.
      GameObjectUtils.SetActiveRecursively(GameObjectUtils.GetChildGameObjectByName(gameObject, "Background/AlphaMask"), !VELNONEX_ALPHA_MASK);
      GameObjectUtils.SetActiveRecursively(GameObjectUtils.GetChildGameObjectByName(gameObject, "Background/VelnonexMask"), VELNONEX_ALPHA_MASK);

      // Scale in the dialog
      SetScaleInterval(SCALE_INTERVAL);

      ChangeState(State.PREPARING_GAME);
    }

    public IEnumerator coInitWithTrigger(RedBlackSuit_GambleTrigger trigger)
    {
      hostGameName     = trigger.HostGameName;
      gambleGameBundle = trigger.GambleGameBundle;

      // Both controllers are added first, since the card setup and later requests run through
      // them.
      networkController       = gameObject.AddComponent<RedBlackSuitGambleGameNetworkController>();
      cardController          = gameObject.AddComponent<RedBlackSuit_CardController>();

      PrepareSoundEffects(trigger);
      PrepareHelpButton();
      PrepareChoicePanels(trigger);
      PrepareWagerPanel(trigger);
      PrepareHUDItems();

      // Delay to wait for ScaleIn dialog transition to complete
      yield return new WaitForSeconds(SCALE_INTERVAL);

      ShowHUDItems(0.5f);

      yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(0.25f));

      // The HUD animates in after the scale-in, then after a tuned 0.25 s the card controller lays
      // out the cards; only when that coroutine ends are the buttons unlocked.
      yield return StartCoroutine(cardController.coPrepareCards(trigger, HISTORY_MAX_CARDS, HISTORY_START_CARDS, HISTORY_SHOW_DISCARD));

      // We are now ready to allow the user to make a selection of any options.
      ChangeState(State.WAITING_FOR_CHOICE);
    }
  }
}
