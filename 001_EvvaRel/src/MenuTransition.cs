/*
 * Drives a loading overlay made of a brilliant logo, a faded logo, a shadow sprite and a
 * loading-text object. Awake sets the starting alphas, subscribes to network events and hides
 * everything at zero scale. OnLoading scales the overlay in and crossfades to brilliant, deferring
 * base.OnLoading until the fade ends; OnWaitingForLoad animates an ellipsis while the state stays
 * WAITINGFORLOAD; OnEnding unsubscribes, scales out, crossfades to faded and then calls
 * base.OnEnding. The two crossfade coroutines share currentLogoCrossfadeType and
 * logoCrossfadeCallback, so only one direction runs at a time and the pending callback fires once
 * at the end.
 */
using UnityEngine;
using System.Diagnostics;
using System.Collections;

public class MenuTransition : ViewTransition
{
	#region Variables

	// Control vars
	private const float LOGO_SCALE_TIME = 1f; 
	private const float LOGO_FADE_TIME = 1.5f; 
	/// <summary>
	/// Number of fade steps: the loop step is (int)(255 / 15) = 17, so i runs 0, 17, ..., 255,
	/// which is 16 iterations, and 15 * 17 lands exactly on 255.
	/// </summary>
	private const int	LOGO_FADE_INTERVAL = 15;
	/// <summary>
	/// Alpha limits are on a 0-255 scale and are divided by LOGO_BRILLIANT_ALPHA_MAX (255) to get
	/// Unity's 0-1 alpha, e.g. shadow 60 becomes 60/255 ≈ 0.235.
	/// </summary>
	private const float LOGO_BRILLIANT_ALPHA_MAX = 255; 
	private const float LOGO_BRILLIANT_ALPHA_MIN = 0; 
	private const float LOGO_FADED_ALPHA_MAX = 100; 
	private const float LOGO_FADED_ALPHA_MIN = 0; 
	private const float LOGO_SHADOW_ALPHA_MAX = 60; 
	private const float LOGO_SHADOW_ALPHA_MIN = 40; 
	private const float LOADING_TEXT_UPDATE_INTERVAL = 0.5f; 
	private const float LOADING_TEXT_SHADOW_ALPHA_MAX = 160; 
	private const float LOADING_TEXT_SHADOW_ALPHA_MIN = 0; 
	/// <summary>
	/// Six characters forming three space-dot pairs; coUpdateLoadingText reveals it two characters
	/// at a time.
	/// </summary>
	private string ellipsisStr = " . . .";

	// Temp vars   
	private LogoCrossfadeType currentLogoCrossfadeType;
	/// <summary>
	/// Set by CrossfadeLogo and invoked then cleared by whichever crossfade coroutine completes, so
	/// it runs at most once per fade.
	/// </summary>
	private System.Action logoCrossfadeCallback;

	// Visual object refs
	public tk2dSprite brilliantLogo;
	public tk2dSprite fadedLogo;
	public tk2dSprite logoShadow;
	public GameObject loadingText;
	private tk2dTextMesh loadingTextMesh;
	private string loadingStr;

	#endregion

	#region Lifecycle

	private void Awake()
	{
		EventManager.NetworkPaused += OnNetworkPaused;

		DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.OnNetworkRestored += OnNetworkRequestComplete;
		DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.OnNetworkRequestComplete += OnNetworkRequestComplete;
		
		this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, 425); 	// Push logo closer to camera

		// These alphas equal the brilliant end state (1, 0, 60/255), which is why the tracked type
		// starts as TO_BRILLIANT.
		Color brilliantColor = brilliantLogo.color;
		brilliantLogo.color = new Color(brilliantColor.r, brilliantColor.g, brilliantColor.b, 1.0f);			
		Color fadedColor = fadedLogo.color;
		fadedLogo.color = new Color(fadedColor.r, fadedColor.g, fadedColor.b, 0.0f);	
		Color shadowColor = logoShadow.color;
		logoShadow.color = new Color(shadowColor.r, shadowColor.g, shadowColor.b, 60.0f/255.0f);			

		currentLogoCrossfadeType = LogoCrossfadeType.TO_BRILLIANT;

		if(loadingText != null)
		{
			// Expects a child named "Text" carrying a tk2dTextMesh; the mesh reference is kept for
			// the network handlers and the ellipsis coroutine.
			GameObject loadingGUI = loadingText.transform.Find("Text").gameObject;
			loadingTextMesh = loadingGUI.GetComponent<tk2dTextMesh>();
			loadingStr = Language.Get("VIEW_LOADER_LOADING", null);
			// Starts with the full ellipsis shown, the same text coUpdateLoadingText restores when
			// it finishes.
			loadingTextMesh.SetText(loadingStr + ellipsisStr);
			loadingText.transform.localPosition = new Vector3(0, loadingText.transform.localPosition.y, loadingText.transform.localPosition.z);
		}

		// Hide it until the transition is triggered
		transform.localScale = Vector3.zero;
		loadingText.transform.localScale = Vector3.zero;
	}

	/// <summary>
	/// Handles both network-restored and request-complete events; OnNetworkPaused hides the same
	/// object, so the text tracks the latest network event.
	/// </summary>
	private void OnNetworkRequestComplete()
	{
		if(loadingTextMesh != null)
		{ 
			//no network activity, re-enable
			loadingTextMesh.gameObject.SetActive(true);
		}
	}

	private void OnNetworkPaused()
	{
		if(loadingTextMesh != null)
		{
			//network activity, disable text
			loadingTextMesh.gameObject.SetActive(false);
		}
	}

	#endregion

	#region Tween Methods

	/// <summary>
	/// Scale is reset to zero first so the BackOut tween always grows from nothing, whatever the
	/// current scale is.
	/// </summary>
	private void AnimateIn()
	{
		// Reveal the gui
		transform.localScale = Vector3.zero;
		GoTween tween = transform.scaleTo(LOGO_SCALE_TIME, Vector3.one);
		tween.easeType = GoEaseType.BackOut;
		EffectsManager.GetInstance().ForceTweenPlay(tween);
		
		// Reveal Loading text
		loadingText.transform.localScale = Vector3.zero;
		tween = loadingText.transform.scaleTo(LOGO_SCALE_TIME, Vector3.one);
		tween.easeType = GoEaseType.BackOut;
		EffectsManager.GetInstance().ForceTweenPlay(tween);
	}

	/// <summary>
	/// Unlike AnimateIn, no reset: both objects shrink from their current scale with BackIn.
	/// </summary>
	private void AnimateOut()
	{
		// Hide the gui
		GoTween tween = transform.scaleTo(LOGO_SCALE_TIME, Vector3.zero);
		tween.easeType = GoEaseType.BackIn;
		EffectsManager.GetInstance().ForceTweenPlay(tween);
		
		// Hide Loading text
		tween = loadingText.transform.scaleTo(LOGO_SCALE_TIME, Vector3.zero);
		tween.easeType = GoEaseType.BackIn;
		EffectsManager.GetInstance().ForceTweenPlay(tween);
	}

	private IEnumerator coUpdateLoadingText()
	{
		yield return null; // delaying the animations so that the dynamic sprites don't mess up the wireframes for the loading string
		int waitFrames = 0;
		// The state is checked once per pass, so after leaving WAITINGFORLOAD one more update may
		// run before the full ellipsis is restored.
		while(GetState() == State.WAITINGFORLOAD)
		{ 
			yield return new WaitForSeconds(LOADING_TEXT_UPDATE_INTERVAL);
			// The phase count is 6 / 2 + 1 = 4, so the shown suffix lengths cycle 0, 2, 4, 6
			// characters: waitFrames 0 shows no dots, 1 shows " .", 3 shows " . . .", and 4 wraps
			// back to none.
			loadingTextMesh.SetText(loadingStr + ellipsisStr.Substring(0, (waitFrames % (ellipsisStr.Length / 2 + 1)) * 2));
			waitFrames++;
		}
		loadingTextMesh.SetText(loadingStr + ellipsisStr);
	}

	// Crossfades the Logo's brilliant/faded states
	private void CrossfadeLogo(LogoCrossfadeType crossfadeType, System.Action logoCrossfadeCallback = null, bool force = false)
	{
		// Only crossfade if a different state is requested
		if(force || currentLogoCrossfadeType != crossfadeType)
		{ 
			// The new type is recorded before the coroutine starts, and storing the callback in
			// the field replaces any callback still pending from an unfinished fade.
			currentLogoCrossfadeType = crossfadeType;
			this.logoCrossfadeCallback = logoCrossfadeCallback;
			Trace.TraceInformation("target {0}\nmethod {1}", logoCrossfadeCallback.Target, logoCrossfadeCallback.Method);
			switch(crossfadeType)
			{
				case LogoCrossfadeType.TO_BRILLIANT:
					// The opposite-direction fade is stopped so two fades don't write alphas at
					// once; stopping by name works only because these coroutines are started by
					// name.
					StopCoroutine("coCrossfadeLogoToFaded");
					StartCoroutine("coCrossfadeLogoToBrilliant");
					break;
				
				case LogoCrossfadeType.TO_FADED:
					StopCoroutine("coCrossfadeLogoToBrilliant");
					StartCoroutine("coCrossfadeLogoToFaded");
					break;
			}
			
		}
		else if(logoCrossfadeCallback != null){
			// When the requested type is already current and force is false, no fade runs and the
			// callback fires synchronously.
			logoCrossfadeCallback();
		}
	}

	// Crossfade the Logo to brilliant
	private IEnumerator coCrossfadeLogoToBrilliant()
	{
		// Only the rgb of these snapshots is reused; each alpha is recomputed from i, so the fade
		// always runs between the fixed endpoints, not from the current alpha.
		Color origBrilliantLogoColor = brilliantLogo.color;
		Color origFadedLogoColor = fadedLogo.color;
		Color origLogoShadowColor = logoShadow.color;
		for (int i = 0; i <= (int)LOGO_BRILLIANT_ALPHA_MAX; i += (int)(LOGO_BRILLIANT_ALPHA_MAX / LOGO_FADE_INTERVAL))
		{
			// Brilliant alpha rises i/255 from 0 to 1 (i = 17 gives ≈ 0.067), faded falls from
			// 100/255 to 0, and shadow goes from 40/255 to 60/255.
			brilliantLogo.color = new Color(origBrilliantLogoColor.r, origBrilliantLogoColor.g, origBrilliantLogoColor.b, (LOGO_BRILLIANT_ALPHA_MIN + (LOGO_BRILLIANT_ALPHA_MAX - LOGO_BRILLIANT_ALPHA_MIN) * (Mathf.Min(i, LOGO_BRILLIANT_ALPHA_MAX) / LOGO_BRILLIANT_ALPHA_MAX)) / LOGO_BRILLIANT_ALPHA_MAX);
			fadedLogo.color = new Color(origFadedLogoColor.r, origFadedLogoColor.g, origFadedLogoColor.b, (LOGO_FADED_ALPHA_MIN + (LOGO_FADED_ALPHA_MAX - LOGO_FADED_ALPHA_MIN) * (Mathf.Max((LOGO_BRILLIANT_ALPHA_MAX - i), 0) / LOGO_BRILLIANT_ALPHA_MAX)) / LOGO_BRILLIANT_ALPHA_MAX);
			logoShadow.color = new Color(origLogoShadowColor.r, origLogoShadowColor.g, origLogoShadowColor.b, (LOGO_SHADOW_ALPHA_MIN + (LOGO_SHADOW_ALPHA_MAX - LOGO_SHADOW_ALPHA_MIN) * (Mathf.Min(i, LOGO_BRILLIANT_ALPHA_MAX) / LOGO_BRILLIANT_ALPHA_MAX)) / LOGO_BRILLIANT_ALPHA_MAX);
		
			// When timeScale is 0 nothing is yielded, so all 16 steps finish in one frame;
			// otherwise, if the tuner returns 1.5 unchanged at timeScale 1, each step waits 0.1 s.
			if(Time.timeScale > 0.0f)
			{
				yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(LOGO_FADE_TIME) / LOGO_FADE_INTERVAL * Time.timeScale);
			}	
		}
		// Snaps to the exact end values after the stepped loop, then runs the stored callback.
		brilliantLogo.color = new Color(origBrilliantLogoColor.r, origBrilliantLogoColor.g, origBrilliantLogoColor.b, LOGO_BRILLIANT_ALPHA_MAX / LOGO_BRILLIANT_ALPHA_MAX);
		fadedLogo.color = new Color(origFadedLogoColor.r, origFadedLogoColor.g, origFadedLogoColor.b, LOGO_FADED_ALPHA_MIN / LOGO_FADED_ALPHA_MAX);
		logoShadow.color = new Color(origLogoShadowColor.r, origLogoShadowColor.g, origLogoShadowColor.b, LOGO_SHADOW_ALPHA_MAX / LOGO_BRILLIANT_ALPHA_MAX);
		if(logoCrossfadeCallback != null)
		{
			logoCrossfadeCallback();
			// Cleared after the call so a later fade does not run it again.
			logoCrossfadeCallback = null;
		}
	}
		
	// Crossfade the Logo to faded
	private IEnumerator coCrossfadeLogoToFaded()
	{
		Color origBrilliantLogoColor = brilliantLogo.color;
		Color origFadedLogoColor = fadedLogo.color;
		Color origLogoShadowColor = logoShadow.color;
		for (int i = 0; i <= (int)LOGO_BRILLIANT_ALPHA_MAX; i += (int)(LOGO_BRILLIANT_ALPHA_MAX / LOGO_FADE_INTERVAL))
		{
			// Mirror of the brilliant fade: brilliant goes from 1 to 0, faded from 0 to 100/255,
			// and shadow from 60/255 to 40/255.
			brilliantLogo.color = new Color(origBrilliantLogoColor.r, origBrilliantLogoColor.g, origBrilliantLogoColor.b, (LOGO_BRILLIANT_ALPHA_MIN + (LOGO_BRILLIANT_ALPHA_MAX - LOGO_BRILLIANT_ALPHA_MIN) * (Mathf.Max((LOGO_BRILLIANT_ALPHA_MAX - i), 0) / LOGO_BRILLIANT_ALPHA_MAX)) / LOGO_BRILLIANT_ALPHA_MAX);
			fadedLogo.color = new Color(origFadedLogoColor.r, origFadedLogoColor.g, origFadedLogoColor.b, (LOGO_FADED_ALPHA_MIN + (LOGO_FADED_ALPHA_MAX - LOGO_FADED_ALPHA_MIN) * (Mathf.Min(i, LOGO_BRILLIANT_ALPHA_MAX) / LOGO_BRILLIANT_ALPHA_MAX)) / LOGO_BRILLIANT_ALPHA_MAX);
			logoShadow.color = new Color(origLogoShadowColor.r, origLogoShadowColor.g, origLogoShadowColor.b, (LOGO_SHADOW_ALPHA_MIN + (LOGO_SHADOW_ALPHA_MAX - LOGO_SHADOW_ALPHA_MIN) * (Mathf.Max((LOGO_BRILLIANT_ALPHA_MAX - i), 0) / LOGO_BRILLIANT_ALPHA_MAX)) / LOGO_BRILLIANT_ALPHA_MAX);
					
			if(Time.timeScale > 0.0f)
			{
				yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(LOGO_FADE_TIME) / LOGO_FADE_INTERVAL * Time.timeScale);
			}	
		}
		// These end values are the same ones SetIdle applies directly.
		brilliantLogo.color = new Color(origBrilliantLogoColor.r, origBrilliantLogoColor.g, origBrilliantLogoColor.b, LOGO_BRILLIANT_ALPHA_MIN / LOGO_BRILLIANT_ALPHA_MAX);
		fadedLogo.color = new Color(origFadedLogoColor.r, origFadedLogoColor.g, origFadedLogoColor.b, LOGO_FADED_ALPHA_MAX / LOGO_BRILLIANT_ALPHA_MAX);
		logoShadow.color = new Color(origLogoShadowColor.r, origLogoShadowColor.g, origLogoShadowColor.b, LOGO_SHADOW_ALPHA_MIN / LOGO_BRILLIANT_ALPHA_MAX);
		if(logoCrossfadeCallback != null)
		{
			logoCrossfadeCallback();
			logoCrossfadeCallback = null;
		}
	}
		
	#endregion
		
	#region Transition Methods
		
	protected override void OnLoading()
	{
		AnimateIn();

		// base.OnLoading waits for the fade; on the first call the type is already TO_BRILLIANT,
		// so it runs at once, whereas after an OnEnding the faded-to-brilliant fade plays first.
		CrossfadeLogo(LogoCrossfadeType.TO_BRILLIANT, delegate() { base.OnLoading(); });
	}
		
	protected override void OnWaitingForLoad()
	{
		StartCoroutine(coUpdateLoadingText());
	}
		
	protected override void OnEnding()
	{
		// Unsubscribes before the closing animation, undoing Awake's three subscriptions.
		EventManager.NetworkPaused -= OnNetworkPaused;

		DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.OnNetworkRestored -= OnNetworkRequestComplete;
		DorveRo.Network.Singleton<DorveRo.Network.INetworkManager, DorveRo.Network.NetworkManager>.Instance.OnNetworkRequestComplete -= OnNetworkRequestComplete;

		AnimateOut();

		// base.OnEnding runs only after the faded crossfade completes.
		CrossfadeLogo(LogoCrossfadeType.TO_FADED, delegate() { base.OnEnding(); });
		
	}
		
	#endregion
		
	#region Methods
		
	/// <summary>
	/// Applies the faded end-state alphas and zero scale instantly, without changing
	/// currentLogoCrossfadeType or stopping a running fade.
	/// </summary>
	public void SetIdle()
	{
		brilliantLogo.color = new Color(brilliantLogo.color.r, brilliantLogo.color.g, brilliantLogo.color.b, LOGO_BRILLIANT_ALPHA_MIN  / LOGO_BRILLIANT_ALPHA_MAX);
		fadedLogo.color = new Color(fadedLogo.color.r, fadedLogo.color.g, fadedLogo.color.b, LOGO_FADED_ALPHA_MAX / LOGO_BRILLIANT_ALPHA_MAX);
		logoShadow.color = new Color(logoShadow.color.r, logoShadow.color.g, logoShadow.color.b, LOGO_SHADOW_ALPHA_MIN  / LOGO_BRILLIANT_ALPHA_MAX);
		transform.localScale = Vector3.zero;
	}

	#endregion

	#region Helpers

	/// <summary>
	/// Target state of a crossfade; CrossfadeLogo compares it with the current one to skip repeat
	/// requests.
	/// </summary>
	private enum LogoCrossfadeType
	{
		TO_BRILLIANT,
		TO_FADED
	}
	#endregion
}
