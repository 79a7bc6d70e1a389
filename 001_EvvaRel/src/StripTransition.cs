/*
 * A loading screen that slides two cloud layers in from off-screen sides and shows an animated
 * loading label while loading. On exit it fades the label and an optional logo and slides the
 * clouds back out. It plugs into the base transition's sequence: PrepareToLoad slides the clouds
 * in, then starts the label loop. PrepareToExit stops that loop, starts the fade and logo
 * coroutines, and waits on coHideClouds, whose tween completion destroys the parent loader object
 * and raises the strip-transition-complete event. Awake subscribes to network-pause,
 * network-restored, request-complete and session-restart events, and OnEnding removes those same
 * subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class StripTransition : ViewTransition
{
    private const float CLOUD_INTRO_DELAY = 0.5f;
    private const float CLOUD_INTRO_INTERVAL = 0.5f;
    
    /// <summary>
    /// Clouds rest this many scaled-screen widths off centre; with a 1000-unit-wide resolution that
    /// is plus or minus 1600.
    /// </summary>
    private const float CLOUD_POSITION_OFFSET_MULTIPLIER = 1.6f;
    private const float CLOUD_LAYER_TWEEN_IN_POSITION_INTERVAL = 1.0f;
    private const float CLOUD_LAYER_TWEEN_OUT_POSITION_INTERVAL = 4.0f;
    
    private const float LOADING_TEXT_UPDATE_INTERVAL = 0.5f;
    private const float LOADING_TEXT_FADE_IN_TIME = 0.25f;
    private const float LOADING_TEXT_FADE_OUT_TIME = 0.25f;
    /// <summary>
    /// Divides the tuned fade time into per-step waits. The fade loops run 11 steps (alpha 0, 25 …
    /// 250), so a full fade lasts eleven tenths of the tuned time.
    /// </summary>
    private const int LOADING_TEXT_FADE_INTERVAL = 10;
    
    private const float LOGO_TWEEN_IN_START_SCALE = 0.8f;
    private const float LOGO_TWEEN_IN_START_X = 0.0f;
    private const float LOGO_TWEEN_IN_START_Y = -1000.0f;
    private const float LOGO_TWEEN_IN_START_Z = -18.0f;
    private const float LOGO_TWEEN_IN_TARGET_X = 0.0f;
    private const float LOGO_TWEEN_IN_TARGET_Y = 150.0f;
    private const float LOGO_TWEEN_IN_TARGET_Z = -18.0f;
    private const float LOGO_TWEEN_IN_BOUNCE_MAGNITUDE = 30.0f;
    private const float LOGO_TWEEN_IN_BOUNCE_POSITION_INTERVAL = 0.5f;
    private const float LOGO_TWEEN_IN_BOUNCE_SHAKE_INTERVAL = 0.5f;
    
    private const float LOGO_TWEEN_OUT_POP_INTERVAL = 2.5f;
    private const float LOGO_TWEEN_OUT_POP_SCALE = 1.0f;
    private const float LOGO_TWEEN_OUT_FADE_INTERVAL = 2.0f;
    private const float LOGO_TWEEN_OUT_FADE_STEPS = 50.0f;
    
    /// <summary>
    /// Never assigned in this class. Only a subclass that sets it gets the logo pop-and-fade on
    /// exit.
    /// </summary>
    protected GameObject stripLogo;
    
    private tk2dTextMesh loadingTextMesh;
    private string loadingStr;

    protected string journeyName;
    
    public GameObject loadingText;
    public GameObject cloudContainer;
    public GameObject leftCloudLayer;
    public GameObject rightCloudLayer;

    /// <summary>
    /// Each dot is paired with a leading space, so the label grows in two-character steps.
    /// </summary>
    private string ellipsisStr = " . . .";
    
    private void Awake()
    {
        // A pause hides the label; network restore and request completion both show it again
        // through the same handler.
        EventManager.NetworkPaused += OnNetworkPaused;
        DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.OnNetworkRestored += OnNetworkRequestComplete;
        DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.OnNetworkRequestComplete += OnNetworkRequestComplete;
        
        EventManager.SessionRestart += OnSessionRestart;
        
        Vector2 screenSize = CameraUtils.GetScaledResolution();
        // Parks both cloud layers off-screen left and right so coShowClouds can slide them to x =
        // 0.
        leftCloudLayer.transform.localPosition
            = new Vector3(-screenSize.x * CLOUD_POSITION_OFFSET_MULTIPLIER, leftCloudLayer.transform.localPosition.y, leftCloudLayer.transform.localPosition.z);
        rightCloudLayer.transform.localPosition
            = new Vector3(screenSize.x * CLOUD_POSITION_OFFSET_MULTIPLIER, rightCloudLayer.transform.localPosition.y, rightCloudLayer.transform.localPosition.z);

        loadingStr = Language.Get("VIEW_LOADER_LOADING");
        
        loadingTextMesh = loadingText.GetComponent<tk2dTextMesh>();
        
        // Set the text to be transparent in order to stop user seeing text shift when we add the ellipsis as the loading happens.
        loadingTextMesh.color = new Color(loadingTextMesh.color.r, loadingTextMesh.color.g, loadingTextMesh.color.b, 0.0f);
        
        // Now set text at full length so that loading text is always positioned correctly according to the ellipsisStr length.
        loadingTextMesh.SetText(loadingStr + ellipsisStr);
    }

    /// <summary>
    /// Ends with restartingSession true, which makes the base EndTransition drop the completion
    /// callback before acting on the current state.
    /// </summary>
    private void OnSessionRestart()
    {
        EndTransition(true);
    }

    private void OnNetworkRequestComplete()
    {
        if (loadingTextMesh != null)
        {
            loadingTextMesh.gameObject.SetActive(true);
        }
    }

    private void OnNetworkPaused()
    {
        if (loadingTextMesh != null)
        {
            loadingTextMesh.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Loops until PrepareToExit stops it by name. StopCoroutine with a string only stops
    /// coroutines started with the string overload, which is how PrepareToLoad starts this one.
    /// </summary>
    private IEnumerator coUpdateLoadingText()
    {
        yield return null;
        
        Color origTextColor = loadingTextMesh.color;
        loadingTextMesh.color = new Color(origTextColor.r, origTextColor.g, origTextColor.b, 0.0f);
        loadingTextMesh.Commit();
        
        for (int i = 0; i <= 255; i += 25)
        {
            loadingTextMesh.color = new Color(origTextColor.r, origTextColor.g, origTextColor.b, Mathf.Min(i, 255.0f) / 255.0f);
            loadingTextMesh.Commit();
            
            // WaitForSeconds runs on scaled time and never elapses at timeScale 0, so when paused
            // the loop skips yielding and the fade finishes in one frame. Multiplying by timeScale
            // keeps the real duration steady. With a tuned fade time of 0.25 s at timeScale 0.5,
            // each step waits 0.0125 scaled seconds, which is 0.025 real seconds.
            if (Time.timeScale > 0.0f)
            {
                yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(LOADING_TEXT_FADE_IN_TIME) / LOADING_TEXT_FADE_INTERVAL * Time.timeScale);
            }
        }
        
        loadingTextMesh.color = new Color(origTextColor.r, origTextColor.g, origTextColor.b, 1.0f);
        loadingTextMesh.Commit();
        
        int waitFrames = 0;

        while (true)
        {
            yield return new WaitForSeconds(LOADING_TEXT_UPDATE_INTERVAL);
            
            // ellipsisStr has 6 characters, so the modulus is 6/2+1 = 4. The substring length then
            // cycles 0, 2, 4, 6, giving no dots, then one, two and three.
            loadingTextMesh.SetText(loadingStr + ellipsisStr.Substring(0, (waitFrames % ((ellipsisStr.Length) / 2 + 1) * 2)));
            
            waitFrames++;
        }
    }

    /// <summary>
    /// The last loop step leaves alpha at 5/255, so the assignment after the loop forces it to
    /// zero.
    /// </summary>
    private IEnumerator coFadeLoadingText()
    {
        Color origTextColor = loadingTextMesh.color;
        loadingTextMesh.color = new Color(origTextColor.r, origTextColor.g, origTextColor.b, 1.0f);
        loadingTextMesh.Commit();
        
        for (int i = 0; i <= 255; i += 25)
        {
            loadingTextMesh.color = new Color(origTextColor.r, origTextColor.g, origTextColor.b, Mathf.Max(255 - i, 0.0f) / 255.0f);
            loadingTextMesh.Commit();
            
            if (Time.timeScale > 0.0f)
            {
                yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(LOADING_TEXT_FADE_OUT_TIME) / LOADING_TEXT_FADE_INTERVAL * Time.timeScale);
            }
        }
        loadingTextMesh.color = new Color(origTextColor.r, origTextColor.g, origTextColor.b, 0.0f);
        loadingTextMesh.Commit();
    }
    
    protected IEnumerator coShowClouds()
    {
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_clouds_in, CLOUD_INTRO_DELAY, 0, false, true, null);

        leftCloudLayer.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(CLOUD_LAYER_TWEEN_IN_POSITION_INTERVAL),
            new Vector3(0f, leftCloudLayer.transform.localPosition.y, leftCloudLayer.transform.localPosition.z)).easeType = GoEaseType.SineOut;
        
        // Only the right tween is awaited; both layers use the same duration and easing, so they
        // arrive together.
        GoTween tween = rightCloudLayer.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(CLOUD_LAYER_TWEEN_IN_POSITION_INTERVAL),
            new Vector3(0f, rightCloudLayer.transform.localPosition.y, rightCloudLayer.transform.localPosition.z));
        tween.easeType = GoEaseType.SineOut;
        
        yield return StartCoroutine(tween.waitForCompletion());
    }
    
    protected IEnumerator coHideClouds()
    {
        SoundManager.GetInstance().PlaySoundEffect(
            "main",
            SoundList.SFX_clouds_out, 
            CLOUD_INTRO_DELAY, 
            0, 
            false, 
            true, 
            null);

        yield return null;
        
        // Read again here, so the clouds leave to positions matching the current resolution even
        // if it changed since Awake.
        Vector2 scaledResolution = CameraUtils.GetScaledResolution();

        leftCloudLayer.transform.localPositionTo(
            ConfigManager.Config.MasterAnimationTuner(CLOUD_LAYER_TWEEN_OUT_POSITION_INTERVAL),
            new Vector3(-scaledResolution.x * CLOUD_POSITION_OFFSET_MULTIPLIER, leftCloudLayer.transform.localPosition.y, 
                        leftCloudLayer.transform.localPosition.z)).easeType = GoEaseType.SineOut;
        
        GoTween tween = rightCloudLayer.transform.localPositionTo(
            ConfigManager.Config.MasterAnimationTuner(CLOUD_LAYER_TWEEN_OUT_POSITION_INTERVAL),
            new Vector3(scaledResolution.x * CLOUD_POSITION_OFFSET_MULTIPLIER, rightCloudLayer.transform.localPosition.y,
                        rightCloudLayer.transform.localPosition.z));
        tween.easeType = GoEaseType.SineOut;

        // ViewLoader parents this transition under the loader object, so destroying the loader
        // also destroys this transition.
        GameObject loaderGO = transform.parent.gameObject;
        // coHideClouds returns without waiting for this tween. PrepareToExit and OnEnding
        // therefore finish while the clouds are still moving, and the end of the slide-out is
        // signalled only by this handler.
        tween.setOnCompleteHandler(delegate(AbstractGoTween t) {
                                       Destroy(loaderGO);
                                       
                                       EventManager.OnStripTransitionComplete();
                                   });
    }

    protected virtual IEnumerator coHideLogo()
    {
        yield return null;
        
        GoTweenFlow flow = new GoTweenFlow();
        
        flow.autoRemoveOnComplete = true;
        
        GoTween tween = new GoTween(stripLogo.transform, ConfigManager.Config.MasterAnimationTuner(LOGO_TWEEN_OUT_POP_INTERVAL),
                                    new GoTweenConfig().scale(new Vector3(LOGO_TWEEN_OUT_POP_SCALE, LOGO_TWEEN_OUT_POP_SCALE, LOGO_TWEEN_OUT_POP_SCALE)));
        tween.easeType = GoEaseType.Linear;
        
        flow.insert(0, tween);
        
        flow.play();
        
        // The fade runs alongside the scale tween, lasting 2 tuned seconds against the pop's 2.5.
        StartCoroutine(stripLogo.GetComponent<tk2dSprite>().Fade(0.0f, ConfigManager.Config.MasterAnimationTuner(LOGO_TWEEN_OUT_FADE_INTERVAL),
                                                                 LOGO_TWEEN_OUT_FADE_STEPS));
    }
    
    protected override IEnumerator PrepareToLoad()
    {
        // The base coStartTransition waits on this coroutine before entering READYTOLOAD, so
        // loading cannot begin until the clouds cover the screen.
        yield return StartCoroutine(coShowClouds());
        
        StartCoroutine("coUpdateLoadingText");
    }

    protected override IEnumerator PrepareToExit()
    {
        yield return null;
        
        StopCoroutine("coUpdateLoadingText");
        
        // Not awaited, so the label fades while the logo and cloud exit animations start.
        StartCoroutine(coFadeLoadingText());

        if (stripLogo != null)
        {
            StartCoroutine(coHideLogo());
        }
        
        yield return StartCoroutine(coHideClouds());
    }

    protected override void OnEnding()
    {
        // Removes the handlers Awake added before base OnEnding runs the completion callback.
        EventManager.NetworkPaused -= OnNetworkPaused;
        DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.OnNetworkRestored -= OnNetworkRequestComplete;        
        DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.OnNetworkRequestComplete -= OnNetworkRequestComplete;
        EventManager.SessionRestart -= OnSessionRestart;
        
        base.OnEnding();
    }

    public void SetJourneyName(string journeyName)
    {        
        this.journeyName = journeyName;
    }
}
