/*
 * Runs a sliding sort bar on a PopSlideItem. Awake finds the bar's child objects by name, wires
 * the grip to toggle between open and closed, and marks the pending button active. Delegates and
 * message text given before Awake are held and applied once in Start. The OnOpen and OnClose
 * overrides both run Slide, which tweens the bar's height and turns its arrow; OnClose first waits
 * when DelayedClose has asked it to. AnimateIn and AnimateOut move the whole bar between its
 * hidden and visible positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rewards wallet's slide-up sort bar: pending, redeemed, expired and refunded buttons (each
/// tagged with its wallet section), a message line naming the section shown, and the grip that
/// pops the bar open and closed. The selected button is coloured active.
/// </summary>
public class RewardsWalletSortByPopsicle : PopSlideItem
{
	/// <summary>
	/// These are the bar's two resting positions for AnimateOut and AnimateIn. The visible height
	/// equals CLOSED_Y_POS, so a bar that has animated in sits at its closed height.
	/// </summary>
	public static Vector3 POPSICLE_HIDDEN_POS = new Vector3(0f, -130f, -300f);
	public static Vector3 POPSICLE_VISIBLE_POS = new Vector3(0f, 130f, -300f);

	/// <summary>
	/// These are the heights that OnOpen and OnClose slide the bar to. Opening lifts it 295 units
	/// above its closed height (425 - 130).
	/// </summary>
	private const float OPEN_Y_POS = 425f;
	private const float CLOSED_Y_POS = 130f;
	private const float CLOSE_DELAY_TIME = 0.75f;

	private static readonly string[] BUTTON_NAMES = { "NP-PendingButton", "NP-RedeemedButton", "NP-ExpiredButton", "NP-RefundedButton" };

	private bool delayClose = false;
	/// <summary>
	/// Each array holds two colours: index 0 is the gradient's top and index 1 is its bottom, which
	/// is how SetButtonGradient reads them.
	/// </summary>
	private Color[] activeColors;
	private Color[] inactiveColors;
	private tk2dTextMesh sortMessageText;
	private string storedSortMessageText = null;
	private Transform slideDirectionSymbolTransform;

	private readonly Dictionary<string, ScalingButton> buttons = new Dictionary<string, ScalingButton>();
	private readonly Dictionary<string, BaseButton.ButtonDelegateTagPair> storedDelegates = new Dictionary<string, BaseButton.ButtonDelegateTagPair>();

	protected override void Awake()
	{
		base.Awake();

		activeColors = new Color[] { ConfigManager.Config.COLOR_BUTTON_ACTIVE_GRADIENT_TOP, ConfigManager.Config.COLOR_BUTTON_ACTIVE_GRADIENT_BOTTOM };
		inactiveColors = new Color[] { ConfigManager.Config.COLOR_BUTTON_INACTIVE_GRADIENT_TOP, ConfigManager.Config.COLOR_BUTTON_INACTIVE_GRADIENT_BOTTOM };

		// Every part is found by child name under slider/anchor/ui, so the prefab must keep these
		// names for the lookups to succeed.
		GameObject anchorGameObject = GameObjectUtils.GetChildGameObjectByName(slider.gameObject, "anchor");
		GameObject uiGameObject = GameObjectUtils.GetChildGameObjectByName(anchorGameObject, "ui");

		ScalingButton grip = GameObjectUtils.GetChildGameObjectByName(uiGameObject, "Grip").GetComponent<ScalingButton>();
		grip.ButtonPressedEvent += OnPopPopsicle;

		GameObject textPlane = GameObjectUtils.GetChildGameObjectByName(uiGameObject, "MessageBar");
		sortMessageText = GameObjectUtils.GetChildGameObjectByName(textPlane, "Text").GetComponent<tk2dTextMesh>();
		GameObject slideIndicator = GameObjectUtils.GetChildGameObjectByName(uiGameObject, "SlideIndicator");
		slideDirectionSymbolTransform = GameObjectUtils.GetChildGameObjectByName(slideIndicator, "SlideSymbol").transform;

		foreach (string buttonName in BUTTON_NAMES)
		{
			// Buttons are keyed by name so that the four setters and Start can reach them through
			// BUTTON_NAMES. The order of BUTTON_NAMES decides which setter drives which button.
			buttons[buttonName] = GameObjectUtils.GetChildGameObjectByName(uiGameObject, buttonName).GetComponent<ScalingButton>();
		}

		// The pending section is the one the wallet opens on.
		ButtonSelected(buttons[BUTTON_NAMES[0]]);
		delayClose = false;

		// Drag start pushes a ray limit and drag end pops it.
		slider.startDragEvent += delegate(Slider s) { RaycastManager.GetInstance().PushRayLimit(); };
		slider.endDragEvent += delegate(Slider s, Vector2 dragOffset) { RaycastManager.GetInstance().PopRayLimit(); };
	}

	protected override void Start()
	{
		base.Start();

		// Delegates and text given before Awake found the buttons are applied once here.
		foreach (KeyValuePair<string, BaseButton.ButtonDelegateTagPair> stored in new Dictionary<string, BaseButton.ButtonDelegateTagPair>(storedDelegates))
		{
			// Start walks a copy because this call writes back into storedDelegates when a button
			// is still null, and changing a Dictionary while enumerating it throws.
			SetButtonDelegate(stored.Key, stored.Value.ButtonDelegate, stored.Value.ButtonTag);
		}
		storedDelegates.Clear();
		if (storedSortMessageText != null)
		{
			SetSortMessageText(storedSortMessageText);
			storedSortMessageText = null;
		}
	}

	public void SetPendingButtonDelegate(BaseButton.ButtonHandlerDelegate buttonDelegate, object buttonTag)
	{
		SetButtonDelegate(BUTTON_NAMES[0], buttonDelegate, buttonTag);
	}

	public void SetRedeemedButtonDelegate(BaseButton.ButtonHandlerDelegate buttonDelegate, object buttonTag)
	{
		SetButtonDelegate(BUTTON_NAMES[1], buttonDelegate, buttonTag);
	}

	public void SetExpiredButtonDelegate(BaseButton.ButtonHandlerDelegate buttonDelegate, object buttonTag)
	{
		SetButtonDelegate(BUTTON_NAMES[2], buttonDelegate, buttonTag);
	}

	public void SetRefundedButtonDelegate(BaseButton.ButtonHandlerDelegate buttonDelegate, object buttonTag)
	{
		SetButtonDelegate(BUTTON_NAMES[3], buttonDelegate, buttonTag);
	}

	/// <summary>
	/// Each button keeps only the last delegate given.
	/// </summary>
	private void SetButtonDelegate(string buttonName, BaseButton.ButtonHandlerDelegate buttonDelegate, object buttonTag)
	{
		ScalingButton button;
		// Before Awake the dictionary is empty, so every call lands in the else branch and is
		// stored, with the latest pair per name replacing any earlier one.
		if (buttons.TryGetValue(buttonName, out button) && button != null)
		{
			button.ClearButtonPressedEvent();
			button.ButtonPressedEvent += buttonDelegate;
			button.Tag = buttonTag;
		}
		else
		{
			storedDelegates[buttonName] = new BaseButton.ButtonDelegateTagPair(buttonDelegate, buttonTag);
		}
	}

	public void SetSortMessageText(string text)
	{
		if (sortMessageText != null)
		{
			sortMessageText.SetText(text);
		}
		else
		{
			storedSortMessageText = text;
		}
	}

	public void ButtonSelected(BaseButton selected)
	{
		if (selected.GetComponentInChildren<GradientController>() == null)
		{
			return;
		}
		// All four buttons go inactive first, then the selected one goes active. A selected button
		// outside the four is coloured too, and then all four stay inactive.
		foreach (ScalingButton button in buttons.Values)
		{
			SetButtonGradient(button, inactiveColors);
		}
		SetButtonGradient(selected, activeColors);
	}

	private void SetButtonGradient(BaseButton button, Color[] colors)
	{
		GradientController gradient = button.GetComponentInChildren<GradientController>();
		if (gradient != null)
		{
			gradient.SetGradient(GradientController.Direction.TopToBottom, colors[0], colors[1]);
		}
	}

	/// <summary>
	/// Closes after CLOSE_DELAY_TIME instead of at once; the delay is used for one close.
	/// </summary>
	public void DelayedClose()
	{
		// The flag is set before Reset is called, so an OnClose that runs after this point waits.
		delayClose = true;
		Reset();
	}

	private void OnPopPopsicle(BaseButton button)
	{
		// A press in any other state does nothing.
		if (state == State.OPEN)
		{
			PopClose();
		}
		else if (state == State.CLOSED)
		{
			PopOpen();
		}
	}

	public void AnimateIn()
	{
		GoTweenEffects.BounceTransform(transform, POPSICLE_VISIBLE_POS, new Vector3(0f, 20f, 0f),
			ConfigManager.Config.MasterAnimationTuner(0.25f), ConfigManager.Config.MasterAnimationTuner(0.125f),
			GoEaseType.ExpoInOut, GoEaseType.QuadOut, GoEaseType.QuadIn);
	}

	public void AnimateOut()
	{
		GoKitTweenExtensions.localPositionTo(transform, ConfigManager.Config.MasterAnimationTuner(0.25f), POPSICLE_HIDDEN_POS).easeType = GoEaseType.CubicIn;
	}

	protected override IEnumerator OnOpen()
	{
		// Opening moves the bar to height 425 and the arrow to 0 degrees; closing turns the arrow
		// to -180, so it points the other way.
		yield return StartCoroutine(Slide(OPEN_Y_POS, 0f));
	}

	protected override IEnumerator OnClose()
	{
		if (delayClose)
		{
			// The loop yields one frame at a time until more than 0.75 s of RealTime have passed
			// since startTime.
			float startTime = TimeManager.GetInstance().RealTime;
			while ((TimeManager.GetInstance().RealTime - startTime) <= CLOSE_DELAY_TIME)
			{
				yield return null;
			}
			delayClose = false;
		}
		yield return StartCoroutine(Slide(CLOSED_Y_POS, -180f));
	}

	/// <summary>
	/// Slides the bar to height y and turns the slide arrow to symbolAngle, over the pop interval.
	/// </summary>
	private IEnumerator Slide(float y, float symbolAngle)
	{
		float interval = ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.POPSICLE_POP_INTERVAL);
		GoKitTweenExtensions.localPositionTo(transform, interval, new Vector3(transform.localPosition.x, y, transform.localPosition.z)).easeType = GoEaseType.QuadIn;
		Vector3 angles = slideDirectionSymbolTransform.localEulerAngles;
		// Only the z angle turns. The symbol uses its own rotate interval, which can differ from
		// the slide's interval.
		GoKitTweenExtensions.localEularAnglesTo(slideDirectionSymbolTransform,
			ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.POPSICLE_SYMBOL_ROTATE_INTERVAL),
			new Vector3(angles.x, angles.y, symbolAngle)).easeType = GoEaseType.QuadIn;
		// The wait covers only the slide interval, so the symbol may still be turning when this
		// returns. WaitForSeconds is scaled by Time.timeScale.
		yield return new WaitForSeconds(interval);
	}
}
