using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Moves the doober object toward the target's world position over dooberDuration seconds, using
/// TimeManager delta time rather than Unity's own clock.
/// </summary>
public class EffectsDooberIt : MonoBehaviour {

    // Variables that can be changed within the editor
    [Space(10)]
    public bool playDoober = false; 
    [Space(10)]
    public GameObject doober;
    public GameObject target;
    public DooberEase ease;
    [Space(10)]
    public GameObject startingEffect;
    public GameObject endingEffect;
    public GameObject attachedEffect;
    [Space(10)]
    public bool shouldModifyScale = false;
    public bool disableDooberWhenFinished = true;
    [Space(10)]
    public float dooberDuration = 1.0f;
    [Space(10)]
    public float startDelay = 1.0f;
    public bool destroyEffects = true;
    public float destroyEffectsTimer = 1.5f;

    /// <summary>
    /// Starts true so nothing plays before the first OnDisable; after one disable, re-enabling
    /// allows one more play while playDoober is set.
    /// </summary>
    private bool played = true;

    // Private variables used within the script
    private EffectsDooberItControlNode controlNode;
    private GameObject startEffect;
    private GameObject endEffect;
    private GameObject attachEffect;
    private Vector3 endPosition;
    private Vector3 endScale;
    private float timeElapse;
    private bool ready;

    private Func<float, float> easeFunc;

    // Variables available upon reset of editor
    private void OnEnable() {
        ready = false;
        timeElapse = 0.0f;

        // Only the listed enum values are mapped; an unmapped value leaves easeFunc null and the
        // move loop would throw on the first frame.
        switch (ease) {
        case DooberEase.Linear:
            easeFunc = EaseLinear;
            break;
        case DooberEase.Exponential:
            easeFunc = EaseExponential;
            break;
        case DooberEase.EaseIn:
            easeFunc = EaseIn;
            break;
        case DooberEase.EaseOut:
            easeFunc = EaseOut;
            break;
        case DooberEase.EaseInOut:
            easeFunc = EaseInOut;
            break;
        case DooberEase.EaseInOutSmoother:
            easeFunc = EaseInOutSmoother;
            break;
        }

        ready = true;
    }

    /// <summary>
    /// Stopping coroutines mid-flight leaves the control node on the doober and the doober
    /// unparented, so later requests for that object are rejected.
    /// </summary>
    private void OnDisable() {
        StopAllCoroutines();
        ready = false;
        played = false;
    }

    void Update() {

        // played is set before the call, so playDoober triggers at most once per enable cycle even
        // if the request is rejected.
        if (ready && !played && playDoober) {
            played = true;
            CheckControl();
        }
    }

    // Function that checks to see if an object has been assigned to be doobered in the inspector window.
    public void CheckControl() {
        if (doober != null) {
            if (doober.activeSelf) {
                // The control node works as a lock: one controller per doober, and it is removed
                // when that controller's flight ends.
                if (doober.gameObject.GetComponent<EffectsDooberItControlNode>() == null) {
                    controlNode = doober.gameObject.AddComponent<EffectsDooberItControlNode>();
                    controlNode.controller = gameObject.GetComponent<EffectsDooberIt>();
                    Debug.Log("Doobering " + doober.name + "!!!");
                    StartCoroutine(dooberIt());
                }
                else {
                    controlNode = doober.gameObject.GetComponent<EffectsDooberItControlNode>();
                    Debug.Log(doober.name + " is already being controlled by " + controlNode.controller.name + "!!! Doobering request has been rejected.");
                }
            }
            else {
                Debug.Log(doober.name + " is not active. Doobering request has been rejected.");
            }
        }
        else {
            Debug.Log("There is no object to doober! To assign a doober, drag the desired GameObject into the 'doober' field within the inspector window.");
        }
    }

    // Function that actually handles moving the object towards the target.
    // Also determines when and where required effects will spawn, as well as 
    // their required parents.
    public IEnumerator dooberIt() {

        // Set target position and scale.
        endPosition = target.transform.position;
        endScale = target.transform.localScale;

        // If target is far enough away from doobering object, do doobering routine.
        if (endPosition != doober.transform.position) {

            // If an attached effect is assigned, instantiate it and give it proper parent.
            if (attachedEffect != null) {
                // The attached effect is created only once per controller and is reused on later
                // runs.
                if (attachEffect != null) {
                    Debug.Log("Attached Effect already exists");
                }
                else {
                    attachEffect = Instantiate(attachedEffect);
                    attachEffect.SetActive(false);
                    attachEffect.name = "AttachEffect";
                    attachEffect.transform.parent = doober.transform;
                    attachEffect.transform.localPosition = Vector3.zero;
                }
            }
            else {
                Debug.Log("Attached effect is null!");
                attachEffect = null;
            }

            if (attachEffect != null) {
                attachEffect.SetActive(true);
            }

            // Wait for 'startDelay'
            float timeIncrement = 0.0f;
            // Any overshoot past startDelay is kept in timeIncrement but is not carried into the
            // flight timer.
            while (true) {
                timeIncrement += TimeManager.GetInstance().DeltaTime;
                if (timeIncrement >= startDelay) {
                    timeIncrement -= startDelay;
                    break;
                }
                yield return null;
            }

            // If a starting effect is assigned, instantiate it and paster it at the 
            // position of the doobering object.
            if (startingEffect != null) {
                startEffect = Instantiate(startingEffect);
                startEffect.SetActive(false);
                startEffect.name = "StartEffect";
                startEffect.transform.position = doober.transform.position;
            }
            else {
                Debug.Log("Starting effect is null!");
                startEffect = null;
            }

            // If an ending effect is assigned, instantiate it and paster it at the 
            // position of the target.
            if (endingEffect != null) {
                endEffect = Instantiate(endingEffect);
                endEffect.SetActive(false);
                endEffect.name = "EndEffect";
                endEffect.transform.position = endPosition;
            }
            else {
                Debug.Log("Ending effect is null!");
                endEffect = null;
            }
            
            // Set the start effect to active (if not disabled)
            if (startEffect != null) {
                startEffect.SetActive(true);
            }
            
            // Separate doobering object from owner.
            Transform originalParent = doober.transform.parent;
            // The doober is detached so that world-space lerping isn't disturbed by a moving
            // parent; it is reattached at the end.
            doober.transform.parent = null;

            // Cache target position (outside of loop)
            float posEndX = endPosition.x;
            float posEndY = endPosition.y;
            float posEndZ = endPosition.z;

            // Cache target scale (outside of loop)
            float sclEndX = endScale.x;
            float sclEndY = endScale.y;
            float sclEndZ = endScale.z;

            // Cache starting position (outside of loop)
            Vector3 objPos = doober.transform.position;
            float posStartX = objPos.x;
            float posStartY = objPos.y;
            float posStartZ = objPos.z;

            // Cache starting scale (outside of loop)
            Vector3 objScl = doober.transform.localScale;
            float sclStartX = objScl.x;
            float sclStartY = objScl.y;
            float sclStartZ = objScl.z;

            // Occur at a rate determined by 'dooberDuration'.
            while (timeElapse < dooberDuration) {

                // Determine the delta/overall progress of travel.
                float t = timeElapse / dooberDuration;

                // Determine the value for 't' (which dictates position movement and rate of scaling)
                // Determined in 't'. Function is proper ease type based off of 'DooberEase' function.
                float timer = easeFunc(t);

                // Adjust the position of the doobering object
                float posX = Mathf.Lerp(posStartX, posEndX, timer);
                float posY = Mathf.Lerp(posStartY, posEndY, timer);
                float posZ = Mathf.Lerp(posStartZ, posEndZ, timer);
                objPos = new Vector3(posX, posY, posZ);

                // Assign position to doobering object
                doober.transform.position = objPos;

                // If object modification is allowed, move to 'endScale'
                if (shouldModifyScale) {

                    // Adjust the scale of the doobering object
                    float sclX = Mathf.Lerp(sclStartX, sclEndX, timer);
                    float sclY = Mathf.Lerp(sclStartY, sclEndY, timer);
                    float sclZ = Mathf.Lerp(sclStartZ, sclEndZ, timer);
                    objScl = new Vector3(sclX, sclY, sclZ);

                    // Assign scale to doobering object
                    doober.transform.localScale = objScl;

                }

                // TimeElapsed increments based on deltaTime
                timeElapse += TimeManager.GetInstance().DeltaTime;

                yield return null;
            }

            // Once finished, force assign 'endPosition' to target. (insures doobering object
            // spawns in proper location)
            doober.transform.position = endPosition;

            // If scale modification was allowed, insure that 'endScale' is forcefully assigned
            // This callback insures that doobering object is set to proper scale.
            if (shouldModifyScale) {
                doober.transform.localScale = endScale;
            }
            
            // Show end effect & have it destroy after timer has elapsed.
            if (endEffect != null) {
                endEffect.SetActive(true);
                if (destroyEffects) {
                    Destroy(endEffect, destroyEffectsTimer);
                }
            }
            
            // Destroy start effect.
            if (startEffect != null && destroyEffects) {
                Destroy(startEffect, destroyEffectsTimer);
            }

            // Disable doobering object if specified in the editor.
            if (disableDooberWhenFinished) {
                doober.gameObject.SetActive(false);
            }

            // Reset doobering object parent.
            doober.transform.parent = originalParent;

        }
        else {
            Debug.Log("Target position and starting position are the same! Doobering request has been rejected.");
        }

        EffectsDooberItControlNode node = doober.gameObject.GetComponent<EffectsDooberItControlNode>();
        if (node != null && node.controller == this) {
            Destroy(node);
        }

        yield return null;
    }

    // Used to help determine easing for object scaling and position.
    // The following functions are specific ease function methods, which take a float and 
    // return a float (which is used as interpolation value, 't').
    public enum DooberEase {
        Linear,
        Exponential,
        EaseIn,
        EaseOut,
        EaseInOut,
        EaseInOutSmoother

    }

    private float EaseLinear(float t) {
        return t;
    }

    private float EaseExponential(float t) {
        // Quadratic ease, so at t = 0.5 the doober has covered 0.25 of the distance.
        return t * t;
    }

    private float EaseIn(float t) {
        return 1.0f - Mathf.Cos(t * Mathf.PI * 0.5f);
    }

    private float EaseOut(float t) {
        return Mathf.Sin(t * Mathf.PI * 0.5f);
    }

    private float EaseInOut(float t) {
        // Smoothstep has zero slope at both ends, and gives 0.5 at t = 0.5.
        return t * t * (3.0f - 2.0f * t);
    }

    private float EaseInOutSmoother(float t) {
        // Smootherstep also has zero second derivative at both ends, and gives 0.5 at t = 0.5.
        return t * t * t * (t * (6.0f * t - 15.0f) + 10.0f);
    }

}
