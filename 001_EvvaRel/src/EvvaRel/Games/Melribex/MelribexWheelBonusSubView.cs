/*
 * Runs the Melribex wheel bonus on top of the shared WheelBonusAdd flow. It reads all wheel data
 * from the game manager's metadata, which the server sends in full up front: slice values per
 * stage, the wedge each spin stops on, and which spins were already shown. It builds the spin
 * button, background and center from the game's bundle. After each spin it reports to the server:
 * a chip completion for every spin but the last, and a multi completion carrying MoneyLeft after
 * the last. It then shows the winnings and exits back to the slot game, logging analytics.
 * SetWheelBonusState must run before any getter here; the base PrepareView calls it first.
 */
namespace EvvaRel.Games.Melribex
{
  using System;
  using System.Collections;
  using System.Collections.Generic;

  using EvvaRel.Framework;

  using DorveRo.Analytics;
  using DorveRo.Network;
  using DorveRo.Network.Models.Games.Tiberius;
  using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
  using DorveRo.Segmentation;

  using UnityEngine;

  /// <summary>
  /// Holds and instantiates all elements of the Wheel Bonus game on the prize/free games win
  /// </summary>
  public class MelribexWheelBonusSubView : WheelBonusAdd
  {
    /// <summary>
    /// Stays null until SetWheelBonusState runs, and every getter below dereferences it.
    /// </summary>
    private WheelBonusState wheelBonusState;

    #region Unity-API

    public override List<string> GetBundleDependencies()
    {
      var bundles = base.GetBundleDependencies();
      // Adds to the base list without removing duplicates, so a bundle the base already lists
      // appears twice.
      bundles.AddRange(new List<string>() { "main", ConfigManager.Config.GetBundleForGame("Melribex") } );
      return bundles;
    }

    #endregion

    /// <summary>
    /// Get the index for the largest number of wedges in the current collection
    /// </summary>
    /// <returns>Index of Large wedge</returns>
    protected override int GetLargestValueIndex()
    {
      // Starts at index 0 and moves past zero (COLLECT) slices one step per iteration. Only a
      // strictly greater value replaces max, so on a tie the earlier index wins. Example, slices
      // [0, 5, 0, 8]: at i=1, max moves to 1 and the check is skipped. At i=2, the zero slice is
      // skipped. At i=3, 8 > 5, so the result is 3.
      var max = 0;

      for (var i = 1; i < wheelBonusState.IndexedPrimarySlices[timesSpinned].Length; ++i)
      {
        if (wheelBonusState.IndexedPrimarySlices[timesSpinned][max] == 0)
          max++;

        if (wheelBonusState.IndexedPrimarySlices[timesSpinned][i] == 0 || i == max)
          continue;


        if (wheelBonusState.IndexedPrimarySlices[timesSpinned][i] > wheelBonusState.IndexedPrimarySlices[timesSpinned][max])
          max = i;
      }

      return max;
    }

    protected override void SetWheelBonusState()
    {
      // Casts to this namespace's MetaData, so the game manager must hold Melribex metadata when
      // this runs.
      wheelBonusState = ((MetaData)GameManager.GetInstance().GetMetaData()).WheelBonusState;
    }

    protected override int GetChipWheelSlicesLength()
    {
      // Stage 0's length is used as the slice count for every stage, so ShowChipWheelDisplay
      // expects all stages to have the same length.
      return wheelBonusState.IndexedPrimarySlices[0].Length;
    }

    protected override int GetChipWheelSliceAtIndex(int i, int stage)
    {
      // Both operands are cast to int before multiplying. For example, slice 5 with factor 100
      // gives 500. A zero slice stays 0, which the base display shows as COLLECT.
      return (int)wheelBonusState.IndexedPrimarySlices[stage][i] * (int) wheelBonusState.WheelDisplayFactor;
    }

    protected override int GetChipWheelStopIndex(int i)
    {
      // The base class asks for timesSpinned - 1 after incrementing, so entry 0 is the first
      // spin's stop wedge.
      return wheelBonusState.SpinEntries[i].SpunIndex;
    }

    protected override bool GetHasBeenShownAtIndex(int i)
    {
      return wheelBonusState.SpinEntries[i].HasBeenShown;
    }

    protected override bool GetHasChipWheelBeenShown()
    {
      return wheelBonusState.ChipWheel.HasBeenShown;
    }

    protected override int GetEntryLength()
    {
      return wheelBonusState.SpinEntries.Count;
    }

    protected override string GameName()
    {
      return "Melribex";
    }

    #region Implement-Me

    protected override IEnumerator BuildGameView()
    {
      // Parents the wheel to the middle-center anchor and starts it 2000 units below that anchor.
      wheelCore.transform.parent = viewAnchors.middleCenter.transform;
      wheelCore.transform.localPosition = new Vector3(0, -2000, 0);

      // Each yield waits for its asset to load before the next load starts, so the button,
      // background and center are created in this order before the base build shows the wheel
      // values.
      yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Melribex"), "Prefabs/WheelBonus/SpinButton",
        (prefab) =>
        {
          this.CreateSpinButton(prefab, NinePointAnchor.Location.LowerRight, -140, 110);
        });

      yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Melribex"), "prefabs/WheelBonus/BG",
        (prefab) =>
        {
          viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(17, -140, 9));
        });

      yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame("Melribex"), "Prefabs/WheelBonus/Center",
        (prefab) =>
        {
          viewAnchors.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, new Vector3(0, -100, -5));
        });

      yield return StartCoroutine(Base_WheelBonusAdd_BuildGameView());
    }

    /// <summary>
    /// Spin outcomes already come in SpinEntries, so a spin needs no request.
    /// </summary>
    protected override void SendSpinRequestToServer()
    {
      /* Not Needed */
    }

    protected override void SendChipCompleteMessageToServer()
    {
      // Sends false with a zero amount, whereas the multi completion sends true with MoneyLeft. On
      // success it fires the common DTO events; on failure the empty second callback does nothing
      // further.
      DotNetMobileServer.GetInstance().MELRIBEX_WheelBonus_Spin(1, false, 0m, spinResult =>
      {
        TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
      },
      ()=>
      {
        
      });
    }

    protected override void SendMultiCompleteMessageToServer()
    {
      DotNetMobileServer.GetInstance().MELRIBEX_WheelBonus_Spin(1, true, wheelBonusState.MoneyLeft, spinResult =>
      {
        TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
      },
      ()=>
      {
        
      });
    }

    protected override IEnumerator BonusGameFinalize()
    {
      // Waits 1.9 s, shows MoneyLeft (cast to long), waits 0.5 s and plays the text animation. It
      // then allows exit and, if nothing else has exited within 7.5 s, exits itself. Exit clears
      // isReadyToExit, so this coroutine will not exit a second time.
      yield return new WaitForSeconds(1.9f);

      SlotsEffectsManager.GetInstance().SetTextValue((long)wheelBonusState.MoneyLeft);

      yield return new WaitForSeconds(.5f);

      SlotsEffectsManager.GetInstance().PlayTextAnimation();

      isReadyToExit = true;

      yield return new WaitForSeconds(7.5f);

      if (isReadyToExit)
      {
        Exit();
      }
    }

    protected override void Exit()
    {
      StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
      // The winnings are stored as an int cast of MoneyLeft, while the analytics and Leanplum
      // calls below receive the uncast value.
      GameManager.GetInstance().SetLastBonusGameWinnings((int)wheelBonusState.MoneyLeft);
      EventManager.OnTransitionToGame("Melribex", null, ViewTransition.Type.BONUSGAME_OUT, true);
      isReadyToExit = false;

      // Sends st2 as the game name, st3 as the configured wheel bonus name and v as MoneyLeft in
      // string form.
      DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(
        ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.DadeEvents_WheelBonusCompleted),
        new Dictionary<string, string>
        {
          {"st2", GameName()},
          {"st3", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.WheelBonus)},
          {"v", wheelBonusState.MoneyLeft.ToString()}
        });

      DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.BONUS_GAME_COMPLETE, new Dictionary<string, object>
      {
        {"game", GameName()},
        {"bonusGame", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.WheelBonus)},
        {"chips", wheelBonusState.MoneyLeft},
      });
    }

    #endregion
  }
}
