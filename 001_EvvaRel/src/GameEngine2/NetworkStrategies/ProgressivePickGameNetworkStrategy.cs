namespace GameEngine2.NetworkStrategies
{
  /// <summary>
  /// This class is used to communicate with the server
  /// as a simple stop/collect style pick game.
  /// </summary>
  class ProgressivePickGameNetworkStrategy: GE2PickGameNetworkStrategy
  {
    protected override void DoStart()
    {
      base.DoStart ();

      // Set after base.DoStart so these values replace anything the base assigns. Picks go to the
      // no-claim endpoint, and game completion goes to the claim endpoint.
      PickRequestEndpoint = "PickProgressiveNoClaimAdvance";
      GameCompleteRequestEndpoint = "PickProgressiveClaimAdvance";      
      NetworkModelHelper = new ModelStrategies.ProgressivePickGameNetworkModelHelper ();
      // Init is called before the helper is used for any request.
      NetworkModelHelper.Init();
    }
  }//ProgressivePickGameNetworkStrategy
}
