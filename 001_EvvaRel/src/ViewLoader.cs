using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Owns the optional ViewTransition and forwards start and end calls to it, or runs the callbacks
/// itself when there is none.
/// </summary>
public class ViewLoader : MonoBehaviour
{
	public enum Type
	{
		MENU,
		STRIP,
		GAME
	}

	//the transition that plays after loading finished, but before view closes
	protected ViewTransition viewTransition;

	protected ViewDataGrabber viewDataGrabber;
	
	//called when the viewLoader is completely finished
	protected Action completionCallback;

	public ViewTransition GetViewTransition()
	{
		return viewTransition;
	}

	/// <summary>
	/// Coroutine: a bundled prefab is loaded asynchronously, so viewTransition is only set once
	/// this has finished.
	/// </summary>
	public IEnumerator SetViewTransition(ViewTransition.Type transitionType, string gameName)
	{
		Trace.TraceInformation(string.Format("TRANSITION {0} GAMENAME {1}", transitionType, gameName));
        string bundleName = null;
		string transitionPrefabPath = null;

		switch(transitionType)
		{
		case ViewTransition.Type.NONE:	//don't specify a transition 
			break;
		case ViewTransition.Type.MENU:
		case ViewTransition.Type.REWARDS:
		case ViewTransition.Type.WALLET:
			transitionPrefabPath = "Prefabs/Transitions/Menu/MenuTransition";
			break;
		case ViewTransition.Type.STRIP:
		case ViewTransition.Type.STRIP_BACK:
			bundleName = "main";
            transitionPrefabPath = "Prefabs/Transitions/Strip/StripTransition";
			break;
		case ViewTransition.Type.GAME:
		case ViewTransition.Type.GAME_BACK:
		    bundleName = "main";
            transitionPrefabPath = "Prefabs/Transitions/Game/GameTransition";
			break;
		case ViewTransition.Type.BONUSGAME_IN:
		case ViewTransition.Type.BONUSGAME_OUT:
			// With no game name no prefab path is set, so no bonus transition is created.
			if (gameName == null)
			{
				PSLog.LogError(this, "Cannot add ViewTransition of type BONUSGAME without providing gameName paramater", true, false);
			}
			else
			{
                bundleName = ConfigManager.Config.GetBundleForBonusGame(gameName);
				transitionPrefabPath = "Prefabs/Transitions/BonusTransition";
			}
			break;
		default:
			PSLog.LogError(this, "Cannot add ViewTransition of unknown transitionType[" + transitionType + "]", true, false);
			break;
		}

		GameObject viewTransitionGO = null;
		if (transitionPrefabPath != null)
		{
			// Prefabs without a bundle name come from Resources synchronously.
			if (bundleName == null)
			{
			    viewTransitionGO = Instantiate(Resources.Load(transitionPrefabPath)) as GameObject;
			}
            else
			{
                yield return AssetBundleManager.GetAssetFromBundle(bundleName, transitionPrefabPath, (GameObject prefab) =>
                    {
                        if (prefab != null)
						{
							viewTransitionGO = Instantiate(prefab);
						}
			        }, false, false, false, true);
			}

			// If loading failed viewTransition keeps its previous value.
			if (viewTransitionGO != null) 
			{
				viewTransitionGO.transform.parent = this.transform;
				viewTransition = viewTransitionGO.GetComponent<ViewTransition>();

				// The casts below assume the prefab for each type carries the matching subclass.
				viewTransition.TransitionType = transitionType;
				
				switch(transitionType)
				{
					case ViewTransition.Type.MENU:
					case ViewTransition.Type.REWARDS:
					case ViewTransition.Type.WALLET:
						break;
					case ViewTransition.Type.STRIP:
						((StripTransition)viewTransition).SetJourneyName(gameName);
						break;
					case ViewTransition.Type.GAME:
						((GameTransition)viewTransition).SetGameName(gameName);
						break;
					case ViewTransition.Type.BONUSGAME_IN:
					case ViewTransition.Type.BONUSGAME_OUT:
						viewTransitionGO.transform.localPosition = Vector3.zero;
						((BonusGameTransition)viewTransition).SetGameName(gameName);
						break;
				}
			}
			else
			{
				viewTransitionGO = null;
			}
		}
	}

	/// <summary>
	/// Any other grabber type leaves viewDataGrabber unchanged.
	/// </summary>
	public void SetViewDataGrabber(ViewDataGrabber.Type grabberType)
	{
		switch(grabberType)
		{
			case ViewDataGrabber.Type.STRIP:
				viewDataGrabber = gameObject.AddComponent<StripDataGrabber>();
				break;
			case ViewDataGrabber.Type.GAME:
				viewDataGrabber = gameObject.AddComponent<GameDataGrabber>();
				break;
		}
	}

	//this is automatically called when the view becomes active 
	//start up start animation (if one exists) -- actual loader prefab can override this and do any view specific setup afterward
	public virtual void StartTransition(Action completionCallback = null, Action readyToLoadCallback = null, Action waitingForLoadCallback = null, float minStartDelay = 0, float minWaitDelay = 0)
	{
		if (viewTransition != null)
		{
			viewTransition.StartTransition(completionCallback, readyToLoadCallback, waitingForLoadCallback, minStartDelay, minWaitDelay);
		}
		else
		{
			this.completionCallback = completionCallback;
			
			if (readyToLoadCallback != null)
			{
				readyToLoadCallback();
			}
			
			if (waitingForLoadCallback != null)
			{
		    	waitingForLoadCallback();
			}
		}
	}
	
	public virtual void EndTransition(bool restartingSession)
	{
		if (viewTransition != null)
		{
			// Always passes false, so restartingSession does not reach the transition.
			viewTransition.EndTransition(false);
		}
		else if (completionCallback != null)
		{
			completionCallback();
		}
	}
	
	//called from above from calls to StartTransition(), but just a wrapper to make it more explicit
	//override if the loader needs to do more specific things (like add/remove event handlers)
    public virtual void StartLoader(
			Action completionCallback = null, 
			Action readyToLoadCallback = null, 
			Action waitingForLoadCallback = null, 
			float minStartDelay = 0,
			float minWaitDelay = 0)
	{
		StartTransition(completionCallback, readyToLoadCallback, waitingForLoadCallback, minStartDelay, minWaitDelay);
		// Raised after StartTransition, so the transition has already begun when listeners hear of
		// it.
		EventManager.OnTransitionToDifferentView();
	}

	//called from above from calls to EndTransition(), but just a wrapper to make it more explicit
	//override if the loader needs to do more specific things u(like add/remove event handlers)
	public virtual void EndLoader() 
	{
		EndTransition(false);
	}

}
