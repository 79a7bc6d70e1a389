/*
 * Gives a home card the same sideways drag parallax and jiggle as GameCardParallaxer, but for a
 * single child found at "Top/Foreground" in Start. There are no null checks, so the child must
 * exist and Start must have run before any parallax call.
 */
using UnityEngine;

public class HomeCardParallaxer : Parallaxer
{
    #region Private Members
    /// <summary>
    /// Drag distance at which the offset saturates at ±40.
    /// </summary>
    private const float MAX_PARALLAX_FACTOR = 300.0f;
    private const float MAX_PARALLAX_X_OFFSET = 40.0f;
    private const float MAX_PARALLAX_Y_OFFSET = 20.0f;

    /// <summary>
    /// Base jiggle time, scaled by durationFactor and MasterAnimationTuner when used.
    /// </summary>
    private const float JIGGLE_DURATION = 0.333f;

    /// <summary>
    /// The foreground swings further than the card (30 against 20).
    /// </summary>
    private const float CARD_JIGGLE_OFFSET = 20f;
    private const float ITEM_JIGGLE_OFFSET = 30f;
    #endregion

    private Transform foreground;
    private Vector3 foregroundOriginalPosition;

    #region Unity MonoBehavior Methods
    /// <summary>
    /// Stores the rest position that DoParallax offsets from and UndoParallax returns to.
    /// </summary>
    void Start()
    {
        // Get our transform references
        foreground = gameObject.transform.FindChild("Top/Foreground");

        // Get our positions
        foregroundOriginalPosition = foreground.localPosition;
    }
    #endregion

    public override void DoParallax(Vector2 dragOffset)
    {
        // With dragOffset.x = 600, the negated value -600 clamps to -300; -300 / 600 = -0.5, plus
        // 0.5 gives 0, and Lerp gives -40, the full offset to the left.
        float xOffset = Mathf.Lerp(-MAX_PARALLAX_X_OFFSET, MAX_PARALLAX_X_OFFSET,
                                   0.5f + Mathf.Clamp(-dragOffset.x, -MAX_PARALLAX_FACTOR, MAX_PARALLAX_FACTOR) / (MAX_PARALLAX_FACTOR * 2));
        float yOffset = 0.0f; // keep this y-offset at 0 so that the button will always parallax horizontally instead of diagonally

        // Move each item
        foreground.localPosition = new Vector3(foregroundOriginalPosition.x + xOffset,
                                               foregroundOriginalPosition.y + yOffset,
                                               foregroundOriginalPosition.z);
    }

    #region Parallax Actions

    /// <summary>
    /// Mark - Parallax Animations
    /// </summary>
    public override void DoJiggleParallax(float direction, float durationFactor = 1f)
    {
        // Jiggle the whole button a bit
        GoTweenEffects.JiggleTransform(transform,
                                       transform.localPosition,
                                       new Vector3(direction < 0.0f ? -(CARD_JIGGLE_OFFSET*durationFactor) : CARD_JIGGLE_OFFSET*durationFactor, 0.0f, 0.0f),
                                       ConfigManager.Config.MasterAnimationTuner(JIGGLE_DURATION*durationFactor),
                                       GoEaseType.SineOut
                                       );

        // Jiggle the items within the button a bit
        GoTweenEffects.JiggleTransform(foreground,
                                       new Vector3(foregroundOriginalPosition.x, foreground.localPosition.y, foreground.localPosition.z),
                                       new Vector3(direction < 0.0f ? -(ITEM_JIGGLE_OFFSET*durationFactor) : ITEM_JIGGLE_OFFSET*durationFactor, 0.0f, 0.0f),
                                       ConfigManager.Config.MasterAnimationTuner(JIGGLE_DURATION*durationFactor),
                                       GoEaseType.SineOut,
                                       0.03f
                                       );
    }

    /// <summary>
    /// A positive duration tweens the foreground back to rest.
    /// </summary>
    public override void UndoParallax(float duration)
    {
        if (duration > 0)
        {
            GoKitTweenExtensions.localPositionTo(foreground, duration, foregroundOriginalPosition);
        }
        else
        {
            // Zero or negative duration snaps it back immediately.
            foreground.localPosition = foregroundOriginalPosition;
        }
    }

    #endregion

}
