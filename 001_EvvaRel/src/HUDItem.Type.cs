/*
 * Animates a gamble HUD element into view according to its type. Show snaps it to showingPosition
 * and activates it, then bounces it toward visiblePosition with an offset of BOUNCE_MAGNITUDE
 * along x, positive or negative, or along y. Card types and GENERIC get no tween and stay where
 * they were placed.
 */
using System;
using UnityEngine;

public class RedBlackSuitGambleGameHUDItem : HUDItem
{
  public const float BOUNCE_POSITION_INTERVAL = 0.5f;
  public const float BOUNCE_SHAKE_INTERVAL    = 0.25f;
  public const float BOUNCE_MAGNITUDE         = 20.0f;

  public enum Type
  {
    LOGO_PANEL,
    WAGER_PANEL,
    CHOICE_PANELS,
    COLLECT_BUTTON,
    HELP_BUTTON,
    CURRENT_CARD,
    CARD_DECK,
    CARD_HISTORY,
    GENERIC
  }
  /// <summary>
  /// GENERIC is the default, so an item whose type is never set appears at showingPosition without
  /// moving.
  /// </summary>
  public Type    type = Type.GENERIC;

  public override void Show(float interval = 0.5f)
  {
    shown = true;
    transform.localPosition = showingPosition;
    gameObject.SetActive(true);

    switch (type)
    {
      // Bounce in left
      case Type.LOGO_PANEL:
      case Type.HELP_BUTTON:
        {
          // Both durations pass through MasterAnimationTuner: interval for the move and
          // BOUNCE_SHAKE_INTERVAL for the bounce.
          GoTweenEffects.BounceTransform(transform, visiblePosition, new Vector3(BOUNCE_MAGNITUDE, 0.0f, 0.0f), ConfigManager.Config.MasterAnimationTuner(interval), ConfigManager.Config.MasterAnimationTuner(BOUNCE_SHAKE_INTERVAL),
                                         GoEaseType.ExpoInOut, GoEaseType.QuadOut, GoEaseType.QuadIn);
         }
        break;
      // Bounce in right
      case Type.WAGER_PANEL:
      case Type.COLLECT_BUTTON:
        {
          // Same tween as the left case with the x offset negated.
          GoTweenEffects.BounceTransform(transform, visiblePosition, new Vector3(-BOUNCE_MAGNITUDE, 0.0f, 0.0f), ConfigManager.Config.MasterAnimationTuner(interval), ConfigManager.Config.MasterAnimationTuner(BOUNCE_SHAKE_INTERVAL),
                                         GoEaseType.ExpoInOut, GoEaseType.QuadOut, GoEaseType.QuadIn);
         }
        break;
      // Bounce in bottom
      case Type.CHOICE_PANELS:
        {
          // Same tween with the offset along y instead of x.
          GoTweenEffects.BounceTransform(transform, visiblePosition, new Vector3(0.0f, BOUNCE_MAGNITUDE, 0.0f), ConfigManager.Config.MasterAnimationTuner(interval), ConfigManager.Config.MasterAnimationTuner(BOUNCE_SHAKE_INTERVAL),
                                         GoEaseType.ExpoInOut, GoEaseType.QuadOut, GoEaseType.QuadIn);
         }
        break;
      // No offset
      case Type.CURRENT_CARD:
      case Type.CARD_DECK:
      case Type.CARD_HISTORY:
        break;
      default:
        break;
    }
  }
}
