using UnityEngine;
using System;
using System.Collections;
using System.Diagnostics;

namespace DorveRo.Rewards
{
	/// <summary>
	/// An acitivty component that starts the device's location service and returns the
	/// the location of the device.
	/// 
	/// In the case that the GPS placement should fail, the callback receives null.
	/// </summary>
	public class GPSManager: Singleton<GPSManager>
	{
		#region Constants
		private const string LocationServiceSetKey = "Location_Service_Set";
		private const float LATITUDE_MIN = -90f;
		private const float LATITUDE_MAX = 90f;
		private const float LONGITUDE_MIN = -180f;
		private const float LONGITUDE_MAX = 180f;
		private const float DESIRED_ACCURACY_IN_METERS = 500f;
		private const float MIN_MOVE_DELTA_FOR_UPDATE = 500f;
		private const int MAX_WAIT_TIME_FOR_GPS_RESOLVE = 5;
		#endregion // Constants

		#region Private Fields
			
		/// <summary>
		/// The state of the GPS system.
		/// </summary>
		GPSSystemState	state;
		
		/// <summary>
		/// The location of the device.  If the state is changed to
		/// LocationResolved this variable can be used to return the current location of the device,
		/// otherwise it will return null.
		/// </summary>
		Nullable<Vector2>	location;

		#endregion // Private Fields

		#region Enum

		/// <summary>
		/// Enumarates the GPS about its state so that the user can visuallize the current state
		/// of the system.
		/// </summary>
		private enum GPSSystemState 
		{ 
			Idle,			//!< 0 - The system has ben initialized but a location
						//!<     	has not been retrieved yet
			Initializing, 		//!< 1 - GPS has been turned on and GPS is trying to get
						//!<     	the location of the device
			LocationResolved,	//!< 2 - GPS system was able to locate the device
			Error			//!< 3 - An error occured either we couldn't turn
						//!<		GPS system or the GPS system didn't find a location
						//!<		in the allotted amount of time
		};

		#endregion // Enum

		#region Start and End

		public GPSManager() : base() {}

		private void Start() 
		{
          		Trace.TraceInformation( "Supports GPS : [" + SystemInfo.supportsLocationService + "]" );
		}
			
		#endregion // Start and End

		#region Public Methods

		public bool EncounteredError()
		{
			return state == GPSSystemState.Error;
		}
	
		public void GetCurrentLocation( Action<Nullable<Vector2>> callback )
		{
			if( !SystemInfo.supportsLocationService )
			{
				Trace.TraceInformation( "System does not support GPS." );
				// Called synchronously here, while the supported path calls back from a coroutine
				// a frame or more later.
				callback( null );
			}
			else
			{
				StartCoroutine( PollGPSSystemForLocation( callback ) );
			}
		}

		#endregion // Public Methods

		#region Private Methods

		/// <summary>
		/// Tries to find the player's current GPS coordinates
		/// </summary>
		/// <param name="callback">The function to call when the operation completes.  Should be
		/// of type "void foo(Nullable<Vector2>)" and the value is the result location.</param>
		/// <returns></returns>
		private IEnumerator PollGPSSystemForLocation( Action<Nullable<Vector2>> callback = null )
		{
			state = GPSSystemState.Initializing;

			// The shown-analytics trace is sent only until the flag is set further down, so it
			// fires once per install.
			Trace.WriteIf( !IsLocationServiceSet, string.Empty, "analytics/" + DorveRo.Analytics.TrackingCommon.Location_ServiceShown );
			Trace.TraceInformation( "Starting Location Service for determining rewards zone!" );
			Input.location.Start( DESIRED_ACCURACY_IN_METERS, MIN_MOVE_DELTA_FOR_UPDATE );

            int maxWait = MAX_WAIT_TIME_FOR_GPS_RESOLVE;

            // Polls once per second for at most MAX_WAIT_TIME_FOR_GPS_RESOLVE seconds, so with 5
            // the wait is capped near five seconds, not minutes.
            while( Input.location.status == LocationServiceStatus.Initializing &&
                maxWait > 0 )
            {
                yield return new WaitForSeconds( 1 );
                maxWait--;
            }

			// maxWait reaching 0 marks Error, but RetrieveGPSData still runs and may overwrite the
			// state if the service reports Running by then.
			if( maxWait < 1 )
			{
				Trace.TraceError( "GPS was enabled but timed out resolving location in the " +
					MAX_WAIT_TIME_FOR_GPS_RESOLVE + " minutes." );

				state = GPSSystemState.Error;
			}

			// To satisfy the "When in Use" location service requirement that's automatically chosen for iOS
			// as well as the language-specific requirement for Android where both allow and decline
			// show the same value. See 'NSLocationWhenInUseUsageDescription' in the iOS Project settings.
			// See http://docs.unity3d.com/ScriptReference/LocationService.Start.html
			// Get the authorization status 
			if( !IsLocationServiceSet )
			{
				// The first outcome after the prompt is recorded as accepted only if the service
				// is Running at this point.
				bool locationRunning = Input.location.status == LocationServiceStatus.Running;
				Trace.Write( string.Format( "st2:{0}", locationRunning ),  "analytics/" + DorveRo.Analytics.TrackingCommon.Location_ServiceAccept );
				// Set after the accept trace so both analytics events are sent exactly once per
				// install.
				IsLocationServiceSet = true;
			}
		
			// The window shown to the user asking for GPS access only happens once per install.
			RetrieveGPSData( callback );

			// Wait a frame before stopping the service.
			yield return null;

            // Stopped after every request, so each call to GetCurrentLocation starts the service
            // again.
            Input.location.Stop();
			Trace.TraceInformation( "Stopping Location Service for determining rewards zone!" );
		}

		// Queries the GPS Manager, and if a location was determined, sets the location to the callback.
		// Else, returns NULL
		private void RetrieveGPSData( Action<Nullable<Vector2>> callback = null )
		{
			if( Input.location.status == LocationServiceStatus.Running )
			{
				bool locationIsValid = StoreLocationIfValid( Input.location.lastData );
				// State becomes LocationResolved even when the coordinates fail validation and the
				// callback gets null.
				state = GPSSystemState.LocationResolved;
				if( locationIsValid )
				{
					// Return the location of the device.
					if( callback != null )
					{
						callback( location );
					}
				}
				else
				{
					Trace.TraceInformation( "GPS location returned is invalid, using NULL for location." );
					
					if( callback != null )
					{
						callback( null );
					}
				}
			}
			else
			{
				Trace.TraceInformation( "Unable to determine device location" );
				state = GPSSystemState.Error;

				if( callback != null )
				{
					callback( null );
				}
			}
		}


		// Retrieves the has set location service PlayerPref as a bool
		private bool IsLocationServiceSet
		{
			// A missing key reads as 0, so a fresh install counts as not set.
			get { return PlayerPrefs.GetInt( LocationServiceSetKey ) == 1; }
			set { PlayerPrefs.SetInt( LocationServiceSetKey, value ? 1 : 0 ); }
		}
		
		/// <summary>
		/// Checks to make sure that the specified location
		/// returned by the system is indeed a valid location.
		/// If it is a valid location, it stores the information.
		/// </summary>
		/// <returns>True if the location is valid and stored,
		/// false otherwise.</returns>
		/// <param name="location">Location that we should check and validate
		/// to see if it is indeed a valid location.</param>
		private bool StoreLocationIfValid( LocationInfo location )
		{
			Trace.TraceInformation( "Location: " + location.latitude + " " +
				location.longitude + " " + 
				location.altitude + " " + 
				location.horizontalAccuracy + " " +
				location.timestamp );
			
			// A latitude ranges from -90 (south pole) to 90 (north pole).
			
			// A longitude -180 is the west-most coordinate and 180
			// the east-most
			
			if( ( location.latitude >= LATITUDE_MIN &&
			     location.latitude <= LATITUDE_MAX ) && 
			   ( location.longitude >= LONGITUDE_MIN &&
			    location.longitude <= LONGITUDE_MAX ) )
			{
				// Stored as (latitude, longitude), so x is latitude and y is longitude.
				this.location = new Vector2( location.latitude, location.longitude );
				return true;
			}
			else
			{
				return false;
			}
		}
		
		
		#endregion // Private Methods
	}

}
