/*
 * Rotates this object each frame at a speed that a damped spring drives toward targetSpeed,
 * clamped to [minSpeed, maxSpeed], and scales in a loaded starburst child from zero. Awake copies
 * the initial* fields into the live state and starts the asynchronous prefab load. Start launches
 * Enter, which grows the scale using values the load callback records. Spin retargets the spring
 * and arms a one-shot callback that Update fires one frame after speed nears a reachable target.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Slot Spin animation!
/// </summary>
public class Pinwheel : MonoBehaviour
{
    #region properties
    private const float SPEED_MIN = 5f;
    private const float SPEED_MAX = 80;
    private const float SPEED_THRESHOLD = 0.1f;
    private const float DRAG_MIN = 10f;
    private const float DRAG_MAX = 100f;
    private const float SPRING_K = 1f;
    private const float STARBURST_ENTRY_TIME = 2f;
    private bool speedReached = false;
    private System.Action speedReachedCallback;
    private Vector3 entryStartScale;
    private Vector3 entryTargetScale;
    public float velocity;
    public float initialVelocity;
    public float targetSpeed = -5;
    public float speed = -5;
    public float drag = 100;
    public float initialSpeed = 5f;
    public float initialTargetSpeed = 5f;
    public float initialDrag = 100f;
    public float minSpeed = 5f;
    public float maxSpeed = 80f;
    public float minSpeedThreshold = 0.1f;
    public float minDrag = 10f;
    public float maxDrag = 100f;
    public float springK = 1;
    #endregion

    #region creation & destruction
    /// <summary>
    /// Build a prefab to display
    /// </summary>

    void Build()
    {
        AssetBundleManager.GetAssetFromBundle<GameObject>("main",
        "Prefabs/Widgets/Starburst",
        (starburstPrefab) =>
        {
            if (starburstPrefab != null) 
            {
                GameObject prefab = Instantiate(starburstPrefab, new Vector3(0, 0, -1), Quaternion.Euler(90, 0, 0));
                prefab.transform.parent = transform;
            }
            transform.localPosition = new Vector3(0, 0, transform.localPosition.z);

            // Records the current scale as the target and collapses x and y to zero, keeping z, so
            // Enter grows the object from nothing to its authored size.
            entryTargetScale = transform.localScale;
            entryStartScale = new Vector3(0, 0, entryTargetScale.z);
            transform.localScale = entryStartScale;
        });
    }

    /// <summary>
    /// Initialize the spin values and build the starburst
    /// </summary>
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

    #endregion

    #region update & accessor functions

    private void Update()
    {
        //Update position using basic kinematic functions
        //http://www.gamedev.net/page/resources/_/technical/game-programming/spring-tutorial-r818
        float s = speed;
        // This is a semi-implicit spring step: speed moves by the old velocity, then velocity
        // gains (targetSpeed - speed) * springK * dt and is multiplied by 1 - drag * dt. Example:
        // speed 5, target 80, velocity 0, springK 1, drag 10 and dt 0.02 give velocity 1.5, then
        // 1.2, and speed 5.024 on the next frame.
        s += (velocity * Time.deltaTime);
        speed = s;
        velocity += ((targetSpeed - s) * springK * Time.deltaTime);
        velocity *= 1 - (drag * Time.deltaTime);
        // The clamp runs after the velocity update, so velocity is computed from the unclamped
        // speed, but the stored speed never leaves [minSpeed, maxSpeed].
        speed = Mathf.Clamp(speed, minSpeed, maxSpeed);
        
        //Use speed variable calculations from Back in time to simulate jello movement!
        transform.Rotate(Vector3.forward * Time.deltaTime * speed);
        //Check to see if speed has been reached to report back to system
        if (!speedReached && speedReachedCallback != null)
        {
            // A clamped speed can never reach a target outside the range, so the nearest bound is
            // compared instead. With maxSpeed 80 and targetSpeed 100, the callback fires once
            // speed is within 0.1 of 80.
            if ((targetSpeed < minSpeed && Mathf.Abs(minSpeed - speed) < SPEED_THRESHOLD) ||
                (targetSpeed > maxSpeed && Mathf.Abs(maxSpeed - speed) < SPEED_THRESHOLD) ||
                (targetSpeed >= minSpeed && targetSpeed <= maxSpeed && Mathf.Abs(targetSpeed - speed) < SPEED_THRESHOLD))
            {
                speedReached = true;
                StartCoroutine(SpeedReachedCoroutine());
            }
        }
    }

    /// <summary>
    /// Scale the starburst to grow
    /// </summary>
    protected IEnumerator Enter()
    {
        yield return new WaitForSeconds(0.25f);

		// Only Build's load callback sets entryStartScale and entryTargetScale. Until it runs,
		// both are zero vectors and the scale stays at zero.
		float timeAccum = 0;
		Vector3 targetScale = transform.localScale;
		Vector3 startScale = new Vector3(0, 0, targetScale.z);
		transform.localScale = startScale;
		// SmoothStep clamps its third argument to 1, so the scale reaches its target after one
		// second and holds there for the rest of the two-second loop.
		while(timeAccum <= STARBURST_ENTRY_TIME)
		{
			// Smooth step the value
			transform.localScale = new Vector3(
				Mathf.SmoothStep(entryStartScale.x, entryTargetScale.x, timeAccum),
				Mathf.SmoothStep(entryStartScale.y, entryTargetScale.y, timeAccum),
				Mathf.SmoothStep(entryStartScale.z, entryTargetScale.z, timeAccum));
			timeAccum += Time.deltaTime;
			yield return null;
		}   
    }

    protected IEnumerator SpeedReachedCoroutine()
    {

        //At the end of the frame, callback
        yield return null;

        speedReachedCallback();
    }

    /// <summary>
    /// Animate to desired speed then callback!
    /// </summary>
    public void Spin(float targetSpeed, float startVelocity, float drag, System.Action speedReachedCallback = null)
    {
        this.targetSpeed = targetSpeed;
        this.velocity = startVelocity;
        this.drag = drag;
        // Clearing the latch lets each Spin call report once, even if an earlier Spin already
        // fired.
        this.speedReached = false;
        this.speedReachedCallback = speedReachedCallback;
    }

    /// <summary>
    /// Force stop
    /// </summary>
    public void Stop()
    {
        // The next Update clamps speed back into [minSpeed, maxSpeed], so rotation continues at
        // minSpeed while the spring pulls toward 0.
        speed = 0;
        targetSpeed = 0;
        velocity = 0;
    }
	#endregion
}
