using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Handles distance tracking from the initial touch. Unity kept on not updating the
/// delta position on TouchPhase.Ended and messing up the wheel spin distance tracking
/// so I've written custom code to handle updating it myself. It's wrapped up in this
/// class so that the wacky logic to fix it is only here and not mucking up the rest of
/// the game.
/// </summary>
public class InputHandler : MonoBehaviour 
{
    /// <summary>
    /// Both callbacks receive the offset from the first recorded anchor position, not a per-frame
    /// delta.
    /// </summary>
    public delegate void TrackingStopCallback(Vector3 offset);
    public delegate void PositionUpdateCallback(Vector3 offset);

    public event TrackingStopCallback TrackingStopped;
    public event PositionUpdateCallback PositionUpdated;

    #region CONSTANTS

    /// <summary>
    /// Velocity is changed by multiplying by this amount after velocity tracking is loosed.
    /// </summary>
    private const float VELOCITY_DECAY_RATE = 0.75f;

    /// <summary>
    /// Velocity is in screen pixels per frame; below this magnitude it is treated as stopped.
    /// </summary>
    private const float VELOCITY_SNAP_TO_ZERO = 5.0f;
    /// <summary>
    /// Squared form lets sqrMagnitude be compared against it without a square root.
    /// </summary>
    private const float VELOCITY_SNAP_TO_ZERO_SQ = VELOCITY_SNAP_TO_ZERO * VELOCITY_SNAP_TO_ZERO;

    #endregion

    #region MEMBERS
    
    private bool _buttonDown;

    /// <summary>
    /// True reads Input.touches, false reads mouse button 0; the two paths never mix in one frame.
    /// </summary>
    private bool _useTouch = true;

    private bool _visualDebug = false; // Set this if you want touches to show up on the screen for debugging purposes.

    /// <summary>
    /// Anchor parented to the wheel root object that is spawned when the user
    /// touches the screen (or presses the mouse button down). When the finger 
    /// moves, this anchor is moved in the same direction and the dot product of
    /// the anchor relative to the wheel plane is used to determine distance
    /// traveled
    /// </summary>
    private GameObject _touchAnchor;

    /// <summary>
    /// I can't believe that this is necessary - but at the end of the drag, Unity
    /// isn't properly updating the delta position, so I'm tracking it myself here.
    /// It's purposefully never cleared out so that it can be double checked when
    /// the drag ends and the wheel has to start slowing down.
    /// </summary>
    private List<Vector3> _touches;

    private Vector2 _currentVelocity;

    #endregion

    #region PROPERTIES
    
    public bool IsTouching
    {
        // True only between a successful start and the matching stop, since the stop destroys the
        // anchor and clears the list.
        get { return _touchAnchor != null && _touches != null && _touches.Count > 0; }
    }

    #endregion
    
    #region MONOBEHAVIOR METHODS

    private void Awake()
    {
        _touches = new List<Vector3>();
        _currentVelocity = Vector2.zero;
    }
    
    /// <summary>
    /// Call this to show a sprite at the touch anchor for debugging.
    /// </summary>
    public void SetVisualDebug(bool visualDebug)
    {
        _visualDebug = visualDebug;
    }

    #endregion

    #region UPDATE - used for calculating when to spin the wheel
    
    /// <summary>
    /// Runs every frame before input handling, so the decay below also applies during the frames
    /// when a finger is down but fewer than two positions are recorded.
    /// </summary>
    private Vector2 UpdateCurrentVelocity()
    {
        var fingerTouching = (_useTouch && Input.touches.Length > 0) || (!_useTouch && _buttonDown);
        var count = _touches.Count;
        if (count >= 2 && fingerTouching)
        {
            Trace.TraceInformation("--Updating velocity!");

            // Difference of the last two recorded world positions, each taken when an anchor
            // update ran.
            _currentVelocity = _touches[count - 1] - _touches[count - 2];
        }
        else
        {
            // Slow it down, even if we're waiting for it to catch up

            _currentVelocity.x *= VELOCITY_DECAY_RATE;
            _currentVelocity.y *= VELOCITY_DECAY_RATE;
            
            if (_currentVelocity.magnitude < VELOCITY_SNAP_TO_ZERO)
            {
                _currentVelocity = Vector2.zero;
            }
            else
            {
                Trace.TraceInformation("--DECAYING velocity!");
            }
        }

        return _currentVelocity;
    }
    
    private void StartTrackingTouch(Vector2 startingPosition)
    {
        Trace.TraceInformation("Start trying to track");

        var touchPosition = startingPosition;
        // Tracking only starts when the press lands on a BoxCollider2D; any other hit or a miss
        // leaves the anchor null.
        var ray2D = Camera.main.ScreenPointToRay( new Vector3( touchPosition.x, touchPosition.y, 0f ));
        var rayout = Physics2D.GetRayIntersection( ray2D );
    
        if( rayout.collider != null && rayout.collider as BoxCollider2D != null )
        {
            Trace.TraceInformation("HIT {0}", rayout.collider.name);

            Trace.TraceInformation("Starting to track");

            // Clears leftover momentum so a new drag never inherits the previous spin.
            _currentVelocity = Vector2.zero;

            // Add a new anchor to the touch
            _touchAnchor = new GameObject("TOUCH_ANCHOR", typeof(SpriteRenderer));

            if (_visualDebug)
            {
                var texture = new Texture2D(100, 100, TextureFormat.RGB24, false);
                var sprite = Sprite.Create(
                    texture, 
                    new Rect(0, 0, texture.width, texture.height), 
                    new Vector2(0.5f, 0.5f),
                    1f);
                _touchAnchor.GetComponent<SpriteRenderer>().sprite = sprite;
            }

            _touchAnchor.layer = 21; // Cashout/No Bounce layer. This will put it in front (not be prevented from processing) on the Casino Mischief Camera Tween 
            // The start position uses z -18 while later updates use z 0; the recorded origin and
            // the update positions can therefore differ in depth, but only x and y feed the
            // offsets.
            _touchAnchor.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, -18));
            // This first entry is the origin every reported offset is measured from.
            _touches.Add(_touchAnchor.transform.position);
        }
    }

    private void UpdateTrackingTouch(Vector2 updatePosition)
    {
        var touchPosition = updatePosition;

        // If the anchor somehow does not exist, something is wrong and we need to throw away this update
        if (_touchAnchor != null)
        {
            Trace.TraceInformation("Tracking touch {0}.....", touchPosition);

            _touchAnchor.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, 0f));

            // Count before this update's add; PositionUpdated fires only once at least two points
            // were already stored, i.e. from the second update after the start.
            var previousTouchPosition = _touches.Count;
            _touches.Add(_touchAnchor.transform.position);

            // Once there are 2 touches past start, there are enough delta positions for events to be fired
            if (previousTouchPosition > 1 && PositionUpdated != null)
            {
                // In order to avoid Unity idiosyncrasies with delta position, use the current position and the origin position
                // to calculate the distance travelled and return that rather than trusting Unity's delta

                var endPosition = _touchAnchor.transform.position;
                // Offset is total travel from the first point, so listeners should apply it as
                // absolute, not accumulate it.
                var touchPos = _touches[0];

                var dX = endPosition.x - touchPos.x;
                var dY = endPosition.y - touchPos.y;

                PositionUpdated(new Vector3(dX, dY, 0));
            }
        }
    }

    private void StopTrackingTouch(Vector2 stopPosition)
    {
        // Without an anchor there is nothing to stop; the call then leaves the list untouched.
        if (_touchAnchor != null)
        {
            Trace.TraceInformation("Finishing touch!!!!");

            // In order to avoid Unity idiosyncrasies with delta position, use the current position and the origin position
            // to calculate the distance travelled and return that rather than trusting Unity's delta
            if (TrackingStopped != null)
            {
                // The final offset uses the anchor's last position; the stopPosition argument is
                // not read.
                var endPosition = _touchAnchor.transform.position;
                var touchPos = _touches[0];
                
                var dX = endPosition.x - touchPos.x;
                var dY = endPosition.y - touchPos.y;

                TrackingStopped(new Vector3(dX, dY, 0));
            }

            if (_visualDebug)
            {
                var sprite = _touchAnchor.GetComponent<SpriteRenderer>().sprite;
                _touchAnchor.GetComponent<SpriteRenderer>().sprite = null;
                // The sprite was created at runtime and is not freed with the GameObject, so it is
                // destroyed separately.
                Destroy(sprite);
            }

            Destroy(_touchAnchor);
            _touchAnchor = null;

            Trace.TraceInformation("Clearing touches!");
            // Emptying the list makes IsTouching false and ends decay-driven updates.
            _touches.Clear();
        }
    }

    /// <summary>
    /// Needs at least one recorded touch; with an empty list the index below is out of range.
    /// </summary>
    private void UpdateUsingDecayingVelocity()
    {
        Trace.TraceInformation("IH - No touch, but decaying velocity at " + _currentVelocity.ToString() + ", so continuing.");

        // Continues the drag from the last recorded point, converted back to screen space.
        Vector3 screenAnchorPos = Camera.main.WorldToScreenPoint(_touches[  _touches.Count -1 ] );
        // Moves a simulated finger by the current velocity each frame, so the wheel coasts until
        // velocity snaps to zero.
        var fakeFingerPos = new Vector2(screenAnchorPos.x + _currentVelocity.x, screenAnchorPos.y + _currentVelocity.y);
        
        UpdateTrackingTouch(fakeFingerPos);
    }
    
    private void Update()
    {
        UpdateCurrentVelocity();

        // sqrMagnitude here matches magnitude against VELOCITY_SNAP_TO_ZERO in
        // UpdateCurrentVelocity.
        if (_currentVelocity.sqrMagnitude >= VELOCITY_SNAP_TO_ZERO_SQ)
        {
            Trace.TraceInformation("--IH: Velocity is " + _currentVelocity.ToString());
        }

        if (_useTouch)
        {
            try
            {
                // Only a single-finger touch in the Began phase starts tracking; multi-touch is
                // ignored.
                if (Input.touches.Length == 1 && _touchAnchor == null)
                {
                    Trace.TraceInformation("Touch Started");

                    if (Input.touches[0].phase == TouchPhase.Began)
                    {
                        Trace.TraceInformation("Trying to start");
                        StartTrackingTouch(Input.touches[0].position);
                    }
                }
                else if (Input.touches.Length == 1 && _touchAnchor != null && _touches.Count > 0)
                {
                    Trace.TraceInformation("Trying to update");
                    UpdateTrackingTouch(Input.touches[0].position);
                }
                else if (Input.touches.Length <= 0 && _touchAnchor != null)
                {
                    // If we have decaying velocity then try to keep on animating off that

                    if (_currentVelocity.sqrMagnitude > 0f && _touches.Count > 0)
                    {
                        UpdateUsingDecayingVelocity();
                    }
                    else
                    {
                        Trace.TraceInformation("Trying to end because there is no more touch event and a touch anchor exists");

                        StopTrackingTouch(Vector2.zero);
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.TraceError("{0}\n{1}", exception.Message, exception.StackTrace);
                // Logged and rethrown so the exception still reaches Unity.
                throw;
            }
        }
        else
        {
            // Not touching and mouse down: start tracking
            if (Input.GetMouseButtonDown(0))
            {
                if (!IsTouching)
                {
                    _buttonDown = true;
                    var mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

                    StartTrackingTouch(mousePosition);
                }
            }

            // Still holding the button: keep tracking
            else if (Input.GetMouseButton(0))
            {
                if (IsTouching)
                {
                    var mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

                    UpdateTrackingTouch(mousePosition);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // A release while still fast leaves tracking open; the decay branch below keeps it
                // moving and the branch after it stops it once slow.
                if (IsTouching && _currentVelocity.sqrMagnitude < VELOCITY_SNAP_TO_ZERO_SQ)
                {
                    var mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

                    StopTrackingTouch(mousePosition);
                }

                // Cleared on release so UpdateCurrentVelocity switches from sampling to decay.
                _buttonDown = false;
            }

            // Called when mouse button isn't down, but we're still tracking the touch.
            // StopTrackingTouch() isn't called until the velocity has decayed enough.
            else if (IsTouching && _currentVelocity.sqrMagnitude < VELOCITY_SNAP_TO_ZERO_SQ)
            {
                var mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

                StopTrackingTouch(mousePosition);
            }
            else if (_currentVelocity.sqrMagnitude >= VELOCITY_SNAP_TO_ZERO_SQ)
            {
                UpdateUsingDecayingVelocity();
            }
        }
    }
  
    #endregion
}
