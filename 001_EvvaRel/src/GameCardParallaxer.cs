/*
 * Moves a card's foreground and logo sideways while the card is dragged, jiggles the card and
 * those parts, and puts the parts back at rest. Initialize must run first, because it records the
 * rest positions that every other method offsets from or returns to. Each part is optional, and a
 * null part is skipped everywhere. The vertical offset is held at zero, so parallax motion is
 * horizontal only.
 */
using UnityEngine;

public class GameCardParallaxer : Parallaxer
{
    #region Protected Members
    /// <summary>
    /// Drag distance at which the offset saturates; a drag beyond this in either direction gives
    /// the full offset.
    /// </summary>
    protected const float MAX_PARALLAX_FACTOR   = 300.0f;
    protected const float MAX_PARALLAX_X_OFFSET = 40.0f;
    protected const float MAX_PARALLAX_Y_OFFSET = 20.0f;

    /// <summary>
    /// Base jiggle time; it is multiplied by durationFactor and passed through MasterAnimationTuner
    /// before use.
    /// </summary>
    protected const float JIGGLE_DURATION = 0.333f;

    /// <summary>
    /// The inner items swing further than the whole card (30 against 20), so they appear to lag
    /// inside it.
    /// </summary>
    protected const float CARD_JIGGLE_OFFSET = 20f;
    protected const float ITEM_JIGGLE_OFFSET = 30f;
    #endregion

    Transform logo;
    Transform foreground;
    Vector3 logoOriginalPosition;
    Vector3 foregroundOriginalPosition;

    /// <summary>
    /// A null argument leaves any previously stored part and rest position untouched rather than
    /// clearing them.
    /// </summary>
    public void Initialize( Transform foreground, Transform logo )
    {
        if (foreground != null)
        {
            this.foreground = foreground;
            foregroundOriginalPosition = foreground.localPosition;
        }

        if (logo != null)
        {
            this.logo = logo;
            logoOriginalPosition = logo.localPosition;
        }
    }

    public override void DoParallax( Vector2 dragOffset )
    {
        // Parts move opposite to the drag. With dragOffset.x = -150, the clamped value 150 divided
        // by 600 is 0.25, plus 0.5 gives 0.75, and Lerp(-40, 40, 0.75) = 20. Zero drag gives 0,
        // and 300 or more either way gives ±40.
        float xOffset = Mathf.Lerp(-MAX_PARALLAX_X_OFFSET, MAX_PARALLAX_X_OFFSET, 
                                   0.5f + Mathf.Clamp(-dragOffset.x, -MAX_PARALLAX_FACTOR, MAX_PARALLAX_FACTOR) / (MAX_PARALLAX_FACTOR * 2));
        float yOffset = 0.0f; // keep this y-offset at 0 so that the button will always parallax horizontally instead of diagonally

        if (foreground != null)
        {
            foreground.localPosition = new Vector3(foregroundOriginalPosition.x + xOffset,
                                                   foregroundOriginalPosition.y + yOffset,
                                                   foregroundOriginalPosition.z);
        }

        if (logo != null)
        {
            logo.localPosition       = new Vector3(logoOriginalPosition.x       + xOffset, 
                                                   logoOriginalPosition.y       + yOffset,
                                                   logoOriginalPosition.z);
        }
    }

    /// <summary>
    /// Mark - Parallax Animations
    /// </summary>
    public override void DoJiggleParallax( float direction, float durationFactor = 1f )
    {
        // Jiggle the whole button a bit
        GoTweenEffects.JiggleTransform(transform,
                                       transform.localPosition,
                                       new Vector3(direction < 0.0f ? -(CARD_JIGGLE_OFFSET*durationFactor) : CARD_JIGGLE_OFFSET*durationFactor, 0.0f, 0.0f),
                                       ConfigManager.Config.MasterAnimationTuner(JIGGLE_DURATION*durationFactor),
                                       GoEaseType.SineOut
                                       );

        // The jiggle starts from the rest x but the current y and z, so a jiggle during parallax
        // snaps x back first. Only the sign of direction counts: zero or positive jiggles right.
        // durationFactor scales both distance and time.
        if (foreground != null)
        {
            // Jiggle the items within the button a bit
            GoTweenEffects.JiggleTransform(foreground,
                                           new Vector3(foregroundOriginalPosition.x, foreground.localPosition.y, foreground.localPosition.z),
                                           new Vector3(direction < 0.0f ? -(ITEM_JIGGLE_OFFSET*durationFactor) : ITEM_JIGGLE_OFFSET*durationFactor, 0.0f, 0.0f),
                                           ConfigManager.Config.MasterAnimationTuner(JIGGLE_DURATION*durationFactor),
                                           GoEaseType.SineOut,
                                           0.03f
                                           );
        }

        // The logo gets the same swing as the foreground, so the two move together.
        if (logo != null)
        {
            // Jiggle the name of the game card a bit
            GoTweenEffects.JiggleTransform(logo,
                                            new Vector3(logoOriginalPosition.x, logo.localPosition.y, logo.localPosition.z),
                                            new Vector3(direction < 0.0f ? -(ITEM_JIGGLE_OFFSET * durationFactor) : ITEM_JIGGLE_OFFSET * durationFactor, 0.0f, 0.0f),
                                            ConfigManager.Config.MasterAnimationTuner(JIGGLE_DURATION * durationFactor),
                                            GoEaseType.SineOut,
                                            0.03f
                                            );
        }
    }

    /// <summary>
    /// A positive duration tweens the parts back to rest; zero or negative snaps them back at once.
    /// </summary>
    public override void UndoParallax( float duration )
    {
        if (duration > 0)
        {
            if (foreground != null)
            {
                GoKitTweenExtensions.localPositionTo(foreground, duration, foregroundOriginalPosition);
            }

            if (logo != null)
            {
                GoKitTweenExtensions.localPositionTo(logo, duration, logoOriginalPosition);
            }
        }
        else
        {
            if (foreground != null)
            {
                foreground.localPosition = foregroundOriginalPosition;
            }

            if (logo != null)
            {
                logo.localPosition       = logoOriginalPosition;
            }
        }
    }
}
