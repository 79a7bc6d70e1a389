/*
 * Base class for progressive jackpot containers: it gives subclasses empty virtual hooks and
 * handles the level lock that they all share. Start subscribes OnUserLevelChange to the user-level
 * event, and OnDestroy removes it. CheckDisplayProgressiveLock creates the lock view when the
 * player is below ProgressiveUnlockLevel. OnUserLevelChange hides that view once a new level
 * reaches the unlock level. ProgressiveUnlockLevel therefore has to be set before the lock check
 * runs.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.Progressive
{
	public class BaseProgressiveContainerController : MonoBehaviour
	{
		protected virtual void OnDestroy()
		{
			// This undoes the subscription made in Start; an override of either method that skips
			// base leaves the handler out of balance.
			EventManager.UpdatedUserLevel -= new EventManager.UpdatedUserLevelHandler(this.OnUserLevelChange);
		}

		protected virtual void showHelpDialog(BaseButton baseBtn)
		{
		}

		public virtual IEnumerator initilize(ProgressiveDataElement dataModel, bool evaluateProgressive = false)
		{
			yield return null;
			yield break;
		}

		public virtual IEnumerator fadeAllWarningDialogs()
		{
			yield return null;
			yield break;
		}

		public int ProgressiveUnlockLevel { get; set; }

		protected virtual void Start()
		{
			EventManager.UpdatedUserLevel += new EventManager.UpdatedUserLevelHandler(this.OnUserLevelChange);
		}

		protected void OnUserLevelChange(int newLevel)
		{
			// Uses >=, so with an unlock level of 10, reaching level 10 hides the lock. It only
			// hides the instance, never destroys it and never shows it again.
			if (newLevel >= this.ProgressiveUnlockLevel)
			{
				this.ShowLevelLock(false);
			}
		}

		protected void CheckDisplayProgressiveLock()
		{
			// A lock appears only when the player is below the unlock level and a lock prefab is
			// assigned; otherwise no instance exists and ShowLevelLock does nothing.
			if (PlayerProgressManager.GetInstance().currentLevel < this.ProgressiveUnlockLevel && this.progressiveLevelLockUI != null)
			{
				this.progrLevelLockInstance = UnityEngine.Object.Instantiate<GameObject>(this.progressiveLevelLockUI);
				if (this.progrLevelLockInstance != null)
				{
					ProgressiveLockView lockView = this.progrLevelLockInstance.GetComponent<ProgressiveLockView>();
					if (lockView != null)
					{
						// Passes the unlock level, the lock anchor and a z offset of -50 to the
						// lock view.
						lockView.Initialize(this.ProgressiveUnlockLevel, this.levelLockPos, new Vector3(0f, 0f, -50f));
					}
					this.ShowLevelLock(true);
				}
			}
		}

		protected void ShowLevelLock(bool show)
		{
			// Does nothing until CheckDisplayProgressiveLock has created an instance.
			if (this.progrLevelLockInstance != null)
			{
				this.progrLevelLockInstance.SetActive(show);
			}
		}

		public virtual void evaluateProgressiveState(bool showFlyouts = true)
		{
		}

		public virtual void dismissAllWarningDialogs()
		{
		}

		public virtual void showContainer()
		{
		}

		public virtual void hideContainer()
		{
		}

		public virtual void showWinCelebration(long Amount, int Level = -1)
		{
		}

		public virtual void onWinCelebrationComplete()
		{
		}

		public virtual void onWinCelebrationStart()
		{
		}

		public virtual void setIsBetMaxEnabled(bool isEnabled)
		{
		}

		public virtual void hideWinCelebration()
		{
		}

		public virtual void playRemoteWinnerAnimation(string facebookId, long Amount)
		{
		}

		[SerializeField]
		protected GameObject logoGo;

		[SerializeField]
		protected ScalingButton helpDialogButton;

		[SerializeField]
		protected GameObject progressiveLevelLockUI;

		[SerializeField]
		protected Transform levelLockPos;

		/// <summary>
		/// Delay in seconds that subclasses wait before hiding or fading.
		/// </summary>
		[SerializeField]
		protected float HidingWait = 0.5f;

		protected string gameId;

		protected ProgressiveWinCelebration WinCelebrationInst;

		/// <summary>
		/// The lock view created by CheckDisplayProgressiveLock, toggled by ShowLevelLock.
		/// </summary>
		protected GameObject progrLevelLockInstance;
	}
}
