namespace GameEngine2.NetworkStrategies {
    using System.Collections;
    using GameEngine2.ModelStrategies;
    using DorveRo.Network;

    /// <summary>
    /// Strategy class used to handle network interactions for Goose.
    /// Inherits logic and control for send/receive for pick requests from GE2PickGameNetworkStrategy.
    /// Overrides logic for sending game complete request as is different for Goose.
    /// </summary>
    internal class GoosePickGameNetworkStrategy : GE2PickGameNetworkStrategy {

        public GoosePickGameNetworkStrategy() {
        }

        /// <summary>
        /// Perform initialization for this Strategy
        /// Override required to add override to get the correct pick request and game complete request endpoint.
        /// Sets up required NetworkModelHelper.
        /// </summary>
        protected override void DoStart() {
            // These endpoint names are resolved through GetPath when requests are built, so they
            // must be set before any request is sent.
            this.PickRequestEndpoint = "PickAdvance";
            this.GameCompleteRequestEndpoint = "PickGameClear";
            this.NetworkModelHelper = new GameEngine2.ModelStrategies.GoosePickGameNetworkModelHelper();
            // Init runs here so the helper is ready before the inherited pick request logic uses
            // it.
            this.NetworkModelHelper.Init();
        }

        /// <summary>
        /// Send the game complete request.
        /// </summary>
        /// <param name="stringParams">Array of string parameters.</param>
        public override IEnumerator SendGameCompleteRequest(string[] stringParams) {
            // The game complete request is a bare POST with no body, unlike the pick request,
            // which carries the DTO.
            yield return this.StartCoroutine(Singleton<INetworkManager, NetworkManager>.Instance.PerformRequest(
                () => {
                    var endPointUri = this.GetPath(this.GameCompleteRequestEndpoint);

                    var builder = RequestBuilder.Post(endPointUri);

                    return new GE2Transaction<object>(builder, DotNetMobileServer.GetInstance().RecoverForSlotGameAction);
                },
                (transaction) => {
                    // OnSuccess runs before OnGameCompleteRequestSuccess, so the response is
                    // handled before completion listeners react.
                    this.OnSuccess("SendGameCompleteRequest", transaction as GE2Transaction);
                    OnGameCompleteRequestSuccess();
                },
                (transaction) => {
                    this.OnFailure("SendGameCompleteRequest");
                    // Returning false from the failure callback is passed back to PerformRequest;
                    // its meaning is decided there.
                    return false;
                },
                true,
                true));
        }


    }
}
