/*
 * Drives the slide-out sort bar that rides on a PopSlideItem slider. Awake finds the grip, message
 * text, slide symbol and four sort buttons by child name under "anchor" and then "ui". It wires
 * the grip to toggle open and closed and colors the properties button as active. The handler and
 * text setters apply at once when their target exists; otherwise they store the value, and Start
 * replays and clears it. OnOpen and OnClose tween the bar between two heights and turn the slide
 * symbol. DelayedClose makes the next OnClose first wait CLOSE_DELAY_TIME of real time. A slider
 * drag pushes a raycast limit when it starts and pops it when it ends.
 */
using System.Collections;

using UnityEngine;

public class RewardSortByPopsicle : PopSlideItem
{
	/// <summary>
	/// Used by AnimateIn and AnimateOut; the two share x and z and differ only in y, -130 versus
	/// 130.
	/// </summary>
	public static Vector3 POPSICLE_HIDDEN_POS = new Vector3(0f, -130f, -300f); 
	public static Vector3 POPSICLE_VISIBLE_POS = new Vector3(0f, 130f, -300f);

	/// <summary>
	/// OnOpen and OnClose tween only y to these values, keeping the current x and z.
	/// </summary>
	private const float OPEN_Y_POS = 425f;
	private const float CLOSED_Y_POS = 130f;
	/// <summary>
	/// Seconds measured with TimeManager's RealTime, not scaled game time.
	/// </summary>
	private const float CLOSE_DELAY_TIME = 0.75f;

	private bool delayClose = false;
	
	/// <summary>
	/// Index 0 is the gradient's top color and 1 its bottom, read from config in Awake.
	/// </summary>
	private Color[] activeColors;
	private Color[] inactiveColors;

	private ScalingButton sliderGripButton;

	private ScalingButton featuredButton;
	/// <summary>
	/// Holds a handler and tag set before Awake found the button; Start applies it and sets this
	/// back to null. Each of the four stored pairs works the same way.
	/// </summary>
	private BaseButton.ButtonDelegateTagPair storedFeaturedButtonDelegate = null;

	private ScalingButton propertiesButton;
	private BaseButton.ButtonDelegateTagPair storedPropertiesButtonDelegate = null;
	
	private ScalingButton categoriesButton;
	private BaseButton.ButtonDelegateTagPair storedCategoriesButtonDelegate = null;
	
	private ScalingButton priceButton;
	private BaseButton.ButtonDelegateTagPair storedPriceButtonDelegate = null;

	private tk2dTextMesh sortMessageText;
	private string storedSortMessageText = null;

	private Transform slideDirectionSymbolTransform;
  
    protected override void Awake()
    {
		base.Awake();

		activeColors = new Color[] { ConfigManager.Config.COLOR_BUTTON_ACTIVE_GRADIENT_TOP, ConfigManager.Config.COLOR_BUTTON_ACTIVE_GRADIENT_BOTTOM };
		inactiveColors = new Color[] { ConfigManager.Config.COLOR_BUTTON_INACTIVE_GRADIENT_TOP, ConfigManager.Config.COLOR_BUTTON_INACTIVE_GRADIENT_BOTTOM };

		// The whole lookup chain depends on these child names: the slider's object, then "anchor",
		// then "ui", then each named element.
		GameObject popsiclePrefab = slider.gameObject;
		GameObject anchorGameObject = GameObjectUtils.GetChildGameObjectByName(popsiclePrefab, "anchor");
		GameObject uiGameObject = GameObjectUtils.GetChildGameObjectByName(anchorGameObject, "ui");

		sliderGripButton = GameObjectUtils.GetChildGameObjectByName(uiGameObject, "Grip").GetComponent<ScalingButton>();
		sliderGripButton.ButtonPressedEvent += new BaseButton.ButtonHandlerDelegate(OnPopPopsicle);

		GameObject textPlane = GameObjectUtils.GetChildGameObjectByName(uiGameObject, "MessageBar");
		sortMessageText = GameObjectUtils.GetChildGameObjectByName(textPlane, "Text").GetComponent<tk2dTextMesh>();

		GameObject slideIndicator = GameObjectUtils.GetChildGameObjectByName(uiGameObject, "SlideIndicator");
		slideDirectionSymbolTransform = GameObjectUtils.GetChildGameObjectByName(slideIndicator, "SlideSymbol").transform;

		featuredButton = GameObjectUtils.GetChildGameObjectByName(uiGameObject, "NP-FeaturedButton").GetComponent<ScalingButton>();
		propertiesButton = GameObjectUtils.GetChildGameObjectByName(uiGameObject, "NP-PartnerButton").GetComponent<ScalingButton>();
		categoriesButton = GameObjectUtils.GetChildGameObjectByName(uiGameObject, "NP-CategoriesButton").GetComponent<ScalingButton>();
		priceButton = GameObjectUtils.GetChildGameObjectByName(uiGameObject, "NP-PriceButton").GetComponent<ScalingButton>();

		// start with active color on properties.
		ButtonSelected(propertiesButton.GetComponent<BaseButton>());

		delayClose = false;

		// The two handlers pair up, so each drag start's PushRayLimit is matched by a PopRayLimit
		// at drag end.
		slider.startDragEvent += new Slider.SliderHandlerDelegate(PopsicleOnSliderStartDrag);
		slider.endDragEvent += new Slider.SliderPositionHandlerDelegate(PopsicleOnSliderEndDrag);
	}

	public void DelayedClose()
	{
		delayClose = true;
		Reset();
	}

	public void ButtonSelected(BaseButton selected)
	{
		// If the passed button has no GradientController, nothing changes and the previously
		// active button keeps its color. Otherwise all four buttons are reset to the inactive
		// colors first, and the passed one is then set active.
		if (ButtonHasGradient(selected))
		{
			// set inactive for all
			SetButtonGradient(featuredButton, inactiveColors[0], inactiveColors[1]);
			SetButtonGradient(propertiesButton, inactiveColors[0], inactiveColors[1]);
			SetButtonGradient(priceButton, inactiveColors[0], inactiveColors[1]);
			SetButtonGradient(categoriesButton, inactiveColors[0], inactiveColors[1]);

			// set activee for passed in
			SetButtonGradient(selected, activeColors[0], activeColors[1]);
		}
	}

	private bool ButtonHasGradient(BaseButton button)
	{
		return (button.GetComponentInChildren<GradientController>() != null);
	}

	private void SetButtonGradient(BaseButton button, Color start, Color end)
	{
		// Buttons without a GradientController in their children are skipped silently.
		GradientController gradient = button.GetComponentInChildren<GradientController>();
		if (gradient != null)
		{
			gradient.SetGradient(GradientController.Direction.TopToBottom, start, end);
		}
	}


	protected override void Start()
	{
		base.Start();

		// By Start, Awake has found every target, so the setters apply directly. Nulling each
		// stored value keeps it from being applied again.
		if (storedFeaturedButtonDelegate != null)
		{
			SetFeaturedButtonDelegate(storedFeaturedButtonDelegate.ButtonDelegate, storedFeaturedButtonDelegate.ButtonTag);
			storedFeaturedButtonDelegate = null;
		}

		if (storedPropertiesButtonDelegate != null)
		{
			SetPropertiesButtonDelegate(storedPropertiesButtonDelegate.ButtonDelegate, storedPropertiesButtonDelegate.ButtonTag);
			storedPropertiesButtonDelegate = null;
		}

		if (storedCategoriesButtonDelegate != null)
		{
			SetCategoriesButtonDelegate(storedCategoriesButtonDelegate.ButtonDelegate, storedCategoriesButtonDelegate.ButtonTag);
			storedCategoriesButtonDelegate = null;
		}

		if (storedPriceButtonDelegate != null)
		{
			SetPriceButtonDelegate(storedPriceButtonDelegate.ButtonDelegate, storedPriceButtonDelegate.ButtonTag);
			storedPriceButtonDelegate = null;
		}

		if (storedSortMessageText != null)
		{
			SetSortMessageText(storedSortMessageText);
			storedSortMessageText = null;
		}
	}

	public void SetFeaturedButtonDelegate(BaseButton.ButtonHandlerDelegate buttonDelegate, object buttonTag)
	{
		if (featuredButton != null)
		{
			// Clearing first makes the new delegate the button's only handler, so repeated calls
			// replace rather than add. The tag is stored on the button alongside it.
			featuredButton.ClearButtonPressedEvent();
			featuredButton.ButtonPressedEvent += buttonDelegate;
			featuredButton.Tag = buttonTag;
		}
		else
		{
			// A later call before Start overwrites this stored pair, so only the last handler is
			// kept.
			storedFeaturedButtonDelegate = new BaseButton.ButtonDelegateTagPair(buttonDelegate, buttonTag);
		}
	}

	public void SetPropertiesButtonDelegate(BaseButton.ButtonHandlerDelegate buttonDelegate, object buttonTag)
	{
		if (propertiesButton != null)
		{
			propertiesButton.ClearButtonPressedEvent();
			propertiesButton.ButtonPressedEvent += buttonDelegate;
			propertiesButton.Tag = buttonTag;
		}
		else
		{
			storedPropertiesButtonDelegate = new BaseButton.ButtonDelegateTagPair(buttonDelegate, buttonTag);
		}
	}

	public void SetCategoriesButtonDelegate(BaseButton.ButtonHandlerDelegate buttonDelegate, object buttonTag)
	{
		if (categoriesButton != null)
		{
			categoriesButton.ClearButtonPressedEvent();
			categoriesButton.ButtonPressedEvent += buttonDelegate;
			categoriesButton.Tag = buttonTag;
		}
		else
		{
			storedCategoriesButtonDelegate = new BaseButton.ButtonDelegateTagPair(buttonDelegate, buttonTag);
		}
	}

	public void SetPriceButtonDelegate(BaseButton.ButtonHandlerDelegate buttonDelegate, object buttonTag)
	{
		if (priceButton != null)
		{
			priceButton.ClearButtonPressedEvent();
			priceButton.ButtonPressedEvent += buttonDelegate;
			priceButton.Tag = buttonTag;
		}
		else
		{
			storedPriceButtonDelegate = new BaseButton.ButtonDelegateTagPair(buttonDelegate, buttonTag);
		}
	}

	public void SetSortMessageText(string text)
	{
		// A text set before Awake is kept and applied in Start; only the most recent one survives.
		if (sortMessageText != null)
		{
			sortMessageText.SetText(text);
		}
		else
		{
			storedSortMessageText = text;
		}
	}
	
	private void OnPopPopsicle(BaseButton button)
	{
		// Any state other than OPEN or CLOSED is ignored, so a grip press then does nothing.
		switch (state)
		{
		case State.OPEN:
			PopClose();
			break;
		case State.CLOSED:
			PopOpen();
			break;
		}
	}

	public void AnimateIn()
	{
		// Both durations pass through MasterAnimationTuner, so they follow the global animation
		// tuning.
		GoTweenEffects.BounceTransform(
			transform, 
			POPSICLE_VISIBLE_POS, 
			new Vector3(0f, 20f, 0f),
			ConfigManager.Config.MasterAnimationTuner(0.25f), 
			ConfigManager.Config.MasterAnimationTuner(0.125f),
			GoEaseType.ExpoInOut,
			GoEaseType.QuadOut,
			GoEaseType.QuadIn);
	}

	public void AnimateOut()
	{
		// Tweens only to the hidden position; nothing here changes the open or closed state.
		GoKitTweenExtensions.localPositionTo(
			transform,
			ConfigManager.Config.MasterAnimationTuner(0.25f),
			POPSICLE_HIDDEN_POS)
			.easeType = GoEaseType.CubicIn;
	}

	private void PopsicleOnSliderStartDrag(Slider slider)
	{
		RaycastManager.GetInstance().PushRayLimit();
	}

	private void PopsicleOnSliderEndDrag(Slider slider, Vector2 dragOffset)
	{
		RaycastManager.GetInstance().PopRayLimit();
	}

	protected override IEnumerator OnOpen()
	{
		// Raises the bar to y 425 and turns the symbol's z angle to 0. OnClose lowers it to 130
		// and turns the symbol to -180, flipping its direction.
		GoKitTweenExtensions.localPositionTo(
			transform, 
			ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.POPSICLE_POP_INTERVAL), 
			new Vector3(transform.localPosition.x, OPEN_Y_POS, transform.localPosition.z))
			.easeType = GoEaseType.QuadIn;

		GoKitTweenExtensions.localEularAnglesTo(
			slideDirectionSymbolTransform,
			ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.POPSICLE_SYMBOL_ROTATE_INTERVAL), 
			new Vector3(slideDirectionSymbolTransform.localEulerAngles.x, slideDirectionSymbolTransform.localEulerAngles.y, 0f))
            .easeType = GoEaseType.QuadIn;
		
		// The coroutine lasts the position tween's interval; the symbol tween runs on its own
		// interval.
		yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.POPSICLE_POP_INTERVAL));
	}
	
	protected override IEnumerator OnClose()
	{
		if (delayClose)
		{
			// Polls every frame until more than 0.75 s of real time has passed. Clearing the flag
			// afterwards means only one close is delayed per DelayedClose call.
			float startTime = TimeManager.GetInstance().RealTime;
			while ((TimeManager.GetInstance().RealTime - startTime) <= CLOSE_DELAY_TIME)
			{
				yield return null;
			}

			delayClose = false;
		}

		GoKitTweenExtensions.localPositionTo(
			transform, 
			ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.POPSICLE_POP_INTERVAL), 
			new Vector3(transform.localPosition.x, CLOSED_Y_POS, transform.localPosition.z))
            .easeType = GoEaseType.QuadIn;

		GoKitTweenExtensions.localEularAnglesTo(
			slideDirectionSymbolTransform,
			ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.POPSICLE_SYMBOL_ROTATE_INTERVAL),
			new Vector3(slideDirectionSymbolTransform.localEulerAngles.x, slideDirectionSymbolTransform.localEulerAngles.y, -180f))
			.easeType = GoEaseType.QuadIn;

		yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.POPSICLE_POP_INTERVAL));
	}
}
