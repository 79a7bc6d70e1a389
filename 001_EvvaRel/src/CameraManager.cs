using UnityEngine;
using System.Collections;
using DorveRo.Network;

/// <summary>
/// Manages the various camera layers in the game.
/// </summary>
public class CameraManager : Manager
{
	/// <summary>
	/// Event Handler for a successful fade.
	/// </summary>
	public delegate void FadeCallback();

	private static CameraManager instance;

	private Camera mainCamera;
	private Camera subViewCamera;
	private Camera dialogCamera;
	private Camera uiDialogCamera;
	private Camera backgroundCamera;
	private Camera stripCamera;
	private Camera stripEffectsCamera;
	private Camera progressiveCamera;

	private GameObject fadeColor;


	/// <summary>
	/// This will find and return the singleton instance of the game Manager for the given type,
	/// in the scene.
	/// </summary>
	public static CameraManager GetInstance()
	{
		return GetInstance<CameraManager>(ref instance);
	}


	/// <summary>
	/// Called as soon as the scene loads (called even if the script is not active and attached to a GameObject)).
	/// Use this to create singleton manager instances. (Since there can always only exist one script instance 
	/// of a given type on a determined GameObject, I use the Object Type as the secondary
	/// key to ensure a singleton of each type. I can then use just the Type in the Get method to reference
	/// the instances without having to access the parent GameObject in Unity -- thus not requiring a script
	/// instance to be attached to an active GameObject)
	/// This should only be called (and be activated) once per manager type for the life of the game
	/// </summary>
	private void Awake()
	{
		// Roots starting with "/" must exist at scene load. Find returns null for a missing main,
		// dialog, strip, strip-effects, UI-dialog or progressive camera, so GetComponent then
		// throws. Only the sub-view and background cameras are optional here.
		mainCamera =  GameObject.Find("/Viewport/MainCamera").GetComponent<Camera>();
		// Without a leading slash this path is not anchored to a root object.
		GameObject subViewObj = GameObject.Find("Viewport/SubViewCamera");
		subViewCamera = (subViewObj != null) ? subViewObj.GetComponent<Camera>() : null;
		dialogCamera =  GameObject.Find("/Viewport/DialogCamera").GetComponent<Camera>();
		backgroundCamera =  GameObject.Find("/Viewport/BackgroundCamera") != null ? GameObject.Find("/Viewport/BackgroundCamera").GetComponent<Camera>() : null;
		stripCamera = GameObject.Find("/Viewport/StripCamera").GetComponent<Camera>();
		stripEffectsCamera = GameObject.Find("/Viewport/StripEffectsCamera").GetComponent<Camera>();
		uiDialogCamera = GameObject.Find("/Viewport/UI-DialogCamera").GetComponent<Camera>();
		progressiveCamera = GameObject.Find("/Viewport/ProgressiveCamera").GetComponent<Camera>();

		// These cameras start disabled. The progressive camera is switched by
		// EnableProgressiveCamera.
		stripCamera.gameObject.SetActive(false);
		stripEffectsCamera.gameObject.SetActive(false);
		uiDialogCamera.gameObject.SetActive(false);
		progressiveCamera.gameObject.SetActive(false);

		// Enabling the main camera makes ActiveCamera return it from the start.
		SwitchToMainCamera();
	}

	/// <summary>
	/// PostFade, and with it the callback, runs only after the tk2d fade coroutine has finished.
	/// </summary>
	private IEnumerator FadeIn(tk2dSprite sprite, float fadeTime, bool destroyOnCompletion, FadeCallback callback)
	{
		yield return StartCoroutine(tk2dSpriteUtils.Fade(sprite, 1, fadeTime, (float)ConfigManager.Config.CAMERA_FADE_INTERVAL));

		PostFade(destroyOnCompletion, callback);
	}

	private IEnumerator FadeOut(tk2dSprite sprite, float fadeTime, bool destroyOnCompletion, FadeCallback callback)
	{
		yield return StartCoroutine(tk2dSpriteUtils.Fade(sprite, 0, fadeTime, (float)ConfigManager.Config.CAMERA_FADE_INTERVAL));

		PostFade(destroyOnCompletion, callback);
	}

	/// <summary>
	/// Only one overlay exists at a time. A new fade always replaces the old one, and IsFading
	/// relies on that.
	/// </summary>
	private IEnumerator coFade(string colorPrefabName, float fadeTime, bool destroyOnCompletion, FadeCallback callback)
	{
		// Destroy any lingering fadeColor object.
		if (fadeColor != null)
		{
			Destroy(fadeColor);
			fadeColor = null;
		}

		// The load may finish later. Every branch ends in PostFade, so the callback still fires
		// when the prefab is missing.
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "/Prefabs/System/" + colorPrefabName, (colorPrefab) => 
		{
			if (colorPrefab != null)
			{
				fadeColor = Instantiate(colorPrefab, Vector3.zero, Quaternion.identity);
				// Needs the main or sub-view camera active. If neither is, ActiveCamera returns
				// null and this line throws.
				fadeColor.transform.parent = ActiveCamera().transform;

				if(IsMainCameraActive())
				{
					// Under the main camera the overlay is centred and stretched to the screen in
					// pixels. For example, 1920x1080 gives position (960, 540, 25) and scale
					// (1920, 1080, 1). Under the sub-view camera the prefab's own transform is
					// kept.
					fadeColor.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 25);
					fadeColor.transform.localScale = new Vector3(Screen.width, Screen.height, 1);
				}

				tk2dSprite fadeColorSprite = fadeColor.GetComponent<tk2dSprite>();

				if (fadeTime > 0)
				{
					StartCoroutine(FadeIn(fadeColorSprite, fadeTime, destroyOnCompletion, callback));
				}
				else
				{
					// A fadeTime of zero or less jumps straight to full opacity and calls back at
					// once.
					fadeColorSprite.color = new Color(fadeColorSprite.color.r, fadeColorSprite.color.g, fadeColorSprite.color.b, 1);
					PostFade(destroyOnCompletion, callback);
				}
			}
			else
			{
				PostFade(destroyOnCompletion, callback);
			}
		});
	}

	/// <summary>
	/// The overlay is destroyed before the callback runs. A callback then sees IsFading() false
	/// when destroyOnCompletion was set.
	/// </summary>
	private void PostFade(bool destroyOnCompletion, FadeCallback callback)
	{
		// Destroy if told to.
		if (destroyOnCompletion)
		{
			Destroy(fadeColor);
			fadeColor = null;
		}

		if (callback != null)
		{
			callback();
		}
	}


	/// <summary>
	/// Returns the currently active camera in our viewport.
	/// </summary>
	public Camera ActiveCamera()
	{
		// main camera activeInHierarchy is true even when camera is deactivated. 
		if (mainCamera.gameObject.activeSelf)
		{
			return mainCamera;
		}
		// subViewCamera activeInHierarchy is false if mainCamera is deactivated.
		else if (subViewCamera != null && subViewCamera.gameObject.activeSelf)
		{
			return subViewCamera;
		}
		// Null when neither the main nor the sub-view camera is enabled.
		return null;
	}

	
	public Camera GetMainCamera()
	{
		return mainCamera;
	}
		
	public Camera GetSubViewCamera()
	{
		return subViewCamera;
	}

	public Camera GetDialogCamera()
	{
		return dialogCamera;
	}

	public Camera GetUIDialogCamera()
	{
		return uiDialogCamera;
	}

	public Camera GetBackgroundCamera()
	{
		return backgroundCamera;
	}

	public Camera GetStripCamera()
	{
		return stripCamera;
	}

	public Camera GetStripEffectsCamera()
	{
		return stripEffectsCamera;
	}
	
	/// <summary>
	/// Returns a flag indicating if the main camera is the active camera in our viewport.
	/// </summary>
	public bool IsMainCameraActive()
	{
		return ActiveCamera() == mainCamera;
	}
	
	/// <summary>
	/// Switch the viewport to the main camera.
	/// </summary>
	public void SwitchToMainCamera()
	{
		mainCamera.gameObject.SetActive(true);
	}

	/// <summary>
	/// Returns a flag indicating if the screen is undergoing a fade operation.
	/// </summary>
	public bool IsFading()
	{
		// This stays true while a fully faded overlay is kept, not only during the transition.
		return (fadeColor != null);
	}

	/// <summary>
	/// Fades to the specified color, and calls back on the completion handler when done.
	/// </summary>
	public void Fade(string colorPrefabName, float fadeTime, bool destroyOnCompletion, FadeCallback callback)
	{
		// Returns at once; completion is reported only through the callback.
		StartCoroutine(coFade(colorPrefabName, fadeTime, destroyOnCompletion, callback));
	}

	/// <summary>
	/// Fades to clear (i.e. alpha = 0), and calls back on the completion handler when done.
	/// </summary>
	public void FadeToClear(float fadeTime, bool destroyOnCompletion, FadeCallback callback)
	{
		if (fadeColor != null)
		{
			tk2dSprite fadeColorSprite = fadeColor.GetComponent<tk2dSprite>();

			if (fadeTime > 0)
			{
				StartCoroutine(FadeOut(fadeColorSprite, fadeTime, destroyOnCompletion, callback));
			}
			else
			{
				fadeColorSprite.color = new Color(fadeColorSprite.color.r, fadeColorSprite.color.g, fadeColorSprite.color.b, 0);
				PostFade(destroyOnCompletion, callback);
			}
		}
		else
		{
			// With no overlay present, the callback still runs, synchronously.
			PostFade(destroyOnCompletion, callback);
		}
	}

	public void EnableProgressiveCamera(bool enable)
	{
		progressiveCamera.gameObject.SetActive(enable);
	}
}
