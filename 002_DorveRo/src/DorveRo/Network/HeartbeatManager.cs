/*
 * Runs a repeating heartbeat. A coroutine waits the configured number of real seconds, gets a
 * heartbeat transaction from the controller, queues it on the network manager and awaits it. It
 * then schedules the next cycle by restarting itself, unless the request failed with error code
 * 401. Coroutines run on the network manager, and one heartbeat coroutine is tracked at a time.
 */
using System.Collections;
using UnityEngine;


namespace DorveRo.Network
{
	public class HeartbeatManager
	{
		private NetworkManager NetworkManager;
		private MonoBehaviour CoroutineProxy;
		private HeartbeatController HeartbeatController;
		
		private int? HeartbeatInterval;
		private IEnumerator HeartbeatCoroutine;
		
		public HeartbeatManager( NetworkManager networkManager, HeartbeatController heartbeatController, int? heartbeatInterval )
		{
			this.NetworkManager = networkManager;
			// The network manager also hosts, as a MonoBehaviour, every coroutine started here.
			this.CoroutineProxy = networkManager;
			this.HeartbeatController = heartbeatController;
			this.HeartbeatInterval = heartbeatInterval;
			this.HeartbeatCoroutine = null;
		}

		public void Start()
		{
			this.StartHeartbeat();
		}
		
		public void Stop()
		{
			this.StopHeartbeat();
		}
		
		private IEnumerator SendHeartbeatAfterInterval()
		{
			// A missing or non-positive interval ends the coroutine without sending anything.
			if( !this.HeartbeatInterval.HasValue || this.HeartbeatInterval <= 0 )
			{
				yield break;
			}
			
			yield return this.CoroutineProxy.StartCoroutine( WaitForRealSeconds( this.HeartbeatInterval.Value ) );
			
			Transaction heartbeatTransaction = this.HeartbeatController.GetHeartbeat();
			this.NetworkManager.AddRequest( heartbeatTransaction );
			yield return this.CoroutineProxy.StartCoroutine( heartbeatTransaction.Await() );
			
			if( heartbeatTransaction.Success )
			{
				this.ResetHeartbeat();
			}
			else
			{
				// A 401 ends the cycle, while any other failure schedules another attempt.
				if( heartbeatTransaction.ErrorCode == 401 )
				{
					this.StopHeartbeat();
				}
				else
				{
					this.ResetHeartbeat();
				}
			}
		}
		
		public void ResetHeartbeat()
		{
			this.StopHeartbeat();
			this.StartHeartbeat();
		}
		
		private void StartHeartbeat()
		{
			if( this.HeartbeatCoroutine != null )
			{
				return;
			}
			
			this.HeartbeatCoroutine = this.SendHeartbeatAfterInterval();
			this.CoroutineProxy.StartCoroutine( this.HeartbeatCoroutine );
		}
		
		private void StopHeartbeat()
		{
			if( this.HeartbeatCoroutine == null )
			{
				return;
			}
			
			this.CoroutineProxy.StopCoroutine( this.HeartbeatCoroutine );
			this.HeartbeatCoroutine = null;
		}
		
		private static IEnumerator WaitForRealSeconds( float seconds )
		{
			float startTime = Time.realtimeSinceStartup;
			
			// Real time keeps the interval independent of Time.timeScale.
			while( Time.realtimeSinceStartup < startTime + seconds )
			{
				yield return null;
			}
		}
	}
}
