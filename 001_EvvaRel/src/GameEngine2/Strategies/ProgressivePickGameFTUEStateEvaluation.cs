using UnityEngine;
using System.Collections;
using GameEngine2.ModelStrategies;
using static GameEngine2.GameEvents;
namespace GameEngine2.Strategies
{
  /// <summary>
  /// Progressive pick game FTUE state evaluation
  /// </summary>
  public class ProgressivePickGameFTUEStateEvaluation : AProgressivePickGameFTUEStateEvaluation
  {
    #region Protected members

    protected IGE2PickGameHelperWritableModel writableModelHelper;

    #endregion Protected members

    #region Getters & Setters

    /// <summary>
    /// Gets/Sets the writable model helper
    /// </summary>
    /// <value>The writable model helper.</value>
    protected IGE2PickGameHelperWritableModel WritableModelHelper { get { return writableModelHelper; } set { writableModelHelper = value; } }

    /// <summary>
    /// Gets/Sets the number of triggered games after which the FTUE is no longer shown
    /// </summary>
    /// <value>The FTUE count.</value>
    public int FTUECount { get; set; }

    #endregion Getters & Setters

    #region AProgressivePickGameFTUEStateEvaluation overrides

    /// <summary>
    /// Init this instance
    /// </summary>
    /// <returns>The init.</returns>
    public override IEnumerator Init ()
    {
      // Until Init runs, WritableModelHelper is null and EvaluateInternal skips the round check.
      WritableModelHelper = new GE2PickGameHelperWritableModel ();
      yield return null;
    }

    /// <summary>
    /// Evaluate the specified stringParams.
    /// </summary>
    /// <param name="stringParams">String parameters.</param>
    public override IEnumerator Evaluate (string[] stringParams)
    {
      if(stringParams.Length > 0)
      {
        // With no parameters, StateTo keeps whatever value it already had.
        StateTo = stringParams[0];
      }

      if(EvaluateInternal())
      {
        // The end-of-FTUE event is dispatched only when the FTUE should be shown.
        GE2GameManager.GetInstance ().Events.DispatchEvent (CoreEvents.PPGEndFTUE, StateTo);
      }

      yield return null;
    }
    #endregion AProgressivePickGameFTUEStateEvaluation overrides

    #region AStateEvaluation overrides

    /// <summary>
    /// Evaluates the AStateEvaluation
    /// </summary>
    /// <returns><c>true</c>, if internal was evaled, <c>false</c> otherwise.</returns>
    public override bool EvaluateInternal()
    {
      // Defaults to true, so that without a helper the decision rests on the FTUE model alone.
      bool showFTUE = true;
      if(WritableModelHelper != null)
      {
        int currentRound = WritableModelHelper.GetCurrentRound ();
        int progressivesHit = WritableModelHelper.GetPicksComplete (currentRound);

        // FTUE shows if its the first round and there are no progressives hit
        showFTUE = ((currentRound == 0) && (progressivesHit == 0));
      }

      // Check if they'll stil get a FTUE
      if(showFTUE)
      {
        // Without this model, the result from the round check stands.
        ProgressivePickGameFTUEModel model = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<ProgressivePickGameFTUEModel>();
        if(model != null)
        {
          // Shown while the prior count is at most FTUECount. With FTUECount 2, counts 0, 1 and 2
          // show it and 3 does not. A null count compares false, so the FTUE shows.
          showFTUE = !(model.PickProgressivesTriggeredBeforeThis > FTUECount);
        }
      }
                
      return showFTUE;
    }

    #endregion AStateEvaluation overrides
  } // ProgressivePickGameFTUEStateEvaluation
}// GameEngine2.Strategies
