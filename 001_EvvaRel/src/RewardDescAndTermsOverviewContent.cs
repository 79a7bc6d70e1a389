/*
 * Fills in and lays out a reward overview panel. Awake looks up the text meshes and hyperlinks
 * under "CenteredAnchor/Content" and saves the content's starting local position, so it must run
 * before any setter. The setters fill in text and link callbacks. UpdateSlideAreaLayout first
 * recentres the content through CenterContent. It then compares the content height with the
 * visible height of the inspector-assigned parent slider, and either locks the slider or gives it
 * scroll bounds and starts or stops auto-scrolling.
 */
using UnityEngine;
using System;

/// <summary>
/// Script designed for the RewardMenu.
/// </summary>
public class RewardDescAndTermsOverviewContent : MonoBehaviour
{
	const int const_SCROLLING_ELEMENT_Y_SPACING = 15;
	const int const_SCROLLING_SECTION_Y_SPACING = 60;
	const int const_SCROLLING_INPUT_TEXT_SECTION_Y_SPACING = 50;
	/// <summary>
	/// Trimmed off the bottom of the visible height and added back in the size test. With unit
	/// scale and a 500 high collider, the visible height is 400: content 450 fits (450 &lt;= 500),
	/// while content 600 scrolls with bounds 600 - 400 = 200.
	/// </summary>
	const int const_SCROLL_BOTTOM_Y_OFFSET = 100;
	GameObject m_centeredContent;
	Vector3 m_centeredContent_Pos = Vector3.zero;
	tk2dTextMesh m_descBulletPoint;
	tk2dTextMesh m_rewardShortDescText; 
	HyperLinkText m_fullRewardDescLink;
	tk2dTextMesh m_redemptionTimeText;
	HyperLinkText m_rewardTermsAndConditionsLink;
	
	/// <summary>
	/// This Silder scrollable object can be use to in coordination with this object to allow scrolling.
	/// </summary>
	[SerializeField]
	Slider m_parentShellSlider;
	
	private void Awake()
	{
		m_centeredContent = GameObjectUtils.GetChildGameObjectByName(gameObject, "CenteredAnchor/Content");
		
		// Baseline that CenterContent resets to before measuring, so the layout does not drift.
		m_centeredContent_Pos = m_centeredContent.transform.localPosition;
		
		m_descBulletPoint = GameObjectUtils.GetChildGameObjectByName(gameObject, "CenteredAnchor/Content/Description/BulletPoint").GetComponent<tk2dTextMesh>();
					
		m_rewardShortDescText = GameObjectUtils.GetChildGameObjectByName(gameObject, "CenteredAnchor/Content/Description/RewardShortDescText").GetComponent<tk2dTextMesh>();
		
		m_fullRewardDescLink = GameObjectUtils.GetChildGameObjectByName(gameObject, "CenteredAnchor/Content/Description/NP-fullRewardDescLink").GetComponent<HyperLinkText>();
		
		m_redemptionTimeText = GameObjectUtils.GetChildGameObjectByName(gameObject, "CenteredAnchor/Content/Redemption/RedemptionPeriodText").GetComponent<tk2dTextMesh>();
	
		m_rewardTermsAndConditionsLink = GameObjectUtils.GetChildGameObjectByName(gameObject, "CenteredAnchor/Content/RewardTerms/NP-rewardTermsAndCondLink").GetComponent<HyperLinkText>();
	}
	
	public void SetRewardShortDescText(string text)
	{
		tk2dTextMeshUtils.SetText(m_rewardShortDescText, text);
	}
	
	public void SetFullRewardsDescCallback(Action callback)
	{
		m_fullRewardDescLink.SetLinkCallback(callback);
		
		// The bullet is placed from the short description's current bounds, so the short
		// description text should be set before this call.
		AdjustDescBulletPoint();
	}
	
	public void SetRedemptionTimeText(string text)
	{
		tk2dTextMeshUtils.SetText(m_redemptionTimeText, text);
	}
	
	public void SetRewardTermsAndConditionsCallback(Action callback)
	{
		m_rewardTermsAndConditionsLink.SetLinkCallback(callback);
	}
	
	private void AdjustDescBulletPoint()
	{
		// Keeps the bullet's x and z and sets its local y to the top edge (centre plus half
		// height) of the short description bounds.
		Bounds shortTextBounds = GameObjectUtils.GetGameObjectBounds(m_rewardShortDescText.gameObject);
		Vector3 tempLocalPos = m_descBulletPoint.transform.localPosition;
		
		m_descBulletPoint.transform.localPosition = new Vector3(tempLocalPos.x, shortTextBounds.center.y + (shortTextBounds.size.y/2f), tempLocalPos.z);
	}
	 
	public void CenterContent()
	{
		m_centeredContent.transform.localPosition = m_centeredContent_Pos;
		// Measured after the reset, so the bounds centre reflects only the content's own layout.
		Bounds contentBounds = GameObjectUtils.GetGameObjectBounds(m_centeredContent);
	
		// Moves the content by its bounds centre, measured from the position saved in Awake,
		// so repeated calls do not add up.
		m_centeredContent.transform.localPosition = m_centeredContent_Pos - new Vector3(0, contentBounds.center.y, 0);		
	}
	
	public void UpdateSlideAreaLayout(bool isVisible)
	{
		
		CenterContent();
		
		// Measured after centring, because centring moves the content but its height stays the
		// same.
		Bounds contentBounds = GameObjectUtils.GetGameObjectBounds(m_centeredContent.gameObject);
		
		// Get the height of the area that is visible.
		Vector3 sliderVisibleActionUiTop = m_parentShellSlider.gameObject.transform.TransformPoint(0, m_parentShellSlider.SliderCollider.center.y + (m_parentShellSlider.SliderCollider.size.y / 2.0f), 0);
		Vector3 sliderVisibleActionUiBottom = m_parentShellSlider.gameObject.transform.TransformPoint(0, m_parentShellSlider.SliderCollider.center.y - (m_parentShellSlider.SliderCollider.size.y / 2.0f) + const_SCROLL_BOTTOM_Y_OFFSET , 0);
		float sliderVisibleHeight = Mathf.Abs(sliderVisibleActionUiTop[1] - sliderVisibleActionUiBottom[1]);
		float moreContentHeight = contentBounds.size.y;
		
		// When the content fits, the slider is only locked, and its earlier anchor and bounds are
		// left as they were.
		if(moreContentHeight <= sliderVisibleHeight + const_SCROLL_BOTTOM_Y_OFFSET)
		{
			m_parentShellSlider.SetSlideable(false);
		}
		else
		{
			/// On screen the menu is taller then view becomes slideable.
			m_parentShellSlider.SetUIAnchorPosition(new Vector3(0,0,0));
			m_parentShellSlider.SetUIBounds(0, 0, 0, (moreContentHeight - sliderVisibleHeight));
			m_parentShellSlider.SetSlideable(true);
			
			// Auto-scroll is only started or stopped when the content overflows; a panel that fits
			// never auto-scrolls.
			if (isVisible)
			{
				m_parentShellSlider.autoScroll(new Vector3(0f, 40f, 0f), 2f, true);
			}
			else	
			{
				m_parentShellSlider.stopAutoScroll();
			}
		}		
	}
}
