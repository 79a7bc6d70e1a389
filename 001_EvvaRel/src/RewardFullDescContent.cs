using UnityEngine;

/// <summary>
/// Full description for redemption when awarded via slots, casino offer, or promotion
/// </summary>
public class RewardFullDescContent : MonoBehaviour
{
	const int const_SCROLLING_ELEMENT_Y_SPACING = 20;
	const int const_SCROLLING_INPUT_TEXT_SECTION_Y_SPACING = 50;

	tk2dTextMesh m_fullRewardDescText;
	HyperLinkText m_moreInfoLink;
	tk2dTextMesh m_moreInfoText;

	/// <summary>
	/// The Silder scrollable object that can be use to allow scrolling for this content.
	/// </summary>
	[SerializeField]
	Slider m_parentShellSlider;
	
	/// <summary>
	/// This offset item can be adjusted to accomodate content but still be able to scroll past to be at the center.
	/// </summary>
	[SerializeField]
	float UIBound_Offset = 150f;



	/// <summary>
	/// The child names must match the prefab, or the lookups throw.
	/// </summary>
	protected virtual void Awake()
	{
		// Full reward description
		m_fullRewardDescText = GameObjectUtils.GetChildGameObjectByName(gameObject, "FullRewardDescText").GetComponent<tk2dTextMesh>();

		// Hyper Link positions
		m_moreInfoLink = GameObjectUtils.GetChildGameObjectByName(gameObject, "NP-moreInfoLink").GetComponent<HyperLinkText>();

		m_moreInfoText = GameObjectUtils.GetChildGameObjectByName(gameObject, "MoreInfoText").GetComponent<tk2dTextMesh>();
	}
	
	public void DisplayMoreInfoSection(string moreInfoText, string linkLabel, string urlLink)
	{
		SetMoreInfoText(moreInfoText);
		SetMoreInfoHyperLink(linkLabel, urlLink);
		
		m_moreInfoText.gameObject.SetActive(true);
		m_moreInfoLink.gameObject.SetActive(true);

		// Only this call passes true, so auto-scroll starts only when the more-info section is
		// shown.
		UpdateSlideAreaLayout(true);
	}
	
	public void HideMoreInfoSection()
	{
		m_moreInfoText.gameObject.SetActive(false);
		m_moreInfoLink.gameObject.SetActive(false);
		
		UpdateSlideAreaLayout(false);
	}
		
	/// <summary>
	/// Set the text about where to find out more info.
	/// </summary>
	/// <param name="text">Provide the textual description. Normally from the server.</param> 
	private void SetMoreInfoText(string text)
	{
		tk2dTextMeshUtils.SetText(m_moreInfoText, text);
		// The layout here runs before the section is made active, so it is redone after
		// activation.
		UpdateSlideAreaLayout(false);
	}
	
	private void SetMoreInfoHyperLink(string linkLabel, string urlLink)
	{
		m_moreInfoLink.SetHyperLink(linkLabel, urlLink);
	}
	
	public void SetFullRewardDescriptionText(string text)
	{
		tk2dTextMeshUtils.SetText(m_fullRewardDescText, text);
		UpdateSlideAreaLayout(false);
	}

	/// <summary>
	/// Updates the size of the scrolling area based on its contents.
	/// </summary>
	public void UpdateSlideAreaLayout(bool isVisible)
	{
		Bounds fulLRewardDescBounds = GameObjectUtils.GetGameObjectBounds(m_fullRewardDescText.gameObject);

		// Get the height of the area that is visible.
		Vector3 sliderVisibleActionUiTop = m_parentShellSlider.gameObject.transform.TransformPoint(0, m_parentShellSlider.SliderCollider.center.y + (m_parentShellSlider.SliderCollider.size.y / 2f), 0);
		Vector3 sliderVisibleActionUiBottom = m_parentShellSlider.gameObject.transform.TransformPoint(0, m_parentShellSlider.SliderCollider.center.y - (m_parentShellSlider.SliderCollider.size.y / 2f), 0);
		float sliderVisibleHeight = Mathf.Abs(sliderVisibleActionUiTop[1] - sliderVisibleActionUiBottom[1]);
		
		// we are going to top align this text.
		if(m_moreInfoText.gameObject.activeInHierarchy)
		{
			// Hyper Link positions 
			Bounds moreInfoTextBounds = GameObjectUtils.GetGameObjectBounds(m_moreInfoLink.gameObject);
			Vector3 tempColliderPos = m_moreInfoLink.gameObject.transform.position;
			sliderVisibleActionUiBottom = m_fullRewardDescText.gameObject.transform.TransformPoint(0, fulLRewardDescBounds.center.y - fulLRewardDescBounds.extents.y - const_SCROLLING_ELEMENT_Y_SPACING, 0);
			m_moreInfoLink.gameObject.transform.position = new Vector3(tempColliderPos.x, sliderVisibleActionUiBottom[1], tempColliderPos.z);

			// About More text
			Bounds moreInfoTextHyperBounds = GameObjectUtils.GetGameObjectBounds(m_moreInfoText.gameObject);
			tempColliderPos = m_moreInfoText.gameObject.transform.position;
			sliderVisibleActionUiBottom = m_moreInfoLink.gameObject.transform.TransformPoint(0, moreInfoTextBounds.center.y - moreInfoTextBounds.extents.y - const_SCROLLING_ELEMENT_Y_SPACING, 0);
			m_moreInfoText.gameObject.transform.position = new Vector3(tempColliderPos.x, sliderVisibleActionUiBottom[1], tempColliderPos.z);

	        // The top removes the text's local y offset so heights are measured from the anchor.
	        sliderVisibleActionUiTop = m_fullRewardDescText.gameObject.transform.TransformPoint(0, (fulLRewardDescBounds.center.y + fulLRewardDescBounds.extents.y - m_fullRewardDescText.transform.localPosition.y), 0);
	        sliderVisibleActionUiBottom = m_moreInfoText.gameObject.transform.TransformPoint(0, moreInfoTextHyperBounds.center.y - moreInfoTextHyperBounds.size.y, 0);
		}
		else
		{
	        sliderVisibleActionUiTop = m_fullRewardDescText.gameObject.transform.TransformPoint(0, (fulLRewardDescBounds.center.y + fulLRewardDescBounds.extents.y - m_fullRewardDescText.transform.localPosition.y), 0);
	        // Without the more-info section, the bottom is the top plus the description's size and
	        // a 20-unit gap. Only the y part is used, since the height is an absolute difference.
	        sliderVisibleActionUiBottom = sliderVisibleActionUiTop + fulLRewardDescBounds.size + new Vector3(0,const_SCROLLING_ELEMENT_Y_SPACING,0);
		}

		float moreContentHeight = Mathf.Abs(sliderVisibleActionUiTop[1] - sliderVisibleActionUiBottom[1]);

		if (moreContentHeight <= sliderVisibleHeight)
		{
			m_parentShellSlider.SetSlideable(false);
		}
		else
		{
			/// On screen the menu is taller then view becomes slideable.
			float leftOffset = 0;
			m_parentShellSlider.SetUIAnchorPosition(new Vector3(0,0,0));
			// Resets this content's position before new scroll bounds are applied.
			transform.localPosition = new Vector3(leftOffset, 0, 0);
			m_parentShellSlider.SetUIAnchorPosition(new Vector3(0,0,0));
			// UIBound_Offset (150 by default) lets the content scroll past its end, for example a
			// 300 overflow gives a 450 range.
			m_parentShellSlider.SetUIBounds(0, 0, 0, (moreContentHeight - sliderVisibleHeight + UIBound_Offset));
			m_parentShellSlider.SetSlideable(true);
			
			if (isVisible)
			{
				m_parentShellSlider.autoScroll(new Vector3(0f, 40f, 0f), 1f, true);
			}
			else	
			{
				m_parentShellSlider.stopAutoScroll();
			}
		}
	}
}
