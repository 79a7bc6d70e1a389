using UnityEngine;

/// <summary>
/// Base for tappable widgets. Awake registers it with GuiWidgetManager, which calls UpdateWidget
/// once per frame in Z order; a widget stops later widgets from receiving presses by returning
/// true.
/// </summary>
[SelectionBase]
public class GuiWidgetBase : MonoBehaviour
{
    [SerializeField] private GameObjectUtils.CameraChoiceEnum autoSetCamera;
    public Camera viewCamera;
    protected float raycastDepth = 0.0f;

    protected int fingerId;

    protected float m_deltaTime = 1.0f;

    // Tracks whether this widget is in the middle of processing an input event that initiated on this
    // widget. This is used so we can properly handle taps or other intermediate input states.
    private bool m_isTrackingPress;
    /// <summary>
    /// While false, UpdateWidget does nothing and keeps returning the last tracking state; setting
    /// it false also cancels any press being tracked.
    /// </summary>
    private bool m_isAcceptingInput = true;

    protected System.DateTime m_lastTime;

    // Tracked Z position used to perform sorting.
    private float m_trackedZPos;

    // Options to control how often a widget can be tapped. A widget may disallow two button presses
    // if they happen too quickly, or are too close together.
    [SerializeField] private float m_pressedWaitTime = 0.0f;
    /// <summary>
    /// Seconds counted up after ResetPressWaitTimer; presses are ignored until this reaches
    /// m_pressedWaitTime. With 0.5 and 60 fps, about 30 frames are skipped.
    /// </summary>
    private float m_pressWaitTimer = 0.0f;
    private bool m_isWaitingAfterPress;
    #region Public Properties

    public virtual float RayCastDepth
    {
        get { return raycastDepth; }
        set { raycastDepth = value;}
    }

    public float TrackedZPos
    {
        get { return m_trackedZPos; }

        set { m_trackedZPos = value; }
    }

    public bool IsAcceptingInput
    {
        get { return m_isAcceptingInput; }

        set
        {
            m_isAcceptingInput = value;
            // Clearing the tracking flag here keeps a widget that is switched off in the middle of
            // a press from still reporting it to the manager.
            if (!m_isAcceptingInput)
            {
                PressCanceled();
            }
        }
    }

    #endregion
    #region Unity Interface
    
    protected virtual void Awake()
    {
        // A camera assigned in the inspector takes priority over the automatic lookup.
        if (viewCamera == null)
        {
            viewCamera = GameObjectUtils.FindViewCamera(gameObject, autoSetCamera);
        }

        // Hit testing goes through the collider, so a widget without one gets a box collider
        // added.
        if (GetComponent<Collider>() == null)
        {
            GameObjectUtils.AddBoxCollider(gameObject);
        }

        // Gui widget manager
        if (null != GuiWidgetManager.GetInstance()) 
        {
            GuiWidgetManager.GetInstance().AddGuiWidget(this);
        }
    }

    protected virtual void Start()
    {
    }

    void Update()
    {
    }

    // Returns true if the widget is executing an input event.
    public virtual bool UpdateWidget()
    {
        // Order of checks: the post-press wait comes before press tracking, so no new press can
        // start until the wait has elapsed.
        if (m_isAcceptingInput)
        {
            if (m_isWaitingAfterPress)
            {
                // This runs only after a subclass calls ResetPressWaitTimer; the wait state is
                // never entered anywhere else.
                m_pressWaitTimer += Time.deltaTime;
                if (m_pressWaitTimer >= m_pressedWaitTime)
                {
                    m_isWaitingAfterPress = false;
                }
            }
            else if (m_isTrackingPress)
            {
                // If we ever stop tracking the press, it means we have completed some kind
                // of action. HandlePress can return true to signify this (for example, returning
                // true might signify a 'tap' action)
                m_isTrackingPress = !HandlePress();
            }
            else
            {
                // Set if we should track this widget based on input activity on the screen
                if (IsBeingPressed())
                {
                    m_isTrackingPress = true;
                }
            }
        }

        // True while a press is tracked; the manager then sends NotBeingPressed to every widget
        // after this one in its list.
        return m_isTrackingPress;
    }

    protected virtual void OnDestroy()
    {        
        if( null != GuiWidgetManager.GetInstance() )
        {
            GuiWidgetManager.GetInstance().RemoveGuiWidget(this);
        }
    }
    #endregion

    /// <summary>
    /// Check if the widget is configured to wait between button presses
    /// </summary>
    /// <returns>True if the widget will wait after one button press before allowing another</returns>
    protected bool IsWaitingBetweenPresses()
    {
        // A wait time of zero or less means presses are never throttled.
        return m_pressedWaitTime > 0.0f;        
    }

    protected void ResetPressWaitTimer()
    {
        m_pressWaitTimer = 0.0f;
        // The timer starts from zero each time, so a press made during a wait does not shorten the
        // next wait.
        m_isWaitingAfterPress = true;
    }

    protected void PressCanceled()
    {
        m_isTrackingPress = false;
    }

    protected bool ColliderHit(Vector2 inputPos, out RaycastHit hitInfo)
    {
        return RaycastManager.GetInstance().Raycast(GetComponent<Collider>(), inputPos, viewCamera, out hitInfo, RayCastDepth);
    }
    #region Multiple Inputs
    protected bool IsBeingPressed()
    {
        if (Input.multiTouchEnabled)
        {
            // Only touches that begin this frame are considered; touches that have moved or are
            // held do not start a press.
            for (int index = 0; index < Input.touchCount; ++index)
            {
                Touch touch = Input.GetTouch(index);

                //if it just started then we can check for clicks, only with 1 finger
                if(touch.phase == TouchPhase.Began ) 
                {
                    RaycastHit hitInfo;
                    if(ColliderHit(touch.position, out hitInfo))
                    {
                        Ray ray = viewCamera.ScreenPointToRay(touch.position);

                        //If there's no UI between camera and me, I got clicked.
                        if (!Physics.Raycast(ray, hitInfo.distance - 0.01f)) 
                        {
                            // The finger is recorded before the single-touch check, so it is
                            // overwritten even when a multi-finger touch is rejected.
                            fingerId = touch.fingerId;

                            //make sure that there's only one finger on the screen
                            if(Input.touchCount == 1)
                            {
                                HandleInitialPress();                               
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // A touch that began but missed this collider tells the widget it is not
                        // being pressed.
                        NotBeingPressed();
                    }
                }
            }
        }
        else
        {
            // Without multitouch, the mouse is used and only the frame the left button goes down
            // counts.
            if(Input.GetMouseButtonDown(0))
            {
                RaycastHit hitInfo;

                if(ColliderHit(Input.mousePosition, out hitInfo))
                {
                    Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
                    
                    //If there's no UI between camera and me, I got clicked.
                    if (!Physics.Raycast(ray, hitInfo.distance - 0.01f)) 
                    {                        
                        HandleInitialPress();
                        return true;
                    }
                }
                else
                {
                    NotBeingPressed();
                }
            }
        }
        return false;
    }

    #endregion

    public virtual void NotBeingPressed()
    {}

    /// <summary>
    /// Called each frame while a press is tracked; returning true ends tracking. The default ends
    /// it on the very next frame.
    /// </summary>
    protected virtual bool HandlePress()
    {
        return true;
    }

    protected virtual void HandleInitialPress()
    { }

    #region Utilities

    protected void PlaySound(AudioClip source)
    {
        if ( GetComponent<AudioSource>() && source)
        {
            GetComponent<AudioSource>().PlayOneShot(source);
        }
    }

    protected void UpdateColliderBounds()
    {
        // Currently supporting only Box Colliders
        Bounds bounds = GameObjectUtils.GetGameObjectBounds(gameObject, null);
        // The cast throws if the collider is not a BoxCollider, so this only works with the box
        // collider that Awake adds.
        BoxCollider collider = (BoxCollider)GetComponent<Collider>();
        collider.center = bounds.center;
        collider.size   = bounds.size;

    }

    #endregion
}
