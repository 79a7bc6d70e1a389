using GameEngine2;
using System;
using System.Collections;
using UnityEngine;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// This class is located in <b>framework</b> and is an <b>Adapter</b> for the AdventureQuest Logic. 
	/// </summary>
	/// <remarks>
	/// This class contains a series of abstract methods that the game developer will <b>override</b>
	/// in their <b>project specific</b> implementation located in <b>module</b>.  This allows for
	/// simple project configuration into the framework.
	/// USE: Extend your new class or prefab specific prefab script with this class and override the 
	/// abstract methods. Please see AdventureAdpater in slots for reference.
	/// </remarks>
	public abstract class AAdventureAdapterStrategy : AViewStrategy
	{

        #region abstract helpers
        
        /// <summary>
        /// Game-specific bridge between a slot game and the current timed adventure quest.
        /// </summary>
        public abstract AdventureQuest CurrentAdventure();

		public abstract bool CurrentAdventureActive();

		public abstract TimeSpan CurrentAdventureTimeLeft();

		public abstract string CurrentAdventureTimeLeftString();

		public abstract TimeSpan AdventureServerTime();

		public abstract GameObject GetMilestoneTransitionPrefab();

		public abstract void ShowProgressDialog (string key = "");

		public abstract void PlayIntroduction();

		public abstract void PlayNodeCompleteEffect();

		public abstract void TriggerCollectionElements();

		public abstract IEnumerator Init();

		public abstract IEnumerator AutoDismissDialog (AdventureQuest currentAdventure);

		public abstract IEnumerator UpdateAdventures();

		public virtual int CurrentAdventureAccumulation { get; set; }


		public virtual bool PrepareCompletionDialog { get; set; }
		public virtual bool ShouldAccumulate { get; set; }
		public virtual bool IsInGame { get; set; }

        #endregion
	}
}
