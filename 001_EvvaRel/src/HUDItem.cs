using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// General container for Item that hlapers placed on screen depending on resolution
/// </summary>
public class HUDItem : MonoBehaviour
{
    /// <summary>
    /// Default slide duration in seconds before MasterAnimationTuner adjusts it.
    /// </summary>
    public const float POSITION_INTERVAL = (float)0.25;
    protected bool shown = false;
	public Vector3 showingPosition;
	public Vector3 hidingPosition;
	public Vector3 visiblePosition;

	// shows or hides the actual HUD item
	// created so that scalable items can hide and show without touching the scaling container itself
	protected virtual IEnumerator coHide(Action callback = null, float interval = POSITION_INTERVAL)
	{
		GoTween t = this.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(interval), hidingPosition, false);
		t.easeType = GoEaseType.CubicOut;

		yield return StartCoroutine(t.waitForCompletion());

		// Deactivation waits for the tween to finish. The callback runs after the object is
		// inactive.
		this.gameObject.SetActive(false);
		if (callback != null)
		{
			callback();
		}
	}

    public bool isShown()
    {
        return shown;
    }

	/// <summary>
	/// Hides item
	/// </summary>
	/// <param name="callback">optional animation end callback.</param>
	/// <param name="interval">optional animation tween duration overwrite.</param>
	public virtual void Hide(Action callback = null, float interval = POSITION_INTERVAL)
	{
        shown = false;
		// On an inactive object only the shown flag changes and the callback is never called.
		if (this.gameObject.activeSelf)
		{
			if (interval == 0)
			{
				// With zero interval the item snaps to hidingPosition, is deactivated and the
				// callback is called.
				this.transform.localPosition = hidingPosition;
				this.gameObject.SetActive(false);
				if (callback != null)
				{
					callback();
				}
			}
			else
			{
				StartCoroutine(coHide(callback,interval));
			}
		}
	}

	/// <summary>
	/// Show item
	/// </summary>
	/// <param name="interval">optional animation tween duration overwrite </param>
	public virtual void Show(float interval = POSITION_INTERVAL)
	{
        shown = true;
		// Reset to the start point so every show slides from showingPosition to visiblePosition.
		this.transform.localPosition = showingPosition;
		this.gameObject.SetActive(true);
		GoTween t = this.transform.localPositionTo(ConfigManager.Config.MasterAnimationTuner(interval), visiblePosition, false);
		t.easeType = GoEaseType.CubicIn;
	}
}
