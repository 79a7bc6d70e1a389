using UnityEngine;

public class RewardTermsContent : MonoBehaviour
{
	/// <summary>
	/// Gap left between the bottom of the terms text and the top of the link below it, in the text
	/// mesh's local units.
	/// </summary>
	private const int const_SCROLLING_ELEMENT_Y_SPACING = 20;

	private tk2dTextMesh m_rewardTermsText;
	private HyperLinkText m_myVEGASTermsAndConditionsLink;
	[SerializeField] private Slider m_parentShellSlider;
	private float m_scrollSize;

	protected virtual void Awake()
	{
		m_rewardTermsText = GameObjectUtils.GetChildGameObjectByName(gameObject, "RewardTermsText").GetComponent<tk2dTextMesh>();
		m_myVEGASTermsAndConditionsLink = GameObjectUtils.GetChildGameObjectByName(gameObject, "NP-myVEGASTermsAndCondLink").GetComponent<HyperLinkText>();
	}

	public void SetRewardTermsText(string text)
	{
		tk2dTextMeshUtils.SetText(m_rewardTermsText, text);

		UpdateSlideAreaLayout(false);
	}

	/// <summary>
	/// Lays the link out under the terms text and either locks the slider or sizes it to the
	/// overflow. Call again whenever the terms text changes, since the link and scroll size are
	/// derived from its bounds.
	/// </summary>
	public void UpdateSlideAreaLayout(bool isVisible)
	{
		Bounds rewardTermsBounds = GameObjectUtils.GetGameObjectBounds(m_rewardTermsText.gameObject);

		// Compute parent shell frame size and store Y-values
		Vector3 contentFrameTopWorldPos = m_parentShellSlider.gameObject.transform.TransformPoint(0, m_parentShellSlider.SliderCollider.center.y + m_parentShellSlider.SliderCollider.size.y / 2, 0);
		Vector3 contentFrameBottomWorldPos = m_parentShellSlider.gameObject.transform.TransformPoint(0, m_parentShellSlider.SliderCollider.center.y - m_parentShellSlider.SliderCollider.size.y / 2, 0);
		// Height of the visible frame taken from the slider collider in world space; content no
		// taller than this needs no scrolling.
		float outSlideZoneSize = Mathf.Abs(contentFrameTopWorldPos.y - contentFrameBottomWorldPos.y);

		// Compute size of AutoScroll, needs to between T&C top and Hyperlink Bottom (world space)
		// @NOTE: Don't need to update T&C Hyperlink bounds, those aren't expected to change
		Bounds hyperlinkBounds = GameObjectUtils.GetGameObjectBounds(m_myVEGASTermsAndConditionsLink.gameObject);
		Vector3 originalHyperLinkWorldPos = m_myVEGASTermsAndConditionsLink.gameObject.transform.position;

		// Update T&C Hyperlink to inline below T&C Text
		Vector3 tcTextBottomWorldPos = m_rewardTermsText.gameObject.transform.TransformPoint(0, rewardTermsBounds.center.y - rewardTermsBounds.extents.y - const_SCROLLING_ELEMENT_Y_SPACING, 0);
		// Only Y moves, so the link keeps its designed X and depth while following the text as it
		// grows or shrinks.
		m_myVEGASTermsAndConditionsLink.gameObject.transform.position = new Vector3(originalHyperLinkWorldPos.x, tcTextBottomWorldPos.y, originalHyperLinkWorldPos.z);

		// Compare in world space, top of T&C
		Vector3 rewardTermsBoundsTopWorldPos = m_rewardTermsText.gameObject.transform.TransformPoint(0, rewardTermsBounds.center.y + rewardTermsBounds.extents.y - m_rewardTermsText.transform.localPosition.y, 0);

		// compare in world space, bottom of Hyperlink
		Vector3 hyperlinkBottomWorldPos = m_myVEGASTermsAndConditionsLink.gameObject.transform.TransformPoint(0, hyperlinkBounds.center.y - hyperlinkBounds.size.y, 0);
		// The scroll size spans the top of the terms text to the bottom of the link, so both
		// scroll as one block.
		m_scrollSize = Mathf.Abs(rewardTermsBoundsTopWorldPos.y - hyperlinkBottomWorldPos.y);

		// Disable slider if out of slide bounds, otherwise, update slider size and reposition scroll area, set AutoScroll
		if( m_scrollSize <= outSlideZoneSize )
		{
			m_parentShellSlider.SetSlideable(false);
		}
		else
		{
			float slidingContentFrameBottomLocalPos = 0;

			Vector3 cachedUIPos = new Vector3(0, 0, 0);
			m_parentShellSlider.SetUIAnchorPosition(cachedUIPos);
			transform.localPosition = new Vector3(slidingContentFrameBottomLocalPos, 0, 0);
			// The scroll range is only the overflow: with a scroll size of 500 and a frame of 300,
			// the content can slide by 200.
			m_parentShellSlider.SetUIBounds(0, 0, 0, (m_scrollSize - outSlideZoneSize));
			m_parentShellSlider.SetSlideable(true);

			// Auto-scroll starts only when the caller says the content is showing; otherwise any
			// running scroll is stopped.
			if( isVisible )
			{
				// This scroll-speed looks visually nice because it's the same speed as the pick list when you tilt
				m_parentShellSlider.autoScroll(new Vector3(0, 40, 0), 1.0f, true);
			}
			else
			{
				m_parentShellSlider.stopAutoScroll();
			}
		}
	}
}
