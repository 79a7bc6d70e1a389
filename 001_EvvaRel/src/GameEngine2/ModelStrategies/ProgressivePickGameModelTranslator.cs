/*
 * Converts the server's progressive pick model into a one-round GE2PickMatchGameModelStrategy that
 * the generic pick-match code can use. It first checks that the input is usable, then builds one
 * MatchValues entry for each level L1 to L4, keyed by category name. Next it creates one
 * PickDefinition for each player pick and then for each post-stop pick, in that order. The pick
 * history comes from PickDisplayIDs, and the match history groups those history entries by level
 * string. The round and game match-set counters are raised once for each level whose pick count is
 * reached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
namespace GameEngine2.ModelStrategies
{
  /// <summary>
  /// This is the router for basic translation in progressive pick game.  
  /// You shouldn't need to edit it
  /// </summary>
  public static class ProgressivePickGameModelTranslator
  {
    //this function is what actually does the translation
    public static AModelStrategy Translate(ProgressivePickGameModelStrategy incomingModel)
    {
      // Only one of the two pick arrays needs to be present; an empty array still passes this
      // check. A null model, null level definitions, or both pick arrays null logs the serialized
      // model and returns null.
      if (incomingModel == null ||
        incomingModel.LevelToPerLevel == null ||
        (incomingModel.PostStopPicks == null &&
          incomingModel.PlayerPicks == null))
      {
        string modelText = JsonConvert.SerializeObject (incomingModel);

        Trace.TraceError ("ProgressivePickGameModelTranslator.Translate, unexpected model: " + modelText);
        return null;
      }

      GE2PickMatchGameModelStrategy model = new GE2PickMatchGameModelStrategy();
      model.PickGameInfo = new MatchGameInfo ();
      model.PickGameInfo.GameName = "progressivepickgame";
      model.PickGameInfo.Version = "1.0";

      int totalPicks = 0;

      // For example, 5 post-stop picks and 7 player picks give totalPicks = 12, which sizes both
      // the Picks and PickOrder arrays below.
      totalPicks = (incomingModel.PostStopPicks != null) ? incomingModel.PostStopPicks.Length : 0;
      totalPicks += (incomingModel.PlayerPicks != null) ? incomingModel.PlayerPicks.Length : 0;

      // The completed count starts at 0 and is replaced by the PickDisplayIDs length further down
      // when that array is present.
      model.PickGameInfo.PickCounters = new PickLimitInfo(totalPicks, 0);
      model.PickGameInfo.RoundCounters = new PickLimitInfo(1, 0);
      model.PickGameInfo.CollectCounters = new PickLimitInfo(0, 0);
      model.PickGameInfo.MatchSetCounters = new PickRequiredInfo(1, 0);
      model.PickGameInfo.GameComplete = false;
      model.PickGameInfo.TotalPayout = 0;

      model.PickRounds = new MatchRoundInfo[1];
      model.PickRounds[0] = new MatchRoundInfo ();
      model.PickRounds[0].PickType = PickGameTypes.Match;
      model.PickRounds[0].PickCounters = new PickLimitInfo (totalPicks, 0);
      model.PickRounds[0].CollectCounters = new PickLimitInfo (0, 0);
      model.PickRounds[0].MatchSetCounters = new PickRequiredInfo (1, 0);
      model.PickRounds[0].TotalPayout = 0;

      model.PickRounds[0].Picks = new PickDefinition[totalPicks];
      model.PickRounds[0].PickOrder = new int[totalPicks];
      model.PickRounds[0].DisplayPositions = null;
      model.PickRounds[0].PickHistory = null;
      model.PickRounds[0].MatchHistory = null;
      model.PickRounds[0].MatchInfo = null;

      //set up the levels we need
      Dictionary<string,MatchValues> levels = new Dictionary<string, MatchValues>();
      // For each level, the match value is the first entry of PossibleValue, or 0 when that array
      // is null or empty, and the match count is the server's PickCount, which may be null.
      MatchValues L1 = new MatchValues();
      L1.MatchCategory = "L1";

      if (incomingModel.LevelToPerLevel.L1 != null)
      {
        if (incomingModel.LevelToPerLevel.L1.PossibleValue != null &&
          incomingModel.LevelToPerLevel.L1.PossibleValue.Length > 0)
        {
          L1.MatchValue = incomingModel.LevelToPerLevel.L1.PossibleValue[0];
        } 
        else
        {
          L1.MatchValue = 0;
        }

        L1.MatchCount = incomingModel.LevelToPerLevel.L1.PickCount;
      }
      levels.Add(L1.MatchCategory,L1);

      MatchValues L2 = new MatchValues();
      L2.MatchCategory = "L2";

      if (incomingModel.LevelToPerLevel.L2 != null)
      {
        if (incomingModel.LevelToPerLevel.L2.PossibleValue != null &&
          incomingModel.LevelToPerLevel.L2.PossibleValue.Length > 0)
        {
          L2.MatchValue = incomingModel.LevelToPerLevel.L2.PossibleValue[0];
        } 
        else
        {
          L2.MatchValue = 0;
        }
        L2.MatchCount = incomingModel.LevelToPerLevel.L2.PickCount;
      }
      levels.Add(L2.MatchCategory,L2);

      MatchValues L3 = new MatchValues();
      L3.MatchCategory = "L3";

      if (incomingModel.LevelToPerLevel.L3 != null)
      {
        if (incomingModel.LevelToPerLevel.L3.PossibleValue != null &&
          incomingModel.LevelToPerLevel.L3.PossibleValue.Length > 0)
        {
          L3.MatchValue = incomingModel.LevelToPerLevel.L3.PossibleValue[0];
        } 
        else
        {
          L3.MatchValue = 0;
        }
        L3.MatchCount = incomingModel.LevelToPerLevel.L3.PickCount;
      }
      levels.Add(L3.MatchCategory,L3);

      MatchValues L4 = new MatchValues();
      L4.MatchCategory = "L4";

      // Server doesn't set a pick count for L4, so need to force 3
      L4.MatchCount = 3;
      if (incomingModel.LevelToPerLevel.L4 != null)
      {
        if (incomingModel.LevelToPerLevel.L4.PossibleValue != null &&
          incomingModel.LevelToPerLevel.L4.PossibleValue.Length > 0)
        {
          L4.MatchValue = incomingModel.LevelToPerLevel.L4.PossibleValue[0];
        } 
        else
        {
          L4.MatchValue = 0;
        }

        L4.MatchCount = incomingModel.LevelToPerLevel.L4.PickCount ?? L4.MatchCount;
      }

      levels.Add(L4.MatchCategory,L4);

      model.PickRounds[0].MatchInfo = levels.Values.ToArray ();

      //set up the pick collection ( all picks )
      int currentPick = 0;

      //first, get our collection of level inforamtion.
      for (int i = 0; incomingModel.PlayerPicks != null && i < incomingModel.PlayerPicks.Length; i++)
      {
        // Player picks fill indices 0 to n-1, and post-stop picks continue from n, so one index
        // space covers both arrays.
        model.PickRounds[0].Picks[currentPick] = new PickDefinition ();
        model.PickRounds[0].Picks[currentPick].PickValues = new PickValue[1];
        model.PickRounds[0].Picks[currentPick].PickValues[0] = new PickValue ();
        string levelIn = incomingModel.PlayerPicks[i];
        // Alternate always holds the raw level string. Value and AwardType are set only when that
        // string is one of the four level keys.
        model.PickRounds[0].Picks[currentPick].PickValues[0].Alternate = levelIn;

        if (levels.ContainsKey(levelIn))
        {
          model.PickRounds[0].Picks[currentPick].PickValues[0].Value = levels[levelIn].MatchValue;
          // A zero level value marks the pick as a Progressive award, and any other value marks it
          // as a Chips award. For example, L4 with PossibleValue [0] gives Progressive, while L1
          // with [500] gives Chips with value 500.
          if (levels[levelIn].MatchValue == 0)
          {
            model.PickRounds[0].Picks[currentPick].PickValues[0].AwardType = PickAwardType.Progressive;                        
          }
          else
          {
            model.PickRounds[0].Picks[currentPick].PickValues[0].AwardType = PickAwardType.Chips;
          }
        }
        // The pick order is the identity mapping, so pick i is shown as the i-th pick.
        model.PickRounds[0].PickOrder[currentPick] = currentPick;
        currentPick++;
      }

      // Post-stop picks are built the same way as player picks and continue the same running
      // index.
      for (int i = 0; incomingModel.PostStopPicks != null && i < incomingModel.PostStopPicks.Length; i++)
      {
        model.PickRounds[0].Picks[currentPick] = new PickDefinition ();
        model.PickRounds[0].Picks[currentPick].PickValues = new PickValue[1];
        model.PickRounds[0].Picks[currentPick].PickValues[0] = new PickValue ();
        string levelIn = incomingModel.PostStopPicks[i];
        model.PickRounds[0].Picks[currentPick].PickValues[0].Alternate = levelIn;

        if (levels.ContainsKey(levelIn))
        {
          model.PickRounds[0].Picks[currentPick].PickValues[0].Value = levels[levelIn].MatchValue;
          if (levels[levelIn].MatchValue == 0)
          {
            model.PickRounds[0].Picks[currentPick].PickValues[0].AwardType = PickAwardType.Progressive;
          }
          else
          {
            model.PickRounds[0].Picks[currentPick].PickValues[0].AwardType = PickAwardType.Chips;
          }
        }

        model.PickRounds[0].PickOrder[currentPick] = currentPick;
        currentPick++;
      }
      //next set the pick history
      List<string> uniqueMatchCategories = new List<string> ();

      // Display ID i is paired with pick index i, so display IDs must follow the same
      // player-then-post-stop order. When this array is null, the history stays null and the
      // category list stays empty, so the match-history loop below does nothing.
      if (incomingModel.PickDisplayIDs != null)
      {
        model.PickGameInfo.PickCounters.Complete = incomingModel.PickDisplayIDs.Length;
        model.PickRounds[0].PickCounters.Complete = incomingModel.PickDisplayIDs.Length;

        model.PickRounds[0].PickHistory = new PickIndexPair[incomingModel.PickDisplayIDs.Length];

        for (int i = 0; i < incomingModel.PickDisplayIDs.Length; i++)
        {
          model.PickRounds[0].PickHistory[i] = new PickIndexPair ();
          model.PickRounds[0].PickHistory[i].PickIndex = i;
          model.PickRounds[0].PickHistory[i].DisplayPosition = incomingModel.PickDisplayIDs[i];

          // Categories are collected once each, in the order they first appear in the history.
          if (!uniqueMatchCategories.Contains (model.PickRounds [0].Picks [i].PickValues [0].Alternate))
          {
            uniqueMatchCategories.Add (model.PickRounds [0].Picks [i].PickValues [0].Alternate);
          }
        }
      }

      //finally, set the match history
      List<PickMatch> picksMade = new List<PickMatch> ();

      foreach (string match in uniqueMatchCategories)
      {
        List<PickIndexPair> currentMatches = new List<PickIndexPair> ();

        // All history entries whose pick carries this level string are gathered, which gives how
        // many times that level was picked.
        for (int i = 0; i < model.PickRounds [0].PickHistory.Length; i++)
        {
          if (model.PickRounds [0].Picks [model.PickRounds [0].PickHistory [i].PickIndex.Value].PickValues [0].Alternate == match)
          {
            currentMatches.Add (model.PickRounds [0].PickHistory [i].Copy ());
          }
        }

        PickMatch currentMatch = new PickMatch ();
        currentMatch.Matches = currentMatches.ToArray ();
        // An unknown level string gets a bare MatchValues holding only its category, with no match
        // count, so it can never complete a set.
        currentMatch.MatchInfo = levels.ContainsKey (match) ? levels [match].Copy () : new MatchValues { MatchCategory = match };

        // A set is complete when the number of picks for the level reaches its MatchCount. For
        // example, L4 with MatchCount 3 and three L4 picks adds one to both MatchSetCounters and
        // raises this MatchInfo's count to 4.
        if (currentMatch.MatchInfo.MatchCount != null &&
          currentMatch.Matches.Length >= currentMatch.MatchInfo.MatchCount.Value)
        {
          if (model.PickRounds [0].MatchSetCounters.Complete != null)
          {
            // The counters are raised only when their Complete value is non-null, as it is after
            // the PickRequiredInfo(1, 0) setup above.
            model.PickRounds [0].MatchSetCounters.Complete = model.PickRounds [0].MatchSetCounters.Complete.Value + 1;
          }

          if (model.PickGameInfo.MatchSetCounters.Complete != null)
          {
            model.PickGameInfo.MatchSetCounters.Complete = model.PickGameInfo.MatchSetCounters.Complete.Value + 1;
          }

          if (currentMatch.MatchInfo.MatchCount != null)
          {
            currentMatch.MatchInfo.MatchCount = currentMatch.MatchInfo.MatchCount + 1;
          }
        }

        picksMade.Add (currentMatch);
      }

      // The match history has one PickMatch for each distinct picked level, whether or not its set
      // is complete.
      model.PickRounds[0].MatchHistory = picksMade.ToArray ();
        
      return model;
    }//Translate
  } // ProgressivePickGameModelTranslator

}//GameEngine2.ModelStrategies
