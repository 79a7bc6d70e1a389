using Newtonsoft.Json;

namespace DorveRo.Social
{
    /// <summary>
    /// What the game puts in the data field of a Facebook app request: where it was sent from,
    /// what kind of request it is, and the payload (a gift's JSON, say).
    /// </summary>
    public class FBRequestData
    {
        public enum FBAppRequestPlatform
        {
            Unknown,
            Mobile
        }

        public enum FBAppRequestType
        {
            Unknown,
            Gift
        }

        public FBRequestData()
        {
        }

        public FBRequestData(FBAppRequestPlatform platform, FBAppRequestType requestType, string data)
        {
            Platform = platform;
            RequestType = requestType;
            Data = data;
        }

        [JsonProperty]
        public FBAppRequestPlatform Platform { get; set; }

        [JsonProperty]
        public FBAppRequestType RequestType { get; set; }

        [JsonProperty]
        public string Data { get; set; }
    }
}
