/*
 * Holds the current treasure hunt, rebuilt from server startup info and pushed to every subscribed
 * callback whenever it is replaced. It also records how far a server-supplied time is from local
 * UTC. Callers obtain the shared instance through GetInstance, which passes the static field to
 * the base class helper.
 */
using System;
using UnityEngine;
using DorveRo.Network.Models;
using DorveRo.Network;

public class TreasureHuntManager : Manager
{
	static TreasureHuntManager instance = null;
	private Action<TreasureHunt> UpdateTreasureHunt;
	protected TreasureHunt treasureHunt;
	public TreasureHuntManager ()
	{
	}

	public static TreasureHuntManager GetInstance ()
	{
		return GetInstance<TreasureHuntManager> (ref instance);
	}

	private TimeSpan _serverTimeDelta = TimeSpan.Zero;

	public TimeSpan ServerTimeDelta
	{    
		get { return _serverTimeDelta; }
		set { _serverTimeDelta = value; }
	}

	public DateTime ServerTime {
		get;
		protected set;
	}

	public void SetServerTime(DateTime serverTime)
	{
		DateTime currentTime = DateTime.UtcNow;
		ServerTime = serverTime;
		// Delta is server time minus local UTC at the moment of the call. For example, server
		// 12:00:05 against local 12:00:00 gives +5 s, which can be added to later local times.
		ServerTimeDelta = ServerTime-currentTime;
	}

	public double GetServerTimeDeltaSeconds()
	{
		return ServerTimeDelta.TotalSeconds;
	}

	public TreasureHunt GetCurrentTreasureHunt()
	{
		return this.treasureHunt;
	}

	public void AddTreasureHuntUpdateDelegate(Action<TreasureHunt> del)
	{
		// Delegates accumulate with +=, and nothing here removes them. Registering the same one
		// twice makes it run twice per update.
		this.UpdateTreasureHunt += del;
	}

	public void SetTreasureHunt(TreasureStartupInfo state)
	{
		this.treasureHunt = new TreasureHunt(state);

		// A null delegate means no subscribers. The new hunt is still stored either way.
		if(UpdateTreasureHunt != null)
		{
			UpdateTreasureHunt.Invoke(this.treasureHunt);
		}
	}
}
