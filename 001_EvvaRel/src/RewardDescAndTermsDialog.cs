using UnityEngine;
using System.Collections;

/// <summary>
/// Dialog that displays terms and conditions, and where to find out more info, about a reward option.
/// Used for purchase a reward confirm and spin awarded reward claim process.
/// </summary>
public class RewardDescAndTermsDialog : Dialog
{
	const int const_SCROLLING_ELEMENT_Y_SPACING = 20;

	const int const_SCROLLING_INPUT_TEXT_SECTION_Y_SPACING = 50;

	/// <summary>
	/// The slider making up the scrolling area. Set through the inspector.
	/// </summary>
	[SerializeField]
	Slider m_slider;

	/// <summary>
	/// A game object that contains all the game objects that make of UI stuff that is scoolable.
	/// </summary>
	GameObject m_sliderUiObj;

	/// <summary>
	/// The <c>tk2dTextMesh</c> component holding the rewards text description.
	/// This text come from the server and describes each reward option.
	/// </summary>
	tk2dTextMesh m_rewardDescText;
	/// <summary>
	/// Holds text passed in before Awake has found the text mesh; Start applies it and then clears
	/// it.
	/// </summary>
	string m_storedRewardDescText;

	/// <summary>
	/// The <c>tk2dTextMesh</c> component holding the rewards text terms and condition.
	/// This text come from the server and describes each reward options.
	/// </summary>
	tk2dTextMesh m_rewardTermsText;
	string m_storedRewardTermsText;

	/// <summary>
	/// The <c>tk2dTextMesh</c> component holding text about where to find out more info.
	/// This text come from the server.
	/// </summary>
	tk2dTextMesh m_moreInfoText;
	string m_storedMoreInfoText;

	/// <summary>
	/// The <c>HyperLinkText</c> component holding the hyper link to where to find out more info.
	/// This link come from the server.
	/// </summary>
	HyperLinkText m_moreInfoLink;
	/// <summary>
	/// The URL and label are stored only when the link component is not yet found, and are applied
	/// by DisplayMoreInfoSection in Start.
	/// </summary>
	string m_storedMoreInfoLinkUrl;
	string m_storedMoreInfoLinkText;

	/// <summary>
	/// The <c>HyperLinkText</c> component holding the hyper link to the full my vegas terms of service.
	/// </summary>
	HyperLinkText m_fullMyVegasTermsLink;

	/// <summary>
	/// The <c>tk2dTextMesh</c> component holding the name of the selected reward.
	/// </summary>
	tk2dTextMesh m_rewardNameText;
	string m_storedRewardNameText;

	/// <summary>
	/// The <c>tk2dTextMesh</c> component holding the location of the selected reward.
	/// </summary>
	tk2dTextMesh m_rewardLocationText;
	string m_storedRewardLocationText;

	/// <summary>
	/// A game object holding the checkbox that allow the user to agree to the terms.
	/// </summary>
	GameObject m_acceptTermsObj;

	/// <summary>
	/// A <c>GameObjectCheckbox</c> component that allow the user to agree to the terms.
	/// </summary>
	GameObjectCheckbox m_acceptTermsCheckbox;

	/// <summary>
	/// A game object that tells you what your current level is at currently.
	/// This object normally routinly gets disabled.
	/// </summary>
	GameObject m_levelLockInfoObj;

	/// <summary>
	/// A VIPIcon component that tells you your current level.
	/// </summary>
	VIPIcon m_levelLockIcon;

	/// <summary>
	/// ScalingButton component the dialog players use to advance.
	/// </summary>
	ScalingButton m_nextButton;
	
	/// <summary>
	/// stores passed in next button text until m_nextButton is instantiated
	/// </summary>
	string m_storedNextButtonText;

	/// <summary>
	/// stores passed in next button delegate until m_nextButton is instantiated
	/// </summary>
	BaseButton.ButtonHandlerDelegate m_storedNextButtonDelegate;

	/// <summary>
	/// Every lookup below throws if the named child or component is missing, so these names must
	/// match the prefab hierarchy.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// Our dialog components
		m_rewardNameText = GameObjectUtils.GetChildGameObjectByName(BodyObject, "RewardNameText").GetComponent<tk2dTextMesh>();
		m_rewardLocationText = GameObjectUtils.GetChildGameObjectByName(BodyObject, "RewardLocationText").GetComponent<tk2dTextMesh>();

		// Button stuff
		m_nextButton = GameObjectUtils.GetChildGameObjectByName(BodyObject, "NP-nextButton").GetComponent<ScalingButton>();

		// Our accept terms checkbox
		m_acceptTermsObj	   = GameObjectUtils.GetChildGameObjectByName(BodyObject, "AcceptTerms");
		m_acceptTermsCheckbox  = GameObjectUtils.GetChildGameObjectByName(m_acceptTermsObj, "NP-acceptTermsCheckbox").GetComponent<GameObjectCheckbox>();

		// Our level checker
		m_levelLockInfoObj		= GameObjectUtils.GetChildGameObjectByName(BodyObject, "LevelLockInfo");
		m_levelLockIcon			= GameObjectUtils.GetChildGameObjectByName(m_levelLockInfoObj, "VIPIcon").GetComponent<VIPIcon>();

		// Our slider
		GameObject slideItems  = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerTextScrollArea");
		m_slider = GameObjectUtils.GetChildGameObjectByName(slideItems, "Slider").GetComponent<Slider>();
		// The scrolling children live under Slider/anchor/ui, and this object is toggled to
		// rebuild the mask state.
		m_sliderUiObj = GameObjectUtils.GetChildGameObjectByName(GameObjectUtils.GetChildGameObjectByName(m_slider.gameObject, "anchor"), "ui");

		// Our slider components.
		m_rewardDescText = GameObjectUtils.GetChildGameObjectByName(m_sliderUiObj, "RewardDescText").GetComponent<tk2dTextMesh>();

		m_rewardTermsText	= GameObjectUtils.GetChildGameObjectByName(m_sliderUiObj, "RewardTermsText").GetComponent<tk2dTextMesh>();

		m_moreInfoText = GameObjectUtils.GetChildGameObjectByName(m_sliderUiObj, "MoreInfoText").GetComponent<tk2dTextMesh>();
		// The more-info text and link start hidden, so the layout takes the shorter branch until
		// DisplayMoreInfoSection is called.
		m_moreInfoText.gameObject.SetActive(false);

		m_moreInfoLink = GameObjectUtils.GetChildGameObjectByName(m_sliderUiObj, "NP-moreInfoLink").GetComponent<HyperLinkText>();
		m_moreInfoLink.gameObject.SetActive(false);

		m_fullMyVegasTermsLink = GameObjectUtils.GetChildGameObjectByName(m_sliderUiObj, "NP-fullMyVegasTermsLink").GetComponent<HyperLinkText>();
		m_fullMyVegasTermsLink.SetHyperLink("rewards.example/terms-of-service", "http://www.rewards.example/terms-of-service");
	}

	/// <summary>
	/// The next button starts disabled and is enabled only by the terms checkbox or by
	/// SetLevelLockInfo.
	/// </summary>
	protected override void Start()
	{
		// Make sure the next button sate
		m_nextButton.SetButtonEnabled(false);

		// hook to terms checkbox so we can enable the next button
		m_acceptTermsCheckbox.OnCheckboxModifiedEvent += OnTermsAcceptCheckboxModified;

		// Do our stored delayed delegates.
    	if(m_storedNextButtonDelegate != null) SetOnNextButtonPressedEvent(m_storedNextButtonDelegate);
		
    	if(m_storedNextButtonText != null) SetNextButtonText(m_storedNextButtonText);

		if( m_storedRewardDescText != null) SetRewardDescriptionText(m_storedRewardDescText);
		if( m_storedRewardTermsText != null) SetRewardTermsText(m_storedRewardTermsText);
		if( m_storedRewardNameText != null) SetRewardNameText(m_storedRewardNameText);
		if( m_storedRewardLocationText != null) SetRewardLocationText(m_storedRewardLocationText);

		// The more-info section is replayed only when its text was stored, which is the trigger
		// that shows it.
		if (m_storedMoreInfoText != null) DisplayMoreInfoSection(m_storedMoreInfoText, m_storedMoreInfoLinkText, m_storedMoreInfoLinkUrl);
		UpdateDialogLayout();

		// message verts use a mask inside the UiBounderBox component, to alter the mask settings, disable this object
		m_sliderUiObj.SetActive(false);

		base.Start();
	}

	protected override IEnumerator coAnimateIn()
	{
		// The mask must exist before the open animation runs, so it is created first.
		yield return StartCoroutine(coCreateDialogMasks());
		yield return StartCoroutine(Base_Dialog_coAnimateIn());
	}
	
	protected IEnumerator coCreateDialogMasks()
	{	
		// The body is hidden and set to full scale so the mask is measured at real size. It is
		// reset to zero scale afterwards so the open animation starts from nothing.
		bodyTransform.gameObject.SetActive(false);

		bodyTransform.localScale = Vector3.one;

		GameObject innerTextBackgroundGO = GameObjectUtils.GetChildGameObjectByName(BodyObject, "InnerTextScrollArea/InnerTextBackground");
		DialogMask mask = innerTextBackgroundGO.AddComponent<DialogMask>();
		
		// A new DialogMask is added on each call, so every animate-in adds another one.
		yield return StartCoroutine(mask.coCreate(DialogMask.AnchorType.DIALOG));
		
		bodyTransform.localScale = Vector3.zero;

		bodyTransform.gameObject.SetActive(true);
	}

	public override void OnAnimateInComplete()
	{
		// message verts use a mask inside the UiBounderBox component, to alter the mask settings, disable this object
		m_sliderUiObj.SetActive(true);

		base.OnAnimateInComplete();
	}
    
    public override void OnDeactivated(bool playCloseAnimation)
    {
    	// message verts use a mask inside the UiBounderBox component, to alter the mask settings, disable this object
        m_sliderUiObj.SetActive(false);
        
		base.OnDeactivated(playCloseAnimation);
    }

    /// <summary>
    /// A checkbox change is handled like any other input change, so the button state always follows
    /// IsChecked.
    /// </summary>
    private void OnTermsAcceptCheckboxModified(CheckboxBase checkbox)
	{
		ValidateDataInput();
	}

	/// <summary>
	/// Allow use to attach a function handler to the next button click.
	/// </summary>
	/// <param name="pressDelegate">a method to run when the next button is clicked.</param> 
	public void SetOnNextButtonPressedEvent(BaseButton.ButtonHandlerDelegate pressDelegate)
	{
		// Before Awake the delegate is only stored. Afterwards earlier handlers are cleared, so
		// only one handler is ever attached.
		if (null == m_nextButton)
			m_storedNextButtonDelegate = pressDelegate;
		else
		{
			m_nextButton.ClearButtonPressedEvent();
	    	m_nextButton.ButtonPressedEvent += pressDelegate;
	    	m_storedNextButtonDelegate = null;
    	}
	}
	
	/// <summary>
	/// Sets reward's short description.
	/// </summary>
	/// <param name="text">Provide the textual description. Normally from the server.</param> 
	public void SetRewardDescriptionText(string text)
	{
 		// Each text setter redoes the scroll layout, because its height moves everything below it.
 		if (null == m_rewardDescText)
			m_storedRewardDescText = text;
		else
		{
			tk2dTextMeshUtils.SetText(m_rewardDescText, text);
			m_storedRewardDescText = null;
			UpdateSlideAreaLayout();
		}
	}

	/// <summary>
	/// Set the reward's full description, also known as a term.
	/// </summary>
	/// <param name="text">Provide the textual description. Normally from the server.</param> 
	public void SetRewardTermsText(string text)
	{
 		if (null == m_rewardTermsText)
			m_storedRewardTermsText = text;
		else
		{
			tk2dTextMeshUtils.SetText(m_rewardTermsText, text);
			m_storedRewardTermsText = null;
			UpdateSlideAreaLayout();
		}
	}

	/// <summary>
	/// Set the reward's name.
	/// </summary>
	/// <param name="text">The selected reward's name. Normally from the server.</param> 
	public void SetRewardNameText(string text)
	{
 		if (null == m_rewardNameText)
			m_storedRewardNameText = text;
		else
		{
			tk2dTextMeshUtils.SetText(m_rewardNameText, text);
			m_storedRewardNameText = null;
		}
	}
	
	/// <summary>
	/// Set the reward's location. The text will be ignore if the reward is sent to casino.
	/// </summary>
	/// <param name="text">The selected reward's location. Normally from the server.</param> 
	public void SetRewardLocationText(string text)
	{
 		if (null == m_rewardLocationText)
			m_storedRewardLocationText = text;
		else
		{
			tk2dTextMeshUtils.SetText(m_rewardLocationText, text);
			m_storedRewardLocationText = null;
		}
	}

	/// <summary>
	/// Sets text shown on the ScalingButton users will hit to agree to the represented terms and conditions
	/// </summary>
	/// <param name="text">text for button</param> 
	public void SetNextButtonText(string text)
	{
 		if (null == m_nextButton)
			m_storedNextButtonText = text;
		else
		{
			m_nextButton.SetButtonText(text);
			m_storedNextButtonText = null;
		}
	}
	
	public void DisplayMoreInfoSection(string moreInfoText, string linkLabel, string urlLink)
	{
		SetMoreInfoText(moreInfoText);
		SetMoreInfoHyperLink(linkLabel, urlLink);
		if (null == m_moreInfoText || null == m_moreInfoLink) return;

		m_moreInfoText.gameObject.SetActive(true);
		m_moreInfoLink.gameObject.SetActive(true);

		UpdateSlideAreaLayout();
	}	
	
	public void HideMoreInfoSection()
	{
		m_moreInfoText.gameObject.SetActive(false);
		m_moreInfoLink.gameObject.SetActive(false);

		UpdateSlideAreaLayout();
	}

	/// <summary>
	/// This runs before the section is shown, so the link is set while the component is still
	/// inactive.
	/// </summary>
	private void SetMoreInfoHyperLink(string linkLabel, string urlLink)
	{
 		if (null == m_moreInfoLink)
		{	
			m_storedMoreInfoLinkText = linkLabel;
			m_storedMoreInfoLinkUrl = urlLink;
		}
		else
		{
			m_moreInfoLink.SetHyperLink(linkLabel, urlLink);
		}
	}

	private void SetMoreInfoText(string text)
	{
		if (null == m_moreInfoText)
		{
			m_storedMoreInfoText = text;
		}
		else
		{
			tk2dTextMeshUtils.SetText(m_moreInfoText, text);
		}
	}

	/// <summary>
	/// Event handler for the InputTextfield component.
	/// </summary>
	/// <param name="textfield">Which textfield changed.</param>
	private void OnTextfieldModified(InputTextfield textfield)
	{
		ValidateDataInput();
	}

	/// <summary>
	/// Ensures that the data the user provided is not too short or too long.
	/// Will activate the submit button if the users passes the validation.
	/// </summary>
	void ValidateDataInput()
	{
		if(m_acceptTermsCheckbox.IsChecked)
			m_nextButton.SetButtonEnabled(true);
		else
			m_nextButton.SetButtonEnabled(false);
	}

	/// <summary>
	/// Updates the size of the scrolling area based on its contents.
	/// </summary>
	void UpdateDialogLayout()
	{
		UpdateSlideAreaLayout();
	}
	
	/// <summary>
	/// Updates the size of the scrolling area based on its contents.
	/// </summary>
	void UpdateSlideAreaLayout()
	{
		// Get the height of the area that is visible.
		Bounds rewardDescBounds = GameObjectUtils.GetGameObjectBounds(m_rewardDescText.gameObject);
		// The visible height is the slider collider's height in world space.
		Vector3 sliderVisibleActionUiTop = m_slider.gameObject.transform.TransformPoint(0, m_slider.SliderCollider.center.y + (m_slider.SliderCollider.size.y / 2f), 0);
		Vector3 sliderVisibleActionUiBottom = m_slider.gameObject.transform.TransformPoint(0, m_slider.SliderCollider.center.y - (m_slider.SliderCollider.size.y / 2f), 0);
		float sliderVisibleHeight = Mathf.Abs(sliderVisibleActionUiTop[1] - sliderVisibleActionUiBottom[1]);
		Bounds rewardTmAndCondBounds;

		// we are going to top align this text.
		if(m_moreInfoText.gameObject.activeInHierarchy)
		{
			// Hyper Link positions
			Bounds moreInfoTextBounds = GameObjectUtils.GetGameObjectBounds(m_moreInfoLink.gameObject);
			Vector3 tempColliderPos = m_moreInfoLink.gameObject.transform.position;
			sliderVisibleActionUiBottom = m_rewardDescText.gameObject.transform.TransformPoint(0, rewardDescBounds.center.y - rewardDescBounds.extents.y - const_SCROLLING_ELEMENT_Y_SPACING, 0);
			m_moreInfoLink.gameObject.transform.position = new Vector3(tempColliderPos.x, sliderVisibleActionUiBottom[1], tempColliderPos.z);

			// About More text
			Bounds tosCopyBounds = GameObjectUtils.GetGameObjectBounds(m_moreInfoText.gameObject);
			tempColliderPos = m_moreInfoText.gameObject.transform.position;
			sliderVisibleActionUiBottom = m_moreInfoLink.gameObject.transform.TransformPoint(0, moreInfoTextBounds.center.y - moreInfoTextBounds.extents.y - const_SCROLLING_ELEMENT_Y_SPACING, 0);
			m_moreInfoText.gameObject.transform.position = new Vector3(tempColliderPos.x, sliderVisibleActionUiBottom[1], tempColliderPos.z);

			// Reward Terms positions
			rewardTmAndCondBounds = GameObjectUtils.GetGameObjectBounds(m_rewardTermsText.gameObject);
			tempColliderPos = m_rewardTermsText.gameObject.transform.position;
			sliderVisibleActionUiBottom = m_moreInfoText.gameObject.transform.TransformPoint(0, tosCopyBounds.center.y - tosCopyBounds.extents.y - const_SCROLLING_ELEMENT_Y_SPACING, 0);
			m_rewardTermsText.gameObject.transform.position = new Vector3(tempColliderPos.x, sliderVisibleActionUiBottom[1], tempColliderPos.z);
		}
		else
		{
			rewardTmAndCondBounds = GameObjectUtils.GetGameObjectBounds(m_rewardTermsText.gameObject);
			Vector3 tempColliderPos = m_rewardTermsText.gameObject.transform.position;
			sliderVisibleActionUiBottom = m_rewardDescText.gameObject.transform.TransformPoint(0, rewardDescBounds.center.y - rewardDescBounds.extents.y - const_SCROLLING_ELEMENT_Y_SPACING, 0);
			m_rewardTermsText.gameObject.transform.position = new Vector3(tempColliderPos.x, sliderVisibleActionUiBottom[1], tempColliderPos.z);
		}

		Bounds tosLinkBounds = GameObjectUtils.GetGameObjectBounds(m_fullMyVegasTermsLink.gameObject);
		Vector3 tosLinkBoundsColliderPos = m_fullMyVegasTermsLink.gameObject.transform.position;
		sliderVisibleActionUiBottom = m_rewardTermsText.gameObject.transform.TransformPoint(0, rewardTmAndCondBounds.center.y - rewardTmAndCondBounds.extents.y, 0);
		m_fullMyVegasTermsLink.gameObject.transform.position = new Vector3(tosLinkBoundsColliderPos.x, sliderVisibleActionUiBottom[1], tosLinkBoundsColliderPos.z);

		// The content top subtracts the description's local y so the total height is measured from
		// the anchor and not from the text's offset.
		sliderVisibleActionUiTop = m_rewardDescText.gameObject.transform.TransformPoint(0, rewardDescBounds.center.y + rewardDescBounds.extents.y - m_rewardDescText.transform.localPosition.y, 0);
		// The full size is subtracted here, not the half-extent, so the measured bottom lies half
		// the link's height below its real bottom.
		sliderVisibleActionUiBottom = m_fullMyVegasTermsLink.gameObject.transform.TransformPoint(0, tosLinkBounds.center.y - tosLinkBounds.size.y, 0);
		float moreContentHeight = Mathf.Abs(sliderVisibleActionUiTop[1] - sliderVisibleActionUiBottom[1]);
		
		// Scrolling is turned off when all content fits. Otherwise the scroll range is the
		// overflow; for example, 900 units of content in a 600-unit view gives a range of 300.
		if (moreContentHeight <= sliderVisibleHeight)
		{
			m_slider.SetSlideable(false);
		}
		else
		{
			/// On screen the menu is taller then view becomes slideable.
			m_slider.SetUIAnchorPosition(new Vector3(0,0,0));
			m_slider.SetUIBounds(0, 0, 0, (moreContentHeight - sliderVisibleHeight));
			m_slider.SetSlideable(true);
		}
	}

	/// <summary>
	/// Determines if user is able to see this content. Unlocks the ui if the user is able to see it.
	/// </summary>
	/// <param name="isUnlockedForPlayer">True if the player can see this content.</param>
	/// <param name="levelUnlocks">What level this content is unlocked at.</param>	
	public void SetLevelLockInfo(bool isUnlockedForPlayer, int levelUnlocks)
	{
		if(isUnlockedForPlayer)
		{
			m_levelLockInfoObj.SetActive(false);
			// Unlocking enables the next button only when the terms box is ticked.
			ValidateDataInput();
			m_acceptTermsObj.SetActive(true);
		}
		else
		{
			m_acceptTermsObj.SetActive(false);
			m_nextButton.SetButtonEnabled(false);
			m_levelLockInfoObj.SetActive(true);
			m_levelLockIcon.SetLevel(levelUnlocks);
		}
	}
}
