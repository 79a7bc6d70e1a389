using System.Collections;
using UnityEngine;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// This class is located in <b>framework</b> and is an <b>Adapter</b> for the Analytics (Flurry and Leanplum). 
	/// </summary>
	/// <remarks>
	/// This class contains a series of abstract methods that the game developer will <b>override</b>
	/// in their <b>project specific</b> implementation located in <b>module</b>.  This allows for
	/// simple project configuration into the framework.
	/// USE: Extend your new class or prefab specific prefab script with this class and override the
	/// abstract methods. Please see AnalyticsAdpater in slots for reference.
	/// </remarks>
	public abstract class AAnalyticsAdapterStrategy : AViewStrategy
    {
        #region public member declarations

        /// <summary>
        /// Gets or sets the progress adpater controller component.
        /// </summary>
        /// <value>The progress adpater controller.</value>
        public virtual AProgressiveAdapterStrategy ProgressiveAdapterStrategy {get; set;}

        #endregion

        #region Analytics API

		/// <summary>
		/// Initialize the Analytics Adapter
		/// </summary>
		public abstract IEnumerator Init ();

		/// <summary>
		/// Passes the event data to Analytics
		/// </summary>
		/// <param name="eventData">Event Data</param>
		public abstract void LogEventWithParameters(AnalyticsEventData eventData);

		/// <summary>
		/// Logs the manual spin.
		/// </summary>
		public abstract void LogManualSpin();

		/// <summary>
		/// Logs the end of a manual spin.
		/// </summary>
		public abstract void LogStopSpin ();

		/// <summary>
		/// Logs selecting the auto spin.
		/// </summary>
		public abstract void LogAutoSpinSelect(int value);

		/// <summary>
		/// Logs the auto spin.
		/// </summary>
		public abstract void LogAutoSpin();

		/// <summary>
		/// Logs the free spin.
		/// </summary>
		public abstract void LogFreeSpin();

		/// <summary>
		/// Logs the spin result.
		/// </summary>
		public abstract void LogSpinResult();

		/// <summary>
		/// Logs the challenge rondel.
		/// </summary>
		public abstract void LogChallengeRondelClick();

		/// <summary>
		/// Logs the game loyalty award.
		/// </summary>
		/// <param name="value">Value.</param>
		public abstract void LogGameLoyaltyAward(int value);

		#endregion
	}
}
