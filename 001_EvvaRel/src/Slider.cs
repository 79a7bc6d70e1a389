using System;
using UnityEngine;

/// <summary>
/// Drag-to-scroll area: a pointer pressed on the slider's collider and moved drags the content
/// (the "ui" transform under the "anchor" transform) along the enabled axes, inside the bounds
/// set by SetUIBounds (the content moves left and up from its start, by at most maxX and maxY).
/// Vertically it may stretch maxStretchY past a bound while dragged; on release it settles back.
/// </summary>
public class Slider : MonoBehaviour
{
	public delegate void SliderHandlerDelegate(Slider slider);
	public delegate void SliderPositionHandlerDelegate(Slider slider, Vector2 dragOffset);
	public delegate void SliderMovingHandlerDelegate(Vector3 newPos, Vector3 oldPos);

	public event SliderHandlerDelegate startDragEvent;
	public event SliderPositionHandlerDelegate draggingEvent;
	public event SliderPositionHandlerDelegate endDragEvent;
	public event SliderHandlerDelegate notDraggingEvent;
	public event SliderMovingHandlerDelegate OnSliderMovingEvent;

	public bool horizontalEnabled = true;
	public bool verticalEnabled = true;
	public float maxStretchY = 0f;
	public bool slideIfFullyVisible = false;
	public BoxCollider sliderCollider;

	protected Transform uiAnchor;
	protected Transform uiTransform;

	private bool slideable = true;
	private bool interactionEnabled = true;
	private float minX, minY, maxX, maxY;
	private bool dragging;
	private Vector3 dragStartMouse;
	private Vector3 dragStartPos;
	private Vector3 lastUIPos;
	private Vector3 autoScrollSpeed;
	private float autoScrollDelay;
	private bool autoScrollStopAtBounds;
	private bool autoScrolling;

	public BoxCollider SliderCollider
	{
		get { return sliderCollider; }
	}

	protected virtual void Awake()
	{
		FindParts();
		lastUIPos = uiTransform.localPosition;
	}

	/// <summary>
	/// Finds the "anchor" and "ui" transforms and the collider. The owner's Awake (PopSlideItem) may place the
	/// anchor before this slider's own Awake has run, so the parts are also found on that first use.
	/// </summary>
	void FindParts()
	{
		if (uiAnchor == null)
		{
			uiAnchor = transform.Find("anchor");
			if (uiAnchor == null)
			{
				uiAnchor = transform;
			}
		}
		if (uiTransform == null)
		{
			uiTransform = uiAnchor.Find("ui");
			if (uiTransform == null)
			{
				uiTransform = new GameObject("ui").transform;
				uiTransform.parent = uiAnchor;
				uiTransform.localPosition = Vector3.zero;
				uiTransform.localScale = Vector3.one;
			}
		}
		if (sliderCollider == null)
		{
			sliderCollider = GetComponentInChildren<BoxCollider>();
		}
	}

	/// <summary>
	/// Uses the given transforms instead of the "anchor", "ui" and collider children.
	/// </summary>
	public void setTransforms(Transform anchor, Transform ui, Transform collider)
	{
		uiAnchor = anchor;
		uiTransform = ui;
		if (collider != null)
		{
			sliderCollider = collider.GetComponent<BoxCollider>();
			if (sliderCollider == null)
			{
				sliderCollider = collider.gameObject.AddComponent<BoxCollider>();
			}
		}
		lastUIPos = uiTransform.localPosition;
	}

	public void SetSlideable(bool isSlideable)
	{
		slideable = isSlideable;
		if (!slideable && dragging)
		{
			ForceEndDrag();
		}
	}

	public bool CanSlideIfFullyVisible()
	{
		return slideIfFullyVisible;
	}

	public bool IsInteractionEnabled()
	{
		return interactionEnabled;
	}

	public void SetInteractionEnabled(bool isEnabled)
	{
		interactionEnabled = isEnabled;
		if (!isEnabled && dragging)
		{
			ForceEndDrag();
		}
	}

	public bool IsDragging()
	{
		return dragging;
	}

	public void SetUIBounds(float minX, float minY, float maxX, float maxY)
	{
		this.minX = minX;
		this.minY = minY;
		this.maxX = maxX;
		this.maxY = maxY;
	}

	public void SetUIAnchorPosition(Vector3 position)
	{
		FindParts();
		uiAnchor.localPosition = position;
	}

	public Transform GetUITransform()
	{
		FindParts();
		return uiTransform;
	}

	public Vector3 GetUIPos()
	{
		return uiTransform.localPosition;
	}

	public void SetUIPos(Vector3 position)
	{
		uiTransform.localPosition = position;
		NotifyMoved();
	}

	public void ResetUIPosToStart()
	{
		SetUIPos(Vector3.zero);
	}

	public void SetColliderSize(Vector3 size)
	{
		if (sliderCollider != null)
		{
			sliderCollider.size = size;
		}
	}

	public void SetColliderPosition(Vector3 position)
	{
		if (sliderCollider != null)
		{
			sliderCollider.center = position;
		}
	}

	/// <summary>
	/// Whether the content stands at (or past) one of its bounds on the horizontal axis, or on
	/// the vertical one when horizontal is false.
	/// </summary>
	public bool AtBounds(bool horizontal)
	{
		Vector3 pos = uiTransform.localPosition;
		if (horizontal)
		{
			return pos.x >= -minX || pos.x <= -maxX;
		}
		return pos.y <= minY || pos.y >= maxY;
	}

	public void TweenUIPositionTo(float duration, Vector3 target, GoEaseType easeType = GoEaseType.Linear, Action<AbstractGoTween> onComplete = null)
	{
		GoTween tween = GoKitTweenExtensions.localPositionTo(uiTransform, duration, target);
		tween.easeType = easeType;
		if (onComplete != null)
		{
			tween.setOnCompleteHandler(onComplete);
		}
	}

	/// <summary>
	/// After delay seconds, moves the content by speed each second until a drag starts, or until
	/// it reaches a bound when stopAtBounds is set.
	/// </summary>
	public void autoScroll(Vector3 speed, float delay, bool stopAtBounds)
	{
		autoScrollSpeed = speed;
		autoScrollDelay = delay;
		autoScrollStopAtBounds = stopAtBounds;
		autoScrolling = true;
	}

	public void stopAutoScroll()
	{
		autoScrolling = false;
	}

	public void ForceEndDrag()
	{
		if (!dragging)
		{
			return;
		}
		dragging = false;
		SetUIPos(ClampToBounds(uiTransform.localPosition, 0f));
		if (endDragEvent != null)
		{
			endDragEvent(this, DragOffset());
		}
	}

	/// <summary>
	/// Subclasses narrow where the content may go; the base leaves it as it is.
	/// </summary>
	protected virtual Vector3 ConstrainDestination(Vector3 dest)
	{
		return dest;
	}

	protected virtual void Update()
	{
		if (dragging)
		{
			if (Input.GetMouseButton(0))
			{
				Vector3 delta = (Input.mousePosition - dragStartMouse) * WorldUnitsPerPixel();
				Vector3 dest = dragStartPos;
				if (horizontalEnabled)
				{
					dest.x += delta.x;
				}
				if (verticalEnabled)
				{
					dest.y += delta.y;
				}
				SetUIPos(ConstrainDestination(ClampToBounds(dest, maxStretchY)));
				if (draggingEvent != null)
				{
					draggingEvent(this, DragOffset());
				}
			}
			else
			{
				ForceEndDrag();
			}
		}
		else if (slideable && interactionEnabled && Input.GetMouseButtonDown(0) && PointerOnCollider())
		{
			dragging = true;
			autoScrolling = false;
			dragStartMouse = Input.mousePosition;
			dragStartPos = uiTransform.localPosition;
			if (startDragEvent != null)
			{
				startDragEvent(this);
			}
		}
		else
		{
			if (autoScrolling)
			{
				StepAutoScroll();
			}
			if (notDraggingEvent != null)
			{
				notDraggingEvent(this);
			}
		}
		NotifyMoved();
	}

	private void StepAutoScroll()
	{
		if (autoScrollDelay > 0f)
		{
			autoScrollDelay -= Time.deltaTime;
			return;
		}
		Vector3 dest = uiTransform.localPosition + autoScrollSpeed * Time.deltaTime;
		Vector3 clamped = ClampToBounds(dest, 0f);
		if (autoScrollStopAtBounds && clamped != dest)
		{
			autoScrolling = false;
		}
		SetUIPos(clamped);
	}

	private Vector2 DragOffset()
	{
		Vector3 offset = uiTransform.localPosition - dragStartPos;
		return new Vector2(offset.x, offset.y);
	}

	private Vector3 ClampToBounds(Vector3 pos, float stretchY)
	{
		if (horizontalEnabled)
		{
			pos.x = Mathf.Clamp(pos.x, -maxX, -minX);
		}
		if (verticalEnabled)
		{
			pos.y = Mathf.Clamp(pos.y, minY - stretchY, maxY + stretchY);
		}
		return pos;
	}

	private void NotifyMoved()
	{
		Vector3 pos = uiTransform.localPosition;
		if (pos != lastUIPos)
		{
			Vector3 old = lastUIPos;
			lastUIPos = pos;
			if (OnSliderMovingEvent != null)
			{
				OnSliderMovingEvent(pos, old);
			}
		}
	}

	private Camera ViewCamera()
	{
		foreach (Camera cam in Camera.allCameras)
		{
			if ((cam.cullingMask & (1 << gameObject.layer)) != 0)
			{
				return cam;
			}
		}
		return Camera.main;
	}

	private bool PointerOnCollider()
	{
		Camera cam = ViewCamera();
		if (sliderCollider == null || cam == null)
		{
			return false;
		}
		RaycastHit hit;
		return sliderCollider.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue);
	}

	/// <summary>
	/// How far one screen pixel of pointer movement carries the content, in its own units.
	/// </summary>
	private float WorldUnitsPerPixel()
	{
		Camera cam = ViewCamera();
		if (cam == null || Screen.height <= 0)
		{
			return 1f;
		}
		float scale = uiTransform.lossyScale.y != 0f ? uiTransform.lossyScale.y : 1f;
		return cam.orthographicSize * 2f / Screen.height / scale;
	}
}
