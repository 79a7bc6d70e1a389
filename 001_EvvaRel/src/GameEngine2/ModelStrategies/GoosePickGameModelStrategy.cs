/*
 * Converts the Golden Goose egg-pick data into a generic one-round pick game, and accumulates
 * free-spin egg money into the payout totals. Translate lays out PlayerPicks first and
 * PostStopPicks after them in one Picks array. Each pick is classed as Chips, Multiplier or
 * Collect from the first non-empty field. PickDisplayIDs then marks how many of those picks are
 * already revealed and where they are displayed, and counts the revealed collects.
 * GooseFreeSpinsEggValuesModelStrategy adds its first egg value to both EggMoneyTotalPayout and
 * TotalPayout in the writable model.
 */
using System;

using GameEngine2;
using GameEngine2.ModelStrategies;
using Newtonsoft.Json;

using System.Diagnostics;

namespace GameEngine2.ModelStrategies
{
	public class GoosePickGameModelStrategy : AModelStrategy
	{
		/// <summary>
		/// These player picks come first in the translated Picks array, and their Accum values feed
		/// the egg rollup text.
		/// </summary>
		public GoosePickObjectDTO[] PlayerPicks;
		public GoosePickObjectDTO[] PostStopPicks;
		public int? FreeSpinCount { get; set; }
		public long? SymbolAward { get; set; }
		/// <summary>
		/// Holds the display position of each already-revealed pick, in pick order.
		/// </summary>
		public int[] PickDisplayIDs;
		
		public override AModelStrategy translateData()
		{
			return GoosePickGameModelTranslator.Translate (this);
		}
	}

	public class GoosePickObjectDTO
	{
		public int[] Multiplier { get; set; }
		public long[] Chips { get; set; }
		public long? Accum { get; set; }
	}

	public class GoosePickGamePickRequestDTO
	{
		public int[] Picks { get; set; }
	}

	public class EggValueModelStrategy : AModelStrategy
	{
		public long? SymbolAward { get;set; }
	}

	public class GooseFreeSpinsEggValuesModelStrategy : AModelStrategy
	{
		public long[] EggMoneyAndCount { get; set; }

		public override void processData()
		{
			// Example: EggMoneyTotalPayout 0 and TotalPayout 1000 with EggMoneyAndCount {500, ...}
			// give 500 and 1500. Only element 0 is added, and nothing changes when the array is
			// null or empty.
			long EggMoneyTotalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("EggMoneyTotalPayout", 0L);

			if (EggMoneyAndCount != null && EggMoneyAndCount.Length > 0)
			{
				EggMoneyTotalPayout += EggMoneyAndCount[0];
				GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement("EggMoneyTotalPayout", EggMoneyTotalPayout);

		        var totalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0L);
		        GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement("TotalPayout", totalPayout + EggMoneyAndCount[0]);
			}
		}
	}
	
	// Given the GooseEgg class, return a GE2PickGameModelStrategy object with equivalent pick game representation
	public static class GoosePickGameModelTranslator
	{
		public static AModelStrategy Translate(GoosePickGameModelStrategy gooseModel)
		{
			// Only the case where both pick arrays are null is rejected; a single null array is
			// treated as having no picks.
			if ((gooseModel == null) ||
			    ((gooseModel.PostStopPicks == null) && (gooseModel.PlayerPicks == null)))
			{
				// Serializing a null model yields the text "null", so the trace still records what
				// arrived.
				var json = JsonConvert.SerializeObject(gooseModel);
				Trace.TraceError ("GoosePickGameModelTranslator.Translate, unexpected model: " + json);
				return null;
			}

			// Initialize game model
			GE2PickGameModelStrategy pickModel = new GE2PickGameModelStrategy();
			pickModel.PickGameInfo = new PickGameInfo();
			pickModel.PickGameInfo.GameName = "goldengoosepick";
			pickModel.PickGameInfo.Version = "1.0";
			int numberOfPicks = 0;
			// Example: 3 player picks and 2 post-stop picks give 5 picks. The game and round pick
			// counters are then created with 5.
			numberOfPicks = (gooseModel.PostStopPicks != null) ? gooseModel.PostStopPicks.Length : 0;
			numberOfPicks += (gooseModel.PlayerPicks != null) ? gooseModel.PlayerPicks.Length : 0;
			pickModel.PickGameInfo.PickCounters = new PickLimitInfo(numberOfPicks, 0);
			pickModel.PickGameInfo.RoundCounters = new PickLimitInfo(1, 0);
			pickModel.PickGameInfo.CollectCounters = new PickLimitInfo(1, 0);
			pickModel.PickGameInfo.GameComplete = false;
			// SymbolAward is copied as the total payout of both the game and its single round.
			pickModel.PickGameInfo.TotalPayout = gooseModel.SymbolAward;

			// Initialize round info - golden gooose is only one round
			pickModel.PickRounds = new PickRoundInfo[1];
			pickModel.PickRounds[0] = new PickRoundInfo();
			pickModel.PickRounds[0].PickType = PickGameTypes.Pick;
			pickModel.PickRounds[0].PickCounters = new PickLimitInfo(numberOfPicks, 0);
			pickModel.PickRounds[0].CollectCounters = new PickLimitInfo(1, 0);
			pickModel.PickRounds[0].TotalPayout = gooseModel.SymbolAward;

			// Setup picks and pick order
			pickModel.PickRounds[0].Picks = new PickDefinition[numberOfPicks];
			pickModel.PickRounds[0].PickOrder = new int[numberOfPicks];
			pickModel.PickRounds[0].DisplayPositions = null;
			pickModel.PickRounds[0].PickHistory = null;
			int currentIndex = 0;
			// The null check sits in the loop condition, so a missing PlayerPicks array simply
			// adds no picks.
			for (int i=0; (gooseModel.PlayerPicks != null) && (i<gooseModel.PlayerPicks.Length); i++)
			{
				pickModel.PickRounds[0].Picks[currentIndex] = new PickDefinition();
				pickModel.PickRounds[0].Picks[currentIndex].PickValues = new PickValue[1];
				pickModel.PickRounds[0].Picks[currentIndex].PickValues[0] = new PickValue();
				// Chips win over Multiplier. Only the first element of either array is used.
				if ((gooseModel.PlayerPicks[i].Chips != null) && (gooseModel.PlayerPicks[i].Chips.Length > 0))
				{
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].AwardType = PickAwardType.Chips;
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].Value = gooseModel.PlayerPicks[i].Chips[0];
				}
				else if ((gooseModel.PlayerPicks[i].Multiplier != null) && (gooseModel.PlayerPicks[i].Multiplier.Length > 0))
				{
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].AwardType = PickAwardType.Multiplier;
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].Value = gooseModel.PlayerPicks[i].Multiplier[0];
					// Example: Multiplier {3} gives Value 3 and the label "3x".
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].Alternate = gooseModel.PlayerPicks[i].Multiplier[0] + "x";
				}
				else
				{
					// A pick with neither chips nor a multiplier becomes a Collect worth 1 with a
					// two-line label.
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].AwardType = PickAwardType.Collect;
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].Value = 1L;
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].Alternate = "START\nBONUS";
				}
				pickModel.PickRounds[0].PickOrder[currentIndex] = currentIndex;
				currentIndex++;
			}
			
			// Post-stop picks continue from currentIndex. In the 3 + 2 example they take indexes 3
			// and 4, after all player picks.
			for (int i=0; (gooseModel.PostStopPicks != null) && (i<gooseModel.PostStopPicks.Length); i++)
			{
				pickModel.PickRounds[0].Picks[currentIndex] = new PickDefinition();
				pickModel.PickRounds[0].Picks[currentIndex].PickValues = new PickValue[1];
				pickModel.PickRounds[0].Picks[currentIndex].PickValues[0] = new PickValue();
				if ((gooseModel.PostStopPicks[i].Chips != null) && (gooseModel.PostStopPicks[i].Chips.Length > 0))
				{
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].AwardType = PickAwardType.Chips;
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].Value = gooseModel.PostStopPicks[i].Chips[0];
				}
				else if ((gooseModel.PostStopPicks[i].Multiplier != null) && (gooseModel.PostStopPicks[i].Multiplier.Length > 0))
				{
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].AwardType = PickAwardType.Multiplier;
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].Value = gooseModel.PostStopPicks[i].Multiplier[0];
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].Alternate = gooseModel.PostStopPicks[i].Multiplier[0] + "x";
				}
				else
				{
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].AwardType = PickAwardType.Collect;
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].Value = 1L;
					pickModel.PickRounds[0].Picks[currentIndex].PickValues[0].Alternate = "START\nBONUS";
				}
				pickModel.PickRounds[0].PickOrder[currentIndex] = currentIndex;
				currentIndex++;
			}
			
			// Without display IDs no history is built, and the completed counters are left as
			// constructed.
			if (gooseModel.PickDisplayIDs != null)
			{
				// The number of display IDs is taken as the count of completed picks, at both game
				// and round level.
				pickModel.PickGameInfo.PickCounters.Complete = gooseModel.PickDisplayIDs.Length;
				pickModel.PickRounds[0].PickCounters.Complete = gooseModel.PickDisplayIDs.Length;
				
				pickModel.PickRounds[0].PickHistory = new PickIndexPair[gooseModel.PickDisplayIDs.Length];
				for (int i=0; i<gooseModel.PickDisplayIDs.Length; i++)
				{
					pickModel.PickRounds[0].PickHistory[i] = new PickIndexPair();
					pickModel.PickRounds[0].PickHistory[i].PickIndex = i;
					// History entry i pairs pick i of the Picks array with the display slot
					// PickDisplayIDs[i]. Example: IDs {7,2} mean pick 0 was shown at slot 7 and
					// pick 1 at slot 2.
					pickModel.PickRounds[0].PickHistory[i].DisplayPosition = gooseModel.PickDisplayIDs[i];
					
					// Each revealed Collect pick raises both collect counters by one, which the
					// banner text compares with the collect limit.
					if (pickModel.PickRounds[0].Picks[i].PickValues[0].AwardType == PickAwardType.Collect)
					{
						int? totalCollects = pickModel.PickGameInfo.CollectCounters.Complete;
						// A counter whose Complete is null is left null rather than started at 1.
						if (totalCollects != null)
						{
							pickModel.PickGameInfo.CollectCounters.Complete = totalCollects.Value + 1;
						}
						
						int? roundCollects = pickModel.PickRounds[0].CollectCounters.Complete;
						if (roundCollects != null)
						{
							pickModel.PickRounds[0].CollectCounters.Complete = roundCollects.Value + 1;
						}
					}
				}
			}
			
			return pickModel;
		}
	}
}
