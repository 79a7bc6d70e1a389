/*
 * Pairs a register action with an unregister action for one Sequence and lets each run at most
 * once, adding the container to its owner on register and removing it on unregister.
 */
using UnityEngine;
using System;

public class EventSequenceContainer
{
	public Sequence Owner;
	public bool EventRegistered { get; private set; }
	public bool EventUnregistered { get; private set; }
	private Action register;
	private Action unregister;

	public EventSequenceContainer(Sequence owner, Action reg, Action unreg)
	{
		Owner = owner;
		register = reg;
		unregister = unreg;
		EventRegistered = false;
		EventUnregistered = false;
	}

	public bool RegisterEvent()
	{
		if (EventRegistered)
		{
			return false;
		}

		register();
		Owner.AddEventContainer(this);
		EventRegistered = true;
		return true;
	}

	/// <summary>
	/// Acts only on a container that is registered and not yet unregistered. Both flags stay true
	/// afterwards, so the container can never be registered again.
	/// </summary>
	public bool UnRegisterEvent()
	{
		if (!EventRegistered || EventUnregistered)
		{
			return false;
		}

		if (EventRegistered && !EventUnregistered)
		{
			unregister();
			Owner.RemoveEventContainer(this);
			EventUnregistered = true;
			return true;
		}

		return false;
	}
}
