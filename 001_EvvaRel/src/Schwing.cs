using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Schwing is a shiny light on top of the region using the additive shader.
/// A light brightness is an additive shader whereby an overlayed texture is displayed underneath the main
/// texture (the black sweeping arm appears to move underneath the silver main texture).
/// </summary>
[RequireComponent(typeof (Material))]
public class Schwing : MonoBehaviour
{
    public enum BrightnessEase { Linear, Exponential, EaseIn, EaseOut, EaseInOut, EaseInOutSmoother }
    public enum SchwingEase { Linear, Exponential, EaseIn, EaseOut, EaseInOut, EaseInOutSmoother }
    
    public bool editMode = true;                                          // edit mode shows updates
    public bool loop = true;                                              // toggles re-looping of schwing
    [Space(10)]
    public float startDelay;                                              // delay before the first fade occurs
    public float schwingDuration = 1.0f;                                  // duration of the sweep
    public float delayBetweenSchwings = 1.0f;                           // delay between each schwing
    public float schwingDirection = 0.0f;                                 // direction of the schwing
    [Range(0.01f, 1.0f)] public float schwingTextureScale = 1.0f;         // adjust schwing texture scale relative to main
    public SchwingEase schwingSpeedEase = SchwingEase.Linear;             // general easing for speed
    public Color schwingColor = Color.gray;                               // color tint of the schwing texture
    [Space(10)]
    public Texture mainTexture = null;                                    // the main texture that covers the whole screen
    public Texture schwingTexture = null;                                 // overlay texture                          
    public float brightness = 1.0f;                                       // brightness value of fading texture
    public BrightnessEase brightnessFadingEase = BrightnessEase.Linear;   // general easing that will effect overall fade
    
    private GameObject schwingObj;          // the schwing, used to apply shaders and texture
    private float mainTexWidth = 1.0f;      // used to multiply verts later on (causing original aspect ratio to be maintained regardless of verts)
    private float mainTexHeight = 1.0f;     // see above
    private float schwingScaleNew;          // make sure schwing scale is set properly to main texture
    private Vector3[] verts;                // used to store vertices to be modified
    private MeshFilter mf;                  // mesh filter for the generated plane
    private Material mat;                   // material from renderer obtained
    private Vector3 shaderTranslation;      // where to start showing the schwing
    private Vector3 shaderRotation;         // direction of the schwing (vector)
    private Vector3 shaderScale;            // how big the schwing will go up to
    private bool running = false;           // check for permission to run schwingTimer()
    private bool schwinging = false;        // check to see if schwing is doing its thing
    private Func<float, float> schwingSpeedEaseFunc;
    private Func<float, float> brightnessFadingEaseFunc; 

    // specify behavior when script enables (used when toggling on/off at editor)
    void OnEnable()
    {
        StartCoroutine(coOnEnable());
    }
        
    /// <summary>
    /// Builds a fresh plane and material and then starts the timer. Running this as a coroutine
    /// lets it wait for the shader to load from the asset bundle.
    /// </summary>
    protected IEnumerator coOnEnable()
    {
        // assign functions according to editor dropdown selection
        switch (schwingSpeedEase)
        {
            case SchwingEase.Linear:
                schwingSpeedEaseFunc = EaseLinear;
                break;
            case SchwingEase.Exponential:
                schwingSpeedEaseFunc = EaseExponential;
                break;
            case SchwingEase.EaseIn:
                schwingSpeedEaseFunc = EaseIn;
                break;
            case SchwingEase.EaseOut:
                schwingSpeedEaseFunc = EaseOut;
                break;
            case SchwingEase.EaseInOut:
                schwingSpeedEaseFunc = EaseInOut;
                break;
            case SchwingEase.EaseInOutSmoother:
                schwingSpeedEaseFunc = EaseInOutSmoother;
                break;
        }

        switch (brightnessFadingEase)
        {
            case BrightnessEase.Linear:
                brightnessFadingEaseFunc = EaseLinear;
                break;
            case BrightnessEase.Exponential:
                brightnessFadingEaseFunc = EaseExponential;
                break;
            case BrightnessEase.EaseIn:
                brightnessFadingEaseFunc = EaseIn;
                break;
            case BrightnessEase.EaseOut:
                brightnessFadingEaseFunc = EaseOut;
                break;
            case BrightnessEase.EaseInOut:
                brightnessFadingEaseFunc = EaseInOut;
                break;
            case BrightnessEase.EaseInOutSmoother:
                brightnessFadingEaseFunc = EaseInOutSmoother;
                break;
        }
        
        // SCHWING SETUP
        // set schwing scale equal to the main texture, but multiply by smaller value to make sure it covers the main texture
        schwingScaleNew = schwingTextureScale * 0.8f;

        // set schwing uniforms that control shader
        // it starts at (1,1) away from the center of the main texture, and doesn't rotate
        shaderTranslation = new Vector3(1, 1, 1);
        shaderRotation = Vector3.zero;

        // makes sure proper scaling is set
        shaderScale = new Vector3(schwingScaleNew, schwingScaleNew, 1);

        // just in case, destroy previous schwing and create new one
        if (schwingObj != null)
        {
            // Destroy is deferred until the end of the frame, so the old plane stays alive briefly
            // alongside the new one.
            Destroy(schwingObj);
            schwingObj = GameObject.CreatePrimitive(PrimitiveType.Plane);
        }
        else
        {
            schwingObj = GameObject.CreatePrimitive(PrimitiveType.Plane);
        }
    
        // save off vertices to attain mesh attributes 
        verts = new Vector3[schwingObj.GetComponent<MeshFilter>().mesh.vertexCount];
        verts = schwingObj.GetComponent<MeshFilter>().mesh.vertices;
		schwingObj.name = "Schwing";

        // parent to this game object
        schwingObj.transform.parent = transform;
        // The plane sits one unit toward the camera (z = -1) so it draws in front of this object.
        schwingObj.transform.localPosition = new Vector3(0,0,-1);
        schwingObj.transform.localRotation = Quaternion.identity;
        schwingObj.transform.localScale = new Vector3(1,1,1);

		// set layer
		schwingObj.layer = gameObject.layer;

        // get mesh filter from schwing
		mf = schwingObj.GetComponent<MeshFilter>();

      yield return AssetBundleManager.GetAssetFromBundle<Shader>("main", "Shaders/Schwing", (Shader shader) => {
			schwingObj.GetComponent<Renderer>().material = new Material(shader);
}, false, false, false, true);

        // get material from schwing
        mat = schwingObj.GetComponent<Renderer>().material;
    
        // The width and height are cached in pixels for the vertex scaling in schwingTimer.
        // mainTexture must be assigned before enabling.
        mainTexWidth = mainTexture.width;
        mainTexHeight = mainTexture.height;
    
        // insert material(schwing source) textures 
        mat.SetTexture("_MainTex", mainTexture);
        mat.SetTexture("_SchwingTex", schwingTexture);
    
        // set running to true to run coroutine
        running = true;
    
        // start sweeping.
        StartCoroutine(schwingTimer());
    }

    //specify behavior when script disables (used for disabling schwing during play)
    void OnDisable()
    {
        // this will break the coroutine
        running = false;

        // The size is reset so the next enable starts from neutral scaling values.
        mainTexWidth = 1.0f;
        mainTexHeight = 1.0f;
    }
    /// <summary>
    /// Waits out startDelay first, then does one-time setup. Any overshoot past the delay stays in
    /// t, but t is not used after the wait.
    /// </summary>
    IEnumerator schwingTimer()
    {
        float t = 0.0f;
        while (true)
        {
            t += TimeManager.GetInstance().DeltaTime;

            if (t >= startDelay)
            {
                t -= startDelay;
                break;
            }

            yield return null;
        }
        
        // resize the plane according to the main texture, only when the object has a positive x and y scale
        if (transform.localScale.x > 0)
        {
            if (transform.localScale.y > 0)
            {
                float maxSide = Mathf.Max(mainTexWidth, mainTexHeight);
                for (int i = 0; i < verts.Length; i++)
                {
                    // The plane (lying in x/z) is stretched by the main texture's aspect ratio, so a 512x256
                    // texture makes the plane twice as wide as it is tall. The verts array is
                    // scaled in place each time this coroutine runs.
                    verts[i].x *= mainTexWidth / maxSide;
                    verts[i].z *= mainTexHeight / maxSide;
                }
            }
        }

        schwinging = false;

        mf.mesh.vertices = verts;
        
        // Only the z rotation comes from schwingDirection. The x and y rotation keep whatever
        // shaderRotation already held.
        shaderRotation = new Vector3(shaderRotation.x, shaderRotation.y, schwingDirection);
        
        Quaternion rot = Quaternion.Euler(shaderRotation);
        Matrix4x4 m = Matrix4x4.TRS(shaderTranslation, rot, shaderScale);
        schwingObj.GetComponent<Renderer>().material.SetMatrix("_TextureRotation", m);
        
        schwingObj.GetComponent<Renderer>().material.SetColor("_TintColor", schwingColor);
        schwingObj.GetComponent<Renderer>().material.SetFloat("_Brightness", brightness);
        
        // While editMode is set, each frame reapplies the inspector values and never starts a
        // sweep. Clearing editMode lets sweeps begin.
        while (running)
        {
            if (editMode)
            {

                // assign functions (for editor update live updates)
                switch (schwingSpeedEase)
                {
                    case SchwingEase.Linear:
                        schwingSpeedEaseFunc = EaseLinear;
                        break;
                    case SchwingEase.Exponential:
                        schwingSpeedEaseFunc = EaseExponential;
                        break;
                    case SchwingEase.EaseIn:
                        schwingSpeedEaseFunc = EaseIn;
                        break;
                    case SchwingEase.EaseOut:
                        schwingSpeedEaseFunc = EaseOut;
                        break;
                    case SchwingEase.EaseInOut:
                        schwingSpeedEaseFunc = EaseInOut;
                        break;
                    case SchwingEase.EaseInOutSmoother:
                        schwingSpeedEaseFunc = EaseInOutSmoother;
                        break;
                }

                switch (brightnessFadingEase)
                {
                    case BrightnessEase.Linear:
                        brightnessFadingEaseFunc = EaseLinear;
                        break;
                    case BrightnessEase.Exponential:
                        brightnessFadingEaseFunc = EaseExponential;
                        break;
                    case BrightnessEase.EaseIn:
                        brightnessFadingEaseFunc = EaseIn;
                        break;
                    case BrightnessEase.EaseOut:
                        brightnessFadingEaseFunc = EaseOut;
                        break;
                    case BrightnessEase.EaseInOut:
                        brightnessFadingEaseFunc = EaseInOut;
                        break;
                    case BrightnessEase.EaseInOutSmoother:
                        brightnessFadingEaseFunc = EaseInOutSmoother;
                        break;
                }

                // Clearing schwinging here means a sweep starts on the first frame after editMode
                // is switched off.
                schwinging = false;
                    mat.SetTexture("_SchwingTex", schwingTexture);
                
                shaderScale = new Vector3(schwingScaleNew, schwingScaleNew, 1);
                shaderRotation = new Vector3(shaderRotation.x, shaderRotation.y, schwingDirection);
                // The translation is centred at 0.5 while editing, so the schwing texture stays
                // visible for previewing.
                shaderTranslation = new Vector3(0.5f, 0.5f, 0.5f);

                rot = Quaternion.Euler(shaderRotation);
                m = Matrix4x4.TRS(shaderTranslation, rot, shaderScale);
                schwingObj.GetComponent<Renderer>().material.SetMatrix("_TextureRotation", m);
                schwingObj.GetComponent<Renderer>().material.SetColor("_TintColor", schwingColor);
                schwingObj.GetComponent<Renderer>().material.SetFloat("_Brightness", brightness);
                                    
            } 
            else if (!schwinging && !editMode)
            {
                    if (loop)
                    {
                        StartCoroutine(schwing());
                        schwinging = true;
                    }
                    else
                    {
                        StartCoroutine(schwing());
                        schwinging = true;

                        // Without loop, exactly one sweep is started and then the timer ends.
                        // Re-enabling the component runs the setup again.
                        yield break;
                    }
            }

            yield return null;
        }
    }
    
    /// <summary>
    /// One sweep moves the texture translation x from 1 to 0 over schwingDuration. Brightness rises
    /// from 0 to brightness over the first half and falls back to 0 over the second half.
    /// </summary>
    IEnumerator schwing()
    {
        schwinging = true;
        
        float timeElapse = 0.0f;
        
        // starting outside the plane
        shaderTranslation = new Vector3(1, 0.5f, 0.5f);
        Quaternion rot = Quaternion.Euler(shaderRotation);
        Matrix4x4 m = Matrix4x4.TRS(shaderTranslation, rot, shaderScale);
        schwingObj.GetComponent<Renderer>().material.SetMatrix("_TextureRotation", m);
        
        Vector3 newSchwingTrans = new Vector3(0, shaderTranslation.y, shaderTranslation.z);
         
        while (timeElapse < schwingDuration)
        {
            // brightness "fade in and out" effect
            float halfDuration = schwingDuration / 2;
            // At exactly halfDuration neither branch runs, so brightness keeps its last value for
            // that frame.
            if (timeElapse < halfDuration)
            {
                // Example: with a duration of 2, an elapsed time of 0.5 gives 0.25 of the rise.
                float tONE = timeElapse / halfDuration;
                tONE = brightnessFadingEaseFunc(tONE);
                
                // brightness effect is dependent on halfway point of the timer
                float tBrightness = Mathf.Lerp(0, brightness, tONE);
                mat.SetFloat("_Brightness", tBrightness);
            }
            else if (timeElapse > halfDuration)
            {
                // - 1 because we want to start at zero back at the halfway point from where we started
                float tONE = (timeElapse / halfDuration) - 1;
                tONE = brightnessFadingEaseFunc(tONE);
                
                float tBrightness = Mathf.Lerp(brightness, 0, tONE);
                mat.SetFloat("_Brightness", tBrightness);
            }
            
            // Switching into editMode stops the sweep on the spot. schwinging is left true, and
            // the timer's edit branch clears it.
            if (editMode)
            {
                yield break;
            } 

            if (!running)
            {
                yield break;
            }
                    
            // create a normalized time 
            timeElapse += TimeManager.GetInstance().DeltaTime;
            // On the last step timeElapse can pass schwingDuration, so the eased value can go
            // beyond 1 and the translation can go below 0 for one frame.
            float tTWO = timeElapse / schwingDuration;

            // perform easing method (function predefined in coOnEnable())
            tTWO = schwingSpeedEaseFunc(tTWO);
                
            // we desire to move the plane to the left in this case, so we start at 1 (out of bounds) and move towards 0
            float tTrans = Mathf.Lerp(1, 0, tTWO);
            
            m = Matrix4x4.TRS(new Vector3(tTrans, shaderTranslation.y, shaderTranslation.z), rot, shaderScale);
            schwingObj.GetComponent<Renderer>().material.SetMatrix("_TextureRotation", m);
            
            yield return null;
        }

        // return back to original state.
        mat.SetFloat("_Brightness", 0);
        
        m = Matrix4x4.TRS(newSchwingTrans, rot, shaderScale);
        mat.SetMatrix("_TextureRotation", m);
        
        // This uses Unity's scaled time, while the sweep itself uses TimeManager's DeltaTime.
        yield return new WaitForSeconds(delayBetweenSchwings);
        
        schwinging = false;
        yield return null;
    }     
    
    float EaseLinear(float t)
    {
        return t;
    }
    
    float EaseExponential(float t)
    {
        // This is quadratic (t squared), despite the name.
        return t * t;
    }
    
    /// <summary>
    /// Sine-based ease: it starts slowly and reaches 1 at t = 1.
    /// </summary>
    float EaseIn(float t)
    {
        return 1 - Mathf.Cos(t * Mathf.PI * .5f);
    }
    
    float EaseOut(float t)
    {
        return Mathf.Sin(t * Mathf.PI * .5f);
    }
    
    float EaseInOut(float t)
    {
        // smoothstep
        return t * t * (3.0f - 2.0f * t);
    }
    
    float EaseInOutSmoother(float t)
    {
        // Smootherstep: 6t^5 - 15t^4 + 10t^3. Its first and second derivatives are zero at both
        // ends.
        return t * t * t * (t * (6f * t - 15f) + 10f);
    }
    
    void OnDrawGizmos()
    {
        // Shows the current shaderRotation as a red ray from the object, so the direction can be
        // seen in the scene view.
        Vector3 drawVector = Quaternion.Euler(shaderRotation) * Vector3.forward;
        
        Gizmos.color = Color.red;
        Gizmos.DrawRay(transform.position, drawVector);
    }
}
