using UnityEngine;

/// <summary>
/// A tappable text label that either opens a URL or calls a callback when a press ends over its
/// collider.
/// </summary>
public class HyperLinkText : GuiWidgetBase
{

	[SerializeField]
	private string m_urlLink = string.Empty;             // if this link is specified, it will be used to open a standalone url
	
	private System.Action m_hyperLinkCallback;          // if this is set, this callback will be fired when the hyper link is pressed.

	private tk2dTextMesh m_linkText;
	private string m_storedLinkText = null;

	protected override void Awake()
	{
		base.Awake();

		m_linkText = GameObjectUtils.GetChildGameObjectByName(this.gameObject, "text").GetComponent<tk2dTextMesh>();

	}
	
	protected override void Start() 
	{
		base.Start();

		// Text set before Awake found the mesh was stored, and is applied here once.
		if (m_storedLinkText != null)
		{
			SetLinkText(m_storedLinkText);
			m_storedLinkText = null;
		}

	}

	private void OpenLink()
	{
		// A non-empty URL takes precedence over the callback.
		if (m_urlLink != null && m_urlLink != string.Empty)
		{
			// Open the Url
			Application.OpenURL(m_urlLink);
		}
		else if (m_hyperLinkCallback != null)
		{
			m_hyperLinkCallback();
		}
		else
		{
			PSLog.LogWarning(this, "No url or callback link set!");
		}
	}

	public void SetHyperLink(string textLabel, string urlLink)
	{
		SetLinkText(textLabel);
		SetLink(urlLink);
	}

	public void SetHyperLink(string textLabel, System.Action callback)
	{
		SetLinkText(textLabel);
		SetLinkCallback(callback);
	}

	/// <summary>
	/// Setting a URL clears the callback, and setting a callback clears the URL, so only one is
	/// ever active.
	/// </summary>
	public void SetLink(string urlLink)
	{
		m_urlLink = urlLink;
		m_hyperLinkCallback = null;
	}

	public void SetLinkCallback(System.Action callback)
	{
		m_hyperLinkCallback = callback;
		m_urlLink = string.Empty;
	}

	private void SetLinkText(string linkText)
	{
		if (m_linkText != null)
		{
			tk2dTextMeshUtils.SetText(m_linkText, linkText);
			UpdateColliderBounds();
		}
		else
		{
			// The mesh is not found yet, so the text is kept for Start.
			m_storedLinkText = linkText;
		}
	}

	/// <summary>
	/// Returns false while the tracked finger or mouse button is still down. Once it is released,
	/// the link opens only if the release point hits the collider.
	/// </summary>
	protected override bool HandlePress()
	{
		// If we're accepting input then handle our input event
		if(IsAcceptingInput)
		{
			// Setup our ray
			Vector3 touchPos = Vector3.zero;
			bool fingerDown = true;
			
			if (Input.multiTouchEnabled)
			{
				bool fingerFound = false;
				for (int i = 0; i < Input.touchCount; i++)
				{
					Touch t = Input.GetTouch(i);
					
					if (t.fingerId == fingerId)
					{
						touchPos = t.position;
						
						// A finger that has ended or been canceled counts as released, even though
						// its position was found.
						if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
						{
							fingerDown = false;
							break;
						}
						
						fingerFound = true;
					}
				}
				
				// If the tracked finger is no longer among the touches, it counts as released.
				if (!fingerFound)
				{
					fingerDown = false;
				}
			}
			else
			{
				if (!Input.GetMouseButton(0))
				{
					fingerDown = false;
				}
				touchPos = Input.mousePosition;
			}
			
			// Raycast our hit then see if we have a collider
			RaycastHit hit;
			bool hasCollider = ColliderHit(touchPos, out hit);
			
			// If the finger is down we're still touching, return false
			if(fingerDown) return false;
			
			// If we have a collider go ahead and fire our event
			if(hasCollider)
			{
				OpenLink();
			}
		}
		
		return true;
	}
}
