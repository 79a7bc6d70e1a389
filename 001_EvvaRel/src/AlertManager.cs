using System.Collections;
using System.Collections.Generic;
using System;
using System.Diagnostics;

using UnityEngine;
using DorveRo.Network;



/**
 * Manages an alert component.
 **/
public class AlertManager : DialogManager
{
	private static AlertManager instance = null;
	
	private bool quitAlertVisible;
	
	/**
	 * Singleton getter. Creates an instance if there's none.
	 **/
	public static AlertManager GetInstance()
	{
		return Manager.GetInstance<AlertManager>(ref instance);
	}

    /// <summary>
    /// Waits one frame before fading, then destroys every object and exits once the fade completes.
    /// </summary>
    private IEnumerator AsyncQuitApplication()
    {
        yield return null;
        CameraManager.FadeCallback fadeCallback = new CameraManager.FadeCallback(() =>  
        {
            // Clean up all game objects so that nothing persists when the app is started again.
            GameObject[] objects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
            if (objects.Length > 0) 
            {
                foreach (GameObject obj in objects) 
                {
                    GameObject.Destroy(obj);
                }
            }

            // Kill the process manually on Android instead of quitting.
            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android the process is killed outright rather than relying on
                // Application.Quit.
                Process.GetCurrentProcess().Kill();
            }
            else
            {
                Application.Quit();
            }
        });
        CameraManager.GetInstance().Fade(ConfigManager.Config.QUIT_FADE_COLOR, ConfigManager.Config.QUIT_FADE_TIME, true, fadeCallback);
    }
	
	/**
	 * Overrides the base.
	 * We don't push the active alert - i.e. the previous alert gets destroyed and a new
	 * object created.
	 **/
	protected override void PushActiveDialog()
	{
		// The very last edited alert is always the active one.
		// Ignore the other dialogs.
	}
	
	/**
	 * Overrides the base. Adds the alert to a raycast limiter layer.
	 **/
	protected override void OnDialogActivated(Dialog d)
	{
		// The raycast limit is pushed on every activation.
		RaycastManager.GetInstance().PushRayLimit(10f);
		// The argument is true only when no other dialogs are in dialogList.
		d.OnActivated(dialogList.Count == 0);
	}
	
	protected override void AttachToAnchor(Dialog d)
	{
		GameObject container = ViewManager.GetInstance().GetAlertAnchor();
		d.transform.parent = container.transform;
		d.transform.localPosition = Vector3.zero;
	}
	
	public bool IsAlertVisible()
	{
		return IsDialogVisible();
	}
	
	public bool IsQuitAlertVisible()
	{
		// Both the flag and a visible dialog are required, because the flag can stay set when the
		// alert is closed by something other than its OK callback.
		return quitAlertVisible && IsDialogVisible();
	}
	
    public void ShowAlertInAssetBundle(string bundleName, string alertPrefabPath, Action<Alert> loadedCallback)
    {
        // Only one alert exists at a time, so any current alert is dismissed before loading the
        // new one.
        DismissAlert();
        ShowDialogInAssetBundle(bundleName, alertPrefabPath, (d) =>
        {
            if (loadedCallback != null)
                loadedCallback((Alert)d);
        });
    }

	public Alert ShowAlert(GameObject alertPrefab)
	{
		DismissAlert();
		
		return (Alert)ShowDialog(alertPrefab);
	}
	
	public void ShowAlert(bool useKeys, string titleOrKey, string messageOrKey, Dictionary<string, string> messageLocalizationParams = null, 
		float messageMaxLineWidth = -1f, bool messageWrapText = false, float messageScale = 1f, 
		string okTextOrKey = null, string cancelTextOrKey = null, Action<Dialog> okCallback = null, Action<Dialog> cancelCallback = null, Action<Dialog> loadCallback = null)
	{
		DismissAlert();
		
		// When the prefab fails to load, nothing is shown and loadCallback is never called.
		AssetBundleManager.GetAssetFromBundle("main", "Prefabs/Alerts/GenericAlert", (GameObject alertPrefab) => 
		{
			if (alertPrefab != null)
			{
                Alert alert = (Alert)ShowDialog(alertPrefab, useKeys, titleOrKey, messageOrKey, messageLocalizationParams,
					messageMaxLineWidth, messageWrapText, messageScale, okTextOrKey, cancelTextOrKey, okCallback, cancelCallback);

                if (loadCallback != null)
                    loadCallback(alert);
			}
		});
	}
	
	public void ShowQuitAlert()
	{
		// Repeated quit requests while the alert is up are ignored; the flag is set before the
		// asset load so a second call during loading is also skipped.
		if (!IsQuitAlertVisible())
		{
			quitAlertVisible = true;
			// The key arguments are deliberately crossed: "ALERT_QUIT_CANCEL" labels the OK slot,
			// which only clears the flag, and "ALERT_QUIT_OK" labels the cancel slot, which starts
			// the quit.
			ShowAlert(true,
				null, "ALERT_QUIT_MESSAGE", null,
				-1.0f, false, 1.0f,
				"ALERT_QUIT_CANCEL", "ALERT_QUIT_OK",
				(dialog) => {quitAlertVisible = false;},
                (dialog) => { StartCoroutine(AsyncQuitApplication()); },
				null);
		}
	}
	
	public void DismissAlert()
	{
		DeactivateActiveDialog();
	}
}
