/*
 * Slides a UI panel between a hidden StartPosition and a shown EndPosition with short tweens,
 * optionally rotating an indicator image. An optional toggle button switches state, and while the
 * panel is shown Update hides it when the player taps outside the colliders found under it. Two
 * flags govern it: isHidden records the target state and is set before each tween, and isLocked
 * blocks Show, Hide and toggling until UnLock. Init must run first to gather colliders and place
 * the panel hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
	public class UIElementHideableStrategy : AUIElementHideableStrategy
	{
		protected GameObject uiElement { get; set; }
		protected Vector3 startPosition { get; set; }
		protected Vector3 endPosition { get; set; }
		protected GameObject uiToggleButton { get; set; }
		
		protected GameObject flipImage { get; set; }

		protected bool isLocked;
		protected BaseButton button;
		/// <summary>
		/// Names the state the panel is heading to, not where it sits mid-tween; true matches the
		/// snap to StartPosition in Init.
		/// </summary>
		protected bool isHidden = true;
		/// <summary>
		/// Colliders of the panel and all its descendants; a hit on any of them counts as a tap
		/// inside.
		/// </summary>
		protected List<Collider> containedColliders = new List<Collider>();

#region Public Properties                      

		public override GameObject UIElement {
			get { return uiElement; }
			set { uiElement = value; }
		}

		public override Vector3 StartPosition {
			get { return startPosition; }
			set { startPosition = value; }
		}

		public override Vector3 EndPosition {
			get { return endPosition; }
			set { endPosition = value; }
		}
		
		public override GameObject UIToggleButton {
			get { return uiToggleButton; }
			set { uiToggleButton = value; }
		}

		public GameObject FlipImage {
			get { return flipImage; }
			set { flipImage = value; }
		}

#endregion
                      
                      
#region Base Class Overrides                      

		/// <summary>
		/// Reuses a BaseButton already on the toggle object or adds one, then snaps the panel to
		/// StartPosition with no tween.
		/// </summary>
		public override IEnumerator Init()
		{
			if (UIToggleButton != null)
			{
				button = UIToggleButton.GetComponent<BaseButton>();
				if (button == null)
				{
					button = UIToggleButton.AddComponent<BaseButton>();
				}
	
				button.ButtonPressedEvent += delegate(BaseButton btn)
				{
					StartCoroutine(ToggleHidden());
				};
			}

			BuildColliderList(uiElement.transform);
			isHidden = true;
			uiElement.transform.localPosition = StartPosition;

			yield return null;
		}

		/// <summary>
		/// Depth-first walk that appends each collider found, so a second call adds the same
		/// colliders again.
		/// </summary>
		protected void BuildColliderList(Transform transform)
		{
			if(transform.GetComponent<Collider>() != null)
			{
				containedColliders.Add(transform.GetComponent<Collider>());
			}

			foreach(Transform trans in transform)
			{
				BuildColliderList(trans);
			}
		}

		public void Update()
		{
			if(!isHidden)
			{
				bool shouldHide = true;
				// Check if we've crossed outside our restricted area by either tapping elsewhere, or multi-tapping off our buttons.
				RaycastHit hit;
				
				// Hiding needs a touch that began this frame and no touch, new or held, over the
				// panel; a finger resting on the panel keeps it open.
				if (Input.multiTouchEnabled)
				{
					bool gotTap = false;
					for (int i=0; i < Input.touchCount; i++)
					{	
						Touch touch = Input.GetTouch(i);
						if (touch.phase == TouchPhase.Began)
						{
							gotTap = true;
						}

						// Raycast from new touches
						if (RaycastManager.GetInstance().Raycast(touch.position, out hit))
						{
							if (containedColliders.Contains(hit.collider))
							{
								shouldHide = false;
							}
						}
					}

					shouldHide = gotTap && shouldHide;
				}
				else
				{
					// With the mouse, the panel hides only on a left-button press this frame whose
					// raycast misses the panel's colliders.
					if (!Input.GetMouseButtonDown(0) || 
				   		(RaycastManager.GetInstance().Raycast(Input.mousePosition, out hit) && containedColliders.Contains(hit.collider)))
					{
						shouldHide = false;
					}
				}


				// Tapped outside our area, so hide
				if (shouldHide)
				{
					StartCoroutine(Hide());
				}
			}
		}

		public override IEnumerator Show()
		{
			// isHidden flips before the tween, so a second call during the 0.15 s slide does
			// nothing.
			if (isHidden && !isLocked)
			{
				isHidden = false;
				GoTween tween = uiElement.transform.localPositionTo(0.15f,  EndPosition);
				tween.easeType = GoEaseType.QuadIn;

				if (FlipImage != null)
				{
					FlipImage.transform.localEularAnglesTo(0.1f, new Vector3(0, 0, 0));
				}

				yield return StartCoroutine(tween.waitForCompletion());
				PSLog.Log("Completed Show");
			}
		}

		public override IEnumerator Hide()
		{
			if (!isHidden && !isLocked)
			{
				isHidden = true;
				GoTween tween = uiElement.transform.localPositionTo(0.15f, StartPosition);
				tween.easeType = GoEaseType.BackOut;

				if (FlipImage != null)
				{
					FlipImage.transform.localEularAnglesTo(0.1f, new Vector3(0, 0, 180));
				}

				yield return StartCoroutine(tween.waitForCompletion());
				PSLog.Log("Completed Hide");
			}
		}

		/// <summary>
		/// Ignores the lock and the current state, starts the slide back and returns without
		/// waiting for it.
		/// </summary>
		public override void ForceStartingPosition()
		{
			isHidden = true;
			GoTween tween = uiElement.transform.localPositionTo(0.15f, StartPosition);
			tween.easeType = GoEaseType.BackOut;

			if (FlipImage != null)
			{
				FlipImage.transform.localEularAnglesTo(0.1f, new Vector3(0, 0, 180));
			}
		}

		public override IEnumerator ToggleHidden()
		{
			if (!isLocked)
			{
				if (isHidden)
				{
					yield return StartCoroutine(Show());
				}
				else
				{
					yield return StartCoroutine(Hide());
				}
			}
		}

		/// <summary>
		/// Lock and UnLock yield once only to fit the coroutine signature; while locked,
		/// ForceStartingPosition still moves the panel.
		/// </summary>
		public override IEnumerator Lock()
		{
			isLocked = true;
			yield return null;
		}

		public override IEnumerator UnLock()
		{
			isLocked = false;
			yield return null;
		}
#endregion
	}
}
