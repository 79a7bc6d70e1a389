/*
 * Shows one part of the red/black/suit HUD. It snaps the part to its showing position, activates
 * it and bounces it to its visible position, with the bounce direction chosen by type. Card items
 * and GENERIC items stay where Show placed them.
 */
using UnityEngine;
using DorveRo.Meta.Gamble.RedBlackSuit;

public class RedBlackSuit_HUDItem : HUDItem
{
	public enum Type {
		LOGO_PANEL,
		WAGER_PANEL,
		CHOICE_PANELS,
		COLLECT_BUTTON,
		HELP_BUTTON,

		CURRENT_CARD,
		CARD_DECK,
		CARD_HISTORY,

		GENERIC,
	}
	public Type type = Type.GENERIC;

	public const float BOUNCE_POSITION_INTERVAL = 0.5f;
	public const float BOUNCE_SHAKE_INTERVAL = 0.25f;
	public const float BOUNCE_MAGNITUDE = 20.0f;

	public override void Show(float interval = 0.5f)
	{
		shown = true;

		transform.localPosition = showingPosition;
		gameObject.SetActive(true);

		// The bounce offset is 20 units: +x for the logo and help button, -x for the wager panel
		// and collect button, and +y for the choice panels. Both durations pass through
		// MasterAnimationTuner.
		switch (type) {

			case Type.LOGO_PANEL:
			case Type.HELP_BUTTON:
				GoTweenEffects.BounceTransform(transform,
											   visiblePosition,
											   new Vector3(BOUNCE_MAGNITUDE, 0.0f, 0.0f),
											   ConfigManager.Config.MasterAnimationTuner(interval),
											   ConfigManager.Config.MasterAnimationTuner(BOUNCE_SHAKE_INTERVAL),
											   GoEaseType.ExpoInOut,
											   GoEaseType.QuadOut,
											   GoEaseType.QuadIn);
				break;

			case Type.WAGER_PANEL:
			case Type.COLLECT_BUTTON:
				GoTweenEffects.BounceTransform(transform,
											   visiblePosition,
											   new Vector3(-BOUNCE_MAGNITUDE, 0.0f, 0.0f),
											   ConfigManager.Config.MasterAnimationTuner(interval),
											   ConfigManager.Config.MasterAnimationTuner(BOUNCE_SHAKE_INTERVAL),
											   GoEaseType.ExpoInOut,
											   GoEaseType.QuadOut,
											   GoEaseType.QuadIn);
				break;

			case Type.CHOICE_PANELS:
				GoTweenEffects.BounceTransform(transform,
											   visiblePosition,
											   new Vector3(0.0f, BOUNCE_MAGNITUDE, 0.0f),
											   ConfigManager.Config.MasterAnimationTuner(interval),
											   ConfigManager.Config.MasterAnimationTuner(BOUNCE_SHAKE_INTERVAL),
											   GoEaseType.ExpoInOut,
											   GoEaseType.QuadOut,
											   GoEaseType.QuadIn);
				break;

			case Type.CURRENT_CARD:
			case Type.CARD_DECK:
			case Type.CARD_HISTORY:
				break;

			default:
				break;
		}
	}
}
