/*
 * Runs the wheel bonus screen. PrepareView takes WheelBonusState from the shared MetaData, builds
 * the wheel and shows the values for the current wheel level. Spin sends the request and starts
 * the wheel at once. When the response arrives, the wedge the wheel stops on comes from
 * state.IndexList at wheelIndex, and the response itself is used only to fire its Common events.
 * wheelIndex then advances and the next wheel's values appear. On the last wheel the counter rolls
 * to MoneyLeft, and transitionOut shows the win celebration, records the winnings, returns to the
 * game and logs analytics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using EvvaRel.Games.Generic;
using DorveRo.Analytics;
using DorveRo.Segmentation;
using EvvaRel.Audio;

namespace EvvaRel.Games.MonsterManiacs
{
  public class MonsterManiacsWheelBonusSubView : SubViewController
  {

    /// <summary>
    /// state is set in PrepareView. wheelIndex is the current wheel level and is shared by Spin and
    /// the result coroutines. bonusWin is the amount shown on the counter.
    /// </summary>
    WheelBonusState          state = null;
    int                      wheelIndex = 0;
    long                     bonusWin = 0;

    public MonsterManiacsWheelBonusCore  Core;
    public RollUpTextField               Number;
    public GameObject                    HintRoot;
    public ScalingButton                 SpinButton;

    #region implementation

    public override List<string> GetBundleDependencies()
    {
      List<string> dependencies = base.GetBundleDependencies();
      // Adds the main bundle and the MonsterManiacs bundle to the base dependencies.
      dependencies.AddRange(new List<string>() { "main", ConfigManager.Config.GetBundleForGame("MonsterManiacs") });
      return dependencies;
    }


    public override IEnumerator PrepareView()
    {
      MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
      state = metaData.WheelBonusState;

      Number.FormattingOptions = NumberFormatter.FORMATTING.SHORT;
      yield return StartCoroutine(viewInit());
      // Called only after viewInit finishes, so the wheel is built and labelled before
      // initialization is reported.
      InitializationHasCompleted();
      yield return null;
    }


    IEnumerator createAmbientEffect()
    {
      yield return null;
    }


    public override void OnViewWillAppear()
    {
      // Locks the view and suppresses popups when the screen appears.
      EventManager.OnLockView(true);
      EventManager.OnSuppressPopup(true);
    }

    public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
    {
      // Only the header bar, chips, loyalty and level items are visible; every other HUD item is
      // hidden.
      bool isVisible = false;
      switch (type)
      {
        case MainViewHUDItem.Type.HEADERBAR:
        case MainViewHUDItem.Type.CHIPS:
        case MainViewHUDItem.Type.LOYALTY:
        case MainViewHUDItem.Type.LEVEL:
          isVisible = true;
          break;
      }
      return isVisible;
    }
    #endregion


    #region private

    private IEnumerator viewInit()
    {
      yield return StartCoroutine(buildWheel());

      wheelIndex = state.WheelIndex;
      updateWheel(state.WheelList, wheelIndex);

      // When resuming past the first wheel, the counter starts from the first wheel's chosen
      // slice. For example, if IndexList[0] is 3 and slice 3 of wheel 0 is {500}, the counter
      // starts at 500.
      if (wheelIndex > 0)
      {
        bonusWin = state.WheelList[0][state.IndexList[0]][0];
        SlotsEffectsManager.GetInstance().DisplayHintText("SPIN TO MULTIPLY", false);
      }
      else
      {
        SlotsEffectsManager.GetInstance().DisplayHintText("SPIN TO PLAY ", false);
        bonusWin = 0;
      }
      Number.SetRollUpTarget(bonusWin);

      StartCoroutine(createAmbientEffect());
    }

    public string GameName()
    {
      return "MonsterManiacs";
    } 
    

    private void disableButton(ScalingButton button)
    {
      button.SetButtonEnabled(false);
      // The button must have a child named Fill with a tk2dSprite and a ParticleSystem below it,
      // or these lines throw. Disabling greys the fill and moves the particles to layer 1;
      // enabling tints the fill green and restores layer 0.
      button.transform.FindChild("Fill").GetComponent<tk2dSprite>().color = new Color(0.78f, 0.78f, 0.78f);
      CameraUtils.SetLayerRecursively(button.transform.GetComponentInChildren<ParticleSystem>().gameObject, 1);
    }


    private void enableButton(ScalingButton button)
    {
      button.SetButtonEnabled(true);
      button.transform.FindChild("Fill").GetComponent<tk2dSprite>().color = new Color(0.5f, 1f, 0f);
      CameraUtils.SetLayerRecursively(button.transform.GetComponentInChildren<ParticleSystem>().gameObject, 0);
    }


    private IEnumerator buildWheel()
    {
      yield return StartCoroutine(Core.BuildWheel());
    }

    private void updateWheel(int[][][] chipSlices, int index, bool showEffects = false)
    {
      // An index past the last wheel leaves the display unchanged.
      if (index >= chipSlices.Length)
        return;

      // Assumes every wheel level has at least 10 slices.
      string[] slices = new string[10];
      for (int s = 0; s < 10; s++)
      {
        // The first value is the chip amount in short format, and an empty slice gets an empty
        // label. A second value of 1 appends "X", so {2, 1} shows the formatted 2 followed by X.
        if (chipSlices[index][s].Length > 0)
          slices[s] = NumberFormatter.FormatNumber(chipSlices[index][s][0], NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2);
        else
          slices[s] = string.Empty;
        if (chipSlices[index][s].Length > 1 && chipSlices[index][s][1] == 1)
          slices[s] = slices[s] + "X";
      }

      updateWheel(slices, showEffects);
    }


    private void updateWheel(string[] chipSlices, bool showEffects = false)
    {
      StartCoroutine(Core.updateDisplayValues(chipSlices, showEffects));
    }


    public void Spin()
    {
      // With IndexList of length 3, wheelIndex 0 and 1 send (true, false, false, 0), and
      // wheelIndex 2 sends (false, false, true, MoneyLeft). In other words, MoneyLeft is claimed
      // only on the last wheel.
      DotNetMobileServer.GetInstance().MonsterManiacs_WheelBonus_Spin(wheelIndex < state.IndexList.Length - 1, false, wheelIndex >= state.IndexList.Length - 1, wheelIndex >= state.IndexList.Length - 1 ? state.MoneyLeft : 0, (spinResult) =>
        {
          TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
          handleSpinResult(spinResult);
        }, ()=> {});
      
      // The wheel starts and the button is disabled right away, without waiting for the server.
      Core.Spin();
      disableButton(SpinButton);
      StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
    }

    private void handleSpinResult(WheelBonusSpinResult spinResult)
    {
      StartCoroutine(coHandleSpinResult(spinResult));
    }

    /// <summary>
    /// The chip count sound starts looping after the wedge effect. On wheels before the last, the
    /// counter rolls to the stopped wedge's first value. On the last wheel it rolls to MoneyLeft,
    /// and transitionOut is started after 2.3 seconds without being awaited.
    /// </summary>
    protected IEnumerator StopWheelAtIndex(int wheelStopIndex)
    {
      yield return StartCoroutine(Core.StopSpinAtWedgeIndex(wheelStopIndex));
      yield return new WaitForSeconds(0.5f);
      Core.SetStatusStopped();
      SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_melribex_bonuswhee_slice_flyout, 0.5f, 0f, false);
      StartCoroutine(createWedgeEffect(Core.GetWedge(wheelStopIndex)));
      yield return new WaitForSeconds(0.2f);
      SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_generic_chip_count_loop, 0.5f, 0.1f, true);
      if (wheelIndex < state.IndexList.Length - 1)
      {
        Number.SetRollUpTarget(state.WheelList[wheelIndex][wheelStopIndex][0]);
      }
      else
      {
        Number.SetRollUpTarget(state.MoneyLeft);
        yield return new WaitForSeconds(2.3f);
        StartCoroutine(transitionOut());
      }
    }

    private IEnumerator coHandleSpinResult(WheelBonusSpinResult spinResult)
    {
      // The stop wedge comes from IndexList, not from spinResult.
      yield return new WaitForSeconds(1.0f);
      yield return StartCoroutine(StopWheelAtIndex(state.IndexList[wheelIndex]));
      
      yield return new WaitForSeconds(1.2f);
      // If another wheel remains, its values are shown with effects and the button is re-enabled.
      // After the last wheel the button stays disabled, because StopWheelAtIndex has already
      // started transitionOut.
      wheelIndex++;
      if (wheelIndex < state.IndexList.Length)
      {
        updateWheel(state.WheelList, wheelIndex, true);
        enableButton(SpinButton);
        SlotsEffectsManager.GetInstance().DisplayHintText("SPIN TO MULTIPLY", false);
      }
    }

    private IEnumerator createWedgeEffect(GameObject wedge)
    {
      // Both prefabs are placed and rotated at the wedge and parented to this view.
      yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/wheelbonus/effects/WedgeEffects/Winning_Wedge_01", delegate(GameObject prefab)
        {
          GameObject go = Instantiate(prefab);
          go.transform.position = wedge.transform.position;
          go.transform.rotation = wedge.transform.rotation;
          go.transform.parent = this.transform;
        }, false);
      yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/wheelbonus/effects/WedgeEffects/WedgeEffect", delegate(GameObject prefab)
        {
          GameObject go = Instantiate(prefab);
          go.transform.position = wedge.transform.position;
          go.transform.rotation = wedge.transform.rotation;
          go.transform.parent = this.transform;
        }, false);
    }

    protected IEnumerator transitionOut()
    {
      // Slides the hint area 500 units down over one second.
      HintRoot.transform.positionTo(1.0f, Vector3.down * 500.0f, true);
      yield return new WaitForSeconds(0.5f);

      // The celebration and the recorded winnings both use MoneyLeft.
      bonusWin = state.MoneyLeft;
      yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp((int)bonusWin, 0.0f, "BONUS WIN", true, long.MinValue));

      yield return new WaitForSeconds(8.0f);

      yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

      GameManager.GetInstance().SetLastBonusGameWinnings((int)bonusWin);
      EventManager.OnTransitionToGame(GameName(), null, ViewTransition.Type.BONUSGAME_OUT, true);
      // st2 is the game name, st3 is the wheel bonus name from config, and v is the amount won.
      var dictionary = new Dictionary<string, string> { { "st2", GameName() }, 
        {"st3", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.WheelBonus)}, 
        {"v",state.MoneyLeft.ToString()}
      };
      UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.BONUS_END), dictionary, null);

      LeanplumManager.Instance.Track(LeanplumEventId.ROUND_COMPLETED, new Dictionary<string, object>{
        {"game", GameName()},
        {"bonusGame", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.WheelBonus)},
        {"chips", state.MoneyLeft}
      });
    }
    #endregion
  }
}
