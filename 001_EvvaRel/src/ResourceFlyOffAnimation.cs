/*
 * Flies a spawned resource icon along a quadratic Bezier curve from its starting local position to
 * targetPosition, then destroys it and pulses the matching counter in the main view.
 * ResourceFlyOffManager adds this component and sets targetPosition and flyOffType right away;
 * Start launches the coroutine, which reads those fields only after a one-frame wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourceFlyOffAnimation : MonoBehaviour {

    public Vector3 targetPosition;

    public ResourceFlyOffManager.ResourceFlyOffType flyOffType;

    private Vector3 startingPosition;
    private Vector3 controlPosition;
    /// <summary>
    /// Offset from the start that places the curve's control point, bending the path; with the
    /// default, a start at (0,0,-1) gives a control point at (-600,-50,-1).
    /// </summary>
    public Vector3 controlDelta = new Vector3(-600, -50, 0);

	// Use this for initialization
	void Start ()
    {
        StartCoroutine(Animate());
	}

    private IEnumerator Animate()
    {
        // Waits one frame before capturing the start position, so the position it reads includes
        // changes made after Start.
        yield return null;

        startingPosition = transform.localPosition;

        controlPosition = startingPosition + controlDelta;

        // Needs a Rigidbody on the object, or these lines throw; kinematic without gravity lets
        // the script set the position without physics moving it.
        GetComponent<Rigidbody>().useGravity = false;
        GetComponent<Rigidbody>().isKinematic = true;

        float bezierTime = 0;
        while (bezierTime < 1.0f)
        {
            transform.localPosition = BezierCurve.Bezier2(startingPosition, controlPosition, targetPosition, bezierTime);

            // Time advances at twice real time, so the flight lasts about half a second; at 60 fps
            // each frame adds about 0.033 and reaches 1 after about 30 frames. The loop ends
            // before t reaches 1.
            bezierTime += Time.deltaTime * 2.0f;

            yield return null;
        }

        // Destroy takes effect at the end of the frame, so PulseResource still runs after it.
        Destroy(gameObject);

        PulseResource(flyOffType);
    }

    private void PulseResource(ResourceFlyOffManager.ResourceFlyOffType resourceType)
    {
        GameObject targetGameObject = null;
        // Only Chip and Loyalty map to a target; any other value leaves it null and nothing
        // pulses.
        switch(resourceType)
        {
        case ResourceFlyOffManager.ResourceFlyOffType.Chip:
                targetGameObject = ViewManager.GetInstance().GetMainView().GetChipsBezierTarget();
            break;
        case ResourceFlyOffManager.ResourceFlyOffType.Loyalty:
                targetGameObject = ViewManager.GetInstance().GetMainView().GetLoyaltyBezierTarget();
            break;
        }

        if(targetGameObject != null)
        {
            PulseScale pulseScale = targetGameObject.GetComponent<PulseScale>();
            if (pulseScale == null)
            {
                // Adds PulseScale on first use, so later fly-offs to the same counter reuse it.
                pulseScale = targetGameObject.AddComponent<PulseScale>();
            }
            
            pulseScale.pulseSpeed = 8f;
            pulseScale.Pulse();
        }
    }

}
