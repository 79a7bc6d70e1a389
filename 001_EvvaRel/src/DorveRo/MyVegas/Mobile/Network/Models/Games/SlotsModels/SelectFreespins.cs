using DorveRo.Network;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
    /// <summary>
    /// Used to announce the player's freespin game selection back to the server.
    /// </summary>
    public class SelectFreespins : IJsonSerializable
    {
        /// <summary>
        /// Selection may be null and is sent as given.
        /// </summary>
        public SelectFreespins(string selection)
        {
            Selection = selection;
        }

        public string Selection { get; private set; }

        public string ToJson()
        {
            // Written with JsonFx, not Json.NET, so the JsonProperty attributes do not apply here.
            return JSONWrapper.Serialize(new Dictionary<string, object>
            {
                {"Selection", Selection},
            }, JSONWrapper.JSONLibrary.JsonFx);
        }
    }
}
