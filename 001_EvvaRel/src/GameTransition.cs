/*
 * Runs a cloud-curtain loading transition. The view starts hidden; PrepareToLoad brings in the
 * clouds and can add a game logo with an animated loading caption. PrepareToExit clears the
 * caption, logo and clouds, then destroys the loader object. The gameName set through SetGameName
 * picks the path: null slides four cloud layers in from the screen edges, any other value scales
 * the whole view up, and a non-empty name also asks the overridable CreateGameLogo for a logo.
 * Network and session events subscribed in Awake toggle the caption or end the transition, and
 * OnEnding removes those four subscriptions.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class GameTransition : ViewTransition
{		 
	/// <summary>
	/// Delay before the clouds start moving in, and the duration of the scale-up used when a game
	/// name is set; both are passed through MasterAnimationTuner.
	/// </summary>
	protected const float CLOUD_INTRO_DELAY = 0.27f;
	protected const float CLOUD_INTRO_INTERVAL = 0.5f;
    
    /// <summary>
    /// Cloud layers rest off-screen at plus or minus the scaled width times this value; with a
    /// scaled width of 1024 that is ±1638.4.
    /// </summary>
    protected const float CLOUD_POSITION_OFFSET_MULTIPLIER = 1.6f;    
    protected const float CLOUD_LAYER1_TWEEN_IN_POSITION_INTERVAL = 1;
    protected const float CLOUD_LAYER2_TWEEN_IN_POSITION_INTERVAL = 1;    
    /// <summary>
    /// On exit, layer 1 slides out in one tween, while layer 2 first grows to
    /// CLOUD_LAYER2_TWEEN_OUT_SCALE and then slides, so its exit takes the scale and position
    /// intervals in sequence.
    /// </summary>
    protected const float CLOUD_LAYER1_TWEEN_OUT_POSITION_INTERVAL = 2.5f;
    protected const float CLOUD_LAYER2_TWEEN_OUT_POSITION_INTERVAL = 4.0f;
    protected const float CLOUD_LAYER2_TWEEN_OUT_SCALE_INTERVAL = 0.5f;
    protected const float CLOUD_LAYER2_TWEEN_OUT_SCALE = 1.25f;        

    /// <summary>
    /// Seconds between ellipsis steps of the caption; the two fade times are passed through
    /// MasterAnimationTuner, but this interval is not.
    /// </summary>
    protected const float LOADING_TEXT_UPDATE_INTERVAL = 0.5f;
    protected const float LOADING_TEXT_FADE_IN_TIME = 0.25f;
    protected const float LOADING_TEXT_FADE_OUT_TIME = 0.25f;
    protected const int LOADING_TEXT_FADE_INTERVAL = 10;
    
    /// <summary>
    /// The logo starts at this scale, 1000 units below centre, and bounces up to y 150; subclasses
    /// can change the start scale and target through the virtual getters.
    /// </summary>
    protected const float LOGO_TWEEN_IN_START_SCALE = 0.8f;
    protected const float LOGO_TWEEN_IN_START_X = 0.0f;
    protected const float LOGO_TWEEN_IN_START_Y = -1000.0f;
    protected const float LOGO_TWEEN_IN_START_Z = -13.0f;
    protected const float LOGO_TWEEN_IN_TARGET_X = 0.0f;	
	protected const float LOGO_TWEEN_IN_TARGET_Y = 150.0f;
    protected const float LOGO_TWEEN_IN_TARGET_Z = -13.0f;        
    protected const float LOGO_TWEEN_IN_BOUNCE_MAGNITUDE = 30.0f;
	protected const float LOGO_TWEEN_IN_BOUNCE_POSITION_INTERVAL = 1.0f;
	protected const float LOGO_TWEEN_IN_BOUNCE_SHAKE_INTERVAL = 0.25f;
    
    protected const float LOGO_TWEEN_OUT_POP_INTERVAL = 2.5f;
    protected const float LOGO_TWEEN_OUT_POP_SCALE = 1.0f;
    protected const float LOGO_TWEEN_OUT_FADE_INTERVAL = 1.5f;
    
    /// <summary>
    /// Step count passed to SpriteUtils.Fade for each logo sprite.
    /// </summary>
    protected const float LOGO_TWEEN_OUT_FADE_STEPS = 100; 

    /// <summary>
    /// Null and empty behave differently: null selects the slide-in clouds and skips the caption
    /// fade on exit, while an empty string scales the view in, runs the fade and shows no logo.
    /// </summary>
    protected string gameName;
    /// <summary>
    /// Assigned only inside the CreateGameLogo callback; it stays null when no subclass delivers a
    /// logo, and then coHideLogo is not started.
    /// </summary>
    protected GameObject gameLogo;
    protected tk2dTextMesh loadingTextMesh;
    protected string loadingStr;
    /// <summary>
    /// Six characters, revealed two at a time by coUpdateLoadingText.
    /// </summary>
    protected string ellipsisStr = " . . .";

    // inspector
    public GameObject loadingText;
    public GameObject cloudContainer;
    /// <summary>
    /// Left and right layers mirror each other: left ones move to negative x, right ones to
    /// positive x.
    /// </summary>
    public GameObject leftCloudLayer1;
    public GameObject leftCloudLayer2;
    public GameObject rightCloudLayer1;
    public GameObject rightCloudLayer2;


	// unity callbacks
	protected virtual void Awake()
	{
		// Each subscription made here is removed in OnEnding, so any new one needs a matching
		// removal there.
		EventManager.NetworkPaused += OnNetworkPaused;
		// Network restoration and request completion both route to the handler that re-shows the
		// caption.
		DorveRo.Network.NetworkManager.Instance.OnNetworkRestored += OnNetworkRequestComplete;
		DorveRo.Network.NetworkManager.Instance.OnNetworkRequestComplete += OnNetworkRequestComplete;
		EventManager.SessionRestart += OnSessionRestart;
		// Zero scale keeps the view invisible until coShowClouds slides or scales it in.
		transform.localScale = Vector3.zero;
        loadingStr = Language.Get("VIEW_LOADER_LOADING");
        loadingTextMesh = loadingText.GetComponent<tk2dTextMesh>();
        // The caption starts fully transparent; coUpdateLoadingText fades it in.
        loadingTextMesh.color = new Color(loadingTextMesh.color.r, loadingTextMesh.color.g, loadingTextMesh.color.b, 0.0f);
        tk2dTextMeshUtils.SetText(loadingTextMesh, loadingStr + ellipsisStr);
	}

	private void OnSessionRestart()
	{
		// A session restart ends the transition at once through the base class.
		EndTransition(true);
	}
	
	private void OnNetworkRequestComplete()
	{
		// Unity's null check also treats a destroyed mesh as null, so events arriving after
		// teardown are ignored.
		if(loadingTextMesh != null)
		{
			loadingTextMesh.gameObject.SetActive(true);
		}
	}
	
	private void OnNetworkPaused()
	{
		if(loadingTextMesh != null)
		{
			loadingTextMesh.gameObject.SetActive(false);
		}
	}

    protected virtual IEnumerator coUpdateLoadingText()
    {
        // Alpha is forced to zero before tweening to one, so the fade always starts from
        // invisible.
        tk2dSpriteUtils.AlphaTo(loadingTextMesh, 0.0f);
        yield return StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(loadingTextMesh, 1.0f, ConfigManager.Config.MasterAnimationTuner(LOADING_TEXT_FADE_IN_TIME)));

        // Counts ticks. ellipsisStr.Length / 2 + 1 is 4, so waitFrames % 4 * 2 gives lengths 0, 2,
        // 4 and 6, cycling "", " .", " . ." and " . . ." after the loading word.
        int waitFrames = 0;
        // This loop never ends on its own; PrepareToExit stops it by name, which works because
        // PrepareToLoad starts it by name.
        while (true)
        {                        
            yield return new WaitForSeconds(LOADING_TEXT_UPDATE_INTERVAL);
            tk2dTextMeshUtils.SetText(loadingTextMesh, loadingStr + ellipsisStr.Substring(0, (waitFrames % (ellipsisStr.Length / 2 + 1)) * 2));
            ++waitFrames;
        }
    }

    protected virtual IEnumerator coFadeLoadingText()
    {        
        // Snaps to opaque first, so the fade-out runs the full range even if the fade-in had not
        // finished.
        tk2dSpriteUtils.AlphaTo(loadingTextMesh, 1.0f);
        yield return StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(loadingTextMesh, 0.0f, ConfigManager.Config.MasterAnimationTuner(LOADING_TEXT_FADE_OUT_TIME)));        
    }
    
    private IEnumerator coShowClouds()
    {
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_clouds_in, 0.5f);
        // The sound starts first; the clouds move only after the tuned intro delay.
        yield return TimeManager.GetInstance().WaitForSecondsRealTime(ConfigManager.Config.MasterAnimationTuner(CLOUD_INTRO_DELAY));        

        // With a null name, the layers are placed off-screen at each side and slide to x 0. Any
        // other value, including empty, scales the whole view up from the zero scale set in Awake.
        if (gameName == null)
        {
            Vector2 scaledResolution = CameraUtils.GetScaledResolution();
            leftCloudLayer1.transform.localPosition = new Vector3(-scaledResolution.x * CLOUD_POSITION_OFFSET_MULTIPLIER, leftCloudLayer1.transform.localPosition.y, leftCloudLayer1.transform.localPosition.z);
            leftCloudLayer2.transform.localPosition = new Vector3(-scaledResolution.x * CLOUD_POSITION_OFFSET_MULTIPLIER, leftCloudLayer2.transform.localPosition.y, leftCloudLayer2.transform.localPosition.z);
            rightCloudLayer1.transform.localPosition = new Vector3(scaledResolution.x * CLOUD_POSITION_OFFSET_MULTIPLIER, rightCloudLayer1.transform.localPosition.y, rightCloudLayer1.transform.localPosition.z);
            rightCloudLayer2.transform.localPosition = new Vector3(scaledResolution.x * CLOUD_POSITION_OFFSET_MULTIPLIER, rightCloudLayer2.transform.localPosition.y, rightCloudLayer2.transform.localPosition.z);
            // Scale is set to one only after the layers are moved off-screen, so they never appear
            // at their resting positions.
            transform.localScale = Vector3.one;
            leftCloudLayer1.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(CLOUD_LAYER1_TWEEN_IN_POSITION_INTERVAL), new Vector3(0.0f, leftCloudLayer1.transform.localPosition.y, leftCloudLayer1.transform.localPosition.z)).easeType = GoEaseType.SineOut;
            leftCloudLayer2.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(CLOUD_LAYER2_TWEEN_IN_POSITION_INTERVAL), new Vector3(0.0f, leftCloudLayer2.transform.localPosition.y, leftCloudLayer2.transform.localPosition.z)).easeType = GoEaseType.SineOut;
            rightCloudLayer1.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(CLOUD_LAYER1_TWEEN_IN_POSITION_INTERVAL), new Vector3(0.0f, rightCloudLayer1.transform.localPosition.y, rightCloudLayer1.transform.localPosition.z)).easeType = GoEaseType.SineOut;
            rightCloudLayer2.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(CLOUD_LAYER2_TWEEN_IN_POSITION_INTERVAL), new Vector3(0.0f, rightCloudLayer2.transform.localPosition.y, rightCloudLayer2.transform.localPosition.z)).easeType = GoEaseType.SineOut;    
            // Waits the layer-1 interval as given, without MasterAnimationTuner, before
            // PrepareToLoad continues.
            yield return new WaitForSeconds(CLOUD_LAYER1_TWEEN_IN_POSITION_INTERVAL);
        } else
        {            
            GoTween tween = transform.scaleTo(ConfigManager.Config.MasterAnimationTuner(CLOUD_INTRO_INTERVAL), Vector3.one);
            tween.easeType = GoEaseType.SineIn;            
            // PrepareToLoad continues only once the view is fully scaled.
            yield return StartCoroutine(tween.waitForCompletion());            
        }     
    }
    
    private IEnumerator coHideClouds()
    {                
        SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_clouds_out, 0.5f);
        yield return null;
        float positionOffsetMult = CLOUD_POSITION_OFFSET_MULTIPLIER;
        // Exit targets use the resolution read now, not the one from the intro.
        Vector2 scaledResolution = CameraUtils.GetScaledResolution();
        leftCloudLayer1.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(CLOUD_LAYER1_TWEEN_OUT_POSITION_INTERVAL), new Vector3(-scaledResolution.x * positionOffsetMult, leftCloudLayer1.transform.localPosition.y, leftCloudLayer1.transform.localPosition.z)).easeType = GoEaseType.Linear;            
        rightCloudLayer1.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(CLOUD_LAYER1_TWEEN_OUT_POSITION_INTERVAL), new Vector3(scaledResolution.x * positionOffsetMult, rightCloudLayer1.transform.localPosition.y, rightCloudLayer1.transform.localPosition.z)).easeType = GoEaseType.Linear;

        // Each layer-2 cloud gets a chain: it grows to 1.25 in x and y, then slides off to its
        // side.
        GoTweenChain chain1 = new GoTweenChain();
        chain1.autoRemoveOnComplete = true;        
        GoTween tween = new GoTween(leftCloudLayer2.transform, ConfigManager.Config.MasterAnimationTuner(CLOUD_LAYER2_TWEEN_OUT_SCALE_INTERVAL), new GoTweenConfig().scale(new Vector3(CLOUD_LAYER2_TWEEN_OUT_SCALE, CLOUD_LAYER2_TWEEN_OUT_SCALE, 1.0f)));
        tween.easeType = GoEaseType.Linear;
        chain1.append(tween);
        tween = new GoTween(leftCloudLayer2.transform, ConfigManager.Config.MasterAnimationTuner(CLOUD_LAYER2_TWEEN_OUT_POSITION_INTERVAL), new GoTweenConfig().localPosition(new Vector3(-scaledResolution.x * positionOffsetMult, leftCloudLayer2.transform.localPosition.y, leftCloudLayer2.transform.localPosition.z)));
        tween.easeType = GoEaseType.SineOut;
        chain1.append(tween);
        chain1.play();

        GoTweenChain chain2 = new GoTweenChain();
        chain2.autoRemoveOnComplete = true;
        tween = new GoTween(rightCloudLayer2.transform, ConfigManager.Config.MasterAnimationTuner(CLOUD_LAYER2_TWEEN_OUT_SCALE_INTERVAL), new GoTweenConfig().scale(new Vector3(CLOUD_LAYER2_TWEEN_OUT_SCALE, CLOUD_LAYER2_TWEEN_OUT_SCALE, 1.0f)));
        tween.easeType = GoEaseType.Linear;
        chain2.append(tween);
		tween = new GoTween(rightCloudLayer2.transform, ConfigManager.Config.MasterAnimationTuner(CLOUD_LAYER2_TWEEN_OUT_POSITION_INTERVAL), new GoTweenConfig().localPosition(new Vector3(scaledResolution.x * positionOffsetMult, rightCloudLayer2.transform.localPosition.y, rightCloudLayer2.transform.localPosition.z)));
        tween.easeType = GoEaseType.SineOut;
        chain2.append(tween);        
        chain2.play();

        //wait until both chains are complete
        while (chain1.state == GoTweenState.Running || chain2.state == GoTweenState.Running)
        {
			// Both chains are advanced by TimeManager's DeltaTime each frame, and the loop exits
			// once neither is Running.
			float dt = TimeManager.GetInstance().DeltaTime;
			chain1.update(dt);
			chain2.update(dt);
            yield return null;
        }
        // Destroys the parent loader object, taking this view with it, and then raises the
        // completion event.
        GameObject loaderGO = transform.parent.gameObject;
        MonoBehaviour.Destroy(loaderGO);
        EventManager.OnGameTransitionComplete();        
    }

    private IEnumerator coHideLogo()
    {
        yield return null;
        // A flow with a single tween at time zero scales the logo to LOGO_TWEEN_OUT_POP_SCALE
        // while its sprites fade.
        GoTweenFlow flow = new GoTweenFlow();
        flow.autoRemoveOnComplete = true;
        GoTween tween = new GoTween(gameLogo.transform, ConfigManager.Config.MasterAnimationTuner(LOGO_TWEEN_OUT_POP_INTERVAL), new GoTweenConfig().scale(new Vector3(LOGO_TWEEN_OUT_POP_SCALE, LOGO_TWEEN_OUT_POP_SCALE, LOGO_TWEEN_OUT_POP_SCALE)));
        tween.easeType = GoEaseType.Linear;
        flow.insert(0.0f, tween);
        flow.play();

        SpriteRenderer[] tk2dSprites = gameLogo.GetComponentsInChildren<SpriteRenderer>();
        // The callback is cleared after the first iteration, so only the first sprite's fade
        // carries it and DestroyGameLogo runs once. With no SpriteRenderer children, it is not
        // called here.
        System.Action fadeCallback = () => DestroyGameLogo();
        foreach (var c in tk2dSprites)
        {
			StartCoroutine(SpriteUtils.Fade(c, 0.0f, ConfigManager.Config.MasterAnimationTuner(LOGO_TWEEN_OUT_FADE_INTERVAL), LOGO_TWEEN_OUT_FADE_STEPS, fadeCallback));
            fadeCallback = null;
        }
    }

    /// <summary>
    /// The base version does nothing and never calls back, so no logo appears; a subclass must
    /// invoke the callback with the logo object.
    /// </summary>
    protected virtual void CreateGameLogo(System.Action<GameObject> callback)
    {                
    }
    
    /// <summary>
    /// Invoked from the first logo sprite's finished fade; the base version does nothing.
    /// </summary>
    protected virtual void DestroyGameLogo()
    {       
    }

    protected override IEnumerator PrepareToLoad()
    {        
        // The clouds must finish arriving before the logo and caption start.
        yield return StartCoroutine(coShowClouds());
        if (!string.IsNullOrEmpty(gameName))
        {
            // The catch covers exceptions thrown while CreateGameLogo runs, including from the
            // callback if it is invoked before CreateGameLogo returns.
            try
            {
                Trace.TraceInformation("Should display {0} game logo here", gameName);
                CreateGameLogo((gameLogo) =>
                {
                    this.gameLogo = gameLogo;
                    // Parenting the logo to this view makes it scale with the view and go when
                    // coHideClouds destroys the loader parent.
                    this.gameLogo.transform.parent = transform;
                    this.gameLogo.transform.localPosition = new Vector3(LOGO_TWEEN_IN_START_X, LOGO_TWEEN_IN_START_Y, LOGO_TWEEN_IN_START_Z);
                    this.gameLogo.transform.localScale = new Vector3(GetLogoTweenInStartScale(), GetLogoTweenInStartScale(), 1);

                    // Started by name so that PrepareToExit can stop it with the same string.
                    StartCoroutine("coUpdateLoadingText");
                    // Bounces from the start position to GetLogoTweenTargetPos with a 30-unit
                    // vertical shake.
                    GoTweenEffects.BounceTransform(this.gameLogo.transform, GetLogoTweenTargetPos(), new Vector3(0.0f, LOGO_TWEEN_IN_BOUNCE_MAGNITUDE, 0.0f), ConfigManager.Config.MasterAnimationTuner(LOGO_TWEEN_IN_BOUNCE_POSITION_INTERVAL), ConfigManager.Config.MasterAnimationTuner(LOGO_TWEEN_IN_BOUNCE_SHAKE_INTERVAL), GoEaseType.QuadIn, GoEaseType.QuadOut, GoEaseType.QuadIn);
                });
            }
            catch (System.Exception e)
            {
                PSLog.LogError(this, "Error loading gameName[" + gameName + "]: " + e, true, false);
            }
        } else
        {
            Trace.TraceInformation("GameName is empty or null, should display NO LOGO");
        }
    }

    protected override IEnumerator PrepareToExit()
	{
        yield return null;
        // Stops the endless ellipsis loop before any fade; this has no effect if the loop never
        // started.
        StopCoroutine("coUpdateLoadingText");
        if (gameName != null)
        {
            // The caption fade and the logo hide run alongside the clouds; only coHideClouds is
            // awaited.
            StartCoroutine(coFadeLoadingText());
        }
        
        if (gameLogo != null)
        {
            StartCoroutine(coHideLogo());
        }
        
		// Finishes by destroying the loader and raising OnGameTransitionComplete.
		yield return StartCoroutine(coHideClouds());
    }

    protected override void OnEnding()
    {
        // Removes exactly the four handlers added in Awake, then runs the base ending logic.
        EventManager.NetworkPaused -= OnNetworkPaused;
        DorveRo.Network.NetworkManager.Instance.OnNetworkRestored -= OnNetworkRequestComplete;
        DorveRo.Network.NetworkManager.Instance.OnNetworkRequestComplete -= OnNetworkRequestComplete;
        EventManager.SessionRestart -= OnSessionRestart;
        base.OnEnding();
    }

    /// <summary>
    /// Overridable so subclasses can move the logo's resting point.
    /// </summary>
    protected virtual Vector3 GetLogoTweenTargetPos()
    {
        return new Vector3(LOGO_TWEEN_IN_TARGET_X, LOGO_TWEEN_IN_TARGET_Y, LOGO_TWEEN_IN_TARGET_Z);
    }

    protected virtual float GetLogoTweenInStartScale()
    {
        return LOGO_TWEEN_IN_START_SCALE;
    }
    /// <summary>
    /// Must be set before the transition prepares to load, since coShowClouds, PrepareToLoad and
    /// PrepareToExit all read it.
    /// </summary>
    public void SetGameName(string gameName)
    {
        this.gameName = gameName;
    }
}
