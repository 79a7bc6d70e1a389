/*
 * Reacts to ChallengeCompleted events. It either runs the one-time strip unlock sequence or shows
 * the completed-challenge and next-challenge dialogs. ZoneUnlockCheck reports a newly entered
 * zone; zone 1 triggers a popup plus an unlock flow, both queued on GlobalEventManager's
 * suppression queue at priority 700. Any other result runs the completion coroutine. Static flags
 * persist across instances, so the popup, flow and zone-unlock dialog each run only once per
 * process. AutoDismissCompleteDialog makes the next completion dialog close itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorveRo.Network.Models.Challenges;

public class StripEventHandler : MonoBehaviour
{
	protected GlobalEventManager globalEventManager;
	/// <summary>
	/// GetInstance caches the shared handler here, so every caller reaches the same component.
	/// </summary>
	protected static StripEventHandler instance = null;
	protected bool ShouldAutoDismiss = false;
	/// <summary>
	/// These flags are static, so a new handler instance does not reset them.
	/// </summary>
	static protected bool ShownZoneUnlockOnce = false;
	static protected bool ShownPopupOnce = false;
	static protected bool shownUnlockFlowOnce = false;
	/// <summary>
	/// Reuses a scene object named StripEventHandler, or creates one with the component. If the
	/// found object has no such component, instance stays null and the next call searches again.
	/// </summary>
	public static StripEventHandler GetInstance()
	{
		if (instance == null)
		{
			GameObject stripEventHandler = GameObject.Find("StripEventHandler");
			if (stripEventHandler != null)
			{
				instance = stripEventHandler.GetComponent<StripEventHandler>();
			}
			else
			{
				GameObject newStripEventHandler = new GameObject("StripEventHandler");
				instance = newStripEventHandler.AddComponent<StripEventHandler>();
			}
		}
		return instance;
	}

	static Action fta = null;
	protected virtual void Start ()
	{
		globalEventManager = GlobalEventManager.GetInstance();
		// The handler is subscribed here and removed in OnDestroy, so the event source does not
		// keep a reference to a destroyed component.
		EventManager.ChallengeCompleted += ShowChallengeCompletedDialog;
	}

	protected virtual void OnDestroy()
	{
		EventManager.ChallengeCompleted -= ShowChallengeCompletedDialog;
	}

	/// <summary>
	/// Waits the given real-time seconds, then asks the suppression queue to run its next entry.
	/// </summary>
	protected IEnumerator coWaitBetweenDialogs(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		globalEventManager.CheckSupressQueue();
	}

	/// <summary>
	/// Returns the new zone only when the zones differ, next has zero stars, and no metadata exists
	/// for next.ChallengeId + 1. Otherwise it returns -1. For example, completed in zone 0, next in
	/// zone 1 with 0 stars and no meta for id+1 gives 1.
	/// </summary>
	protected virtual int ZoneUnlockCheck(ChallengeProgress completed, ChallengeProgress next)
	{
		if (completed == null || next == null)
		{
			return -1;
		}

		// if completed challenge in a previous zone,
		if (completed.Zone == next.Zone)
		{
			return -1;
		}
		// and the next challenge isn't completed or played yet
		// and the next challenge doesn't have metadata (i.e. not in backend yet)
		if(next.CompletedStars == 0 && 
		          PlayerProgressManager.GetInstance().GetMetaForChallengeId(next.ChallengeId + 1) == null)
		{
			return next.Zone;
		}
		
		return -1;
	}
	
	protected virtual void ShowChallengeCompletedDialog(ChallengeProgress completed, ChallengeProgress next)
	{
		int zoneUnlocked = ZoneUnlockCheck(completed, next);

		// Only zone 1 runs the unlock sequence. Any other value, including -1 or 2, shows the
		// completion dialogs.
		if ( zoneUnlocked == 1 )
		{
			showStripUnlockedPopup();
			// The first goal's ActionId of next is passed on as the game name to return to.
			showStripUnlockFlow(zoneUnlocked, next.CurrentGoals[0].ActionId);
		} else
		{
			StartCoroutine(coShowChallengeCompletion(completed, next));
		}
	}

	protected IEnumerator coShowChallengeCompletion( DorveRo.Network.Models.Challenges.ChallengeProgress completed, DorveRo.Network.Models.Challenges.ChallengeProgress next )
	{
		// The dialog's dismissed callback sets this flag, which holds the coroutine until the
		// first dialog closes.
		var done = false;
		yield return new WaitForSeconds (0.25f);

		DialogManager.GetInstance().ShowDialogInAssetBundle(
			"main",
					"prefabs/Dialogs/Challenges/StripChallengeDialog",
					delegate(Dialog d)
			{
				StripChallengeDialog stripChallengeDialog = (StripChallengeDialog)d;
				stripChallengeDialog.ShowChallengeDialogWithChallengeMeta(completed, true, true);
				stripChallengeDialog.nextChallenge = next;

				stripChallengeDialog.SetDismissedCallback(() => {
					done = true;
				});
			}
			); 

		// The flag is consumed so only this one completion auto-closes. The wait ends after 2
		// unscaled seconds or on an earlier dismissal, and then every dialog is dismissed.
		if(ShouldAutoDismiss) {
			float elapsed = 0f;
			ShouldAutoDismiss = false;
			
			while (elapsed < 2f) {
				if(done == true) break;
				elapsed += Time.unscaledDeltaTime;
				yield return null;
			}
			DialogManager.GetInstance().DismissAllDialogs();
			done = true;
		}

		while(done == false)
		{
			yield return null;
		}

		yield return new WaitForSeconds(0.1f);

		int bronzeCompleted = 0;
		int silverCompleted = 0;
		int goldCompleted = 0;

		PlayerProgressManager.GetInstance().GetStarsCompleted(out bronzeCompleted, out silverCompleted, out goldCompleted);
		// Finishing the last challenge (id equals ChallengeTotal) with exactly one star shows the
		// unlock text. Otherwise, gold on every challenge shows the completion text.
		if ( completed.ChallengeId == PlayerProgressManager.GetInstance().currentStripState.ChallengeTotal && completed.CompletedStars == 1)
		{
			DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/Challenges/NoMoreChallengesDialog", delegate(Dialog d) {
				NoMoreChallengesDialog d2 = (NoMoreChallengesDialog)d;
				d2.SetDialogTextForUnlock();
				d2.SetDismissedCallback(delegate {
				});
			});
		}
		else if(goldCompleted == PlayerProgressManager.GetInstance().currentStripState.ChallengeTotal)
		{
			DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/Challenges/NoMoreChallengesDialog", delegate(Dialog d) {
				NoMoreChallengesDialog d2 = (NoMoreChallengesDialog)d;
				d2.SetDialogTextForCompletion();
				d2.SetDismissedCallback(delegate {
				});
			});
		}

		// This check is separate from the one above. With a total of 10, completing id 10 at one
		// star while holding 4 golds shows both the no-more-challenges dialog and the
		// next-challenge dialog.
		if(goldCompleted < PlayerProgressManager.GetInstance().currentStripState.ChallengeTotal)
		{
			DialogManager.GetInstance().ShowDialogInAssetBundle(
				"main",
				"prefabs/Dialogs/Challenges/StripChallengeDialog",
				delegate(Dialog d)
				{
					StripChallengeDialog stripChallengeDialog = (StripChallengeDialog)d;
					stripChallengeDialog.ShowChallengeDialogWithChallengeMeta(next, true, false, null, true);

					stripChallengeDialog.SetDismissedCallback(() => {
					});
				}
				);
		}
		yield return null;
	}

	/// <summary>
	/// Runs once per process; later calls log and return. The nodes are prepared before the welcome
	/// dialog appears.
	/// </summary>
	public virtual void ShowZoneUnlock(int zoneUnlocked)
	{	
		if(ShownZoneUnlockOnce)
		{
			Console.WriteLine("Zone already unlocked");
			return;
		}

		EventManager.OnPrepareNodesForZoneUnlock(zoneUnlocked);

		// Both OK and cancel run this callback. It suppresses popups, animates the zone's nodes in
		// and locks the view.
		System.Action<Dialog> okCallback = delegate(Dialog dialog) {
			EventManager.OnSuppressPopup(true);


			string continueText = string.Format("HIGHEST :: {0}, STRIP CHALLENGES :: {1}", PlayerProgressManager.GetInstance().GetHighestChallenge().ChallengeId, PlayerProgressManager.GetInstance().currentChallengeId);
			Console.WriteLine(continueText);

			PlayerProgressManager player = PlayerProgressManager.GetInstance();
			int materAmount = player.currentChallengeId;
			// Nodes animate in only past the first challenge. For example, currentChallengeId 1
			// gives false and 3 gives true.
			bool shouldAnimateIn = materAmount > 1 ? true : false;

			EventManager.OnAnimateChallengeNodesIn(zoneUnlocked, true, shouldAnimateIn);
			EventManager.OnLockView(true);
		};

		if( zoneUnlocked <= 1 )
		{
			DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/Strip/StripWelcomeDialog", 
			                                                    delegate(Dialog d)
				{
					d.shouldPauseGame = false;
					d.SetOkCallback(okCallback);
					d.SetCancelCallback(okCallback);
				});
		}

		// Set even when zoneUnlocked is above 1 and no dialog was shown, so any later call returns
		// early.
		ShownZoneUnlockOnce = true;
	}

	/// <summary>
	/// Queues a 3-second delay and the strip-unlocked dialog, both at priority 700. Passing force
	/// as true queues nothing. The flag it checks is set only by showStripUnlockFlow.
	/// </summary>
	public void showStripUnlockedPopup(bool force=false)
	{
		if(!ShownPopupOnce && !force)
		{
			globalEventManager.AddToSuppresionQueue(() => {
				StartCoroutine(coWaitBetweenDialogs(3f));
			}, 700);
			
			globalEventManager.AddToSuppresionQueue(delegate {
				DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/PreStripTransitionDialog", delegate (Dialog d) {
					// The journey is switched to the strip before the dialog text is set.
					MetaControllers.GetInstance().JourneyController.setCurrentJourney("_journeys/mystrip"); // set journey to Strip here
					d.SetTitle(false, Language.Get("STRIP_UNLOCKED_HEADER", null).ToUpper());
					d.SetMessage(false, Language.Get("STRIP_UNLOCKED_BODY", null), null);
					d.SetDismissedCallback(delegate() {
						globalEventManager.CheckSupressQueue();
					});
					d.SetOnCloseButtonPressedEvent(this.OnCloseButton);
				});
			}, 700);
		}
	}

	/// <summary>
	/// Calls DequePriority with the same 700 used for the queued entries, advances the queue, and
	/// starts the strip unlock on the slots subview when one is present.
	/// </summary>
	private void OnCloseButton(BaseButton button) {
		globalEventManager.DequePriority(700);
		globalEventManager.CheckSupressQueue();
		SubViewController slotsSubView = ViewManager.GetInstance().GetMainController().GetSubview();

		EvvaRel.Framework.SlotsSubView svSlotsSubView = slotsSubView as EvvaRel.Framework.SlotsSubView;
		if (svSlotsSubView != null)
			svSlotsSubView.InitializeStripUnlock();
	}

	/// <summary>
	/// Queues three steps at priority 700: go to the strip if both bundles are cached, otherwise
	/// offer the download; show the zone unlock; raise OnShowFirstChallenge.
	/// </summary>
	public void showStripUnlockFlow(int zoneUnlocked, string returnToGameName, bool force=false)
	{
		if(!ShownPopupOnce && !force)
		{
			globalEventManager.AddToSuppresionQueue(delegate {
				var isStripDownloaded = AssetBundleManager.IsBundleCached("strip") && AssetBundleManager.IsBundleCached("_journeys/mystrip");
				if (isStripDownloaded)
				{
					EventManager.OnSuppressPopup(true);
					EventManager.OnTransitionToStrip();
				}
				else
				{
					DialogManager.GetInstance().ShowDialogInAssetBundle(
						"main", 
						"Prefabs/Dialogs/Strip/DownloadStripDialog");
				}
			}, 700);

			globalEventManager.AddToSuppresionQueue(delegate {
				StripEventHandler.GetInstance().ShowZoneUnlock(zoneUnlocked);
			}, 700);
			
			globalEventManager.AddToSuppresionQueue(delegate {
				EventManager.OnShowFirstChallenge(returnToGameName);
			}, 700);
			
			// Setting this flag also makes later showStripUnlockedPopup calls do nothing.
			ShownPopupOnce = true;

		}
	}

	/// <summary>
	/// The next coShowChallengeCompletion reads this flag and clears it.
	/// </summary>
	public void AutoDismissCompleteDialog() 
	{
		ShouldAutoDismiss = true;
	}

	/// <summary>
	/// Adds TimeManager's DeltaTime each frame until 2 seconds have passed, then raises
	/// OnAutoDismissDialog.
	/// </summary>
	IEnumerator AutoDismissDialog()
	{
		float elapsedTime = 0;
		float duration = 2f;

		while (elapsedTime < duration)
		{
			elapsedTime += TimeManager.GetInstance().DeltaTime;
			yield return null;
		}

		EventManager.OnAutoDismissDialog();
	}
}
