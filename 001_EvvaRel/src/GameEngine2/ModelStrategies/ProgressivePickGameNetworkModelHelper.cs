namespace GameEngine2.ModelStrategies
{
  /// <summary>
  /// Methods for preparing network request models and packaging up
  /// the response models for the Progressive Pick Game
  /// </summary>
  public class ProgressivePickGameNetworkModelHelper : GE2PickMatchGameNetworkModelHelper
  {
    /// <summary>
    /// Create and prepare the pick request model
    /// </summary>
    /// <returns>The pick request.</returns>
    public override object CreatePickRequest()
    {
      PickProgressiveAdvanceRequestDTO requestModel = new PickProgressiveAdvanceRequestDTO();
      requestModel.Clear = false;

      // Load up our picks, this looks a lot easier, doesn't need to know about rounds
      int maxPicks = 1;
      // Only round 0 is read, because the translated model has a single round.
      GameEngine2.ModelStrategies.PickIndexPair[] picksMade = WritableModelHelper.GetPickHistory (0);
      if (picksMade != null)
      {
        maxPicks += picksMade.Length;
        requestModel.Picks = new int[maxPicks];
        for (int i = 0; i < picksMade.Length; i++)
        {
          // Display positions are sent, not pick indices.
          requestModel.Picks[i] = picksMade[i].DisplayPosition.Value;
        }
      }
      else
      {
        requestModel.Picks = new int[maxPicks];
      }

      // Now add the request pick
      GameEngine2.ModelStrategies.PickIndexPair pendingPick = WritableModelHelper.GetPickRequest();
      if (pendingPick != null)
      {
        requestModel.Picks[maxPicks - 1] = pendingPick.DisplayPosition.Value;
      }
      else
      {
        // With no pending request, the last slot is sent as 0.
        requestModel.Picks[maxPicks - 1] = 0;
      }

      return requestModel;
    }

    /// <summary>
    /// Create and prepare the game complete request model.
    /// Server wants the picks that reset everything
    /// </summary>
    /// <returns>The game complete request.</returns>
    public override object CreateGameCompleteRequest()
    {
      PickProgressiveAdvanceRequestDTO requestModel = new PickProgressiveAdvanceRequestDTO();
      // Clear tells the server the round has ended. Only the history is sent, with no new pick
      // appended.
      requestModel.Clear = true;

      // Load up our pciks
      GameEngine2.ModelStrategies.PickIndexPair[] picksMade = WritableModelHelper.GetPickHistory (0);
      if (picksMade != null)
      {
        requestModel.Picks = new int[picksMade.Length];
        for (int i = 0; i < picksMade.Length; i++)
        {
          requestModel.Picks[i] = picksMade[i].DisplayPosition.Value;
        }
      }
      else
      {
        // An empty array rather than null, so Picks is always set.
        requestModel.Picks = new int[0];
      }

      return requestModel;
    }
  } // ProgressivePickGameNetworkModelHelper
} // GameEngine2.ModelStrategies
