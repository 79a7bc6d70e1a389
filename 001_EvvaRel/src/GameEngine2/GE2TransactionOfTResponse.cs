namespace GameEngine2
{
    /// <summary>
    /// Success adds the JSON check and the one-time model deserialization to the base network
    /// success; short-circuiting means no deserialization happens on a failed request.
    /// </summary>
    public sealed class GE2Transaction<TResponse> : GE2Transaction 
        where TResponse : new()
    {
        public GE2Transaction(DorveRo.Network.RequestBuilder request,
            CustomRecoveryDelegate customRecovery = null) : base(request, customRecovery)
        {
        }

        TResponse response;
        public TResponse Response
        {
            get
            {
                // Response is therefore null or default for reference types, and the getter
                // retries on every call.
                if (response == null)
                {
                    response = GetResponse<TResponse>();
                }
                return response;
            }
        }

        /// <summary>
        /// Convenient override of Success for our version. We need to do a local processing step before we can call anything on this.
        /// The actual network step success is determined off processResponse()
        /// </summary>
        public override bool Success { get { return base.Success && IsResponseJson() && processResponse(); } }
    }
}
