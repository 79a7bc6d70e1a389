using System.Linq;
using DorveRo.Network.Models.GameEngine;
using UnityEngine;
using DorveRo.Network.Models.Unlockables;
using System;
using GameEngine2.ModelStrategies;
using DorveRo.ZalvaRia.Mobile.Network.DtoExtensions;

namespace GameEngine2
{
	/// <summary>
	/// Keeps the per-line bet as an index into the line-bet unlock values, stored statically and
	/// saved under the "LastBet" player pref.
	/// </summary>
	public class WagerController : AController
	{
		protected static int wagerPerLineIndex;

		public WagerController()
		{
		}
		
		public enum eWagerType
		{
			eNone,
			eBetRefresh,
			eBetIncrease,
			eBetDecrease,
			eBetMax,
			eBetCurrentMax
		}

		protected static int totalLines = 0;


		/// <summary>
		/// Non-enum payloads for ChangeWager fall back to eNone, which still dispatches
		/// ChangeWagerComplete with the unchanged index.
		/// </summary>
		private void OnDispatchEvent(string eventName, object eventData)
		{
			if(eventName == "ChangeWager")
			{
				eWagerType wagerType = eWagerType.eNone;
				if(eventData.GetType() == typeof(eWagerType))
				{
					wagerType = (eWagerType)eventData;
				}

				switch(wagerType)
				{
					case eWagerType.eNone:
					break;

					case eWagerType.eBetRefresh:
						wagerPerLineIndex = PlayerPrefs.GetInt("LastBet", 0);
					break;

					case eWagerType.eBetIncrease:
						// Increase and decrease move one step and only when the new index stays
						// within the unlocked and server-approved range; otherwise the index is
						// left as is.
						if(wagerPerLineIndex + 1 <= GetHighestAchievedValidIndex())
						{
							PlayerPrefs.SetInt("LastBet", ++wagerPerLineIndex);
						}
					break;
					case eWagerType.eBetDecrease:                
						if(wagerPerLineIndex - 1 >= GetLowestValidIndex())
						{
							PlayerPrefs.SetInt("LastBet", --wagerPerLineIndex);
						}
					break;
					case eWagerType.eBetMax:
						wagerPerLineIndex = GetHighestAchievedValidIndex();
						PlayerPrefs.SetInt("LastBet", wagerPerLineIndex);
					break;
					case eWagerType.eBetCurrentMax:
						wagerPerLineIndex = GetLowestAffordableIndex();
						PlayerPrefs.SetInt("LastBet", wagerPerLineIndex);
					break;
				}

				GE2GameManager.GetInstance().Events.OnDispatchEvent("ChangeWagerComplete", wagerPerLineIndex);
			}
			else if(eventName == "ModelReady")
			{
				totalLines = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.NumberOfPaylines;
				wagerPerLineIndex = PlayerPrefs.GetInt("LastBet", 0);
				// A saved index can be out of date after unlocks or server wagers change, so it is
				// clamped and stored back before use.
				wagerPerLineIndex = ValidateWagerPerLineIndex(wagerPerLineIndex);
				PlayerPrefs.SetInt("LastBet", wagerPerLineIndex);
			}
			else if(eventName == "OnDestroy")
			{
				Destroy();
			}
		}


		public void Initialize()
		{
			PSLog.Log("WAGER CONTROLLER : INITIALIZE", false, false);
			// Subscribing here is undone in Destroy; Initialize called twice would add the handler
			// twice.
			GE2GameManager.GetInstance().Events.DispatchEvent += OnDispatchEvent;
			wagerPerLineIndex = PlayerPrefs.GetInt(("LastBet"), 0);
		}

		public override void Destroy()
		{
			// During application quit the manager may already be torn down, so unsubscribing is
			// skipped.
			if(GE2GameManager.isApplicationQuitting == false)
		    {
				GE2GameManager.GetInstance().Events.DispatchEvent -= OnDispatchEvent;
			}
		}


		/// <summary>
		/// Maps an index to one whose bet lies within the server's ValidPaylineWagers range. Values
		/// below the first are raised to it and above the last lowered to it, then the index of
		/// that bet in the unlock list is returned; 0 on any failure. This assumes
		/// ValidPaylineWagers is sorted ascending and that a bet between its ends is accepted
		/// unchanged.
		/// </summary>
		public static int ValidateWagerPerLineIndex(int index)
		{
			Unlockable<int> lineBets = GE2GameManager.GetInstance().GetLineBetUnlocks();

			// Get the current game strategies that exist on the SpinMetaDataModelStrategy.
			SpinMetaDataModelStrategy spinMetaDataModelStrategy = (SpinMetaDataModelStrategy)GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinMetaDataModelStrategy>(string.Empty, string.Empty, true);

			long[] validPaylineWagers = null;

			if(spinMetaDataModelStrategy != null && spinMetaDataModelStrategy.ValidPaylineWagers != null)
			{

				// Negative indexes are treated as 0; indexes past the list end are clamped to
				// the last entry.
				if (index >= lineBets.Values.Count)
				{
					index = lineBets.Values.Count - 1;
				}
				if (index < 0)
				{
					index = 0;
				}

				validPaylineWagers = spinMetaDataModelStrategy.ValidPaylineWagers;


				// Check to see if the value at the index is in the validPaylineWagers array.
				long bet = lineBets.Values[index];

				int validIndex = Array.IndexOf(validPaylineWagers, bet);

				if (validIndex == -1)
				{
					PSLog.LogWarning("WagerController.ValidateWagerPerLineIndex: The line bet value of " + bet + " is not in the ValidPaylineWagers array.", false, false);
				}


				// If the bet value is not in the validPaylineWagers list then we need to
				// find the closest acceptable bet value.
				if(bet < validPaylineWagers[0])
				{
					// Default to the first element of the validPaylineWagers array.
					bet = validPaylineWagers[0];
				}
				else if(bet > validPaylineWagers[validPaylineWagers.Length-1])
				{
					// Default to the last element of the validPaylineWagers array.
					bet = validPaylineWagers[validPaylineWagers.Length-1];
				}

				
				// Get the closest index for the bet.
				index = lineBets.Values.IndexOf((int)bet);


				// If Index is still not found then something has gone really wrong.
				if(index == -1)
				{
					PSLog.LogError("WagerController.ValidateWagerPerLineIndex: The line bet value of " + bet + " is not in the lineBets.Values list.", true, false);
					return 0;
				}

				return index;
			}
			else
			{
				PSLog.LogError("WagerController.ValidateWagerPerLineIndex: could not load information for validPaylineWagers from SpinMetaDataModelStrategy.", true, false);
				return 0;
			}
		}

        // Determine the highest unlocked line bet index.
		public static int GetHighestAchievedValidIndex()
		{
			Unlockable<int> lineBets = GE2GameManager.GetInstance().GetLineBetUnlocks();
			// Stays -1 when no entry needs a higher level than the player has, which means every
			// bet is unlocked. If the first entry is already locked, i - 1 is also -1 and the same
			// fallback applies.
			int highestAchievedIndex = -1;

			int currentLevel = PlayerProgressManager.GetInstance().currentLevel;

			for (int i = 0; i < lineBets.Values.Count; i++)
			{
				if (lineBets.LevelsUnlocked[i] > currentLevel)
				{
					highestAchievedIndex = i - 1;
					break;
				}
			}

			if (highestAchievedIndex == -1)
			{
				highestAchievedIndex = lineBets.Values.Count - 1;
			}

			highestAchievedIndex = ValidateWagerPerLineIndex(highestAchievedIndex);
			return highestAchievedIndex;
		}

		public static int GetLowestValidIndex()
		{
			int index = 0;
			index = ValidateWagerPerLineIndex(index);
			return index;
		}

        // Determine the highest index below the highest unlocked one that the player can wager given their current credits balance.
		public static int GetLowestAffordableIndex()
		{
			Unlockable<int> lineBets = GE2GameManager.GetInstance().GetLineBetUnlocks();
			int index = 0;

			int highestAchievedIndex = GetHighestAchievedValidIndex();
			int totalLines = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.NumberOfPaylines;
			decimal creditsBalance = PlayerProgressManager.GetInstance().creditsBalance;

			while(index + 1 < highestAchievedIndex)
			{
				if(lineBets.Values[index + 1] * totalLines > creditsBalance)
				{
					break;
				}

				index ++;
			}

			if(index > highestAchievedIndex)
			{
				return highestAchievedIndex;
			}
			else
			{
				index = ValidateWagerPerLineIndex(index);
				return index;
			}
		}


        // Gets the wager per line currently set on the WagerController.
		public static int GetCurrentWagerPerLine()
		{
			Unlockable<int> lineBets = GE2GameManager.GetInstance().GetLineBetUnlocks();
			// Assumes wagerPerLineIndex is within range; it is not rechecked here.
			int betPerLine = lineBets.Values[wagerPerLineIndex];
			return betPerLine;
		}

		public static int GetTotalLines()
		{
			return totalLines;
		}
	}
}
