using UnityEngine;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;
using System.Collections.Generic;
using System.Linq;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// This class extends the base stepper for bet per line functionality.
	/// The valid values come from the line bet unlocks, and the up button
	/// is locked for bets the player's level has not unlocked yet.
	/// </summary>
	public class BetPerLineStepperStrategy : StepperStrategy
	{
		protected List<MetaInfoUnlock> lineBets;
		protected Tooltip tooltip;
		protected Vector3 tooltipOffset = new Vector3(0f, 10f, -10f);
		
		public BetPerLineStepperStrategy ()
		{
		}
		
		public override void Init()
		{
			lineBets = GE2GameManager.GetInstance().GetLineBetUnlocks();

			SpinMetaDataModelStrategy modelStrategy = GE2GameManager.GetInstance().GameModel
														.ComponentModel.getModel<SpinMetaDataModelStrategy>(string.Empty, string.Empty, true);
			if(modelStrategy != null)
			{
				if (modelStrategy.ValidPaylineWagers != null)
				{
					long[] validPaylineWagers = modelStrategy.ValidPaylineWagers;
					
					// Casting to int truncates any bet value above int.MaxValue.
					ValidValues = new int[ lineBets.Count ];
					int index = 0;
					
					foreach(MetaInfoUnlock lineBet in lineBets)
					{
						ValidValues[index] = (int) lineBet.value;
						index++;
					}
					
					// Min and max are taken from the first and last server wager, so that array
					// must be in ascending order and non-empty. A wager with no match leaves the
					// old index.
					int paylineWagersIndex = System.Array.IndexOf(ValidValues, (int) validPaylineWagers[0]);
					if(paylineWagersIndex == -1)
					{
						System.Diagnostics.Trace.TraceWarning("BetPerLineStepperStrategy.Init: The lowest ValidPaylineWagers value of " + validPaylineWagers[0] + "is not a valid value in the line bets.");
					}
					else
					{
						MinimumValueIndex = paylineWagersIndex;
					}
					
					paylineWagersIndex = System.Array.IndexOf(ValidValues, (int) validPaylineWagers[validPaylineWagers.Length -1]);
					if(paylineWagersIndex == -1)
					{
						System.Diagnostics.Trace.TraceWarning("BetPerLineStepperStrategy.Init: The highest ValidPaylineWagers value of " + validPaylineWagers[validPaylineWagers.Length -1] + "is not a valid value in the line bets.");
					}
					else
					{
						MaximumValueIndex = paylineWagersIndex;
					}
				}
			}

			// base.Init sets the index to the minimum. The saved bet then overrides it through the
			// clamping setter.
			base.Init();

			int betIndex = PlayerPrefs.GetInt("LastBet", 0);
			CurrentValueIndex = betIndex;
			// A stored index changed by clamping is saved back, so the next session starts in
			// range.
			if (CurrentValueIndex != betIndex)
			{
				PlayerPrefs.SetInt("LastBet", CurrentValueIndex);
			}

			// Init
			initUpButtonLock();

			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.CHANGE_WAGER, WagerController.eWagerType.eBetRefresh);
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.CHANGE_WAGER_COMPLETE, new EventDelegate(Handle_CHANGE_WAGER_COMPLETE));

			EventManager.LevelUpStart += OnLevelUpStart;		
		}

		public void OnDestroy()
		{			
			if(GE2GameManager.isApplicationQuitting == false)
			{
				GE2GameManager.GetInstance().Events.UnRegisterAll(this);
				EventManager.LevelUpStart -= OnLevelUpStart;
			}
		}
		
		#region Event Handling
		
		protected void Handle_CHANGE_WAGER_COMPLETE( object eventData )
		{
			// parse the eventData
			int newBetIndex = -1;
			// Non-int payloads are ignored. A null payload throws here.
			if(eventData.GetType() == typeof(int))
			{
				newBetIndex = (int) eventData;
			}
			
			if(newBetIndex >= 0)
			{
				CurrentValueIndex = newBetIndex;
				initUpButtonLock();
			}
		}
		
		#endregion

		protected void initUpButtonLock()
		{
			// Index is at or past the end of the array
			if (CurrentValueIndex >= ValidValues.Length - 1)
			{
				UpButtonLocked = true;
			}
			// Index less than the end, check the level vs the maximum level a player at that level can get
			else
			{
				UpButtonLocked = (CurrentValueIndex >= getMaxBetIndexByLevel());
			}
		}

		/// <summary>
		/// Returns the last index whose unlock level is at or below the player's level. Unlock
		/// levels 1, 5, 10 at level 6 give 1. If the first entry is above the level, it returns -1.
		/// </summary>
		protected int getMaxBetIndexByLevel()
		{
			int currentLevel = PlayerProgressManager.GetInstance().currentLevel;
			for (int i = 0; i < lineBets.Count; i ++)
			{
				if (lineBets[i].level > currentLevel)
				{
					return i - 1;
				}
			}
			return lineBets.Count - 1;
		}

		private int getNextUnlockLevel()
		{
			int currentLevelIndex = getMaxBetIndexByLevel();
			if (currentLevelIndex < lineBets.Count - 1)
			{
				return lineBets[currentLevelIndex + 1].level;
			}
			// Returns 0 when every bet is already unlocked.
			return 0;
		}

		#region Public Overrides
		
		/// <summary>
		/// Handles when the up button is pressed.
		/// </summary>
		public override void UpButtonPressed()
		{
			base.UpButtonPressed();
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.CHANGE_WAGER, WagerController.eWagerType.eBetIncrease);
		}

		/// <summary>
		/// Handles when the locked up button is pressed.
		/// </summary>
		public override void LockedUpButtonPressed()
		{
			int nextUnlockLevel = getNextUnlockLevel();

			// The same locked press toggles the tooltip: it shows if hidden and hides if showing.
			System.Action<Tooltip> postCreateAction = (tooltip) =>
			{
				if (!tooltip.showing)
				{
					// WARNING: Tweening in update can cause the tolltip to spaz out
					tooltip.Show("UNLOCKS AT LEVEL " + nextUnlockLevel, 0, 2, null);
				}
				else
				{
					tooltip.Hide(true); // WARNING: Tweening in update can cause the tolltip to spaz out
				}
			};

			if (this.tooltip == null)
			{
				// Tooltip creation completes through a callback, so the field is set only then.
				Tooltip.Create (UpButton.UIElement.gameObject, TooltipOffset, delegate(Tooltip tooltip)
				{
					this.tooltip = tooltip;
					postCreateAction(this.tooltip);
				});
			}
			else
			{
				postCreateAction(this.tooltip);
			}

		}
		
		/// <summary>
		/// Handles when the down button is pressed.
		/// </summary>
		public override void DownButtonPressed()
		{
			base.DownButtonPressed();
			
			//Close tooltip
			if (tooltip != null && tooltip.showing)
			{
				tooltip.Hide(true);
			}
			
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.CHANGE_WAGER, WagerController.eWagerType.eBetDecrease);
		}

		/// <summary>
		/// Event called when a level up animation is starting
		/// </summary>
		public void OnLevelUpStart(int newLevel, decimal chipAmount, decimal loyaltyAmount)
		{
			initUpButtonLock();
		}

		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// Sets the index through the base class, then updates the up button lock.
		/// </summary>
		public override int CurrentValueIndex {  
			get { return base.CurrentValueIndex; }
			set { 
				// The base setter can run before lineBets is loaded, but initUpButtonLock needs
				// ValidValues and lineBets.
				base.CurrentValueIndex = value;
				initUpButtonLock();
			}
		}

		public Vector3 TooltipOffset {
			get {
				return tooltipOffset;
			}
			set {
				tooltipOffset = value;
			}
		}
		
		#endregion
	}
}
