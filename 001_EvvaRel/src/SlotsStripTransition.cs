/*
 * Strip (journey) version of the transition. PrepareToLoad waits for the clouds and starts the
 * loading-text coroutine, then builds a logo from the current journey's card data when journeyName
 * is set and bounces it up into place. coHideLogo scales that logo and fades its tk2d sprites,
 * attaching DestroyStripLogo as the completion callback of one fade only. The stripLogo field
 * links creation and hiding.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

class SlotsStripTransition : StripTransition 
{
	#region Constants
	protected const float LOGO_TWEEN_IN_START_X = 0;
	/// <summary>
	/// Starts 1000 units below centre so the bounce brings the logo up from off screen.
	/// </summary>
	protected const float LOGO_TWEEN_IN_START_Y = -1000;
	protected const float LOGO_TWEEN_IN_START_Z = -13;
	protected const float LOGO_TWEEN_IN_TARGET_X = 0;
	protected const float LOGO_TWEEN_IN_TARGET_Y = 150;
	protected const float LOGO_TWEEN_IN_TARGET_Z = -13;
	/// <summary>
	/// The bounce and pop timings pass through MasterAnimationTuner before use.
	/// </summary>
	protected const float LOGO_TWEEN_IN_BOUNCE_MAGNITUDE = 30.0f;
	protected const float LOGO_TWEEN_IN_BOUNCE_POSITION_INTERVAL = 1.0f;
	protected const float LOGO_TWEEN_IN_BOUNCE_SHAKE_INTERVAL = 0.25f;
	protected const float LOGO_TWEEN_OUT_POP_INTERVAL = 2.5f;
	protected const float LOGO_TWEEN_OUT_POP_SCALE = 1.0f;
	protected const float LOGO_TWEEN_OUT_FADE_INTERVAL = 2.0f;
	/// <summary>
	/// Step count handed to tk2dSpriteUtils.Fade.
	/// </summary>
	protected const float LOGO_TWEEN_OUT_FADE_STEPS = 50f;
	#endregion

	public SlotsStripTransition() : base()
	{
	}

	protected override IEnumerator PrepareToLoad()
	{ 
		//build clouds
		yield return StartCoroutine(coShowClouds());

		StartCoroutine("coUpdateLoadingText");
		//load game logo
		if (!string.IsNullOrEmpty(journeyName))
		{
			// The try covers only what runs before the logo coroutine's first yield; the callback
			// that places stripLogo runs later, outside it.
			try
			{
				CreateStripLogo(delegate(GameObject journeyLogo) 
				{
					stripLogo = journeyLogo;
					stripLogo.transform.parent = this.transform;
					// Placed at (0, -1000, -13) and scaled 2x before bouncing to
					// GetLogoTweenTargetPos.
					stripLogo.transform.localPosition = new Vector3(LOGO_TWEEN_IN_START_X, LOGO_TWEEN_IN_START_Y, LOGO_TWEEN_IN_START_Z);
					stripLogo.transform.localScale = new Vector3(GetLogoTweenInStartScale(), GetLogoTweenInStartScale(), 1);
						
					StartCoroutine("coUpdateLoadingText");
					// Tween in the card to simulate it plopping right into match/game layer
					GoTweenEffects.BounceTransform(stripLogo.transform, GetLogoTweenTargetPos(), new Vector3(0, LOGO_TWEEN_IN_BOUNCE_MAGNITUDE, 0),
						ConfigManager.Config.MasterAnimationTuner(LOGO_TWEEN_IN_BOUNCE_POSITION_INTERVAL), ConfigManager.Config.MasterAnimationTuner(LOGO_TWEEN_IN_BOUNCE_SHAKE_INTERVAL),
						GoEaseType.QuadIn, GoEaseType.QuadOut, GoEaseType.QuadIn);
				});
			} 
			catch (Exception e)
			{
				PSLog.LogError(this, "Error loading journeyName[" + journeyName + "]: " + e, true);
			}
		}
		else
		{
			Trace.TraceInformation("JourneyName is null or empty, do NOT SHOW LOGO");
		}


		yield return null;
	} 

	protected float GetLogoTweenInStartScale(){ return 2f; }
	/// <summary>
	/// Bounce target used in PrepareToLoad: (0, 100, -13).
	/// </summary>
	protected Vector3 GetLogoTweenTargetPos() { return new Vector3(0, 100, -13); }

	protected void CreateStripLogo(Action<GameObject> callback)
	{
		StartCoroutine(coCreateStripLogo(callback));
	}

	private IEnumerator coCreateStripLogo(Action<GameObject> callback)
	{
		GameObject gameLogo = new GameObject();
		gameLogo.name = "Logo";
		gameLogo.transform.localScale = Vector3.one;
		// The bundle path comes from the JourneyController's current journey name in lower case,
		// not from the journeyName field.
		string bundle = "_menus/_journeys/" + MetaControllers.GetInstance().JourneyController.getCurrentJourneyName().ToLower();

		tk2dSprite motiveSprite;
		yield return AssetBundleManager.GetAssetFromBundle<JourneyCardData>(bundle, "journeycarddata", 
			delegate(JourneyCardData cardData) 
			{
				if (cardData != null)
				{
					// The sprite goes 10 units toward the camera from its default position and
					// four sorting orders above its default so it draws over the clouds.
					motiveSprite = DynamicSpriteManager.GetInstance().CreateSpriteFromTexture(cardData.logoTexture);
					motiveSprite.gameObject.name = "Logo";
					motiveSprite.transform.parent = gameLogo.transform;
					motiveSprite.transform.localScale = cardData.logoScale;
					motiveSprite.transform.localPosition += new Vector3(0, 0, -10);
					motiveSprite.GetComponent<Renderer>().sortingOrder += 4;
				}
			}, true, true, false, true);

		CameraUtils.SetLayerRecursively(gameLogo, CommonConfig.LAYER_INDEX_TOPUI);

		// Called even when no card data arrived, in which case the root has no children.
		callback(gameLogo);
	}

	override protected IEnumerator coHideLogo()
	{
		yield return null; // for dynamic text
		//Pop Up Card
		GoTweenFlow flow = new GoTweenFlow();
		flow.autoRemoveOnComplete = true;
		// Linear scale to 1 over the tuned 2.5 s; autoRemoveOnComplete lets the flow drop itself
		// when finished.
		GoTween tween = new GoTween(stripLogo.transform, ConfigManager.Config.MasterAnimationTuner(LOGO_TWEEN_OUT_POP_INTERVAL), new GoTweenConfig().scale(new Vector3(LOGO_TWEEN_OUT_POP_SCALE, LOGO_TWEEN_OUT_POP_SCALE, 1), false));
		tween.easeType = GoEaseType.Linear;
		flow.insert(0, tween);
		flow.play();
		//Fade Out following game cards
		tk2dSprite[] tk2dSprites = stripLogo.GetComponentsInChildren<tk2dSprite>();
		Action fadeCallback = () => 
		{
			DestroyStripLogo();
		};

		foreach(tk2dSprite tk2dRenderer in tk2dSprites)
		{
			StartCoroutine(tk2dSpriteUtils.Fade(tk2dRenderer, 0, ConfigManager.Config.MasterAnimationTuner(LOGO_TWEEN_OUT_FADE_INTERVAL), LOGO_TWEEN_OUT_FADE_STEPS, fadeCallback));
			// Nulled after the first sprite, so only the first fade carries the DestroyStripLogo
			// callback; with no tk2d sprites it is never invoked.
			fadeCallback = null;
		}
	}

	protected void DestroyStripLogo()
	{
	}
}
