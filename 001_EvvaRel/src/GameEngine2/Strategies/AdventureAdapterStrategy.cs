using GameEngine2;
using GameEngine2.ModelStrategies;
using System;
using System.Collections;
using UnityEngine;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// This class provides all the methods for the game developer to override
	/// to customize the Adventure. Please see the slots implementation for reference.
	/// </summary>
	public class AdventureAdapterStrategy : AAdventureAdapterStrategy
	{
		#region internal implementation

		protected AdventureQuestController adventureController;

		public override IEnumerator Init()
		{
			GenericView genericView = ViewManager.GetInstance ().GetMainController ().GetSubview() as GenericView;
			adventureController = SlotsMetaControllers.GetInstance().AdventureController;

			// The game joins the adventure only if it exists, has time left, is not complete and
			// the controller is in a reliable state; IsInGame marks that it did.
			if (CurrentAdventureActive())
			{
				var adventure = adventureController.CurrentAdventure;
				if (adventure != null && !adventure.IsComplete && adventureController.IsInReliableState)
				{
					yield return StartCoroutine (SlotsMetaControllers.GetInstance ().AdventureController.PrepareAdventureForView (genericView));
					IsInGame = true;
				}
				else
				{
					System.Diagnostics.Trace.TraceWarning("AdventureAdapter not Initialized");
				}
			}
		}

		protected bool prepareCompletionDialog = false;

		public override bool PrepareCompletionDialog
		{
			get
			{
				return prepareCompletionDialog;
			}
			set
			{
				prepareCompletionDialog = value;
			}
		}

		protected bool shouldAccumulate = false;

		public override bool ShouldAccumulate
		{
			get
			{
				return shouldAccumulate;
			}
			set
			{
				shouldAccumulate = value;
			}
		}

		protected bool isInGame = false;

		public override bool IsInGame
		{
			get
			{
				return isInGame;
			}
			set
			{
				isInGame = value;
			}
		}

		#endregion

		#region abstract overrides

		public override AdventureQuest CurrentAdventure()
		{
			if (adventureController != null)
			{
				return adventureController.CurrentAdventure;
			}

			return null;
		}

		public override bool CurrentAdventureActive()
		{
			if (adventureController != null)
			{
				// Time left is cut to whole seconds, so an adventure with less than one second
				// remaining already counts as inactive.
				if (adventureController.CurrentAdventure != null && (int)adventureController.CurrentAdventureTimeLeft().TotalSeconds > 0)
				{
					if (adventureController.IsInReliableState)
					{
						return true;
					}
				}
			}

			return false;
		}

		public override TimeSpan CurrentAdventureTimeLeft()
		{
			return adventureController.CurrentAdventureTimeLeft();
		}

		public override string CurrentAdventureTimeLeftString()
		{
			return adventureController.CurrentAdventureTimeLeftString();
		}

		public override TimeSpan AdventureServerTime()
		{
			return adventureController.ServerTimeDelta;
		}

		public override GameObject GetMilestoneTransitionPrefab()
		{
			return MetaControllers.GetInstance().QuestController.GetMilestoneTransitionPrefab();
		}

		public override void ShowProgressDialog (string key = "")
		{
			if (adventureController.IsInReliableState)
			{
				adventureController.CurrentAdventure.ShowProgressDialog();
			}
		}

		public override void PlayIntroduction()
		{
			if (adventureController.IsInReliableState)
			{
				if (CurrentAdventure() != null && !CurrentAdventure().HasSeenIntroDialog)
				{
					CurrentAdventure().ShowIntroductionDialog();
				}
			}
		}

		public override void PlayNodeCompleteEffect()
		{
			System.Diagnostics.Trace.TraceInformation("Triggering Completion Dialog Close");
		}

		public override void TriggerCollectionElements()
		{
			// ClaimID.Value throws when there is no current adventure or it has no claim ID.
			adventureController.SendClaimToMainView(CurrentAdventure().ClaimID.Value);
			shouldAccumulate = false;
		}

		public override IEnumerator AutoDismissDialog (AdventureQuest currentAdventure)
		{
			float elapsedTime = 0;
			var duration = adventureController.AutoDismissDuration;

			// The auto-dismiss countdown starts only after the credits have been collected.
			while (currentAdventure.CreditsToCollect.HasValue)
			{
				yield return null;
			}

			while (elapsedTime < duration)
			{
				// This counts fixedDeltaTime once per rendered frame, so the real wait depends on
				// frame rate and not only on the duration.
				elapsedTime += Time.fixedDeltaTime;
				yield return null;
			}

			EventManager.OnAutoDismissDialog();
		}

		public override IEnumerator UpdateAdventures()
		{
			CommonModelStrategy commonModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<CommonModelStrategy>(string.Empty, string.Empty, true);
			if ((commonModel != null) && (commonModel.Common != null))
			{
				DorveRo.Network.Models.AdventureCommonDTO adventureCommon = commonModel.Common.AdventureCommon;

				if (CurrentAdventureActive() && null != adventureCommon)
				{
					AdventureQuest adventure = CurrentAdventure();

					if (adventure != null)
					{
						// The spin's AdventureCommon has moved the adventure already (MainView
						// TriggerMetaEvents, as a GE1 spin's meta events do); applied again, its
						// collection would be staged a second time, with a second chip claim.
						// The completion dialog stays pending while credits remain, and is cleared
						// on the first update after they are collected.
						if (adventure.CreditsToCollect != null)
						{
							// This makes sure when transitioning from one node to the next, that all the nodes will be completed before the popup goes 
							PrepareCompletionDialog = true;
						}

						if (adventure.CreditsToCollect == null && PrepareCompletionDialog)
						{
							PrepareCompletionDialog = false;
						}
					}
				}
			}
			yield break;
		}

		#endregion
	}
}
