/*
 * Lets the user drag this object with the left mouse button to rotate it, then eases it back into
 * a constant idle spin. A press only starts a drag when a physics raycast from the main camera
 * hits this object's own collider. While the button is held, the cursor's world-space movement
 * becomes a rotation each frame; on release, Update falls through to SlowRotation. The drag branch
 * updates previousRot and currentRot, whose Euler difference deltaRot sets the speed the object
 * has on release, and it sets firstRelease so SlowRotation restarts its easing timer. worldSpace
 * chooses whether every rotation uses world axes or local axes.
 */
using UnityEngine;

[System.Serializable]
public class EffectsObjectTouchRotation : MonoBehaviour 
{
    [Space(10)]
    public bool worldSpace;
    public float idleSpeedX = 20;
    [Space(10)]
    public bool enableXAxis;
    [Space(10)]
    public bool enableYAxis =true;
    public float idleSpeedY = -20;
    [Space(10)]
    public float touchSpeed = 25;
    [Space(10)]
    public float dampenDuration = 2.35f;
    [Space(10)]
    private bool isRotating = false;
    private RaycastHit hit;
    private Vector3 previousTouchPos;
    private Vector3 currentTouchPos;
    float angle;
    float vecX;
    float vecY;
    Vector3 vec;
    bool firstTouch;
    bool firstRelease;

    Quaternion previousRot;
    Quaternion currentRot;
    Vector3 deltaRot;

    float timer;
    float timeElapse;
    float currentSpeedX;
    float currentSpeedY;
    float currentSpeedZ;

    void Awake()
    {
        // Both start true so the first drag frame seeds previousTouchPos and the first idle frame
        // starts the easing timer from zero.
        firstTouch = true;
        firstRelease = true;

        if(worldSpace)
        {
            previousRot = transform.rotation;
            currentRot = transform.rotation;
        }
        else 
        {
            previousRot = transform.localRotation;
            currentRot = transform.localRotation;
        }
        // Both rotations are equal here, so deltaRot starts at zero and a release before any drag
        // eases from zero spin toward idle.
        deltaRot = currentRot.eulerAngles - previousRot.eulerAngles;
    }

    void Update()
    {
        //For testing in editor
        if (Input.GetMouseButtonDown(0)) 
        {
            //Cast ray to target obj
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // A press that misses leaves isRotating false, so holding the button afterwards only
            // keeps the idle spin running through the final else.
            if (Physics.Raycast(ray, out hit)) 
            {
                if (transform == hit.collider.transform)
                {
                    isRotating = true;
                }   
            }
        }
        else if (Input.GetMouseButton(0) && isRotating)
        {
            firstRelease = true;

            if (firstTouch)
            {
                // On the first drag frame the previous and current points are equal, giving zero
                // movement and no rotation.
                previousTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                firstTouch = false;
            }
            else
            {
                previousTouchPos = currentTouchPos;   
            }

            currentTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // This is the angle between the two points taken as vectors from the world origin; it
            // only scales currentRot, not the rotation applied to the transform.
            angle = Vector3.Angle(previousTouchPos, currentTouchPos);

            vec = currentTouchPos - previousTouchPos;

            vecX = vec.x;
            vecY = vec.y;

            if (enableXAxis)
            {
                // Cursor movement is mapped to perpendicular axes: a vertical drag turns about X,
                // and a horizontal drag turns about Y with its sign flipped. Example: a drag of
                // (0.1, 0.05) world units with both axes enabled rotates by (0.05, -0.1, 0)
                // degrees this frame.
                vec.x = vecY;
            }
            else
            {
                vec.x = 0;
            }

            if (enableYAxis)
            {
                vec.y = -vecX;
            }
            else
            {
                vec.y = 0;
            }

            vec.z = 0;

            // This is computed from the rotations stored on earlier frames, before they are
            // advanced below, so deltaRot lags the drag by a frame. DeltaAngle keeps each
            // component in -180..180, so a wrap past 360 still gives a small value.
            deltaRot = new Vector3(Mathf.DeltaAngle(previousRot.eulerAngles.x, currentRot.eulerAngles.x), Mathf.DeltaAngle(previousRot.eulerAngles.y, currentRot.eulerAngles.y), Mathf.DeltaAngle(previousRot.eulerAngles.z, currentRot.eulerAngles.z));

            previousRot = currentRot;

            if (worldSpace)
            {
                // currentRot is only kept for the next deltaRot; the transform itself turns by vec
                // read as Euler degrees.
                currentRot = Quaternion.AngleAxis((angle * touchSpeed), vec) * transform.rotation;
                transform.Rotate(vec, Space.World);
            }
            else 
            {
                currentRot = Quaternion.AngleAxis((angle * touchSpeed), vec) * transform.localRotation;
                transform.Rotate(vec, Space.Self);
            }
        }
        else if (Input.GetMouseButtonUp(0) && isRotating)
        {
            isRotating = false;
            hit = new RaycastHit();
        }
        else
        {
            // Re-arms first-touch seeding so the next drag does not jump from an old cursor
            // position.
            firstTouch = true;
            SlowRotation();
        }
    }

    void SlowRotation()
    {
        //Set init value
        if (firstRelease)
        {
            firstRelease = false;
            timeElapse = 0f;
        }
        else
        {
            // Advances by the fixed timestep once per Update call.
            timeElapse += Time.fixedDeltaTime;
        }

        //Slow down rotation
        if (timeElapse < dampenDuration)
        {
            // Fraction of the dampen period, from 0 up to just below 1. EaseOut bends it to
            // sin(t·π/2), so the blend toward idle moves fast at first and flattens near the end.
            float lerpingVal = timeElapse / dampenDuration;

            timer = EaseOut(lerpingVal);

            if (enableXAxis)
            {
                // Blends from the last drag delta, scaled by a linearly shrinking touchSpeed,
                // toward the idle speed. Example: with touchSpeed 25 and deltaRot.y 2 at the
                // halfway point, lerpingVal is 0.5 and timer is about 0.707. The start term is
                // 2·12.5 = 25, so the result is 25 + (−20 − 25)·0.707 ≈ −6.8 degrees per second.
                currentSpeedX = Mathf.Lerp((deltaRot.x * (touchSpeed - (touchSpeed * lerpingVal))), idleSpeedX, timer);
            }
            else
            {
                currentSpeedX = 0;
            }

            if (enableYAxis)
            {
                currentSpeedY = Mathf.Lerp((deltaRot.y * (touchSpeed - (touchSpeed * lerpingVal))), idleSpeedY, timer);
            }
            else
            {
                currentSpeedY = 0;
            }
            currentSpeedZ = 0;

            if (worldSpace)
            {
                transform.Rotate(new Vector3(currentSpeedX, currentSpeedY, currentSpeedZ) * Time.deltaTime, Space.World);
            }
            else 
            {
                transform.Rotate(new Vector3(currentSpeedX, currentSpeedY, currentSpeedZ) * Time.deltaTime, Space.Self);
            }
        }
        else //Rotate at idle speed
        {
            // After dampenDuration the idle speeds apply unchanged, in degrees per second; a
            // disabled axis gets zero whatever its idle speed.
            if (enableXAxis)
            {
                currentSpeedX = idleSpeedX;
            }
            else
            {
                currentSpeedX = 0;
            }

            if (enableYAxis)
            {
                currentSpeedY = idleSpeedY;
            }
            else
            {
                currentSpeedY = 0;
            }
            currentSpeedZ = 0;

            if (worldSpace)
            {
                transform.Rotate(new Vector3(currentSpeedX, currentSpeedY, currentSpeedZ) * Time.deltaTime, Space.World);
            }
            else 
            {
                transform.Rotate(new Vector3(currentSpeedX, currentSpeedY, currentSpeedZ) * Time.deltaTime, Space.Self);
            }
        }
    }

    float EaseOut(float t)
    {
        // Maps 0 to 0 and 1 to 1, rising steeply at first.
        return Mathf.Sin(t * Mathf.PI * 0.5f);
    }
}
