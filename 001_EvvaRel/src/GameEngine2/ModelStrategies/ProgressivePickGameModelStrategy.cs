using System;
using System.Text.RegularExpressions;
using GameEngine2;
using Newtonsoft.Json;
namespace GameEngine2.ModelStrategies
{
  /// <summary>
  /// Overall Model for the Progressive Pick Game
  /// </summary>
  public class ProgressivePickGameModelStrategy: AModelStrategy
  {
    #region Serverside Properties
    /// <summary>
    /// Per-level server configuration. The translator keys it as "L1" to "L4", which must equal the
    /// strings in the pick arrays.
    /// </summary>
    public ProgressivePickGameLevelsDefInternal LevelToPerLevel { get; set; }
    /// <summary>
    /// Level names of the player's picks. The translator places these first, before the post-stop
    /// picks.
    /// </summary>
    public string[] PlayerPicks { get; set;}
    public string[] PostStopPicks { get; set; }
    /// <summary>
    /// Display positions of picks already revealed, in pick order. Its length is taken as the
    /// number of completed picks.
    /// </summary>
    public int[] PickDisplayIDs { get; set; }
    public long[] MoneyClaimedIfClaimed { get; set; }

    public string AwardLevel { get; set; }

    #endregion

    //client side Translation
    public override AModelStrategy translateData()
    {
      // All conversion to the generic match-game model happens in the translator.
      return ProgressivePickGameModelTranslator.Translate(this);
    }

    //any additional data processing should go here.
    public override void processData()
    {
      if (AwardLevel != null && AwardLevel != string.Empty)
      {
        // Takes the first run of digits, e.g. "L3" gives 3.
        string num = Regex.Match(AwardLevel, @"\d+").Value;

        int award = 0;

        // With no digits, Match yields an empty string, TryParse fails and ProgressiveWinLevel is
        // left unchanged.
        if (Int32.TryParse(num, out award))
        {
          GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>(
            "ProgressiveWinLevel",
            award);
        }
      }
    }
  } // ProgressivePickGameModelStrategy

  /// <summary>
  /// This is what serverside will be sending.   If you have to process it at all, 
  /// it should be done on the clientside so that we can change odds / levels w/o a server restart
  /// </summary>
  public class ProgressivePickGameLevelsDefInternal
  {
    public ProgressivePickLevelDefInternal L1 { get; set;}
    public ProgressivePickLevelDefInternal L2 { get; set;}
    public ProgressivePickLevelDefInternal L3 { get; set;}
    public ProgressivePickLevelDefInternal L4 { get; set;}
  } // ProgressivePickGameLevelsDefInternal

  /// <summary>
  /// Serverside def
  /// </summary>
  public class ProgressivePickLevelDefInternal
  {
    /// <summary>
    /// The translator reads only the first value. A null or empty array becomes 0, which marks a
    /// progressive award.
    /// </summary>
    public long[] PossibleValue;
    /// <summary>
    /// Null leaves the level without a required match count, so it never counts as a completed set.
    /// </summary>
    public int? PickCount;
  } // ProgressivePickLevelDefInternal

  /// <summary>
  /// Model sent by Oceans server to just get configuration (might have been sent by call to Start)
  /// </summary>
  public class ProgressiveLevelsModelStrategy: AModelStrategy {
    public ProgressivePickGameLevelsDefInternal LevelToPerLevel { get; set; }

    //any additional data processing should go here.  
    public override void processData()
    {
      base.processData ();
    }
  } // ProgressiveLevelsModelStrategy

  /// <summary>
  /// Level2 Model Strategy
  /// </summary>
  public class ProgressivePickGameLevel2ModelStrategy: AModelStrategy 
  {
    public long[] PossibleValue { get; set;}
    public int? PickCount { get; set; }
  } // ProgressivePickGameLevel2ModelStrategy

  /// <summary>
  /// Level3 Model Strategy
  /// </summary>
  public class ProgressivePickGameLevel3ModelStrategy: AModelStrategy 
  {
    public long[] PossibleValue { get; set;}
    public int? PickCount { get; set; }
  } // ProgressivePickGameLevel3ModelStrategy

  /// <summary>
  /// Level4 Model Strategy
  /// </summary>
  public class ProgressivePickGameLevel4ModelStrategy: AModelStrategy 
  {
    public long[] PossibleValue { get; set;}
    public int? PickCount { get; set; }
  } // ProgressivePickGameLevel4ModelStrategy

  /// <summary>
  /// This is our top-level "pick request" DTO for progressive pick games.  
  /// </summary>
  public class PickProgressiveAdvanceRequestDTO
  {
    /// <summary>
    /// "picks" is an array to be sent as representation of the current pick collection
    /// </summary>
    public int[] Picks { get; set; }

    /// <summary>
    /// "Clear" is bool to inform server that the active round has ended
    /// </summary>
    public bool Clear {get;set;}
  } // PickProgressiveAdvanceRequestDTO

  /// <summary>
  /// "PickProgressiveAdvanceResponseDTO" is a simple DTO to represent the
  /// attributes sent back from the server
  /// </summary>
  public class PickProgressiveAdvanceResponseDTO: AModelStrategy
  {
    /// <summary>
    /// When null, ProgressiveWinAmount is not written and keeps its previous value.
    /// </summary>
    public long? ChipsGranted {get;set;}

    /// <summary>
    /// Translate the specified goosePickGameModel.
    /// </summary>
    /// <param name="gooseModel">Goose model.</param>
    public static AModelStrategy Translate (GoosePickGameModelStrategy gooseModel)
    {
      return null;
    }

    /// <summary>
    /// Processes the data.
    /// </summary>
    public override void processData()
    {
      if (ChipsGranted.HasValue)
      {
        GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<long>(
          "ProgressiveWinAmount",
          ChipsGranted.Value);
      }
        
    }
  }//PickProgressiveAdvanceResponseDTO

  /// <summary>
  /// A model to be returned with the current number of times the user has seen FTUE.
  /// </summary>
  public class ProgressivePickGameFTUEModel : AModelStrategy
  {
    /// <summary>
    /// Gets/Sets the number of progressive pick games triggered before this one.
    /// </summary>
    public long? PickProgressivesTriggeredBeforeThis { get; set; }
  }

}//GameEngine2.ModelStrategies
