/*
 * Runs a pick-until-busted bonus round whose outcomes come from saved state in queue order, not
 * from which card is clicked. PrepareView reads that state, queues the Future entries, and builds
 * the cards, the total label and the scrim. It then either replays Past picks for recovery or
 * plays a tutorial before enabling the cards. Each click dequeues the next outcome, animates the
 * running total, plays a sound and reports the pick to the server; three busts or a super collect
 * start endGame. endGame reveals the leftover cards, then winEffects and WaitAndLoadNextView
 * celebrate, record the total and transition back to the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Analytics;
using DorveRo.Network.Models.Games.Tiberius;
using DorveRo.Segmentation;
using UnityEngine;
using EvvaRel.Framework;
using EvvaRel.Audio;

namespace EvvaRel.Games.Melribex
{
  public class MelribexPickBonusSubView : PickBonusSubView
  {
    public GameObject TextfieldPrefab;
    public GameObject ScrimPrefab;
    /// <summary>
    /// Used as the Y offset of the total label and as the Y the tutorial text drops to.
    /// </summary>
    private const float restingTextYPosition = 55f;

    /// <summary>
    /// Read once in PrepareView; supplies Past and Future entries, SuperCollects, PostJailReveals
    /// and MoneyLeft.
    /// </summary>
    private PickBonusState state;
    /// <summary>
    /// Outcomes not yet shown; OnCardSelected dequeues one per click, so the queue order decides
    /// each result.
    /// </summary>
    private Queue<PickResult> results;
    /// <summary>
    /// Counted from both replayed and clicked busts; isGameOver treats three as the end of the
    /// round.
    /// </summary>
    private int numBusts;
    private GameObject scrimInstance;
    private GameObject tutorialTextInstance;
    /// <summary>
    /// True from the tutorial message appearing until the first click ends it; total count-ups wait
    /// while it is set.
    /// </summary>
    private bool tutorialTextShowing = false;
    private GameObject winningsTextContainer;
    private GameObject winningsNumberInstance;
    private long totalWinnings;
    /// <summary>
    /// Start value of the count-up currently running, taken from totalWinnings just before an
    /// addition.
    /// </summary>
    private long oldTotal;
    /// <summary>
    /// Set by endGame so isGameOver reports true even with fewer than three busts.
    /// </summary>
    private bool gameEnded;

    public MelribexPickBonusSubView()
    {
    }

    public override IEnumerator PrepareView()
    {
      MetaData metaData = (MetaData) GameManager.GetInstance().GetMetaData();
      this.state = metaData.PickBonusState;
      // Future entries are the outcomes still to come, in the order clicks will receive them.
      this.results = this.BuildResults(this.state.Future);
      this.BuildPlayfield();
      // Cards stay disabled until recovery or the tutorial has finished.
      this.SetCardsInteractive(false);
      // The label pair sits at z -30, in front of the scrim; "TOTAL:" is right-anchored at x 80
      // and the number left-anchored at x 126, leaving a 46-unit gap between them.
      this.winningsTextContainer = GameObjectUtils.AddNewObjectAndPosition(this.viewAnchors.lowerCenter.gameObject);
      this.winningsTextContainer.transform.Translate(new Vector3(0.0f, restingTextYPosition, -30f));
      GameObject winningsDescInstance = GameObjectUtils.AddAndPosition(this.TextfieldPrefab, this.winningsTextContainer);
      winningsDescInstance.transform.Translate(new Vector3(80f, 0.0f, 0.0f));
      tk2dTextMesh winningsDescText = winningsDescInstance.GetComponent<tk2dTextMesh>();
      winningsDescText.scale = new Vector3(0.6f, 0.6f, 1f);
      winningsDescText.anchor = TextAnchor.MiddleRight;
      winningsDescText.spacing = 30f;
      TextColorConfig.SetTextMeshColor(winningsDescText, TextColorConfig.TitleText);
      tk2dTextMeshUtils.SetText(winningsDescText, "TOTAL:");
      this.winningsNumberInstance = GameObjectUtils.AddAndPosition(this.TextfieldPrefab, this.winningsTextContainer);
      this.winningsNumberInstance.transform.Translate(new Vector3(126f, 0.0f, 0.0f));
      tk2dTextMesh winningsNumberText = this.winningsNumberInstance.GetComponent<tk2dTextMesh>();
      winningsNumberText.scale = new Vector3(0.6f, 0.6f, 1f);
      winningsNumberText.text = string.Empty;
      winningsNumberText.spacing = 30f;
      winningsNumberText.anchor = TextAnchor.MiddleLeft;
      winningsNumberText.maxChars = 10;
      winningsNumberText.useGradient = true;
      winningsNumberText.color = new Color(0.5921569f, 0.39215687f, 0.8784314f);
      winningsNumberText.color2 = new Color(0.4745098f, 0.1764706f, 0.6901961f);
      winningsNumberText.Commit();
      tk2dTextMeshUtils.SetText(winningsNumberText, string.Empty);
      // The scrim sits at z -15 over the playfield, in front of the cards, and stays visible until
      // faded or hidden below.
      this.scrimInstance = GameObjectUtils.AddAndPosition(this.ScrimPrefab, this.playField);
      this.scrimInstance.transform.Translate(new Vector3(0.0f, 0.0f, -15f));
      this.InitializationHasCompleted();
      // HandleRecovery replays Past picks onto the cards and returns whether there were any.
      if (this.HandleRecovery())
      {
        // Every outcome was already revealed, so the final empty pick is reported with lastRound
        // true and MoneyLeft, and the round goes straight to endGame.
        if (this.results.Count == 0)
        {
          DotNetMobileServer.GetInstance().MELRIBEX_PickBonus_Pick(new int[0], true, this.state.MoneyLeft, (pickResult => TriggerCommonDtoEvents.TriggerAllEvents(pickResult.Common)), (() => {}));
          this.StartCoroutine(this.endGame());
        }
        else
        {
          // Recovery skips the tutorial, so the scrim is hidden at once instead of being faded.
          this.setSpriteAlpha(this.scrimInstance.GetComponent<tk2dBaseSprite>(), 0.0f);
          this.SetCardsInteractive(true);
        }
        yield return null;
      }
      else
      {
        // A fresh round enables the cards only after the whole tutorial animation has played.
        yield return this.StartCoroutine(this.ShowTutorial());
        this.SetCardsInteractive(true);
      }
    }

    /// <summary>
    /// Moves the total label 400 units down out of view and shows the message over the scrim for 3
    /// s. It then fades the scrim over 0.5 s while the text drops to the resting height and bounces
    /// 100 and then 40 units. The text stays on screen until the first click.
    /// </summary>
    private IEnumerator ShowTutorial()
    {
      this.winningsTextContainer.transform.Translate(new Vector3(0.0f, -400f, 0.0f));
      tk2dSprite scrimSprite = this.scrimInstance.GetComponent<tk2dSprite>();
      this.tutorialTextInstance = GameObjectUtils.AddAndPosition(this.TextfieldPrefab, this.viewAnchors.lowerCenter.gameObject);
      this.tutorialTextInstance.transform.position = this.viewAnchors.middleCenter.gameObject.transform.position;
      this.tutorialTextInstance.transform.Translate(new Vector3(0.0f, 0.0f, -30f));
      tk2dTextMesh scrimTextMesh = this.tutorialTextInstance.GetComponent<tk2dTextMesh>();
      TextColorConfig.SetTextMeshColor(scrimTextMesh, TextColorConfig.TitleText);
      scrimTextMesh.scale = new Vector3(0.5f, 0.5f, 1f);
      tk2dTextMeshUtils.SetText(scrimTextMesh, "PICK UNTIL BUSTED!");
      this.tutorialTextShowing = true;
      yield return new WaitForSeconds(3f);
      this.StartCoroutine(this.alphaSpriteTo(scrimSprite, 0.0f, 0.5f));
      Transform textTransform = this.tutorialTextInstance.transform;
      textTransform.positionTo(0.3f, new Vector3(textTransform.position.x, restingTextYPosition, textTransform.position.z), false).easeType = GoEaseType.CubicIn;
      yield return new WaitForSeconds(0.3f);
      textTransform.positionTo(0.15f, new Vector3(textTransform.position.x, textTransform.position.y + 100f, textTransform.position.z), false).easeType = GoEaseType.CubicOut;
      yield return new WaitForSeconds(0.15f);
      textTransform.positionTo(0.15f, new Vector3(textTransform.position.x, textTransform.position.y - 100f, textTransform.position.z), false).easeType = GoEaseType.CubicIn;
      yield return new WaitForSeconds(0.15f);
      textTransform.positionTo(0.09f, new Vector3(textTransform.position.x, textTransform.position.y + 40f, textTransform.position.z), false).easeType = GoEaseType.CubicOut;
      yield return new WaitForSeconds(0.09f);
      textTransform.positionTo(0.09f, new Vector3(textTransform.position.x, textTransform.position.y - 40f, textTransform.position.z), false).easeType = GoEaseType.CubicIn;
      yield return new WaitForSeconds(0.09f);
    }

    /// <summary>
    /// Clears the flag first so that waiting count-ups can run. The text slides 400 down, and after
    /// 0.4 s the total label slides 400 back up, undoing the offset from ShowTutorial.
    /// </summary>
    private IEnumerator coEndTutorialMessage()
    {
      this.tutorialTextShowing = false;
      Transform textTransform = this.tutorialTextInstance.transform;
      textTransform.positionTo(0.3f, new Vector3(textTransform.position.x, textTransform.position.y - 400f, textTransform.position.z), false);
      yield return new WaitForSeconds(0.4f);
      Transform containerTransform = this.winningsTextContainer.transform;
      containerTransform.localPositionTo(0.3f, new Vector3(containerTransform.localPosition.x, containerTransform.localPosition.y + 400f, containerTransform.localPosition.z), false);
      UnityEngine.Object.Destroy(this.tutorialTextInstance);
    }

    private bool HandleRecovery()
    {
      // Past entries are built in a separate queue, so the Future queue in results is left
      // untouched.
      PickResult[] pastResults = this.BuildResults(this.state.Past).ToArray<PickResult>();
      foreach (PickResult result in pastResults)
      {
        this.showHint();
        // Each past entry must match a card whose CardIndex equals its pastIndex; First throws if
        // none does.
        GameObject card = this.cards.First<GameObject>((c => c.GetComponent<MelribexFlipBonusCard>().CardIndex == result.pastIndex));
        card.GetComponent<MelribexFlipBonusCard>().SetResult(this.getResultSymbol(result), result.numChips);
        card.GetComponent<MelribexFlipBonusCard>().SetCardRevealed();
        // Replayed chips are added to totalWinnings and animated like live picks.
        this.AddToWinningsText(result.numChips);
        if (result.isBust)
          ++this.numBusts;
      }
      // An empty Past means a fresh round, which sends PrepareView down the tutorial path.
      return this.state.Past.Length > 0;
    }

    private void AddToWinningsText(long addition)
    {
      this.StopCoroutine("AddToWinningsCoroutine");
      // Each addition starts its own count-up coroutine.
      this.StartCoroutine(this.AddToWinningsCoroutine(addition));
    }

    private IEnumerator AddToWinningsCoroutine(long addition)
    {
      // While the tutorial message is showing, the total is not yet increased.
      while (this.tutorialTextShowing)
        yield return null;
      this.oldTotal = this.totalWinnings;
      this.totalWinnings += addition;
      long newTotal = this.totalWinnings;
      long growingTotal = this.oldTotal;
      float timeElapsed = 0.0f;
      tk2dTextMesh totalWinningsText = this.winningsNumberInstance.GetComponent<tk2dTextMesh>();
      while (growingTotal < newTotal && timeElapsed < 1f)
      {
        // Counts up over at most one second; for example, an old total of 1000 plus 500 shows 1200
        // at 0.4 s.
        growingTotal = (long) Mathf.Lerp(this.oldTotal, newTotal, timeElapsed);
        tk2dTextMeshUtils.SetText(totalWinningsText, NumberFormatter.FormatNumber(growingTotal, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 0));
        timeElapsed += Time.deltaTime;
        yield return new WaitForEndOfFrame();
      }
      // Sets the exact new total after the loop, passing 2 instead of 0 as the last formatting
      // argument.
      tk2dTextMeshUtils.SetText(totalWinningsText, NumberFormatter.FormatNumber(newTotal, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2));
    }

    private Queue<PickResult> BuildResults(PickBonusState.PickEntry[] stateEntries)
    {
      Queue<PickResult> pickResultQueue = new Queue<PickResult>();
      // Copies each state entry field by field and keeps the entries in order, so queue order
      // matches server order.
      for (int index = 0; index < stateEntries.Length; ++index)
      {
        PickResult pickResult = new PickResult();
        pickResult.numChips = stateEntries[index].numChips;
        pickResult.pastIndex = stateEntries[index].pastIndex;
        pickResult.isBust = stateEntries[index].isBust;
        pickResult.isSimpleCollect = stateEntries[index].isSimpleCollect;
        pickResult.isSuperCollect = stateEntries[index].isSuperCollect;
        pickResultQueue.Enqueue(pickResult);
      }
      return pickResultQueue;
    }

    /// <summary>
    /// Symbol codes match MelribexPickBonusValues: 0 bust, 1 simple collect, 2 super collect; -1 for an
    /// entry with no flag set.
    /// </summary>
    private int getResultSymbol(PickResult result)
    {
      if (result.isBust)
        return MelribexPickBonusValues.Loss;
      if (result.isSimpleCollect)
        return MelribexPickBonusValues.Win;
      return result.isSuperCollect ? MelribexPickBonusValues.BigWin : -1;
    }

    protected override void OnCardSelected(GameObject cardObject)
    {
      if (this.tutorialTextShowing)
        this.StartCoroutine(this.coEndTutorialMessage());
      // The card clicked only decides where the queued outcome is shown; it has no effect on what
      // the outcome is.
      PickResult result = this.results.Dequeue();
      this.AddToWinningsText(result.numChips);
      MelribexFlipBonusCard card = cardObject.GetComponent<MelribexFlipBonusCard>();
      int resultSymbol = this.getResultSymbol(result);
      // The supercollect sound plays for a big win or for any pick that leaves isGameOver true,
      // such as the third bust; other picks play the yes or no flip sound.
      if (resultSymbol == MelribexPickBonusValues.Loss)
      {
        ++this.numBusts;
        if (this.isGameOver())
          SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"), SoundList.SFX_melribex_supercollect, 0.5f, 0.0f, false, true, null, null);
        else
          SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"), SoundList.SFX_ny_bonusmatch_cardflip_no, 0.5f, 0.0f, false, true, null, null);
      }
      else if (resultSymbol == MelribexPickBonusValues.BigWin)
        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"), SoundList.SFX_melribex_supercollect, 0.5f, 0.0f, false, true, null, null);
      else if (this.isGameOver())
        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"), SoundList.SFX_melribex_supercollect, 0.5f, 0.0f, false, true, null, null);
      else
        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"), SoundList.SFX_ny_bonusmatch_cardflip_yes, 0.5f, 0.0f, false, true, null, null);
      card.SetResult(resultSymbol, result.numChips);
      bool lastRound = false;
      // The server receives MoneyLeft only on the final pick and zero on every other pick.
      Decimal moneyLeft = new Decimal(0);
      // For example, with two busts already counted, a third bust makes numBusts 3, so this pick
      // becomes the last round.
      if (this.isGameOver() || result.isSuperCollect)
      {
        lastRound = true;
        moneyLeft = this.state.MoneyLeft;
      }
      DotNetMobileServer.GetInstance().MELRIBEX_PickBonus_Pick(new int[1]{ card.CardIndex }, lastRound, moneyLeft, (pickResult => TriggerCommonDtoEvents.TriggerAllEvents(pickResult.Common)), (() => {}));
      // endGame starts only after the final pick has been sent to the server.
      if (this.isGameOver() || result.isSuperCollect)
        this.StartCoroutine(this.endGame());
      base.OnCardSelected(cardObject);
    }

    protected override bool isGameOver()
    {
      // The round ends once three busts are reached, or once endGame has set gameEnded.
      return this.numBusts >= 3 || this.gameEnded;
    }

    private IEnumerator endGame()
    {
      this.gameEnded = true;
      // Disabling the cards stops any further OnCardSelected calls from dequeuing outcomes.
      this.SetCardsInteractive(false);
      yield return new WaitForSeconds(1f);
      // Super collect reveal: each unrevealed card, in card order, takes the next SuperCollects
      // entry.
      if (this.state.SuperCollects.Length > 0)
      {
        yield return new WaitForSeconds(0.5f);
        List<GameObject> leftoverBusted = new List<GameObject>();
        Queue<int[]> collects = new Queue<int[]>(this.state.SuperCollects);
        foreach (GameObject card in this.cards)
        {
          MelribexFlipBonusCard cardComponent = card.GetComponent<MelribexFlipBonusCard>();
          if (!cardComponent.revealed)
          {
            int[] winningsValues = collects.Dequeue();
            // An entry that is empty, or whose first value is zero, is shown as a loss and faded
            // later.
            int cardWinnings = winningsValues.Length > 0 ? winningsValues[0] : 0;
            if (cardWinnings > 0)
            {
              cardComponent.SetResult(MelribexPickBonusValues.Win, cardWinnings);
              cardComponent.ForceShowEffects = true;
              cardComponent.Deactivate();
              this.AddToWinningsText(cardWinnings);
              // Winning reveals are staggered 0.12 s apart, each adding its amount to the total.
              yield return new WaitForSeconds(0.12f);
            }
            else
            {
              cardComponent.SetResult(MelribexPickBonusValues.Loss, 0);
              leftoverBusted.Add(card);
            }
          }
        }
        // The busted leftovers fade and deactivate together after a 1.2 s pause.
        yield return new WaitForSeconds(1.2f);
        foreach (GameObject bustedCard in leftoverBusted)
        {
          bustedCard.GetComponent<MelribexFlipBonusCard>().SetCardFade(0.5f);
          bustedCard.GetComponent<MelribexFlipBonusCard>().Deactivate();
        }
        yield return new WaitForSeconds(0.5f);
      }
      // The remaining unrevealed cards take PostJailReveals entries in card order. Once those run
      // out, Random.Range(0, 2) picks symbol 0 or 1 (Loss or Win) with zero chips.
      Queue<int[]> unpicked = new Queue<int[]>(this.state.PostJailReveals);
      foreach (GameObject card in this.cards)
      {
        MelribexFlipBonusCard cardComponent = card.GetComponent<MelribexFlipBonusCard>();
        if (!cardComponent.revealed)
        {
          if (unpicked.Count > 0)
          {
            int[] unpickValues = unpicked.Dequeue();
            int unpickedWinnings = unpickValues.Length > 0 ? unpickValues[0] : 0;
            // A positive value shows the Win symbol with that amount; a zero or empty entry shows
            // the BigWin symbol code with 0 chips.
            cardComponent.SetResult(unpickedWinnings > 0 ? MelribexPickBonusValues.Win : MelribexPickBonusValues.BigWin, unpickedWinnings);
          }
          else
            cardComponent.SetResult(UnityEngine.Random.Range(0, 2), 0);
          cardComponent.SetCardFade(0.5f);
          cardComponent.Deactivate();
        }
      }
      yield return new WaitForSeconds(1.2f);
      yield return this.StartCoroutine(this.winEffects());
    }

    /// <summary>
    /// After 1.6 s, fades the scrim back in to half alpha and slides the total label 500 down. It
    /// then plays the total sound, runs the win celebration for totalWinnings, and after 4 s starts
    /// the transition out.
    /// </summary>
    private IEnumerator winEffects()
    {
      yield return new WaitForSeconds(1.6f);
      this.StartCoroutine(this.alphaSpriteTo(this.scrimInstance.GetComponent<tk2dSprite>(), 0.5f, 0.5f));
      yield return new WaitForSeconds(0.6f);
      Transform containerTransform = this.winningsTextContainer.transform;
      containerTransform.localPositionTo(0.4f, new Vector3(containerTransform.localPosition.x, containerTransform.localPosition.y - 500f, containerTransform.localPosition.z), false);
      yield return new WaitForSeconds(0.6f);
      SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Melribex"), SoundList.SFX_melribex_total_doober, 0.5f, 0.0f, false, true, null, null);
      yield return this.StartCoroutine(SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp(this.totalWinnings, 0.0f, string.Empty, false, long.MinValue));
      yield return new WaitForSeconds(4f);
      this.StartCoroutine(this.WaitAndLoadNextView());
    }

    protected override IEnumerator WaitAndLoadNextView()
    {
      // The 3.3 s wait is added after the 4 s wait in winEffects.
      yield return new WaitForSeconds(3.3f);
      yield return this.StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
      // The bonus winnings recorded here are totalWinnings, while both analytics events report
      // state.MoneyLeft.
      GameManager.GetInstance().SetLastBonusGameWinnings(this.totalWinnings);
      EventManager.OnTransitionToGame(this.GameName(), null, ViewTransition.Type.BONUSGAME_OUT, true);
      DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.BonusGameEnd), new Dictionary<string, string>()
      {
        { "st2", this.GameName() },
        { "st3", ConfigManager.Config.GetGameName(this.GameName(), CommonConfig.CommonGameTypes.PickBonus) },
        { "v", this.state.MoneyLeft.ToString() }
      }, null);
      DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.BonusGameEnd, new Dictionary<string, object>()
      {
        { "game", this.GameName() },
        { "bonusGame", ConfigManager.Config.GetGameName(this.GameName(), CommonConfig.CommonGameTypes.PickBonus) },
        { "chips", this.state.MoneyLeft }
      });
    }

    /// <summary>
    /// Spawns the card's busted particle 100 units in front of the card and stops its emission
    /// after 0.1 s.
    /// </summary>
    private IEnumerator fireParticles(GameObject cardObject)
    {
      MelribexFlipBonusCard cardComponent = cardObject.GetComponent<MelribexFlipBonusCard>();
      GameObject particleInst = GameObjectUtils.AddAndPosition(cardComponent.bustedParticle, cardObject);
      particleInst.transform.Translate(new Vector3(0.0f, 0.0f, -100f));
      yield return new WaitForSeconds(0.1f);
      particleInst.GetComponent<ParticleSystem>().Stop();
    }

    private void setSpriteAlpha(tk2dBaseSprite target, float alpha)
    {
      target.color = new Color(target.color.r, target.color.g, target.color.b, alpha);
    }

    /// <summary>
    /// Fades from the sprite's current alpha toward the target. For example, a start of 1, a target
    /// of 0 and a duration of 0.5 give 0.5 at 0.25 s. A zero duration skips the loop.
    /// </summary>
    private IEnumerator alphaSpriteTo(tk2dBaseSprite target, float alpha, float duration)
    {
      if (null == target)
        yield break;
      float timer = 0.0f;
      float startAlpha = target.color.a;
      while (timer < duration)
      {
        target.color = new Color(target.color.r, target.color.g, target.color.b, Mathf.Lerp(startAlpha, alpha, timer / duration));
        timer += Time.deltaTime;
        yield return new WaitForEndOfFrame();
      }
    }

    public override List<string> GetBundleDependencies()
    {
      // Adds "main" and this game's bundle to the base list, which it then returns.
      List<string> bundles = base.GetBundleDependencies();
      bundles.AddRange(new List<string>()
      {
        "main",
        ConfigManager.Config.GetBundleForGame(this.GameName())
      });
      return bundles;
    }

    public override string GameName()
    {
      return "Melribex";
    }
  }
}
