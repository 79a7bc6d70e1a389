using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Paged card dialog. Card i sits at slider x = -i * CARD_OFFSET, so 4 cards give slider bounds 0
/// to 5250 at the default 1750.
/// </summary>
public class SliderDialog : Dialog
{
	protected float topMaskInset;
	protected float bottomMaskInset;
	protected float leftMaskInset = 18.0f;
	protected float rightMaskInset = 18.0f;
	protected Vector3? maskScale;
	public	int				 cardIndex;			// Active item on slider
	public	Slider			 slider;			// A slider to slide left and right
	public	List<GameObject> cards;				// A list of card items on the slider
	protected CardSliderPageIndicator pageIndicator;
	protected float			 SLIDE_SPEED  = 3.0f;                // Speed to slide left or right
	public	 float			 CARD_OFFSET  = 1750.0f;             // Scaling factor when animating position
	public	 float			 PAGE_DRAG_THRESHOLD = 150.0f;       // Distance to swipe before next/prev page appears
	protected float         ARROW_BUTTON_OFFSET = 920.0f;       // default x value for left/right buttons
    protected ScalingButton leftButton = null;
    protected ScalingButton rightButton = null;
	protected bool shouldCreateLeftRightButtons = true;
	protected bool bSliderUpdated = false;
	private bool _allowSliding = true;
	/// <summary>
	/// Turning sliding off locks the slider at once. Turning it back on only takes effect when the
	/// next slide finishes.
	/// </summary>
	protected bool allowSliding	// can be set by derived classes that do not want to allow sliding for any reason
	{
		get { return _allowSliding; }
		set 
		{
			_allowSliding = value;
			if(slider!= null && !_allowSliding)
			{
				slider.SetSlideable(false);
			}
		}
	}
	protected bool shouldCreateDialogMask = true;

	#region Monobehaviour
	protected override void Awake()
	{
		slider.endDragEvent += OnSliderEndDrag;

		if (shouldCreateLeftRightButtons)
		{
			// The handle is kept so HideLeftRightButtons can stop the button loading before the
			// buttons appear.
			createLeftRightButtonsCoroutine = StartCoroutine(CreateLeftRightButtons());
		}
		base.Awake();

	}

	protected override void Start()
	{
		// A derived class that calls UpdateSlider during its own setup skips this. Otherwise the
		// bounds are built from the cards as they stand at Start.
		if (!bSliderUpdated)
		{
			PSLog.Log(this, "Slider not updated by derived class, update it automatically now.");
			UpdateSlider();
		}
		base.Start();
	}
	#endregion

	#region Ienumerator coroutines
	protected IEnumerator Base_SliderDialog_coAnimateIn()
	{
		yield return StartCoroutine(coCreateDialogMasks());
		yield return StartCoroutine(Base_Dialog_coAnimateIn());
	}
	protected override IEnumerator coAnimateIn()
	{
		yield return StartCoroutine(Base_SliderDialog_coAnimateIn());
	}
	protected IEnumerator Base_SliderDialog_coCreateDialogMasks()
	{
		if (shouldCreateDialogMask)
		{
			// The body is hidden while the mask is built at unit scale.
			bodyTransform.gameObject.SetActive(false);
			bodyTransform.localScale = Vector3.one;
	
			Transform frame = transform.Find("Body/NP-frame");
			if (frame != null)
			{
				DialogMask mask = frame.gameObject.AddComponent<DialogMask>();
				yield return StartCoroutine(
					mask.coCreate (
						DialogMask.AnchorType.GAMEOBJECT,
						this.leftMaskInset,
						this.rightMaskInset,
						this.topMaskInset,
						this.bottomMaskInset,
						new Vector3 (),
						(maskGO) => 
						{
							maskGO.name = "DialogMask";
							maskGO.transform.parent = frame;
							
							// Without maskScale the mask keeps the scale it was created with.
							if (maskScale.HasValue)
							{
								maskGO.transform.localScale = maskScale.Value;
							}
						}
					)
				);
			}
	
			// The body is left at zero scale for the animate-in that runs right after the masks.
			bodyTransform.localScale = Vector3.zero;
			bodyTransform.gameObject.SetActive(true);
		}
	}

	protected virtual IEnumerator coCreateDialogMasks()
	{
		yield return StartCoroutine(Base_SliderDialog_coCreateDialogMasks());
	}

	IEnumerator CreateLeftRightButtons()
	{
		var ui = transform.Find("Body");
		
		var leftButtonCor = AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/NP-leftButton"); 
		yield return leftButtonCor.coroutine;
		
		GameObject btnLeft = Instantiate(leftButtonCor.Value);		
		leftButton = btnLeft.GetComponentInChildren<ScalingButton>();
		if (leftButton)
		{
			leftButton.targetObject = gameObject;
		}		
		btnLeft.transform.parent = ui.transform;
		btnLeft.transform.localScale = Vector3.one;
		btnLeft.transform.localPosition = new Vector3(-ARROW_BUTTON_OFFSET, 0.0f, 0.0f);
		// These states are provisional. ReactivateRLButtons below sets them from cardIndex.
		btnLeft.SetActive(false);		
				
		var rightButtonCor = AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/NP-rightButton"); 
		yield return rightButtonCor.coroutine;
		GameObject btnRight = Instantiate(rightButtonCor.Value);		
		rightButton = btnRight.GetComponentInChildren<ScalingButton>();
		if (rightButton)
		{
			rightButton.targetObject = gameObject;
		}		
		btnRight.transform.parent = ui.transform;
		btnRight.transform.localScale = Vector3.one;		
		btnRight.transform.localPosition = new Vector3(ARROW_BUTTON_OFFSET, 0.0f, 0.0f);
		btnRight.SetActive(true);
		// Checked again because the flag may have been cleared while the assets loaded.
		if (shouldCreateLeftRightButtons)
		{
			ReactivateRLButtons();
		}
	}

	public virtual void SetAllowSliding(bool allowSlide)
	{
		allowSliding = allowSlide;
	}

	private Coroutine createLeftRightButtonsCoroutine = null;
	/// <summary>
	/// After this, UpdateUI no longer toggles the arrows, so they stay hidden.
	/// </summary>
	public void HideLeftRightButtons()
	{
		if (createLeftRightButtonsCoroutine != null)
		{
			StopCoroutine(createLeftRightButtonsCoroutine);
			createLeftRightButtonsCoroutine = null;
		}
		shouldCreateLeftRightButtons = false;
		if (leftButton != null)
			leftButton.gameObject.SetActive(false);
		if (rightButton != null)
			rightButton.gameObject.SetActive(false);
	}
	#endregion
	#region Methods to create and update slider
	/// Class that needs sliding function will inherit from this and call this one to update cards and slider bounds
	public void UpdateSlider()
	{
		/// Horizontal slider
		slider.SetUIBounds(0.0f, 0.0f, (cards.Count - 1) * CARD_OFFSET, 0.0f);
		// The page indicator is looked up once and cached.
		if (pageIndicator == null)
			pageIndicator = gameObject.GetComponentInChildren<CardSliderPageIndicator>();
		if(pageIndicator != null)
		{
			pageIndicator.Build(cards.Count, 1, 24);
		}
		bSliderUpdated = true;
	}
	#endregion
	/// 
	/// OnSliderEndDrag is called after the user releases the finger
	/// If the offset distance passes the PAGE_DRAG_THRESHOLD then
	/// it goes to previous card if offset is negative or next card if
	/// offset is positive, otherwise it changes back to original position
	/// The UpdateUI() will always be called no matter what the card index is
	///
	protected virtual void OnSliderEndDrag(Slider slider, Vector2 dragOffset)
	{
		// A drag no longer than the threshold snaps back to the current card. Dragging right
		// (positive x) goes to the previous card. At either end the index stays put.
		if (Mathf.Abs(dragOffset.x) > PAGE_DRAG_THRESHOLD)
		{
			if ( dragOffset.x > 0.0f && cardIndex > 0)
			{
				cardIndex--;
				NewPageActive(cardIndex);
				if (pageIndicator != null)
					pageIndicator.ChangePage(-1);
			}
			else if ( dragOffset.x < 0.0f && cardIndex < (cards.Count-1))
			{
				cardIndex++;
				NewPageActive(cardIndex);
				if (pageIndicator != null)
					pageIndicator.ChangePage(1);
			}
		}
		// This is always called so the slider snaps back even when the page did not change.
		UpdateUI(dragOffset);
	}

	/// 
	/// Slides the slider to the position of the active card.
	///
	IEnumerator SlideToPosition(Vector2 dragOffset)
	{
		// With sliding disabled the slider is not snapped and is not made slideable again.
		if (!allowSliding) yield break;
		// Wall-clock time is used. The slide lasts 1 / SLIDE_SPEED seconds, about 0.33 s at the
		// default 3.
		System.DateTime startTime = System.DateTime.Now;
		Vector3 currentPosition = slider.GetUIPos();

		while ((System.DateTime.Now - startTime).TotalSeconds < 1.0f / SLIDE_SPEED)
		{
			// The target is cardIndex * CARD_OFFSET to the left, e.g. card 2 lands at x = -3500.
			slider.SetUIPos(Vector3.Lerp(currentPosition, cardIndex * CARD_OFFSET * Vector3.left, Mathf.Clamp01((float)(System.DateTime.Now - startTime).TotalSeconds * SLIDE_SPEED)));
			yield return new WaitForEndOfFrame();
		}
		// The loop can end before the lerp reaches 1, so the exact target is set here.
		slider.SetUIPos(cardIndex * CARD_OFFSET * Vector3.left);
		// Re-checked because allowSliding can change during the slide.
		if (allowSliding)
			slider.SetSlideable(true);
	}
	/// 
	/// After change to new position, both left and right button should be reactivate to ensure it is clickable.
	/// UpdateUI() is called in OnSliderEndDrag
	///
	protected void UpdateUI(Vector2 dragOffset)
    {
		// The slider is locked so a new drag cannot fight the slide animation.
		if (allowSliding)
			slider.SetSlideable(false);
		StartCoroutine(SlideToPosition(dragOffset));

		if(shouldCreateLeftRightButtons)
		{
			ReactivateRLButtons();
		}
	}

	private void ReactivateRLButtons()
	{
		if (leftButton == null || rightButton == null)
			return;

		if (!allowSliding)
		{
			leftButton.gameObject.SetActive(false);  
			rightButton.gameObject.SetActive(false);  
			return;
		}

		// Each arrow is hidden at the end where there is no page to move to.
		if(cardIndex == 0)
		{
			leftButton.gameObject.SetActive(false);  
			rightButton.gameObject.SetActive(true);  
		}
		else if(cardIndex == cards.Count - 1)
		{
			leftButton.gameObject.SetActive(true);  
			rightButton.gameObject.SetActive(false);  
		}
		else
		{
			leftButton.gameObject.SetActive(true);  
			rightButton.gameObject.SetActive(true);  
		}
	}
		
	protected virtual void LeftButtonPressed()
	{
		// A press acts as a drag just past the threshold. Positive x moves to the previous card.
		OnSliderEndDrag(slider, new Vector2(PAGE_DRAG_THRESHOLD + 1.0f, 0.0f));
	}
	protected virtual void RightButtonPressed()
	{
		// Negative x moves to the next card.
		OnSliderEndDrag(slider, new Vector2(-PAGE_DRAG_THRESHOLD - 1.0f, 0.0f));
	}
	/// Optional function called when new card page is visited, derived class can call itself when need do things with new page
	protected virtual void NewPageActive(int pageNumber)
    {
    }
}
