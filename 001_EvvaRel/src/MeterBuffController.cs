/*
 * Slides buff bars in and out on a meter, finding each bar under this object at a path built from
 * the buff name, such as DoubleXP/BarObject. ShowBuff and HideBuff are coroutines that share the
 * movingBuffIntoPlace flag. While one of them is animating, any further show, hide or immediate
 * hide returns without effect. The bar's authored localPosition is its on-screen target. Showing
 * snaps the bar to (0, 0, z) and tweens it back; hiding tweens it to (0, 0, z) and then restores
 * the authored position, so the next show reads it again. Activation effects switched on by
 * ShowBuff are recorded and turned off in OnDisable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

public class MeterBuffController : MonoBehaviour
{
	
	private bool movingBuffIntoPlace;
	/// <summary>
	/// Holds only activate effects added by ShowBuff; idle effects are never recorded here.
	/// </summary>
	protected List<GameObject> buffEffectsToDeactivate = new List<GameObject>();	

	public enum BuffTypes
	{
		DoubleXP = 0
	};

	protected virtual void Start()
	{ 
	}

	protected virtual void Update()
	{
	}

	void OnDisable()
	{
		// Clearing after the loop means each recorded effect is deactivated once per show.
		foreach(GameObject buffEffect in buffEffectsToDeactivate)
		{
			buffEffect.SetActive(false);
		}
		buffEffectsToDeactivate.Clear();
	}
	
	public virtual IEnumerator ShowBuff(BuffTypes buff, bool activateBuff = true)
	{
		// Returns at once while another show or hide is mid-animation.
		if (movingBuffIntoPlace)
		{
			yield break;
		}
		
		float moveTime = 0.15f;
		GameObject BuffObject = null;
		string Path = buff.ToString() + "/BarObject";
		BuffObject = GameObjectUtils.GetChildGameObjectByName(gameObject, Path);
		if(BuffObject == null)
		{
			System.Diagnostics.Trace.TraceWarning("LevelMeter: BuffType: " + buff.ToString() + " not implemented for this project!");
			yield break;									
		}

		// An active parent means the buff is already showing, so there is nothing to do.
		if (BuffObject.transform.parent.gameObject.activeInHierarchy)
		{
			yield break;
		}
		
		// The current localPosition is the authored target; HideBuff restores it after each hide
		// so this read stays valid.
		Vector3 showPosition = BuffObject.transform.localPosition;
		BuffObject.transform.localPosition = new Vector3(0, 0, showPosition.z);
		
		BuffObject.transform.parent.gameObject.SetActive(true);		
		
		// The loaders' InstantiatedObject values are read after the frame ends; a loader whose
		// object is still null is skipped.
		yield return new WaitForEndOfFrame();
		
		NestedPrefabLoader[] buffEffects = BuffObject.transform.parent.GetComponents<NestedPrefabLoader>();
		NestedPrefabLoader activateBuffObj = null, idleBuffObj = null;
		foreach(NestedPrefabLoader buffEffect in buffEffects)
		{
			// Names are compared in lower case, so Activate and ACTIVATE both match; if several
			// loaders match, the last one wins.
			if(buffEffect.ClonedGameObjectName.ToLower() == "activate")
			{
				activateBuffObj = buffEffect;
			}
			else if(buffEffect.ClonedGameObjectName.ToLower() == "idle")
			{
				idleBuffObj = buffEffect;
			}
		}
		
		if(idleBuffObj != null && idleBuffObj.InstantiatedObject != null)
		{
			idleBuffObj.InstantiatedObject.SetActive(true);
		}
		
		// The idle effect always turns on, but the activate effect only when activateBuff is true,
		// and only that one is recorded for OnDisable.
		if(activateBuff == true && activateBuffObj != null && activateBuffObj.InstantiatedObject != null)
		{
			activateBuffObj.InstantiatedObject.SetActive(true);
			buffEffectsToDeactivate.Add(activateBuffObj.InstantiatedObject);					
		}
		
		// The flag is raised only here, after the frame wait, and cleared once the 0.15 s tween
		// has finished.
		movingBuffIntoPlace = true;
		
		BuffObject.transform.localPositionTo(moveTime, showPosition).easeType = GoEaseType.ElasticIn;
		
		yield return new WaitForSeconds(moveTime);

		// The DoubleXP event fires for any buff argument; DoubleXP is the enum's only value.
		EventManager.OnDoubleXPBuffShown();
		movingBuffIntoPlace = false;
	}
	
	public virtual IEnumerator HideBuff(BuffTypes buff)
	{
		if (movingBuffIntoPlace)
		{
			yield break;
		}
				
		float moveTime = 0.25f;
		GameObject BuffObject = null;
		string Path = buff.ToString() + "/BarObject";
		BuffObject = GameObjectUtils.GetChildGameObjectByName(gameObject, Path);
		if(BuffObject == null)
		{
			System.Diagnostics.Trace.TraceWarning("LevelMeter: BuffType: " + buff.ToString() + " not implemented for this project!");
			yield break;									
		}

		if (BuffObject.transform.parent.transform.gameObject.activeInHierarchy == false)
		{
			yield break;
		}

		// The hide event fires as soon as the hide starts, before the bar moves.
		movingBuffIntoPlace = true;
		
		EventManager.OnDoubleXPBuffHide();
		
		Vector3 showPosition = BuffObject.transform.localPosition;
		BuffObject.transform.localPositionTo(moveTime, new Vector3 (0, 0, showPosition.z)).easeType = GoEaseType.Linear;
		// The icon is hidden for the 0.25 s slide, so IsBuffShowing reports false during it. It is
		// turned back on before the parent is deactivated, ready for the next show.
		ShowBuffIcon (false, buff);
		yield return new WaitForSeconds(moveTime);
		ShowBuffIcon (true, buff);

		BuffObject.transform.parent.gameObject.SetActive(false);
		// Restoring the authored position after deactivating keeps ShowBuff's target correct.
		BuffObject.transform.localPosition = showPosition;
		movingBuffIntoPlace = false;
	}
	
	public virtual void HideBuffImmediate(BuffTypes buff)
	{
		if (movingBuffIntoPlace)
		{
			// Needs no flag of its own because it finishes within one call, but it still yields to
			// a running animation.
			return;
		}
		
		GameObject BuffObject = null;
		string Path = buff.ToString() + "/BarObject";
		BuffObject = GameObjectUtils.GetChildGameObjectByName(gameObject, Path);
		if(BuffObject == null)
		{
			System.Diagnostics.Trace.TraceWarning("LevelMeter: BuffType: " + buff.ToString() + " not implemented for this project!");
			return;									
		}
		
		if (BuffObject.transform.parent.transform.gameObject.activeInHierarchy == false)
		{
			return;
		}
		
		EventManager.OnDoubleXPBuffHide();		
		Vector3 showPosition = BuffObject.transform.localPosition;		
		// The snap and restore around the deactivation leave the bar at its authored position, so
		// the next ShowBuff reads the right target.
		BuffObject.transform.localPosition = new Vector3(0, 0, showPosition.z);
			BuffObject.transform.parent.gameObject.SetActive(false);
		BuffObject.transform.localPosition = showPosition;			
	}	
	
	public virtual void ShowBuffIcon(bool showIcon, BuffTypes buff)
	{
		GameObject BuffObject = null;
		string Path = buff.ToString() + "/BarObject/Icon";
		BuffObject = GameObjectUtils.GetChildGameObjectByName(gameObject, Path);
		if(BuffObject != null)
		{
			BuffObject.SetActive (showIcon);
		}
	}
	
	public virtual GameObject GetBuffIcon(BuffTypes buff)
	{
		GameObject BuffObject = null;
		string Path = buff.ToString() + "/BarObject/Icon";
		BuffObject = GameObjectUtils.GetChildGameObjectByName(gameObject, Path);
		// Null when this buff has no Icon child.
		return BuffObject;
	}

	public virtual bool IsBuffShowing(BuffTypes buff)
	{
		GameObject BuffObject = null;
		string Path = buff.ToString() + "/BarObject" + "/Icon";
		BuffObject = GameObjectUtils.GetChildGameObjectByName(gameObject, Path);		 

		// False when the icon is missing or any ancestor, such as the bar's parent, is inactive.
		return BuffObject != null && BuffObject.activeInHierarchy;
	}	
}
