using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

//base class for the transitions between views
public abstract class ViewTransition : MonoBehaviour 
{
	public enum Type
	{
		NONE,
		MENU,
		REWARDS,
		WALLET,
		STRIP,
		GAME,
		BONUSGAME_IN,
		BONUSGAME_OUT,
		JOURNEY,
		GAME_BACK,
		STRIP_BACK
	}

	protected enum State
	{
		IDLE,									//we are idle -- StartTransition() can be called
		PREPARINGTOLOAD,						//StartTransition has been called and we are preparing to load
		READYTOLOAD,							//we are ready to load -- call StartLoading() to continue
		LOADING,								//we are now loading (as confirmed by calling StartLoading()) until loading is finished
		WAITINGFORLOAD,							//loading is finished, but we were asked to wait before proceding from LOADING state
		LOADED,									//loading is finished and (possibly waiting delay is finished), OnFinishedLoading() has been called
		ENDING									//the transition is ending and we are fading out, waiting to go the next view
	}
	
	private State state;
	private float minStartDelay;
	private float minWaitDelay;

	private Action readyToLoadCallback;
	private Action waitingForLoadCallback;
	private Action completionCallback;
	
	protected Type type;

	//called by StartTransition() to do the general setup, and wait for OnLoading() to get called, which will it start the process off

    private IEnumerator coStartTransition()
	{
		SetState(State.IDLE);

		yield return StartCoroutine(PrepareToLoad());	//do whatever the transition wants here before we're ready to load

		SetState(State.READYTOLOAD);

        OnReadyToLoad();

		if (minStartDelay > 0)
		{
			yield return new WaitForSeconds(minStartDelay);
		}

		SetState(State.LOADING);

		OnLoading();
	}
	
	//called by OnLoading(), and when the loading finished we will actually show the next loader
	private IEnumerator coWaitForLoad()
	{
		if (minWaitDelay > 0)
		{
			yield return new WaitForSeconds(minWaitDelay);
		}

		if (waitingForLoadCallback != null)
		{
			waitingForLoadCallback();
		}

		//are we staying in the waiting state?
		//mabye EndTransition got called before we even got here
		if (GetState() == State.LOADED)
		{
			//EndTransition has already been called, we can continue right away.
			StartCoroutine("coEndTransition");
		}
		else
		{
			//wait for EndTransition to get called
			SetState(State.WAITINGFORLOAD);
			OnWaitingForLoad();
		}
	}

    public virtual IEnumerator coEndTransition()
	{
		// Deferred one frame so the caller of EndTransition returns before exit begins.
		yield return null;

		SetState(State.ENDING);

		yield return StartCoroutine(PrepareToExit());

		// OnEnding runs the completion callback, so subclasses overriding it must call the base.
		OnEnding();

		SetState(State.IDLE);
	}

	protected State GetState()
	{
		return state;
	}

	protected void SetState(State state)
	{
		this.state = state;
	}

    protected virtual IEnumerator PrepareToLoad()
    {
        yield return null;
    }

    //called after calling StartTransition() when we way that we're READY_TO_LOAD
    //override to do something custom during that state, but make sure to call base.OnReadyToLoad();
    protected virtual void OnReadyToLoad()
    {
        if (readyToLoadCallback != null)
        {
            readyToLoadCallback();
        }
    }

	protected virtual void OnLoading()	//we are now loading right here
	{
		StartCoroutine("coWaitForLoad");	//when loading is finished, transition will switch to the next loader
	}

	protected virtual void OnWaitingForLoad()	//we just finished loading, but we were asked to wait. 
	{
	}

	protected virtual IEnumerator PrepareToExit()
	{
		yield return null;
	}

	protected virtual void OnEnding()			//we are finished! and the loaders have switched
	{
		if (completionCallback != null)
		{
			completionCallback();
		}
	}

	public Type TransitionType
	{
		get
		{
			return type;
		}
		set
		{
			type = value;
		}
	}

    public void StartTransition(
			Action completionCallback = null,			//called at the very end when transition is totally finished
			Action readyToLoadCallback = null,			//called right before we actually get to load stuff, before minStartDelay
			Action waitingForLoadCallback = null,		//called when we are entering a state of waiting before completing the transition, before minWaitDelay
			float minStartDelay = 0, 					//we will not start loading until this amount of time has passed, after readyToLoadCallback has been called
			float minWaitDelay = 0)						//the transition will not finish loading until this amount of time has passed, after we're done loading and waitingToContinueTranstionCallback is called
	{
		this.completionCallback = completionCallback;
		this.readyToLoadCallback = readyToLoadCallback;
		this.waitingForLoadCallback = waitingForLoadCallback;
		
        this.minStartDelay = minStartDelay;
		this.minWaitDelay = minWaitDelay;
		
		// Calling again while a transition runs only fires the new callbacks; the sequence is not
		// restarted.
		if (GetState() == State.IDLE)
		{
			StartCoroutine("coStartTransition");
		}
		else
		{
			if (this.readyToLoadCallback != null)
			{
	    		this.readyToLoadCallback();
			}
			
			if (this.waitingForLoadCallback != null)
			{
	    		this.waitingForLoadCallback();
			}
		}
	}
	
	public virtual void EndTransition(bool restartingSession)
	{
		// Unity's overloaded equality reports a destroyed component as null.
		if (this == null)
		{
			Trace.TraceError("ViewTransition being told to EndTransition, restart=" + restartingSession + ", but we are NULL.");
			return;
		}
		
        // On session restart the completion callback is dropped, so callers never continue to the
        // next view.
        if (restartingSession)
		{
			this.completionCallback = null;
		}
		
		switch (GetState())
		{
			// IDLE includes the span while PrepareToLoad runs, so the sequence is stopped and
			// callbacks fire directly without any exit animation.
			case State.IDLE:
				StopCoroutine("coStartTransition");
				if (readyToLoadCallback != null)
				{
					readyToLoadCallback();	//call this so that we don't leave loader up waiting for callback
				}
				
				if (completionCallback != null)
				{
					completionCallback();
				}
				
				break;
			case State.READYTOLOAD:
				StopCoroutine("coStartTransition");
				StartCoroutine("coEndTransition");
				break;
			case State.WAITINGFORLOAD:
				StartCoroutine("coEndTransition");
				break;
			// PREPARINGTOLOAD, LOADING and later states are only marked LOADED; coWaitForLoad then
			// starts the exit.
			default:
				SetState(State.LOADED);
				break;
		}
	}
}
