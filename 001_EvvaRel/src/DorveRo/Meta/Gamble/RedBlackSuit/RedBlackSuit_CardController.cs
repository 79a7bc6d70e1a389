/*
 * Drives the card visuals of a red/black/suit gamble game: a deck that fans out, a current card
 * that is drawn and flipped, and a row of history cards that shifts along after each draw. The
 * caller runs coPrepareCards once, which loads sprites, builds the history row, fans the deck and
 * draws the first card, then runs coRevealCurrentCard for each result. Drawing a new card first
 * moves the previous current card into history, so the history and deck lists and the currentCard
 * field are shared state across coroutines. Awake must run first because it looks up the anchor
 * objects every later step uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using DorveRo.Network.Models.Gamble;
using EvvaRel.Audio;
namespace DorveRo.Meta.Gamble.RedBlackSuit {
  public class RedBlackSuit_CardController : MonoBehaviour
  {
    /// <summary>
    /// Durations in seconds; most uses pass them through ConfigManager.Config.MasterAnimationTuner
    /// before tweening or waiting.
    /// </summary>
    private const float CURRENT_CARD_FLIP_INTERVAL = 0.25f;
    private const float CURRENT_CARD_RAISE_INTERVAL = 0.125f;
    private const float CURRENT_CARD_REVEAL_PAUSE_INTERVAL = 2f;
    
    private const float PLAY_AGAIN_SCALE_IN_INTERVAL = 0.2f;
    private const float PLAY_AGAIN_SCALE_OUT_INTERVAL = 0.1f;
    
    private const float DECK_FAN_PAUSE_INTERVAL = 0.01f;
    private const float DECK_FAN_DELAY_INTERVAL = 0.01f;
    private const float DECK_DRAW_PAUSE_INTERVAL = 0.5f;
    private const float DECK_DRAW_CARD_INTERVAL = 0.6f;
    
    /// <summary>
    /// Range for the random starting z rotation of a history card sliding in during setup.
    /// </summary>
    private const float HISTORY_CARD_REVEAL_START_Z_ROTATION_MIN = -90f;
    private const float HISTORY_CARD_REVEAL_START_Z_ROTATION_MAX = -270f;
    private const float HISTORY_CARD_REVEAL_DELAY_INTERVAL = 0.05f;
    private const float HISTORY_CARD_REVEAL_INTERVAL = 0.4f;
    
    private const float HISTORY_CARD_MOVE_INTERVAL = 0.6f;
    private const float HISTORY_CARD_DISCARD_INTERVAL = 0.6f;
    /// <summary>
    /// Range for the random final z rotation of a discarded history card, so discards do not land
    /// at one angle.
    /// </summary>
    private const float HISTORY_CARD_DISCARD_END_Z_ROTATION_MIN = 90f;
    private const float HISTORY_CARD_DISCARD_END_Z_ROTATION_MAX = 270f;

    private const float GAME_OVER_PAUSE_INTERVAL = 1.5f;
    
    /// <summary>
    /// Bundle name taken from the trigger in coPrepareCards; every sound effect is loaded from it.
    /// </summary>
    private string gambleGameBundle;
    
    private GameObject currentCardAnchorGO;
    private GameObject playAgainGO;
    private GameObject deckAnchorGO;
    private GameObject historyAnchorGO;
    
    /// <summary>
    /// Card being played; after coUpdateHistoryCards it still points at the card now in history
    /// until the next draw replaces it.
    /// </summary>
    private RedBlackSuit_Card currentCard;
    /// <summary>
    /// Unplayed cards, drawn from the end of the list.
    /// </summary>
    private List<RedBlackSuit_Card> deckCards;
    /// <summary>
    /// Index 0 is the newest history slot; higher indices are older and sit further along the row.
    /// </summary>
    private List<RedBlackSuit_Card> historyCards;
    /// <summary>
    /// A value of zero or less means the history is capped only by the number of history child
    /// cards.
    /// </summary>
    private int historyMaxCards;
    private int historyStartCards;
    /// <summary>
    /// How many history slots currently show a card, clamped to the capped history count.
    /// </summary>
    private int historyVisibleCards;
    private bool historyShowDiscard;
    
    private enum CurrentCardState {
      NONE,
      IDLE,
      ANTICIPATION,
      WON,
      LOST
    }
    
    /// <summary>
    /// Target transform values for the current card, deck and history cards, kept as instance
    /// fields rather than constants.
    /// </summary>
    private Vector3 CURRENT_CARD_OFFSET = Vector3.zero;
    private Vector3 CURRENT_CARD_SCALE = Vector3.one;
    private Vector3 CURRENT_CARD_RAISED_SCALE = Vector3.one * 1.1f;
    private Vector3 CURRENT_CARD_ROTATION = Vector3.zero;
    
    private Vector3 PLAY_AGAIN_SCALE_MAX = new Vector3(0.7f, 0.7f, 1f);
    
    private Vector3 DECK_CARD_SCALE = new Vector3(0.75f, 0.75f, 1f);
    
    private Vector3 HISTORY_CARD_SCALE = new Vector3(0.75f, 0.75f, 1f);
    private Vector3 HISTORY_CARD_REVEAL_START_SCALE = Vector3.one;
    
    /// <summary>
    /// Builds one texture path per CardValue enum name, in the order Enum.GetNames returns them,
    /// and stores the loaded sprites in the static RedBlackSuit_Card.cardSprites shared by every
    /// card.
    /// </summary>
    private IEnumerator coLoadCardSprites(RedBlackSuit_GambleTrigger trigger)
    {
      List<string> cardSpritePaths = new List<string>();
      
      string[] cardNames = Enum.GetNames(typeof(RedBlackSuit_Card.CardValue));
      foreach (string cardName in cardNames)
      {
        cardSpritePaths.Add("Textures/Cards/RedBlackSuit_" + cardName);
      }
      
      yield return AssetBundleManager.GetAssetsFromBundle<Sprite>(trigger.GambleGameBundle, cardSpritePaths, delegate(List<Sprite> cardSprites)
      {
        RedBlackSuit_Card.cardSprites = cardSprites;
      }, true);
    }
    
    /// <summary>
    /// Activates the deck and turns on its child cards one at a time with a short delay, which
    /// produces the fan-out effect.
    /// </summary>
    private IEnumerator coPrepareDeck()
    {
      deckAnchorGO.SetActive(true);
      deckCards = GameObjectUtils.GetAllComponentsInChildren<RedBlackSuit_Card>(deckAnchorGO);
      
      SoundManager.GetInstance().PlaySoundEffect(gambleGameBundle, "Audio/RedBlackSuit_DeckFan");
      
      foreach (RedBlackSuit_Card deckCard in deckCards)
      {
        deckCard.transform.localScale = DECK_CARD_SCALE;
        GameObjectUtils.SetActiveRecursively(deckCard, true);
        
        yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(DECK_FAN_DELAY_INTERVAL));
      }
    }
    
    /// <summary>
    /// Moves any existing current card into history first, then takes the last deck card, reparents
    /// it under the current card anchor and tweens it to the anchor's offset, scale and rotation.
    /// </summary>
    private IEnumerator coDrawCardFromDeck()
    {
      if (currentCard != null)
      {
        yield return StartCoroutine(coUpdateHistoryCards());
      }
      
      // LastOrDefault returns null on an empty deck; the wait and the IDLE state below still run
      // in that case.
      currentCard = deckCards.LastOrDefault();
      if (currentCard != null)
      {
        deckCards.Remove(currentCard);
        
        // Reparenting before tweening makes the local-space targets relative to the current card
        // anchor.
        currentCard.transform.parent = currentCardAnchorGO.transform;
        
        SoundManager.GetInstance().PlaySoundEffect(gambleGameBundle, "Audio/RedBlackSuit_DrawCard");
        
        GoTween tween = currentCard.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(DECK_DRAW_CARD_INTERVAL), CURRENT_CARD_OFFSET);
        tween.easeType = GoEaseType.BackOut;
        tween = currentCard.transform.scaleTo(ConfigManager.Config.MasterAnimationTuner(DECK_DRAW_CARD_INTERVAL), CURRENT_CARD_SCALE);
        tween.easeType = GoEaseType.BackOut;
        tween = currentCard.transform.localEularAnglesTo(ConfigManager.Config.MasterAnimationTuner(DECK_DRAW_CARD_INTERVAL), CURRENT_CARD_ROTATION);
        tween.easeType = GoEaseType.BackOut;
      }
      
      yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(DECK_DRAW_CARD_INTERVAL));
      
      SetCurrentCardState(CurrentCardState.IDLE);
    }
    
    /// <summary>
    /// Exactly one effect child is active for IDLE, ANTICIPATION, WON or LOST; NONE switches all
    /// four off.
    /// </summary>
    private void SetCurrentCardState(CurrentCardState state)
    {
      GameObjectUtils.SetActiveRecursively(GameObjectUtils.GetChildGameObjectByName(currentCardAnchorGO, "CardIdleEffect"), state == CurrentCardState.IDLE);
      GameObjectUtils.SetActiveRecursively(GameObjectUtils.GetChildGameObjectByName(currentCardAnchorGO, "CardAnticipationEffect"), state == CurrentCardState.ANTICIPATION);
      GameObjectUtils.SetActiveRecursively(GameObjectUtils.GetChildGameObjectByName(currentCardAnchorGO, "CardWinEffect"), state == CurrentCardState.WON);
      GameObjectUtils.SetActiveRecursively(GameObjectUtils.GetChildGameObjectByName(currentCardAnchorGO, "CardLoseEffect"), state == CurrentCardState.LOST);
    }
    
    /// <summary>
    /// Sets up history bookkeeping and animates the visible history cards in from the left, one by
    /// one.
    /// </summary>
    private IEnumerator coPrepareHistoryCards(RedBlackSuit_GambleTrigger trigger, int historyMaxCards, int historyStartCards, bool historyShowDiscard)
    {
      this.historyMaxCards = historyMaxCards;
      this.historyShowDiscard = historyShowDiscard;
      
      // Prior results, when supplied, decide how many history cards start visible and override the
      // historyStartCards argument.
      if (trigger.PriorCards != null)
      {
        this.historyStartCards = trigger.PriorCards.Length;
      }
      else
      {
        this.historyStartCards = historyStartCards;
      }
      
      // Example: a cap of 5 with 3 prior cards shows 3; a cap of 0 shows all 3. The history anchor
      // must have at least this many child cards.
      historyVisibleCards = this.historyMaxCards > 0 ? Math.Min(this.historyMaxCards, this.historyStartCards) : this.historyStartCards;
      
      historyAnchorGO.SetActive(true);
      historyCards = GameObjectUtils.GetAllComponentsInChildren<RedBlackSuit_Card>(historyAnchorGO);
      
      Vector2 screenResolution = CameraUtils.GetScaledResolution();
      
      // Iterates from the oldest visible slot down to slot 0, so the row fills from the far end
      // toward the newest slot.
      for (int i=historyVisibleCards-1; i>=0; i--)
      {
        RedBlackSuit_Card historyCard = historyCards[i];
        
        if (trigger.PriorCards != null)
        {
          // Maps slot i to prior index visibleCount-1-i: with 3 visible, slot 2 gets PriorCards[0]
          // and slot 0 gets PriorCards[2].
          int historyCardIndex = Math.Abs(i-(historyVisibleCards-1));
          
          historyCard.cardValue = RedBlackSuit_Card.StringToCardValue(trigger.PriorCards[historyCardIndex]);
        }
        
        // The card's authored transform in the prefab is its resting place; it is saved here as
        // the tween target before the card is moved off screen.
        Vector3 originalPosition = historyCard.transform.localPosition;
        Vector3 originalScale = historyCard.transform.localScale;
        Vector3 originalRotation = historyCard.transform.localEulerAngles;
        
        // Translate and scale the card out to prepare for animation.
        historyCard.transform.localPosition = (historyCard.transform.localPosition+new Vector3(-screenResolution.x, 0f, 0f));
        historyCard.transform.localScale = HISTORY_CARD_REVEAL_START_SCALE;
        historyCard.transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(HISTORY_CARD_REVEAL_START_Z_ROTATION_MIN, HISTORY_CARD_REVEAL_START_Z_ROTATION_MAX));
        
        // Enable the card.
        GameObjectUtils.SetActiveRecursively(historyCard, true);
        
        // Animate the card back to prepared position before continuing on to next card.
        GoTween tween = historyCard.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(HISTORY_CARD_REVEAL_INTERVAL), originalPosition);
        tween.easeType = GoEaseType.QuadOut;
        tween = historyCard.transform.scaleTo(ConfigManager.Config.MasterAnimationTuner(HISTORY_CARD_REVEAL_INTERVAL), originalScale);
        tween.easeType = GoEaseType.QuadOut;
        tween = historyCard.transform.localEularAnglesTo(ConfigManager.Config.MasterAnimationTuner(HISTORY_CARD_REVEAL_INTERVAL), originalRotation);
        tween.easeType = GoEaseType.QuadOut;
        
        yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(HISTORY_CARD_REVEAL_DELAY_INTERVAL));
      }
      
      SoundManager.GetInstance().PlaySoundEffect(gambleGameBundle, "Audio/RedBlackSuit_HistoryFan");
    }
    
    /// <summary>
    /// Slides the current card into history slot 0, shifts each older card one slot along, removes
    /// and destroys the card pushed off the end, and records the current card as the newest history
    /// entry.
    /// </summary>
    private IEnumerator coUpdateHistoryCards()
    {
      if (currentCard == null)
      {
        PSLog.LogError(this, "Attempt to update card history with current card that is null!");
        yield return null;
        yield break;
      }
      
      currentCard.transform.parent = historyAnchorGO.transform;

      // Slot 0's position and rotation are read before any card moves; Vector3 is a value type, so
      // the tween target is a copy.
      Vector3 newPosition = historyCards[0].transform.localPosition;
      GoTween tween = currentCard.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(HISTORY_CARD_MOVE_INTERVAL), newPosition);
      tween.easeType = GoEaseType.QuadOut;
      tween = currentCard.transform.scaleTo(ConfigManager.Config.MasterAnimationTuner(HISTORY_CARD_MOVE_INTERVAL), HISTORY_CARD_SCALE);
      tween.easeType = GoEaseType.QuadOut;
      tween = currentCard.transform.localEularAnglesTo(ConfigManager.Config.MasterAnimationTuner(HISTORY_CARD_MOVE_INTERVAL), historyCards[0].transform.localEulerAngles);
      tween.easeType = GoEaseType.QuadOut;
      
      SoundManager.GetInstance().PlaySoundEffect(gambleGameBundle, "Audio/RedBlackSuit_MoveHistoryCards");
      
      // Last index that moves up one slot within the capped count. Example: a cap of 5 with 5
      // cards gives 3, so cards 0 to 3 move into slots 1 to 4.
      int numHistoryCardsToMove = (historyMaxCards > 0 ? Math.Min(historyMaxCards, historyCards.Count) : historyCards.Count)-2;
      // Iterating from high to low reads each neighbour's slot before that neighbour is sent a
      // move.
      for (int i = numHistoryCardsToMove; i >= 0; i--)
      {
        RedBlackSuit_Card historyCard = historyCards[i];
        
        Vector3 historyCardPosition = historyCards[i+1].transform.localPosition;
        tween = historyCard.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(HISTORY_CARD_MOVE_INTERVAL), historyCardPosition);
        tween.easeType = GoEaseType.Linear;
        tween = historyCard.transform.localEularAnglesTo(ConfigManager.Config.MasterAnimationTuner(HISTORY_CARD_MOVE_INTERVAL), historyCards[i+1].transform.localEulerAngles);
        tween.easeType = GoEaseType.Linear;
      }
      
      // The card at the last capped index is the one pushed out of the row: index 4 in the example
      // above.
      RedBlackSuit_Card discard = historyMaxCards > 0 ? historyCards[Math.Min(historyMaxCards, historyCards.Count)-1] : historyCards.Last();
      historyCards.Remove(discard);
      
      // Only a card already shown is animated away; a hidden slot is removed after the normal move
      // delay.
      if (historyShowDiscard && discard.gameObject.activeSelf)
      {
        discard.gameObject.name = "Discard";
        Vector2 screenResolution = CameraUtils.GetScaledResolution();
        // Slides the discard half a screen width to the right.
        tween = discard.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(HISTORY_CARD_DISCARD_INTERVAL), discard.transform.localPosition+new Vector3(screenResolution.x/2f, 0f, 0f));
        tween.easeType = GoEaseType.QuadOut;
        
        // Randomize the rotation during discard so they aren't stacked on top of each other
        tween = discard.transform.localEularAnglesTo(ConfigManager.Config.MasterAnimationTuner(HISTORY_CARD_DISCARD_INTERVAL), new Vector3(discard.transform.localEulerAngles.x, discard.transform.localEulerAngles.y, UnityEngine.Random.Range(HISTORY_CARD_DISCARD_END_Z_ROTATION_MIN, HISTORY_CARD_DISCARD_END_Z_ROTATION_MAX)));
        tween.easeType = GoEaseType.QuadOut;
        
        SoundManager.GetInstance().PlaySoundEffect(gambleGameBundle, "Audio/RedBlackSuit_FlipHistoryCard");
        
        yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(HISTORY_CARD_DISCARD_INTERVAL));
      }
      else
      {
        yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(HISTORY_CARD_MOVE_INTERVAL));
      }
      
      // Destroyed only after the wait, so the discard animation finishes first.
      Destroy(discard.gameObject);
      
      // Inserted after the removal so the list keeps its length and slot order for the next shift.
      historyCards.Insert(0, currentCard);
      
      // Increment the number of visible history cards.
      historyVisibleCards = Math.Min(historyVisibleCards += 1, historyMaxCards > 0 ? Math.Min(historyMaxCards, historyCards.Count) : historyCards.Count);
    }
    
    /// <summary>
    /// Finds the three anchors by child name, hides the play-again object at once, and deactivates
    /// the deck and history until coPrepareCards activates them.
    /// </summary>
    protected void Awake()
    {
      currentCardAnchorGO = GameObjectUtils.GetChildGameObjectByName(gameObject, "CurrentCardAnchor");
      playAgainGO = GameObjectUtils.GetChildGameObjectByName(currentCardAnchorGO, "PlayAgain");
      ShowPlayAgain(show : false, immediate : true);
      
      deckAnchorGO = GameObjectUtils.GetChildGameObjectByName(gameObject, "CardDeckAnchor");
      GameObjectUtils.SetActiveRecursively(deckAnchorGO, false);
      
      historyAnchorGO = GameObjectUtils.GetChildGameObjectByName(gameObject, "CardHistoryAnchor");
      GameObjectUtils.SetActiveRecursively(historyAnchorGO, false);
    }
    
    /// <summary>
    /// Stores the bundle, clears card effects, then chains sprite loading, history setup, deck
    /// fan-out and the first draw, each waiting for the previous one to finish.
    /// </summary>
    public IEnumerator coPrepareCards(RedBlackSuit_GambleTrigger trigger, int historyMaxCards, int historyStartCards, bool historyShowDiscard)
    {
      this.gambleGameBundle = trigger.GambleGameBundle;

      SetCurrentCardState(CurrentCardState.NONE);
      
      // Load gamble card sprites.
      yield return StartCoroutine(coLoadCardSprites(trigger));

      // Initialize the card history with previous winning results.
      yield return StartCoroutine(coPrepareHistoryCards(trigger, historyMaxCards, historyStartCards, historyShowDiscard));

      yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(DECK_FAN_PAUSE_INTERVAL));
      
      // Initialize the deck and fan out the cards.
      yield return StartCoroutine(coPrepareDeck());
      
      yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(DECK_DRAW_PAUSE_INTERVAL));

      yield return StartCoroutine(coDrawCardFromDeck());
    }
    
    /// <summary>
    /// Shows anticipation, sets the face value, optionally raises the card, flips it about y, plays
    /// the outcome sound and effect, then either draws the next card and offers play-again or just
    /// pauses.
    /// </summary>
    public IEnumerator coRevealCurrentCard(RedBlackSuit_Card.CardValue cardValue, bool wagerWon, bool allWagersWon, bool canPlayAgain,
                                           float cardFlipInterval = CURRENT_CARD_FLIP_INTERVAL, bool clockwise = true,
                                           bool raiseDuringFlip = true, float cardRaiseInterval = CURRENT_CARD_RAISE_INTERVAL, GoEaseType easeType = GoEaseType.Linear)
    {
      if (currentCard == null)
      {
        PSLog.LogError(this, "Attempt to reveal current card that is null!");
        yield return null;
        yield break;
      }
      
      SetCurrentCardState(CurrentCardState.ANTICIPATION);
      
      ShowPlayAgain(show : false);
      
      SoundManager.GetInstance().PlaySoundEffect(gambleGameBundle, "Audio/RedBlackSuit_FlipCard");

      // The value is set before the flip so the face shown after turning matches the result.
      currentCard.cardValue = cardValue;
      
      Transform currentCardTransform = currentCard.transform;
      if (raiseDuringFlip)
      {
        currentCardTransform.scaleTo(cardRaiseInterval, CURRENT_CARD_RAISED_SCALE);
        yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(cardRaiseInterval));
      }
      
      // clockwise picks the direction: -180 degrees about y when true, +180 when false.
      currentCardTransform.localEularAnglesTo(cardFlipInterval, new Vector3(0f, (clockwise ? -180f : 180f), 0f), true);
      yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(cardFlipInterval));

      // allWagersWon is checked first, so it takes precedence over wagerWon; both show the WON
      // effect and differ only in sound.
      if (allWagersWon)
      {
        SoundManager.GetInstance().PlaySoundEffect(gambleGameBundle, "Audio/RedBlackSuit_WonAll");
        SetCurrentCardState(CurrentCardState.WON);
      }
      else if (wagerWon)
      {
        SoundManager.GetInstance().PlaySoundEffect(gambleGameBundle, "Audio/RedBlackSuit_Won");
        SetCurrentCardState(CurrentCardState.WON);
      }
      else
      {
        SoundManager.GetInstance().PlaySoundEffect(gambleGameBundle, "Audio/RedBlackSuit_Lost");
        SetCurrentCardState(CurrentCardState.LOST);
      }
      
      if (raiseDuringFlip)
      {
        currentCardTransform.scaleTo(cardRaiseInterval, CURRENT_CARD_SCALE);
        yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(cardRaiseInterval));
      }

      if (canPlayAgain)
      {
        // The pause leaves the result on screen before the next draw moves this card into history.
        yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(CURRENT_CARD_REVEAL_PAUSE_INTERVAL));
        
        SetCurrentCardState(CurrentCardState.NONE);
        yield return StartCoroutine(coDrawCardFromDeck());
        ShowPlayAgain(show : true);
      }
      else if (allWagersWon)
      {
        yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(GAME_OVER_PAUSE_INTERVAL));
      }
      else
      {
        yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(GAME_OVER_PAUSE_INTERVAL));
      }
    }
    
    /// <summary>
    /// Hides or shows the play-again object by scaling it; immediate sets the scale at once,
    /// otherwise it tweens. Showing immediately sets unit scale, while the animated show targets
    /// PLAY_AGAIN_SCALE_MAX.
    /// </summary>
    public void ShowPlayAgain(bool show, bool immediate = false)
    {
      if (show)
      {
        if (immediate)
        {
          playAgainGO.transform.localScale = Vector3.one;
        }
        else
        {
          playAgainGO.transform.scaleTo(PLAY_AGAIN_SCALE_IN_INTERVAL, PLAY_AGAIN_SCALE_MAX);
        }
      }
      else
      {
        if (immediate)
        {
          playAgainGO.transform.localScale = Vector3.zero;
        }
        else
        {
          playAgainGO.transform.scaleTo(PLAY_AGAIN_SCALE_OUT_INTERVAL, Vector3.zero);
        }
      }
    }
  }
}
