/*
 * Plays the intro and outro animation for the Atw bonus game and fills its dialog text from the
 * bonus state. PrepareToLoad caches the location name and days remaining from the game metadata,
 * plays the transition sound and hands off to the base loader. The text and share overrides branch
 * on TransitionType and read those cached fields. coShowTransition pops the background children
 * in, slides the character and scales the dialog bubble, and CoShare waits for readyToExit before
 * hiding. Setting the outro message also stores the free spin count for the finished location in
 * NumberOfFreeSpins.
 */
using System;
using System.Collections;

using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

 namespace EvvaRel.Games.Atw
{
  public class AtwBonusGameTransition : BonusGameTransition
  {
    #region const variables
    /// <summary>
    /// Written by SetDialogBubbleMessageText on the bonus-out transition; before that it keeps
    /// whatever value it was given.
    /// </summary>
    public int NumberOfFreeSpins { get; set;}

    #endregion
    #region variables
    /// <summary>
    /// Location name copied from HogBonusState; the text overrides compare it against four names
    /// and treat anything else, null included, as the final else case.
    /// </summary>
    private string currentLocation = null;
    private int DaysRemaining;
    private HogBonusState hogBonusState;
    #endregion

    // Prepare to load the prefab based on where the bonus is
    protected override System.Collections.IEnumerator PrepareToLoad()
    {
      // The overrides below read the cached name and day count rather than going back to the
      // metadata.
      this.hogBonusState = ((MetaData)GameManager.GetInstance().GetMetaData()).HogBonusState;
      SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Atw"), SoundList.atw_TransitionIn);

      this.currentLocation = this.hogBonusState.LocationName;
      this.DaysRemaining = (int)(this.hogBonusState.DaysRemaining);
      return this.Base_BonusGameTransition_PrepareToLoad();
    }
    
    public override IEnumerator coShowTransition()
    {

      
      // Each background child is shrunk to 2% of its size, shown, then tweened back to its
      // original scale with a BackOut ease. originalScale must be read before the shrink, or the
      // tween would target the tiny size.
      for (int i = 0; i < this.backgroundItems.transform.childCount; i++)
      {
        Transform child = this.backgroundItems.transform.GetChild(i);
        
        Vector3 originalScale = child.localScale;
        child.localScale = Vector3.one * 0.02f;

        child.gameObject.SetActive( true ); 

        // Even-indexed children (0, 2, 4…) wait a random time between 0 and 0.000000002 s before
        // their tween starts; odd children start without waiting.
        if( i % 2 == 0 )
        {
          float randomWaitTime = UnityEngine.Random.Range( 0f, 0.000000002f );
          yield return new WaitForSeconds( randomWaitTime );
        }
        
        child.transform.scaleTo(ConfigManager.Config.DIALOG_SCALE_INTERVAL, originalScale, true).
          easeType = GoEaseType.BackOut;
      }
      
      // The character starts off-screen at x = -2000 and slides linearly to x = -600 in 0.4 s,
      // keeping y at -200 and its own z.
      character.transform.localPosition = new Vector3(-2000, -200, character.transform.localPosition.z);

      GoTween tweenCharacter = this.character.transform.localPositionTo(0.4f, 
        new Vector3(-600, -200, this.character.transform.localPosition.z));

      tweenCharacter.easeType = GoEaseType.Linear;
      
      this.dialogBubble.SetActive(true);
      // The bubble is scaled to 0.75 only after the character's 0.4 s slide has had time to
      // finish.
      yield return new WaitForSeconds(0.4f);
      
      
      GoTween tweenBubble = this.dialogBubble.transform.scaleTo(0.4f, 
         new Vector3( 0.75f, 0.75f, 1), true
      );
      tweenBubble.easeType = GoEaseType.BackOut;

      this.dialogBubble.SetActive(true);
      yield return new WaitForSeconds(0.4f);
    }

    public override IEnumerator CoShare()
    {
      TimeManager.GetInstance().PauseGameTime(false);
      // Polls every 0.2 s until readyToExit is true, and this class never sets it. Only then does
      // it hide, call OnEnding and return to IDLE, in that order.
      while(!this.readyToExit)
      {
        yield return new WaitForSeconds(0.2f);
      }

      yield return this.StartCoroutine(this.coHideTransition());
      this.OnEnding();
      this.SetState(ViewTransition.State.IDLE);
    }

    #region override methods
    protected override void SetDialogBubbleBonusText()
    {
      string text = string.Empty;
      // Bonus-in shows the upper-cased location, and any unknown or null location is shown as
      // ENGLAND. Other transition types leave the text empty.
      switch (this.TransitionType) 
      {
      case ViewTransition.Type.BONUSGAME_IN:
          if (this.currentLocation == "Africa")
          {
            text = "AFRICA";
          }
          else if (this.currentLocation == "India")
          {
            text = "INDIA";
          }
          else if (this.currentLocation == "Japan")
          {
            text = "JAPAN";
          }
          else if (this.currentLocation == "Spain")
          {
            text = "SPAIN";
          }
          else
          {
            text = "ENGLAND";
          }
        break;
      case ViewTransition.Type.BONUSGAME_OUT:
        text = "BONUS\nCOMPLETE!";
        // The offset is added to the current position, so every call for BONUSGAME_OUT moves the
        // label another 170 units up.
        this.dialogBubbleBonusText.transform.localPosition += new Vector3(0, 170, 0);
        break;
      }
      tk2dTextMeshUtils.SetText(this.dialogBubbleBonusText, text);
    }
    
    protected override void SetDialogBubbleGameText()
    {
      string text = string.Empty;
      switch(this.TransitionType)
      {
      case ViewTransition.Type.BONUSGAME_IN:
        text = "WELCOME TO";
          break;
      case ViewTransition.Type.BONUSGAME_OUT:
        text = string.Empty;
        break;
      }
      tk2dTextMeshUtils.SetText(this.dialogBubbleGameText , text);
    }

    protected override void UpdateShareStatus()
    {
      // This override never turns the share button on, so it stays hidden for both transition
      // types.
      this.shouldShowShareButton = false;
      switch (this.TransitionType)
      {
      case ViewTransition.Type.BONUSGAME_IN:
        break;
      case ViewTransition.Type.BONUSGAME_OUT:
        // When days remain and the user is logged in to Facebook, the message moves 100 down.
        // Together with the +50 applied in SetDialogBubbleMessageText, the net shift is 50 units
        // down.
        if (this.DaysRemaining > 0 && DorveRo.Social.Singleton<DorveRo.Social.IFacebookManager,DorveRo.Social.FacebookManager>.Instance.IsLoggedIn){
          this.dialogBubbleMessageText.transform.localPosition += new Vector3(0, -100, 0);
        }
        break;
      }
    }
    
    protected override void SetDialogBubbleMessageText()
    {
      string text = string.Empty;
      switch(this.TransitionType)
      {
      case ViewTransition.Type.BONUSGAME_IN:
          text = "FIND 6 OBJECTS\nBEFORE YOUR DAYS RUN OUT";
        break;
      case ViewTransition.Type.BONUSGAME_OUT:
        // Free spins rise with the location: Africa 7, India 10, Japan 12, Spain 15, and 20 for
        // anything else. For Japan the text reads LET'S GO PLAY 12 FREE SPINS.
        if (this.currentLocation == "Africa")
          NumberOfFreeSpins = 7;
        else if (this.currentLocation == "India")
          NumberOfFreeSpins = 10;
        else if (this.currentLocation == "Japan")
          NumberOfFreeSpins = 12;
        else if (this.currentLocation == "Spain")
          NumberOfFreeSpins = 15;
        else
          NumberOfFreeSpins = 20;

        text = "LET'S GO PLAY " + this.NumberOfFreeSpins + " FREE SPINS";
        this.dialogBubbleMessageText.transform.localPosition += new Vector3(0, 50, 0);
          break;
      }
      tk2dTextMeshUtils.SetText(this.dialogBubbleMessageText, text);
    }

    #endregion
  }
}
