/*
 * Drives one goal's progress widget: a percentage label, a fill bar, and a check mark that
 * replaces both once the goal is at or above full. Awake must run before SetProgressPercentage,
 * because it finds the "ProgressBar" child that the fill step uses. When a goal has just been
 * completed, the check is shrunk to zero and then grown in. Its tweens are stepped by
 * TimeManager's delta rather than left to the tween library's own clock.
 */
using System.Collections;
using System.Collections.Generic;
using DorveRo.Meta.DoubleXP;
using UnityEngine;

public class ChallengeProgressController : MonoBehaviour
{

    public tk2dTextMesh           percentageMesh;
    public ParticleSystem         completeCheckFX;
    /// <summary>
    /// When false, values at or above 100 stay on the bar, clamped to full, and no check is shown.
    /// </summary>
    public bool                   showCheckMarkAt100 = true;

    private ProgressBarController progressBar;
    public  GameObject            completeCheck;

    #region Object Implementation
    public void Awake()
    {
        completeCheckFX.Stop();

        // Throws if there is no child named "ProgressBar" with a ProgressBarController.
        progressBar = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "ProgressBar").GetComponent<ProgressBarController>();
    }
    #endregion

    /// <summary>
    /// Passing in a completion ratio, where 1 means complete
    /// </summary>
    /// <param name="percentage"></param>
    public void SetProgressPercentage(decimal percentage)
    {
        // The ratio is scaled and truncated toward zero: 0.456 becomes 45, shown as "45%".
        var formattedPercentage = (int)(percentage * 100);

        tk2dTextMeshUtils.SetText(percentageMesh, formattedPercentage + "%");

        FillBarToFormattedPercentage(formattedPercentage);
    }

    public void SetJustCompletedAndCheckAnimation(bool state)
    {
        if (state)
        {
            // Scale starts at zero so the check is invisible until AnimateCheckMark grows it.
            completeCheck.transform.localScale = Vector3.zero;
            StartCoroutine(AnimateCheckMark());
        }
    }

    /// <summary>
    /// Waits about BAR_WAIT_TIME, plays the particle effect, then scales the check to 2x over 0.4s
    /// with cubic ease-out and back to 1x over 0.2s linearly.
    /// </summary>
    public IEnumerator AnimateCheckMark()
    {
        // Wait for the bar to finish its loop
        float elapsedTime = 0f;
        while (elapsedTime < BAR_WAIT_TIME) // Maximum time to wait for the bar animation
        {
            // Uses TimeManager's delta instead of Unity's time, so the wait follows the game clock
            // that TimeManager controls.
            elapsedTime += TimeManager.GetInstance().DeltaTime;
            yield return null;
        }

        completeCheckFX.gameObject.AddComponent<UnpausableEffect>();
        completeCheckFX.Play();

        GoTween got = completeCheck.transform.scaleTo(CHECK_ANIMATION_SCALE1_TIME, Vector3.one * 2);
        got.easeType = GoEaseType.CubicOut;
        // The tween is paused and advanced by hand each frame, so it runs on the same TimeManager
        // clock as the wait above.
        got.pause();
        while (got.totalElapsedTime < got.totalDuration)
        {
            got.update(TimeManager.GetInstance().DeltaTime);
            yield return null;
        }
        if (got != null)
        {
            got.destroy();
        }
        got = completeCheck.transform.scaleTo(CHECK_ANIMATION_SCALE2_TIME, Vector3.one);
        got.easeType = GoEaseType.Linear;
        got.pause();
        while (got.totalElapsedTime < got.totalDuration)
        {
            got.update(TimeManager.GetInstance().DeltaTime);
            yield return null;
        }

        if (got != null)
        {
            got.destroy();
        }
    }

    #region Private Members
    private const float CHECK_ANIMATION_SCALE1_TIME = 0.4f;
    private const float CHECK_ANIMATION_SCALE2_TIME = 0.2f;
    private const float BAR_WAIT_TIME               = 0.5f; 

    #endregion

    /// <summary>
    /// At or above 100 with the flag set, the text and bar are hidden and the check shown.
    /// Otherwise the check is hidden and the value is clamped: 130 becomes 100, a meter value of
    /// 1.0.
    /// </summary>
    private void FillBarToFormattedPercentage(int formattedPercentage)
    {
        // force 100s(or above) into a checkmark if you set to true
        if (showCheckMarkAt100 && formattedPercentage >= 100)
        {
            percentageMesh.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(false);
            completeCheck.SetActive(true);
        }
        else
        {
            completeCheck.SetActive(false);
            if (formattedPercentage > 100)
            {
                formattedPercentage = 100;
            }
            progressBar.SetProgressMeter(formattedPercentage / 100f);
        }
    }
}
