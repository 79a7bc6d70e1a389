using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

/// <summary>
/// Created to provide some easy pop and slide menu behavior
/// </summary>
public class PopSlideItem : MonoBehaviour
{
    /// <summary>
    /// Drag-to-open menu item with states CLOSED, OPENING, OPEN and CLOSING. Only CLOSED and OPEN
    /// accept pops, and isLocked blocks both.
    /// </summary>
    public Slider slider;
    public float popThreshold;
    public bool isLocked;
    protected State state;
    private List<Collider> containedColliders = new List<Collider>();
    private List<BaseButton> m_childButtons = new List<BaseButton>();
    private bool buttonsActive = true;
	public float buttonMoveThreshold = 2f;

    /// <summary>
    /// Called when MonoBehaviour is created
    /// </summary>
    /// <remarks>
    /// This function is called even if the MonoBehaviour is disabled. Awake is used to initialize any variables or game state before the game starts. Awake is called only once during the lifetime of the script instance. Awake is called after all objects are initialized so you can safely speak to other objects or query them using eg. GameObject.FindWithTag. Each GameObject's Awake is called in a random order between objects. Because of this, you should use Awake to set up references between scripts, and use Start to pass any information back and forth. Awake is always called before any Start functions. This allows you to order initialization of scripts. Awake can not act as a coroutine.
    /// </remarks>
    /// <link>http://docs.unity3d.com/ScriptReference/MonoBehaviour.Awake.html</link>
    protected virtual void Awake()
    {
        // Looks up a child named "Slider" when none is assigned; the call chain throws if it is
        // missing.
        if(slider == null)
        {
            slider = GameObjectUtils.GetChildGameObjectByName(gameObject,"Slider").GetComponent<Slider>();
        }
        
        slider.endDragEvent += OnSliderEndDrag;
        slider.draggingEvent += OnSliderDragging;
        
        // Zero anchor and bounds stop the slider content from moving while it is dragged, so drags
        // only serve as gestures here.
        slider.SetUIAnchorPosition(Vector3.zero);
        slider.SetUIBounds(0, 0, 0, 0);

        Transform m_uiTransform = slider.GetUITransform();
        BaseButton[] buttons = m_uiTransform.GetComponentsInChildren<BaseButton>();
        foreach (BaseButton m_childButton in buttons)
        {
            m_childButtons.Add(m_childButton);

        }
        // Collects every collider under this object, so taps on them do not count as outside taps
        // that close the menu.
        BuildColliderList(transform);
        
        //Reset to initial state
        Reset();
    }
    
    /// <summary>
    /// Called before update the first time
    /// </summary>
    /// <remarks>
    /// Start is called on the frame when a script is enabled just before any of the Update methods is called the first time. Like the Awake function, Start is called exactly once in the lifetime of the script. However, Awake is called when the script object is initialised, regardless of whether or not the script is enabled. Start may not be called on the same frame as Awake if the script is not enabled at initialisation time.
    /// </remarks>
    /// <link>http://docs.unity3d.com/ScriptReference/MonoBehaviour.Start.html</link>
    protected virtual void Start()
    {
    }
    
    /// <summary>
    /// Called when a MonoBehaviour will be destroyed
    /// </summary>
    /// <remarks>
    /// This function is called even if the MonoBehaviour is disabled. OnDestroy will only be called on game objects that have previously been active. If it is important to have some teardown code executed in all contexts, consider using OnApplicationQuit.
    /// </remarks>
    /// <link>http://docs.unity3d.com/ScriptReference/MonoBehaviour.OnDestroy.html</link>
    protected virtual void OnDestroy()
    {
    }

    #region Update Checking Slider Pops
    /// <summary>
    /// Called every frame in Unity MonoBehaviour.
    /// </summary>
    /// <remarks>
    /// Update is called once per frame. It is the main workhorse function for frame updates.
    /// </remarks>
    /// <link>http://docs.unity3d.com/ScriptReference/MonoBehaviour.Update.html</link>
    protected virtual void Update()
    {
        //The virtual override starts here
        if (state == State.OPEN)
        {
            // An open item closes on a new press that lands outside all its own colliders.
            bool ableToClose = true;
            RaycastHit hit;
            if (Input.multiTouchEnabled)
            {
                Touch touch;
                bool requestClose = false;
                for (int i = 0; i < Input.touchCount; i++)
                {
                    touch = Input.GetTouch(i);
                    if (touch.phase == TouchPhase.Began)
                    {
                        requestClose = true;
                    }
                    if (RaycastManager.GetInstance().Raycast(touch.position, out hit) && containedColliders.Contains(hit.collider))
                    {
                        ableToClose = false;
                    }
                }

                // Closes only if some touch just began and no touch is over the item; one touch
                // inside keeps it open.
                ableToClose = requestClose && ableToClose;
            }
            else
            {
                // With a mouse, only the frame the left button goes down can close it.
                if (!Input.GetMouseButtonDown(0) || (RaycastManager.GetInstance().Raycast(Input.mousePosition, out hit) && containedColliders.Contains(hit.collider)))
                {
                    ableToClose = false;
                }
            }
            
            //Check to close!
            if (ableToClose)
            {
                PopClose();
            }
        }
        //The virtual override ends here
    }

    /// <summary>
    /// Walk through this instance's gameobject tree and add all colliders
    /// </summary>
    private void BuildColliderList(Transform transform)
    {
        // Recursive, so nested children at any depth are included; colliders added later are not.
        if (transform.GetComponent<Collider>() != null)
        {
            containedColliders.Add(transform.GetComponent<Collider>());
        }
        foreach(Transform child in transform)
        {
            BuildColliderList(child);
        }
    }

    /// <summary>
    /// Raised end drag event for silder
    /// </summary>
    /// <param name='s'>
    /// Slider
    /// </param>
    /// <param name='dragOffset'>
    /// Drag offset
    /// </param>
    private void OnSliderEndDrag(Slider s, Vector2 dragOffset)
    {
         // Re-enables buttons after a drag, skipping disabled ones so they stay inert.
         if (!this.buttonsActive)
        {
            this.buttonsActive = true;
            foreach(BaseButton button in m_childButtons)
            {
                if(button.CurrentState != BaseButton.ButtonStateEnum.Disabled)
                    button.IsAcceptingInput = true;
            }
        }     
    }
    

    /// <summary>
    /// Raised when dragging slider over error threshold
    /// </summary>
    /// <param name='s'>
    /// Slider
    /// </param>
    /// <param name='dragOffset'>
    /// Drag offset
    /// </param>
    private void OnSliderDragging(Slider s, Vector2 dragOffset)
    {
        // Once a drag passes buttonMoveThreshold, buttons drop to Up and stop taking input, so a
        // drag does not also trigger a button press.
        if (this.buttonsActive && dragOffset.magnitude >= this.buttonMoveThreshold)
        {
            this.buttonsActive = false;
            foreach(BaseButton button in m_childButtons)
            {
                // Disabled buttons keep their look but still lose input.
                if(button.CurrentState != BaseButton.ButtonStateEnum.Disabled)
                    button.ChangeState(BaseButton.ButtonStateEnum.Up);
                button.IsAcceptingInput = false;
            }
        }     
        
        //Check to see if should open or close!
        switch (state)
        {
            case State.CLOSED:
            {
                bool wantsToOpen = false;
                if (slider.horizontalEnabled)
                {
                    // The sign of popThreshold sets the open direction; 0 opens on any drag.
                    // Closing uses the opposite direction.
                    if ((popThreshold <= 0 && dragOffset.x <= popThreshold) ||
                        (popThreshold >= 0 && dragOffset.x >= popThreshold))
                    {
                        wantsToOpen = true;
                    }
                }
                // Vertical is only checked if horizontal did not already decide.
                if (slider.verticalEnabled && !wantsToOpen)
                {
                    if ((popThreshold <= 0 && dragOffset.y <= popThreshold) ||
                        (popThreshold >= 0 && dragOffset.y >= popThreshold))
                    {
                        wantsToOpen = true;
                    }
                }
                
                //Open!
                if (wantsToOpen)
                {
                    PopOpen();
                }
                break;
            }
            case State.OPEN:
            {
                bool wantsToClose = false;
                if (slider.horizontalEnabled)
                {
                    if ((popThreshold <= 0 && dragOffset.x >= -popThreshold) ||
                        (popThreshold >= 0 && dragOffset.x <= -popThreshold))
                    {
                        wantsToClose = true;
                    }
                }
                if (slider.verticalEnabled && !wantsToClose)
                {
                    if ((popThreshold <= 0 && dragOffset.y >= -popThreshold) ||
                        (popThreshold >= 0 && dragOffset.y <= -popThreshold))
                    {
                        wantsToClose = true;
                    }
                }
                
                //Close
                if (wantsToClose)
                {
                    PopClose();
                }
                break;
            }
        }
    }
    #endregion

    #region Actions
    /// <summary>
    /// Do open yo
    /// </summary>
    private IEnumerator coOpen()
    {
        // The state becomes OPEN only after OnOpen finishes, so pops are ignored while it runs.
        yield return StartCoroutine(OnOpen());
        state = State.OPEN;
        slider.SetSlideable(true);
    }
    
    /// <summary>
    /// Do close yo
    /// </summary>
    private IEnumerator coClose(bool lockWhenClosed)
    {
		// The tap effect plays on every close, including ones from Reset and Lock.
		EffectsManager.GetInstance().CreateTapEffect();
        yield return StartCoroutine(OnClose());
        state = State.CLOSED;
        // A lock close leaves the slider off so it takes no drag gestures until Unlock.
        slider.SetSlideable(!lockWhenClosed);
    }
    #endregion

    #region Public Funcs
    /// <summary>
    /// Perform the action of popping the item open
    /// </summary>
    protected virtual void PopOpen()
    {
        if (!isLocked && state == State.CLOSED)
        {
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_ui_small_infowindow_appear, 0.5f);
            state = State.OPENING;
            // Ending the drag stops later drag events from this gesture from re-triggering a pop
            // while it animates.
            slider.SetSlideable(false);
            slider.ForceEndDrag();
            // Started by name so Reset and Lock can stop it with StopCoroutine("coOpen").
            StartCoroutine("coOpen");
        }
    }
    
    /// <summary>
    /// Perform the action of popping the item closed
    /// </summary>
    protected virtual void PopClose()
    {
        if (!isLocked && state == State.OPEN)
        {
            SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_message_click_vanish_generic, 0.5f);
            state = State.CLOSING;
            slider.SetSlideable(false);
            slider.ForceEndDrag();
            // Started by IEnumerator, not by name, so StopCoroutine("coClose") in Lock and Unlock
            // does not stop it, and a second close may run alongside.
            StartCoroutine(coClose(false));
            if (MetaControllers.GetInstance().ProgressiveController != null)
            {
                MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainerElements();
            }
        }
    }
    
    /// <summary>
    /// Perform an action when the item opens (or should override and not call when really done)
    /// </summary>
    protected virtual IEnumerator OnOpen()
    {
        yield return null;
    }
    
    /// <summary>
    /// Perform an action when the item closes ( or should override and not call when really done)
    /// </summary>
    protected virtual IEnumerator OnClose()
    {
        yield return null;
    }
    
    /// <summary>
    /// Reset the item to closed state
    /// </summary>
    public virtual void Reset()
    {
        // A locked item is left in place; Lock does its own closing.
        if (!isLocked)
        {
            switch (state)
            {
                case State.CLOSED:
                case State.CLOSING:
                    //Nothing
                    break;
                case State.OPENING:
                {
                    StopCoroutine("coOpen");
                    StartCoroutine(coClose(false));
                    break;
                }
                case State.OPEN:
                {
                    StartCoroutine(coClose(false));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Lock the object so it does no accept any input
    /// </summary>
    public virtual void Lock()
    {
        isLocked = true;
        switch(state)
        {
            case State.CLOSED:
                //Disable slider so it doesn't process input gestures
                slider.SetSlideable(false);
                break;
            case State.CLOSING:
                // StartCoroutine fails on inactive objects, so the close is skipped then and state
                // stays as is.
                if (gameObject.activeInHierarchy)
                {
                    StopCoroutine("coClose");
                    StartCoroutine(coClose(true));
                }
                break;
            case State.OPENING:
                if (gameObject.activeInHierarchy) {
                    StopCoroutine("coOpen");
                    StartCoroutine(coClose(true));
                }
                break;
            case State.OPEN:
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(coClose(true));
                }
                break;
        }
    }

    /// <summary>
    /// Unlock the object so it does accept input
    /// </summary>
    public virtual void Unlock()
    {
        // Unlock only re-enables the slider; it does not reopen a closed item.
        isLocked = false;
        switch (state)
        {
            case State.CLOSED:
            case State.OPENING:
            case State.OPEN:
                //Enable slider so it processes input gestures
                slider.SetSlideable(true);
                break;
            // Restarts the close without the lock so the slider is slideable when it ends.
            case State.CLOSING:
                StopCoroutine("coClose");
                StartCoroutine(coClose(false));
                break;
        }
    }
    #endregion

    #region State Enum
    /// <summary>
    /// Tracks what state we are in
    /// </summary>
    protected enum State
    {
        CLOSED,
        OPENING,
        OPEN,
        CLOSING
    }
    #endregion
}
