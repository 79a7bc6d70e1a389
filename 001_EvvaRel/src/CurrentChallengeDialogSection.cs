/*
 * Builds one tappable row per current challenge goal under this section, sizing the section and
 * its background from the goal count and hiding unused separators. BuildChallengeOptionsWithInfo
 * must run first: it stores the challenge that OptionTapped later reads and loads the row prefab
 * asynchronously. Each row's button sends OptionTapped with its goal index, which disables every
 * button, announces the chosen goal as the active challenge and, when in game, hands the goal's
 * action id to transitionToGameCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DorveRo.Network.Models.Challenges;
using EvvaRel.Audio;
using EvvaRel.Framework;

/**
 * This dialog section implements the top bar for a current challenge.
 */
public class CurrentChallengeDialogSection : StripChallengeDialogSection {
  private float ROW_HEIGHT = 156f;
  private float sectionHeight;
  public bool isInGame;
  private int numChallengeOptions;
  public List<GameObject> separators;
  public tk2dSlicedSprite background;

  private ChallengeProgress challengeMeta;
  public Action<string> transitionToGameCallback;
  public Action<string> OnOkCallback;

  public override float GetSectionHeight() {
    return sectionHeight;
  }

  public void SetNumberOfChallengeOptions(int numOptions) {
    numChallengeOptions = numOptions;
    // Rows need one separator fewer than there are options, so with 3 options separators 0 and 1
    // keep their state and every index from 2 up is hidden; none are reactivated here.
    for (int i = 0; i < separators.Count; i++) {
      if (i >= numOptions - 1) {
        separators[i].SetActive(false);
      }
    }
    // With 3 options the section is 468 high and the background's height is set to half of that,
    // 234.
    sectionHeight = ROW_HEIGHT * numOptions;
    background.dimensions = new Vector2(background.dimensions.x, sectionHeight / 2f);
  }

  public IEnumerator BuildChallengeOptionsWithInfo(ChallengeProgress challengeMeta, bool complete) {
    this.challengeMeta = challengeMeta;
    SetNumberOfChallengeOptions(challengeMeta.CurrentGoals.Count);
    // For AND goals the separator text becomes a half-scale "+"; other relationships keep the text
    // the prefab already has.
    if (challengeMeta.GoalRelationship == "AND") {
      for (var i = 0; i < separators.Count; i++) {
        tk2dTextMesh tm = GameObjectUtils.GetChildGameObjectByName(separators[i], "NP-orText").GetComponent<tk2dTextMesh>();

        if (tm != null) {
          tm.scale = Vector3.one * 0.5f;
          tk2dTextMeshUtils.SetText(tm, "+");
        }
      }
    }

    yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
      "main",
      "prefabs/Dialogs/Challenges/ChallengeDialogSections/CurrentChallengeEntry",
      (go) => {
      // The this != null check skips building if the section was destroyed while the prefab
      // loaded.
      if (go != null && this != null) {
        for (int i = 0; i < numChallengeOptions; i++) {
          string actionId = challengeMeta.CurrentGoals[i].ActionId;

          // A skipped goal leaves an empty slot, since positions and button messages still use the
          // goal index i.
          if (!CanPlay(actionId)) {
            continue;
          }

          GameObject option = Instantiate(go, Vector3.zero, Quaternion.identity);
          option.transform.parent = transform;
          // Row i is centred at -(156*i + 78), so row 1 sits at -234.
          option.transform.localPosition = new Vector3(0, (((ROW_HEIGHT * i) + (ROW_HEIGHT / 2)) * -1), -1f); // position them next to each other in the dialog
          option.transform.localScale = Vector3.one;

          ChallengeOptionController oc = option.GetComponent<ChallengeOptionController>();
          if (oc != null) {
            oc.BuildOptionControllerWithInfo(challengeMeta, challengeMeta.CurrentGoals[i]); // init the choice with the correct info
            ScalingButton sb = option.GetComponent<ScalingButton>();
            // Completed challenges get rows without tap handling.
            if ((sb != null) && (!complete)) {
              sb.viewCamera = CameraManager.GetInstance().ActiveCamera();
              sb.targetObject = gameObject;
              sb.messageName = "OptionTapped";
              sb.messageString = "" + i;
            }
          }
        }
      }
    });
  }

  /**
  * Returns false when the game's card is found and is not marked as available.
  */
  private bool CanPlay(string gameName) {
    var liteConfig = LiteConfigAdapter.Instance.DataModel;
    var gameToCheck = gameName.ToLower();
    var count = liteConfig.GameCardsLength;
    var canPlay = true;

    for (var i = 0; i < count; ++i) {
      var config = liteConfig.GetGameCards(i);
      var current = config.GameId.ToLower();

      // Game ids compare case-insensitively; a goal whose game has no card stays playable.
      if (current == gameToCheck && config.Availability != DorveRo.LiteConfig.Availability.Available) {
        canPlay = false;
        break;
      }
    }

    return canPlay;
  }

  public void OptionTapped(string rowIdStr) {
    // Disabling every row first stops further taps from starting a second selection.
    ScalingButton[] buttons = GetComponentsInChildren<ScalingButton>();
    foreach (ScalingButton button in buttons) {
      button.SetButtonEnabled(false);
    }

    SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_epic_window_appear);

    int rowId = Convert.ToInt32(rowIdStr);
    string gameName = challengeMeta.CurrentGoals[rowId].ActionId;

    // set current challenge
    EventManager.OnChangeActiveChallengeMultiChoice(challengeMeta.ChallengeId, gameName);

    // done
    if ((transitionToGameCallback != null) && isInGame) {
      transitionToGameCallback(gameName);
    }
  }

  public ChallengeProgress GetChallengeMeta() {
    return challengeMeta;
  }
}
