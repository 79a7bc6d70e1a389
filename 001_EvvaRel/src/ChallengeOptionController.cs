/*
 * Fills one row of a challenge list from a goal's progress data. It sets the localized
 * description, picks which icon or label to show from the goal's image type, and loads a progress
 * widget asynchronously from an asset bundle. That widget is placed under the row and shows the
 * goal's percentage, plus a one-time check animation. The row may be built while its GameObject is
 * inactive. In that case the picture coroutine is held back until OnEnable, because Unity cannot
 * start a coroutine on an inactive object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Network.Models.Challenges;
using UnityEngine;

public class ChallengeOptionController : MonoBehaviour
{

    /// <summary>
    /// Sprite, text and icon slots assigned in the prefab. The switch in
    /// BuildOptionControllerWithInfo turns them on and off so that only the visual for the goal's
    /// image type shows.
    /// </summary>
    public tk2dSprite        optionPic;
    public tk2dTextMesh      xpText;

    public tk2dSprite        optionPicSecondary;
    public GameObject        betMaxIcon;
    public tk2dTextMesh      optionDescription;
    public tk2dTextMesh      symbolCount;
    /// <summary>
    /// Stays null until the asset bundle callback has instantiated the progress prefab, so it is
    /// unset right after BuildOptionControllerWithInfo returns.
    /// </summary>
    public ChallengeProgressController progressController;

    #region Object Implementation
    /// <summary>
    /// Starts the deferred picture coroutine once the row becomes active. The flag is cleared
    /// first, so later re-enables do not start it again.
    /// </summary>
    public void OnEnable()
    {
        if(setPicOnAwake)
        {
            setPicOnAwake = false;
            StartCoroutine(SetOptionPicWithAction(goalActionID));
        }
    }
    #endregion

    public void BuildOptionControllerWithInfo(ChallengeProgress challengeMeta, GoalProgress goalInfo)
    {
        // Hidden up front so that only the default branch can show the count. The maxbet branch
        // never touches it and relies on this reset.
        symbolCount.gameObject.SetActive(false);

        // The localized string's "{0}" placeholder is replaced with the target number formatted
        // with separators.
        Dictionary<string, string> parameters = new Dictionary<string, string>{{ "{0}", Language.FormatNumberWithSperators(goalInfo.TargetNum) }};
        string descriptionText = Language.Get(goalInfo.TargetTextLocKey, parameters);
        tk2dTextMeshUtils.SetText(optionDescription, descriptionText);

        // The type is lowercased so the cases match regardless of casing. The default branch still
        // uses the original TargetImage text as the sprite name.
        var imageType = goalInfo.TargetImage.ToLower();
        switch (imageType)
        {
            case "experience":
            case "xp":
                optionPicSecondary.gameObject.SetActive(false);
                betMaxIcon.SetActive(false);
                xpText.gameObject.SetActive(true);
                symbolCount.gameObject.SetActive(false);
                break;
            case "maxbet":
            case "seqmaxbet":
                betMaxIcon.SetActive(true);
                optionPicSecondary.gameObject.SetActive(false);
                xpText.gameObject.SetActive(false);
                break;
            case "chips":
                optionPicSecondary.gameObject.SetActive(true);
                xpText.gameObject.SetActive(false);
                betMaxIcon.SetActive(false);
                optionPicSecondary.spriteId = optionPicSecondary.GetSpriteIdByName("ChipIcon");
                optionPicSecondary.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                break;
            case "loyalty":
                optionPicSecondary.gameObject.SetActive(true);
                xpText.gameObject.SetActive(false);
                betMaxIcon.SetActive(false);
                optionPicSecondary.spriteId = optionPicSecondary.GetSpriteIdByName("LoyaltyIcon");
                optionPicSecondary.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                break;
            default:
                // The sprite collection name comes from the lowercased action ID. For example,
                // ActionId "Spin" gives the collection "challenge_spin", and the sprite is named
                // by TargetImage.
                tk2dUtil.SetCollectionAndSprite(optionPicSecondary, "challenge_" + goalInfo.ActionId.ToLower(), goalInfo.TargetImage);
                optionPicSecondary.transform.localScale = Vector3.one;
                xpText.gameObject.SetActive(false);
                betMaxIcon.SetActive(false);
                // The "X" count label appears only for two or more symbols. A count of 1 or less
                // leaves it hidden from the reset above.
                if(goalInfo.TargetImageCount > 1)
                {
                    symbolCount.gameObject.SetActive(true);
                    tk2dTextMeshUtils.SetText(symbolCount, "X" + goalInfo.TargetImageCount);
                }
                break;
        }

        // build ChallengeProgress object
        AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/Dialogs/Challenges/ChallengeDialogSections/ChallengeProgress",
            (go) =>
                {
                    // The load completes later, so the row may already be destroyed. Unity's
                    // overloaded null check on this catches that before anything is parented to
                    // it.
                    if (this != null && go != null)
                    {
                        var prog = Instantiate(go, Vector3.zero, Quaternion.identity);
                        prog.transform.parent = this.transform;
                        // The widget is placed at a fixed local offset inside the row and drawn
                        // slightly in front of it on z.
                        prog.transform.localPosition = new Vector3(510f, -20f, -1f);
                        prog.transform.localScale = Vector3.one;

                        progressController = prog.GetComponent<ChallengeProgressController>();
                        // Completed goals are forced to the full value whatever PercentComplete
                        // says.
                        progressController.SetProgressPercentage(goalInfo.Complete ? 100 : goalInfo.PercentComplete);
                        progressController.SetJustCompletedAndCheckAnimation(ChallengeGoalProgressManager.GetInstance().GetJustCompleted(challengeMeta.ChallengeId, goalInfo.ActionId));
                        // The just-completed flag is read and then cleared. This way the check
                        // animation plays only the first time this goal is shown after completing.
                        ChallengeGoalProgressManager.GetInstance().SetJustCompleted(challengeMeta.ChallengeId, goalInfo.ActionId, false);
                    }
                }
        );

        goalActionID = goalInfo.ActionId;
        // Unity rejects StartCoroutine on an inactive GameObject. So when the row is inactive the
        // action ID is stored, and OnEnable starts the coroutine later.
        setPicOnAwake = !this.gameObject.activeInHierarchy;

        if(!setPicOnAwake)
        {
            StartCoroutine(SetOptionPicWithAction(goalInfo.ActionId));
        }
    }

    /// <summary>
    /// Virtual so subclasses can supply the picture for an action. This base version only logs a
    /// warning and yields one frame.
    /// </summary>
    protected virtual IEnumerator SetOptionPicWithAction(string actionStr)
    {
        Trace.TraceWarning(" SetOptionPicWithAction not implemented yet...");
        yield return null;
    }

    #region Private Members
    bool setPicOnAwake = false;
    private string goalActionID;
    #endregion

    #region debug stuff
    private static Dictionary<string, int> m_enumerationIndexValues;
    #endregion
}
