/*
 * Spins a starburst around its z axis. Awake seeds the motion from the initial fields and
 * asynchronously builds the starburst copies from an asset bundle, evenly spaced in angle. Their
 * load callback recenters the object and zeroes its scale for the Enter animation started in
 * Start. Update moves speed toward targetSpeed with a damped spring, clamps it, rotates, and after
 * a Spin reports arrival once through the optional callback.
 */
using UnityEngine;
using System.Collections;
using System;

public class LegacyPinwheel : MonoBehaviour
{
    private const float SPEED_MIN = 5f;
    private const float SPEED_MAX = 80f;
    private const float SPEED_THRESHOLD = 0.1f;
    private const float DRAG_MIN = 10f;
    private const float DRAG_MAX = 100f;
    private const float SPRING_K = 1.0f;
    private const int NUM_STARBURSTS = 8;
    private const float STARBURST_ENTRY_TIME = 2f;

    private bool speedReached;
    private Action speedReachedCallback;
    
    private Vector3 entryStartScale;
    private Vector3 entryTargetScale;
    private bool entryScaleReady;
    
    private GameObject[] starBursts;
    
    /// <summary>
    /// The field initializers are replaced in Awake by the initial fields, so an instance starts at
    /// speed 5 and target 5 by default.
    /// </summary>
    public float targetSpeed = -SPEED_MIN;    // the velocity we are moving towards
    public float speed = -SPEED_MIN;	// the actual velocity the object is currently moving at
    public float velocity = 0f;	// the (1st derivative) instantaneous rate of change of velocity
    public float drag = 100f;		// will cause the velocity to converge faster
    public float initialSpeed = 5f;
    public float initialTargetSpeed = 5f;
    public float initialVelocity = 0f;	// will cause the velocity to converge faster
    public float initialDrag = 100f;		// will cause the velocity to converge faster
    public float minSpeed = 5f;
    public float maxSpeed = 80f;
    public float minSpeedThreshold = 0.1f;
    public float minDrag = 10f;
    public float maxDrag = 100f;
    public float springK = 1f;

    public Color starburstStartColor = new Color(133f / 255f, 184f / 255f, 194f / 255f);
    public Color starburstEndColor = new Color(133f / 255f, 184f / 255f, 194f / 255f);
    public Vector2 starBurstSize = new Vector2(1.5f, 1.2f);
    
    public int numStarbursts = NUM_STARBURSTS;
    
    void Build()
    {
        starBursts = new GameObject[numStarbursts];
        
        AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Transitions/Menu/StarburstSingle",
            delegate(GameObject starburstPrefab) 
            {
                if (starburstPrefab != null)
                {
                    for (int i = 0; i < numStarbursts; ++i)
                    {
                        // Integer division spaces the copies: with 8 the step is 45 degrees,
                        // giving 0 to 315; with 7 it is 51, leaving a wider gap after the last
                        // copy.
                        GameObject starBurst = Instantiate(starburstPrefab, Vector3.zero, Quaternion.Euler(0f, 0f, i * (360 / numStarbursts)));
                        starBurst.transform.parent = transform;
                        starBurst.transform.localPosition = new Vector3(0f, 0f, 0f);
                        starBurst.transform.localScale = new Vector3(starBurstSize.x, starBurstSize.y, 1.0f);
                        starBurst.layer = gameObject.layer;
                        starBursts[i] = starBurst;
                    
                        GradientController g = starBurst.GetComponent<GradientController>();
                        if (g != null)
                        {
                            g.SetGradient(GradientController.Direction.TopToBottom, starburstStartColor, starburstEndColor, false);
                        }
                    }
                }

                // These lines run even when the prefab failed to load, so entryScaleReady is still
                // set and Enter does not wait forever.
                transform.localPosition = new Vector3(0f, 0f, transform.localPosition.z);
                
                entryTargetScale = transform.localScale;
                entryStartScale = new Vector3(0f, 0f, entryTargetScale.z);
                transform.localScale = entryStartScale;
                entryScaleReady = true;
            },
            false, false, false, true);
    }
    
    void Awake()
    {
        speed = initialSpeed;
        targetSpeed = initialTargetSpeed;
        velocity = initialVelocity;
        drag = initialDrag;
        
        Build();
    }
    
    void Start()
    {
        StartCoroutine("Enter");
    }
    
    void Update()
    {
        // speed is integrated from velocity, and velocity is pulled toward targetSpeed with
        // stiffness springK.
        float displacement = speed;
        displacement += velocity * Time.deltaTime;    
        speed = displacement;

        // Adjust velocity if target velocity is different
        float differential = (targetSpeed - displacement) * springK;
        velocity += differential * Time.deltaTime;

        //friction on velocity
        velocity *= Mathf.Exp(-drag * Time.deltaTime);

        // The clamp keeps speed between minSpeed and maxSpeed, so targets outside that range, and
        // Stop's 0, end at the nearest bound.
        speed = Mathf.Clamp(speed, minSpeed, maxSpeed);
        
        // Rotate takes degrees, so speed is in degrees per second.
        transform.Rotate(Vector3.forward * Time.deltaTime * speed);

        if (!speedReached && speedReachedCallback != null)
        {
            // A target below minSpeed counts as reached within 0.1 of minSpeed, a target above
            // maxSpeed within 0.1 of maxSpeed, and an in-range target within 0.1 of itself,
            // because clamping stops speed from ever reaching an out-of-range target.
            if ((targetSpeed < minSpeed && Mathf.Abs(minSpeed - speed) < SPEED_THRESHOLD) ||
                (targetSpeed > maxSpeed && Mathf.Abs(maxSpeed - speed) < SPEED_THRESHOLD) ||
                (targetSpeed >= minSpeed && targetSpeed <= maxSpeed && Mathf.Abs(targetSpeed - speed) < SPEED_THRESHOLD))
            {
                // Setting the flag first means the callback is scheduled only once per Spin call.
                speedReached = true;
                StartCoroutine(SpeedReachedCoroutine());
            }
        }
    }
    
    protected IEnumerator Enter ()
    {
        // Waits 0.25 s and then until the asset callback has recorded the entry scales.
        yield return new WaitForSeconds(0.25f);
        while (!entryScaleReady)
        {
            yield return null;
        }
        
    	float timeAccum = 0f;
    	Vector3 targetScale = transform.localScale;
        Vector3 startScale = new Vector3(0f, 0f, targetScale.z);
        transform.localScale = startScale;
        
    	while (timeAccum <= STARBURST_ENTRY_TIME)
    	{
    		// Mathf.SmoothStep clamps its t to 0..1, so the scale-up finishes after one second and
    		// the loop holds full scale until STARBURST_ENTRY_TIME, 2 s.
    		transform.localScale= new Vector3(Mathf.SmoothStep(entryStartScale.x, entryTargetScale.x, timeAccum), Mathf.SmoothStep(entryStartScale.y, entryTargetScale.y, timeAccum), Mathf.SmoothStep(entryStartScale.z, entryTargetScale.z, timeAccum));
    		timeAccum += Time.deltaTime;
    		yield return null;
    	}
    }
    
    /// <summary>
    /// Delays the callback by one frame after the target speed is reached.
    /// </summary>
    protected IEnumerator SpeedReachedCoroutine() 
    {
        yield return null;
        speedReachedCallback();
    }
    
    /// <summary>
    /// A null callback turns off the reached check in Update; a new Spin resets speedReached so the
    /// new target is reported.
    /// </summary>
    public void Spin(float targetSpeed, float startVelocity, float drag, Action speedReachedCallback = null) 
    {
        this.targetSpeed = targetSpeed;
        this.velocity = startVelocity;
        this.drag = drag;
        speedReached = false;
        
        this.speedReachedCallback = speedReachedCallback;
    }

    /// <summary>
    /// The next Update clamps speed back to at least minSpeed, so with the default minSpeed the
    /// starburst keeps turning at 5 degrees per second.
    /// </summary>
    public void Stop()
    {
        speed = 0f;
        targetSpeed = 0f;
        velocity = 0f;
    }
}
